/*
 * Holds up to 24 actions in a list whose order is the run order: Add and InsertAction append, Swap
 * reorders, and Next scans from the front for the first action not yet done. Interrupt and
 * postpone requests do not move entries; they rewrite the dominant part of the action's priority
 * so that a later sort moves it. Completion is tracked only through each action's IsDone flag.
 */
using System.Collections.Generic;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;

namespace BattleEngine.Section
{
    /// <summary>
    /// 1ターンのポケモンの行動を並べて持つ。並べ替えは SectionContainer が優先度で行い、
    /// Next はまだ済んでいない先頭の行動を返す。
    /// </summary>
    public class PokeActionContainer
    {
        private const int ActionMax = 24;

        private readonly List<PokeAction> _actions = new();

        public void Clear() => _actions.Clear();

        public byte GetCount() => (byte)_actions.Count;

        public PokeAction Get(byte idx) => idx < _actions.Count ? _actions[idx] : null;

        /// <summary>
        /// An action not in the list gives IndexOf -1, which the byte cast turns into 255.
        /// </summary>
        public byte GetIndex(PokeAction action) => (byte)_actions.IndexOf(action);

        public void Add(PokeAction action)
        {
            // Beyond the cap the action is dropped without notice; InsertAction reports the same
            // case by returning false.
            if (_actions.Count < ActionMax) _actions.Add(action);
        }

        /// <summary>ターンの途中で行動を差し込む</summary>
        public bool InsertAction(PokeAction action)
        {
            if (_actions.Count >= ActionMax) return false;
            _actions.Add(action);
            return true;
        }

        /// <summary>
        /// The List indexer throws when either index is at or past the current count.
        /// </summary>
        public void Swap(byte idx1, byte idx2)
        {
            (_actions[idx1], _actions[idx2]) = (_actions[idx2], _actions[idx1]);
        }

        /// <summary>まだ済んでいない先頭の行動（なければ null）</summary>
        public PokeAction Next()
        {
            foreach (var action in _actions)
            {
                if (!action.IsDone) return action;
            }
            return null;
        }

        public bool IsAllActionDone() => Next() == null;

        /// <summary>
        /// Returns true also when the unit has no actions at all; actions with no Unit are ignored.
        /// </summary>
        public bool IsAllActDoneByPokeId(byte pokeId)
        {
            foreach (var action in _actions)
            {
                if (action.Unit != null && action.Unit.GetID() == pokeId && !action.IsDone) return false;
            }
            return true;
        }

        /// <summary>そのポケモンの行動をすべて済んだことにする</summary>
        public void ForceDone(byte pokeId)
        {
            foreach (var action in _actions)
            {
                if (action.Unit != null && action.Unit.GetID() == pokeId) action.IsDone = true;
            }
        }

        /// <summary>
        /// Only the first undone action in list order is found, so when a unit has several, the
        /// later ones are left alone by the interrupt and postpone calls.
        /// </summary>
        private PokeAction FindUndone(byte pokeId)
        {
            foreach (var action in _actions)
            {
                if (!action.IsDone && action.Unit != null && action.Unit.GetID() == pokeId) return action;
            }
            return null;
        }

        private static void SetDominant(PokeAction action, DominantPriority dominant)
        {
            action.Priority = ActionPriority.ChangeDominantPri(action.Priority, dominant);
        }

        /// <summary>
        /// そのポケモンのまだ済んでいない行動を次に割り込ませる。waza を指定したときはそのワザに差し替える。
        /// </summary>
        public bool ReserveInterruptAction(byte pokeId, WazaNo waza)
        {
            PokeAction action = FindUndone(pokeId);
            if (action == null) return false;
            // WazaNo.Null keeps the chosen move, and a replacement is applied only to Fight
            // actions; other categories keep their own parameters but still get the interrupt
            // priority.
            if (waza != WazaNo.Null && action.ActionCategory == PokeActionCategory.Fight)
                action.FightParam.Waza = waza;
            SetDominant(action, DominantPriority.Interrupt);
            return true;
        }

        /// <summary>そのワザを使うまだ済んでいない行動をすべて割り込ませる</summary>
        public bool ReserveInterruptActionByWaza(WazaNo waza)
        {
            bool found = false;
            foreach (var action in _actions)
            {
                // Every matching undone action is raised, not just the first, and this check does
                // not require the action to have a Unit.
                if (action.IsDone || action.GetWazaId() != waza) continue;
                SetDominant(action, DominantPriority.Interrupt);
                found = true;
            }
            return found;
        }

        /// <summary>そのポケモンのまだ済んでいない行動を最後に回す</summary>
        public bool PostponeAction(byte pokeId)
        {
            PokeAction action = FindUndone(pokeId);
            if (action == null) return false;
            SetDominant(action, DominantPriority.Postpone);
            return true;
        }

        /// <summary>合体ワザの相方：attacker の味方がまだ使っていないそのワザの行動</summary>
        public PokeAction SearchForCombiWaza(BattleEnvUtil util, WazaNo waza, byte attackerId, PokePosition targetPos)
        {
            foreach (var action in _actions)
            {
                if (action.IsDone || action.Unit == null) continue;
                if (action.GetWazaId() != waza) continue;
                byte pokeId = action.Unit.GetID();
                // The attacker itself is skipped along with non-allies, and the first match in
                // list order is returned.
                if (pokeId == attackerId || !util.IsFriendPokeId(attackerId, pokeId)) continue;
                return action;
            }
            return null;
        }
    }
}
