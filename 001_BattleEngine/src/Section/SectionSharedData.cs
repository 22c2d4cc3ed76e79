/*
 * Holds the working state that section processing steps share: accessors for interrupts, the
 * action data stack, change requests, a register and a party-all-dead record, plus per-turn flags,
 * per-Pokémon item change counters and turn check progress. The turn check step moves forward one
 * step at a time until it reaches Done, and ResetTurnCheckStep puts it back at Weather. Flags and
 * counters are cleared only through their Clear methods.
 */
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    /// <summary>
    /// ターンチェックの進み具合。割り込みで中断したターンチェックは次の呼び出しでこの続きから再開する。
    /// </summary>
    public enum TurnCheckStep
    {
        /// <summary>
        /// IncTurnCheckStep advances by enum value, so steps run in declaration order, and
        /// inserting a member shifts where an interrupted check resumes.
        /// </summary>
        Weather,
        Weather_Fin,
        BattleCheck_1,
        ChangeCheck_1,
        FriendshipCure,
        Event_Turncheck_Begin,
        BattleCheck_2,
        ChangeCheck_2,
        Sick,
        BattleCheck_3,
        ChangeCheck_3,
        Side,
        Field,
        Event_Turncheck_End,
        BattleCheck_4,
        ChangeCheck_4,
        Event_Turncheck_Done,
        Done,
    }

    /// <summary>ターンの間だけ立つフラグ（ターン終了でクリア）</summary>
    public enum SectionTurnFlag
    {
        /// ターン開始処理を済ませた（割り込み後の再開で繰り返さない）
        TurnStartProcessDone,
        /// 最初の「たたかう」前の処理を済ませた
        BeforeFirstFightProcessDone,
        /// にげるメッセージを表示した
        EscapeMessageDisplayed,
        /// <summary>
        /// Max is not a flag; it sizes the _turnFlag array, so new flags must be declared before
        /// it.
        /// </summary>
        Max,
    }

    /// <summary>
    /// パーティが全滅したクライアントの記録
    /// </summary>
    public class PartyAllDeadRecorder
    {
        private const int ClientMax = 5;
        private readonly bool[] _allDead = new bool[ClientMax];

        public void RecordPartyAllDead(byte clientId)
        {
            // Client ids of 5 or above are ignored without error.
            if (clientId < ClientMax) _allDead[clientId] = true;
        }

        public void Clear() => System.Array.Clear(_allDead);
    }

    /// <summary>
    /// セクション処理の間で共有する作業データ（割り込み要求、行動データのスタック、
    /// ポケモンチェンジ要求、ターンチェックの進み具合、ターンフラグなど）。
    /// </summary>
    public class SectionSharedData
    {
        private const int PokeIdMax = 256;

        private readonly InterruptAccessor _interruptAccessor = new();
        private readonly ActionSharedDataStack _actionSharedDataStack = new();
        private readonly PokeChangeRequest _pokeChangeRequest = new();
        private readonly DaldedorBattleInRegister _battleInRegister = new();
        private readonly PartyAllDeadRecorder _partyAllDeadRecorder = new();
        /// <summary>
        /// Indexed by the low byte of the Pokémon id, so 256 slots cover every byte value; for
        /// example ids 1 and 257 share slot 1.
        /// </summary>
        private readonly ushort[] _itemChangeCount = new ushort[PokeIdMax];
        private readonly bool[] _turnFlag = new bool[(int)SectionTurnFlag.Max];
        private TurnCheckStep _turnCheckStep = TurnCheckStep.Weather;

        public InterruptAccessor GetInterruptAccessor() => _interruptAccessor;
        public ActionSharedDataStack GetActionSharedDataStack() => _actionSharedDataStack;
        public PokeChangeRequest GetPokeChangeRequest() => _pokeChangeRequest;
        public DaldedorBattleInRegister GetDaldedorBattleInRegister() => _battleInRegister;
        public PartyAllDeadRecorder GetPartyAllDeadRecorder() => _partyAllDeadRecorder;

        public TurnCheckStep GetTurnCheckStep() => _turnCheckStep;
        public void IncTurnCheckStep()
        {
            // Once Done is reached, further calls leave the step at Done.
            if (_turnCheckStep < TurnCheckStep.Done) _turnCheckStep++;
        }
        public void ResetTurnCheckStep() => _turnCheckStep = TurnCheckStep.Weather;

        public bool GetTurnFlag(SectionTurnFlag flag) => _turnFlag[(int)flag];
        public void SetTurnFlag(SectionTurnFlag flag) => _turnFlag[(int)flag] = true;
        public void ClearTurnFlag() => System.Array.Clear(_turnFlag);

        /// <summary>そのポケモンの道具がこのターンに入れ替わった回数</summary>
        public ushort GetItemChangeCount(uint pokeId) => _itemChangeCount[(byte)pokeId];
        public void IncItemChangeCount(uint pokeId)
        {
            // The count stops at 65535 rather than wrapping to 0.
            if (_itemChangeCount[(byte)pokeId] < ushort.MaxValue) _itemChangeCount[(byte)pokeId]++;
        }
        public void ClearItemChangeCount() => System.Array.Clear(_itemChangeCount);
    }
}
