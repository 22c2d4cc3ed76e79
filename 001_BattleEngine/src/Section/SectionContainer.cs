/*
 * Turns client instructions into battle actions, orders them, works out move targets and runs each
 * action, as one partial piece of SectionContainer. StoreActions builds a PokeAction for each
 * non-depleted instruction of client IDs 0 to 4. SetSpActPriority hands each fighting unit's
 * special act priority to the command putter, and SortActionOrder reads the unit's value back
 * while it recomputes priorities and sorts them descending with random tie-breaks.
 * RegisterWazaTargets fills a PokeSet through redirect, aiming, rule-specific selection, lure,
 * extra targets, dead-target replacement and filtering, in that order. ProcessAction runs one
 * action inside a pushed shared-data frame, then raises showdown or level-up interrupts through
 * the shared interrupt accessor.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Rule;
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Party;
using BattleEngine.ServerCommand;
using BattleEngine.Action;
using BattleEngine.Event;




namespace BattleEngine.Section
{
    public partial class SectionContainer : ISectionExecutor
    {
        private readonly IMainModuleQuery _mainModule;
        private readonly BattleEnv.BattleEnv _battleEnv;
        private readonly IServerCommandPutter _serverCommandPutter;
        private readonly IWazaCommandPutter _wazaCommandPutter;
        /// <summary>
        /// Event hooks that supply adjusted agility, move priority, special act priority, target
        /// redirection and lure, extra targets, and action start and end notifications.
        /// </summary>
        private readonly EventLauncher _eventLauncher;
        /// <summary>
        /// Shared section state: the interrupt accessor that ProcessAction_Execute reads and
        /// writes, and the per-action data stack that ProcessAction_ProcessActionCore pushes and
        /// pops.
        /// </summary>
        private readonly SectionSharedData _sharedData;
        private readonly PokeActionContainer _actionContainer;
        private readonly IWazaDataProvider _wazaData;
        private readonly ServerCommandQueue _serverCommandQueue;

        // ============================================================
        // サーバーで利用するエフェクト
        // ============================================================
        private const ushort BtlEffCriticalHitPlural = 253;
        private const ushort BtlEffCriticalHitKawaigari = 254;

        private const byte ItemRange_Full = 0;
        private const byte ItemRange_View = 1;
        private const byte ItemRange_Front = 2;
        private const byte ItemArea_Front = 0;
        private const byte ItemArea_Back = 1;
        private const byte ItemArea_Reserve = 2;
        private const int MaxCombiPokeNum = 2;
        #region CalcActionPriority

        /// <summary>
        /// Builds the packed uint that SortActionOrder_Sort compares, with larger values acting
        /// first. RecPlayTimeOver gets 0, so nothing can sort below it. Null actions get a fixed
        /// value ranked as a party change, with special priority 1 and no move priority or agility,
        /// and they ignore the caller's dominant and special priority. All other actions combine
        /// the caller's dominant and special priority with the operation rank, move priority and
        /// event-adjusted agility.
        /// </summary>
        private uint CalcActionPriority_Execute(PokeAction pokeAction, DominantPriority dominantPriority, byte specialPriority)
        {
            if (pokeAction.ActionCategory == PokeActionCategory.RecPlayTimeOver)
            {
                return 0;
            }
            if (pokeAction.ActionCategory == PokeActionCategory.Null)
            {
                return ActionPriority.Make(DominantPriority.Default, OperationPriority.PokeChange, 0, 1, 0);
            }

            OperationPriority opePri = CalcActionPriority_CalcOperationPriority(pokeAction);
            ushort agility = CalcActionPriority_CalcAgility(pokeAction.Unit);
            byte wazaPri = CalcActionPriority_CalcWazaPriority(pokeAction);
            return ActionPriority.Make(dominantPriority, opePri, wazaPri, specialPriority, agility);
        }

        private OperationPriority CalcActionPriority_CalcOperationPriority(PokeAction action)
        {
            switch (action.ActionCategory)
            {
                case PokeActionCategory.Escape:
                    // An escape takes the Fight rank only when GetCompetitor casts to 0 and the
                    // action comes from client 1. Every other escape keeps the Escape rank.
                    if ((int)GetCompetitor() == 0 && action.ClientId == 1)
                        return OperationPriority.Fight;
                    return OperationPriority.Escape;

                case PokeActionCategory.PokeChange:
                    return OperationPriority.PokeChange;

                case PokeActionCategory.Item:
                    return OperationPriority.Item;

                // Skip shares the Fight rank; its separate ordering comes from the fixed move
                // priority of 7 in CalcActionPriority_CalcWazaPriority.
                case PokeActionCategory.Skip:
                    return OperationPriority.Fight;

                case PokeActionCategory.Fight:
                default:
                    return OperationPriority.Fight;
            }
        }

        /// <summary>
        /// Agility goes through Event_CalcAgility so that handlers can modify it. A null unit, as
        /// on unitless actions, yields 0.
        /// </summary>
        private ushort CalcActionPriority_CalcAgility(BattleUnit unit)
        {
            if (unit != null)
            {
                return _eventLauncher.Event_CalcAgility(unit, true);
            }
            return 0;
        }

        private byte CalcActionPriority_CalcWazaPriority(PokeAction pokeAction)
        {
            if (pokeAction.ActionCategory == PokeActionCategory.Fight)
            {
                WazaNo waza = pokeAction.GetWazaId();
                byte pokeId = pokeAction.Unit.GetID();
                uint agility = pokeAction.Unit.GetAgility();

                // The move's handler is registered only for the duration of the priority query, so
                // that the move's own handlers can take part in Event_GetWazaPriority. Removal is
                // paired with a successful add, so a registration this call did not make is left
                // untouched.
                bool addHandled = _serverCommandPutter.AddWazaHandler(pokeId, waza, agility);
                byte priority = _eventLauncher.Event_GetWazaPriority(waza, pokeAction.Unit);
                if (addHandled)
                {
                    _serverCommandPutter.RemoveWazaHandler(pokeId, waza);
                }
                return priority;
            }
            else if (pokeAction.ActionCategory == PokeActionCategory.Skip)
            {
                // Skip actions get a fixed move priority of 7 instead of an event-derived one.
                // Categories other than Fight and Skip get 0.
                return 7;
            }
            return 0;
        }
        #endregion

        #region SetSpActPriority

        /// <summary>
        /// Only Fight actions are updated; units acting in other categories keep whatever special
        /// act priority they already had. SortActionOrder_GetSpActPriority reads the unit's value
        /// back, so this has to run before sorting for the new values to count. The event result is
        /// cast to byte.
        /// </summary>
        private void SetSpActPriority_Execute(PokeActionContainer actionContainer)
        {
            for (uint i = 0; i < actionContainer.GetCount(); i++)
            {
                PokeAction pokeAction = actionContainer.Get((byte)i);
                if (pokeAction == null) continue;

                if (pokeAction.ActionCategory == PokeActionCategory.Fight)
                {
                    byte priority = (byte)_eventLauncher.Event_CheckSpecialActPriority(pokeAction.Unit, pokeAction.FightParam.Waza);
                    _serverCommandPutter.SetSpActPriority(pokeAction.Unit, priority);
                }
            }
        }
        #endregion

        #region SortActionOrder

        /// <summary>
        /// Priorities are recalculated for every action before any swapping, so the sort compares
        /// values from one consistent pass.
        /// </summary>
        private void SortActionOrder_Execute(PokeActionContainer actionContainer)
        {
            SortActionOrder_SetPriority(actionContainer);
            SortActionOrder_Sort(actionContainer);
        }

        private void SortActionOrder_SetPriority(PokeActionContainer actionContainer)
        {
            for (uint i = 0; i < actionContainer.GetCount(); i++)
            {
                PokeAction a = actionContainer.Get((byte)i);
                if (a == null) continue;
                a.Priority = SortActionOrder_CalcActionPriority(a);
            }
        }

        /// <summary>
        /// Keeps only the dominant-priority part already stored in the action's Priority and
        /// recomputes everything else. A dominant priority set earlier therefore survives the
        /// recalculation.
        /// </summary>
        private uint SortActionOrder_CalcActionPriority(PokeAction pokeAction)
        {
            DominantPriority pri = ActionPriority.GetDominantPri(pokeAction.Priority);
            byte spAct = SortActionOrder_GetSpActPriority(pokeAction);
            return CalcActionPriority_Execute(pokeAction, pri, spAct);
        }

        /// <summary>
        /// Unitless actions get special priority 1, the same value that the Null case hardcodes in
        /// CalcActionPriority_Execute.
        /// </summary>
        private byte SortActionOrder_GetSpActPriority(PokeAction pokeAction)
        {
            if (pokeAction.Unit != null)
            {
                return (byte)pokeAction.Unit.GetSpActPriority();
            }
            return 1;
        }

        /// <summary>
        /// Exchange sort into descending Priority: slot i is compared with every later slot and
        /// swapped whenever the later one is higher. With priorities 3,5,4, pass i=0 swaps 3 and 5
        /// to give 5,3,4 and then keeps 5 over 4. Pass i=1 swaps 3 and 4, giving 5,4,3.
        /// </summary>
        private void SortActionOrder_Sort(PokeActionContainer actionContainer)
        {
            uint actionCount = actionContainer.GetCount();
            // actionCount is unsigned, so without this early return actionCount - 1 would wrap to
            // the maximum value on an empty container and the loop would read far past the end.
            if (actionCount == 0) return;

            for (uint i = 0; i < actionCount - 1; i++)
            {
                uint j = i + 1;
                while (j < actionCount)
                {
                    // Both entries are fetched again on each comparison, because a swap changes
                    // which action sits at slot i.
                    PokeAction a = actionContainer.Get((byte)i);
                    PokeAction b = actionContainer.Get((byte)j);
                    if (a == null || b == null) { j++; continue; }

                    bool needSwap = false;
                    // Equal priorities swap when GetRand(2) is nonzero, so tied actions end in
                    // random order. A coin is drawn on every tied comparison, so the number of
                    // GetRand calls depends on how many ties there are.
                    if (a.Priority < b.Priority || (a.Priority == b.Priority && GetRand(2) != 0))
                        needSwap = true;

                    if (needSwap)
                    {
                        actionContainer.Swap((byte)i, (byte)j);
                    }
                    j++;
                }
            }
        }
        #endregion

        #region StoreActions

        /// <summary>
        /// Client IDs 0 through 4 are visited in ascending order, so before sorting the container
        /// is ordered by client and then by instruction index.
        /// </summary>
        private void StoreActions_Execute(PokeActionContainer pokeActionContainer, Director.ClientInstructions clientInstructions)
        {
            for (byte i = 0; i < 5; i++)
            {
                StoreActions_CreateFromClient(pokeActionContainer, clientInstructions, i);
            }
        }

        private void StoreActions_CreateFromClient(PokeActionContainer actionContainer, Director.ClientInstructions instructions, byte clientID)
        {
            // A client without a party contributes no actions, even if it has instructions.
            Daldedor.Party.BattleParty party = GetPokeParty(clientID);
            if (party == null) return;

            byte count = instructions.GetNumAction(clientID);
            for (byte i = 0; i < count; i++)
            {
                PokeAction pokeAction = new PokeAction();
                Director.ClientInstruction instruction = instructions.Get(clientID, i);

                // When setup returns false for a depleted instruction, the new PokeAction is
                // simply not added.
                if (StoreActions_SetupPokeAction(pokeAction, instruction, clientID))
                {
                    actionContainer.Add(pokeAction);
                }
            }
        }

        private bool StoreActions_SetupPokeAction(PokeAction pokeAction, Director.ClientInstruction clientInstruction, byte clientID)
        {
            if (clientInstruction.IsDeplete()) return false;

            // Clear resets the action before the per-command parameters are filled in. Any
            // unrecognised command falls through to the Null category.
            pokeAction.Clear();
            switch (clientInstruction.Command)
            {
                case Action.BattleAction.Null:
                    pokeAction.ActionCategory = PokeActionCategory.Null;
                    break;
                case Action.BattleAction.Fight:
                    pokeAction.ActionCategory = PokeActionCategory.Fight;
                    pokeAction.FightParam.Waza = (WazaNo)clientInstruction.FightWaza;
                    pokeAction.FightParam.TargetPos = (PokePosition)clientInstruction.FightTargetPos;
                    // The ID of the unit now standing at the chosen position is stored so that
                    // RegisterWazaTargets_Execute can turn it back into that unit's current
                    // position.
                    pokeAction.FightParam.AimTargetId = GetPokeID((PokePosition)clientInstruction.FightTargetPos);
                    break;
                case Action.BattleAction.Item:
                    pokeAction.ActionCategory = PokeActionCategory.Item;
                    pokeAction.ItemParam.TargetId = (byte)clientInstruction.ItemTargetID;
                    pokeAction.ItemParam.Number = (ItemNo)clientInstruction.ItemNumber;
                    pokeAction.ItemParam.Param = clientInstruction.ItemParam;
                    break;
                case Action.BattleAction.Change:
                    pokeAction.ActionCategory = PokeActionCategory.PokeChange;
                    pokeAction.ChangeParam.PosIdx = clientInstruction.ChangePosIdx;
                    pokeAction.ChangeParam.MemberIdx = clientInstruction.ChangeMemberIdx;
                    pokeAction.ChangeParam.DepleteFlag = clientInstruction.ChangeDepleteFlag;
                    break;
                case Action.BattleAction.Escape:
                    pokeAction.ActionCategory = PokeActionCategory.Escape;
                    break;
                case Action.BattleAction.Skip:
                    pokeAction.ActionCategory = PokeActionCategory.Skip;
                    break;
                case Action.BattleAction.RecPlayTimeOver:
                    pokeAction.ActionCategory = PokeActionCategory.RecPlayTimeOver;
                    break;
                case Action.BattleAction.RecPlayError:
                    pokeAction.ActionCategory = PokeActionCategory.RecPlayError;
                    break;
                default:
                    pokeAction.ActionCategory = PokeActionCategory.Null;
                    break;
            }

            pokeAction.Unit = StoreActions_GetActionPoke(clientInstruction, clientID);
            pokeAction.ClientId = clientID;
            pokeAction.IsDone = false;
            pokeAction.IsIntrCheck = false;
            pokeAction.IsRecalcPriority = false;

            // The serial number is written through a callback that sets Desc.SerialNo on this
            // action.
            _battleEnv.GetActionSerialNoManager().AssignSerialNo(s => pokeAction.Desc.SerialNo = s);
            return true;
        }

        /// <summary>
        /// For Change, the acting unit is the party member at the change's position index. For
        /// every other command it is the unit named by the instruction's PokeID, and ID 0 means no
        /// unit, which leads CalcActionPriority_CalcAgility to return 0 and
        /// ProcessActionCore_Execute to skip the action.
        /// </summary>
        private BattleUnit StoreActions_GetActionPoke(Director.ClientInstruction instruction, byte clientID)
        {
            Daldedor.Party.BattleParty party = GetPokeParty(clientID);
            Action.BattleAction act = instruction.GetAction();
            switch (act)
            {
                case Action.BattleAction.Change:
                    return party?.GetMemberData(instruction.ChangePosIdx);
                default:
                    return instruction.PokeID == 0 ? null : GetUnitParam(instruction.PokeID);
            }
        }
        #endregion

        #region RegisterWazaTargets

        /// <summary>
        /// Steps run in this order, each working on the set left by the one before: redirect ID
        /// from events unless FMagicCoat, aimed unit's position overriding targetPos when allowed,
        /// rule-specific selection, a possible lure replacing a single target, extra targets unless
        /// the lure cancelled, replacement of a fallen single opponent, and removal of units no
        /// longer on the field.
        /// </summary>
        private void RegisterWazaTargets_Execute(BattleUnit attacker, WazaParam wazaParam, PokePosition targetPos, byte aimTargetID, PokeSet pokeSet)
        {
            byte intrPokeID = 0;
            bool isTargetTemptEnable = false;

            if (!wazaParam.FMagicCoat)
            {
                intrPokeID = _eventLauncher.Event_GetWazaTargetIntr(attacker, wazaParam);
            }

            pokeSet.Clear();
            if (RegisterWazaTargets_CanAimTarget(attacker, wazaParam, aimTargetID))
            {
                // The aimed unit's live position replaces the position chosen by the client, so a
                // target that changed slot is still the one selected.
                targetPos = GetPokePos(aimTargetID);
            }
            RegisterWazaTargets_SelectWazaTargets(attacker, targetPos, wazaParam, intrPokeID, pokeSet, ref isTargetTemptEnable);
            // Singles selection never sets the flag, but the event can still turn it on here.
            isTargetTemptEnable = RegisterWazaTargets_CheckTemptEnable(attacker, isTargetTemptEnable);

            bool isCancel = false;
            // A lure only applies when exactly one target was selected. The set is then rebuilt
            // around the possibly replaced unit.
            if (pokeSet.GetCount() == 1 && isTargetTemptEnable)
            {
                BattleUnit target = pokeSet.Get(0);
                target = RegisterWazaTargets_CheckTemptDaldedor(target, attacker, wazaParam, ref isCancel);
                pokeSet.Clear();
                pokeSet.Add(target);
            }

            // A nonzero lure cause keeps extra targets from being added.
            if (!isCancel)
            {
                RegisterWazaTargets_IncreaseTarget(attacker, pokeSet);
            }

            RegisterWazaTargets_CorrectTargetDead(attacker, wazaParam, targetPos, pokeSet);
            RegisterWazaTargets_RemoveNotExistTargets(pokeSet);
        }

        private bool RegisterWazaTargets_CanAimTarget(BattleUnit attacker, WazaParam wazaParam, byte aimTargetID)
        {
            // An aim ID that maps to no position can't be aimed at; otherwise the event decides.
            if (GetPokePos(aimTargetID) == PokePosition.Null) return false;
            return _eventLauncher.Event_CheckAimTargetEnable(attacker, wazaParam);
        }

        private bool RegisterWazaTargets_CheckTemptEnable(BattleUnit attacker, bool enable)
        {
            return _eventLauncher.Event_CheckWazaTargetTemptEnable(attacker, enable);
        }

        private BattleUnit RegisterWazaTargets_CheckTemptDaldedor(BattleUnit target, BattleUnit attacker, WazaParam wazaParam, ref bool isInterrupted)
        {
            byte targetPokeID = target.GetID();
            byte temptPokeID = RegisterWazaTargets_CheckTemptPokeID(attacker, wazaParam, targetPokeID, ref isInterrupted);
            if (temptPokeID != 0)
            {
                target = GetUnitParam(temptPokeID);
            }
            return target;
        }

        /// <summary>
        /// Event_WazaTargetTemptEnd is sent even when no lure unit came back (ID 0). Any nonzero
        /// cause marks the selection as interrupted, whether or not the target changed.
        /// </summary>
        private byte RegisterWazaTargets_CheckTemptPokeID(BattleUnit attacker, WazaParam wazaParam, byte targetPokeID, ref bool isInterrupted)
        {
            TargetLureCause cause;
            byte temptPokeID = _eventLauncher.Event_GetWazaTargetTempt(attacker, wazaParam, targetPokeID, out cause);
            _eventLauncher.Event_WazaTargetTemptEnd(attacker, temptPokeID, wazaParam, cause);
            isInterrupted = (byte)cause != 0;
            return temptPokeID;
        }

        /// <summary>
        /// Only the first target serves as reference. Every other front unit is offered to
        /// Event_CheckWazaTargetIncrease and appended when the event agrees, and an empty set
        /// returns at once.
        /// </summary>
        private void RegisterWazaTargets_IncreaseTarget(BattleUnit attacker, PokeSet targets)
        {
            if (targets.GetCount() == 0) return;
            BattleUnit defaultTarget = targets.Get(0);
            byte defaultTargetID = defaultTarget.GetID();
            FrontPokeAccessor accessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());

            while (accessor.GetNext(out BattleUnit next))
            {
                byte nextID = next.GetID();
                if (nextID == defaultTargetID) continue;
                if (_eventLauncher.Event_CheckWazaTargetIncrease(attacker, defaultTarget, next))
                {
                    targets.Add(next);
                }
            }
        }

        private void RegisterWazaTargets_SelectWazaTargets(BattleUnit attacker, PokePosition targetPos, WazaParam wazaParam, byte intrPokeID, PokeSet rec, ref bool isTargetTemptEnable)
        {
            switch (GetRule())
            {
                case BattleRule.Double:
                    RegisterWazaTargets_SelectDouble(attacker, targetPos, wazaParam, intrPokeID, rec, ref isTargetTemptEnable);
                    break;
                default:
                    RegisterWazaTargets_SelectSingle(attacker, targetPos, wazaParam, intrPokeID, rec);
                    break;
            }
        }

        /// <summary>
        /// Enemy-type targets resolve to opponent slot 0, or to the redirect unit when intrPokeID
        /// is nonzero. AllySelect has no case here and adds nothing.
        /// </summary>
        private void RegisterWazaTargets_SelectSingle(BattleUnit attacker, PokePosition targetPos, WazaParam wazaParam, byte intrPokeID, PokeSet rec)
        {
            DaldedorContainer pokecon = GetPokeCon();
            PokePosition myPos = PokeIdToPokePos(attacker.GetID());

            switch (wazaParam.TargetType)
            {
                case WazaTarget.OpponentSelect:
                case WazaTarget.EnemySelect:
                case WazaTarget.AllExceptSelf:
                case WazaTarget.AllEnemies:
                case WazaTarget.RandomEnemy:
                    if (intrPokeID == 0)
                        rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 0));
                    else
                        rec.Add(pokecon.GetUnitParam(intrPokeID));
                    break;

                case WazaTarget.AllyOrSelfSelect:
                case WazaTarget.AllAllies:
                case WazaTarget.Self:
                    if (intrPokeID == 0)
                        rec.Add(attacker);
                    else
                        rec.Add(pokecon.GetUnitParam(intrPokeID));
                    break;

                case WazaTarget.All:
                    rec.Add(attacker);
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 0));
                    break;

                case WazaTarget.Unknown:
                    if (intrPokeID != 0)
                        rec.Add(pokecon.GetUnitParam(intrPokeID));
                    break;
            }
        }

        private void RegisterWazaTargets_SelectDouble(BattleUnit attacker, PokePosition targetPos, WazaParam wazaParam, byte intrPokeID, PokeSet rec, ref bool isTargetTemptEnable)
        {
            // The lure flag is set only for single-enemy choices and for redirected Unknown
            // targets; spread targets never enable it.
            isTargetTemptEnable = false;
            DaldedorContainer pokecon = GetPokeCon();

            targetPos = RegisterWazaTargets_CorrectNoroiTarget(pokecon, wazaParam, attacker, targetPos);
            PokePosition myPos = PokeIdToPokePos(attacker.GetID());

            switch (wazaParam.TargetType)
            {
                case WazaTarget.OpponentSelect:
                case WazaTarget.EnemySelect:
                    rec.Add(pokecon.GetFrontUnitData(targetPos));
                    isTargetTemptEnable = true;
                    break;

                case WazaTarget.RandomEnemy:
                    // GetRand(2) picks opponent slot 0 or 1.
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, (byte)GetRand(2)));
                    isTargetTemptEnable = true;
                    break;

                case WazaTarget.AllEnemies:
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 0));
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 1));
                    break;

                case WazaTarget.AllExceptSelf:
                    rec.Add(RegisterWazaTargets_GetNextDaldedor(pokecon, myPos));
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 0));
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 1));
                    break;

                case WazaTarget.All:
                    rec.Add(attacker);
                    rec.Add(RegisterWazaTargets_GetNextDaldedor(pokecon, myPos));
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 0));
                    rec.Add(RegisterWazaTargets_GetOpponentDaldedor(pokecon, myPos, 1));
                    break;

                case WazaTarget.Self:
                    if (intrPokeID == 0) rec.Add(attacker);
                    else rec.Add(pokecon.GetUnitParam(intrPokeID));
                    break;

                case WazaTarget.AllyOrSelfSelect:
                    BattleUnit ally = pokecon.GetFrontUnitData(targetPos);
                    // Falls back to the attacker when the chosen ally slot is empty or its unit is
                    // dead.
                    if (ally == null || ally.IsDead()) ally = attacker;
                    rec.Add(ally);
                    break;

                case WazaTarget.AllySelect:
                    rec.Add(pokecon.GetFrontUnitData(targetPos));
                    break;

                case WazaTarget.AllAllies:
                    rec.Add(attacker);
                    rec.Add(RegisterWazaTargets_GetNextDaldedor(pokecon, myPos));
                    break;

                case WazaTarget.Unknown:
                    if (intrPokeID != 0)
                    {
                        rec.Add(pokecon.GetUnitParam(intrPokeID));
                        isTargetTemptEnable = true;
                    }
                    break;
            }
        }

        private BattleUnit RegisterWazaTargets_GetOpponentDaldedor(DaldedorContainer pokecon, PokePosition myPos, byte opponentPokeIndex)
        {
            // The opposing battle position is converted to a client ID and slot index, and that
            // client's unit is read from the container.
            PokePosition opposite = GetBattleEnvUtil().GetOpponentPokePos(myPos, opponentPokeIndex);
            GetBattleEnvUtil().BtlPosToClientIdAndPosIdx(opposite, out byte cid, out byte posIdx);
            return pokecon.GetClientUnitData(cid, posIdx);
        }

        private BattleUnit RegisterWazaTargets_GetNextDaldedor(DaldedorContainer pokecon, PokePosition myPos)
        {
            // Friend position index 1 is the attacker's partner slot.
            PokePosition next = GetBattleEnvUtil().GetFriendPokePos(myPos, 1);
            GetBattleEnvUtil().BtlPosToClientIdAndPosIdx(next, out byte cid, out byte posIdx);
            return pokecon.GetClientUnitData(cid, posIdx);
        }

        /// <summary>
        /// Only Noroi is adjusted. With OpponentSelect, a target that is Null, the attacker's own
        /// position or a friendly position is replaced by an automatically decided one. With Self,
        /// the attacker's own position is forced. Other moves pass targetPos through unchanged.
        /// </summary>
        private PokePosition RegisterWazaTargets_CorrectNoroiTarget(DaldedorContainer pokecon, WazaParam wazaParam, BattleUnit attacker, PokePosition targetPos)
        {
            PokePosition attackerPos = PokeIdToPokePos(attacker.GetID());
            if (wazaParam.WazaId == WazaNo.Noroi)
            {
                if (wazaParam.TargetType == WazaTarget.OpponentSelect)
                {
                    if (!(attackerPos != targetPos && targetPos != PokePosition.Null) || GetBattleEnvUtil().IsFriendPokePos(attackerPos, targetPos))
                    {
                        FromEventDecideWazaTargetAutoDescription desc = new FromEventDecideWazaTargetAutoDescription
                        {
                            PokeID = attacker.GetID(),
                            Waza = WazaNo.Noroi
                        };
                        FromEventDecideWazaTargetAutoResult result = ExecuteFromEventDecideWazaTargetAuto(desc);
                        targetPos = result.TargetPos;
                    }
                }
                else if (wazaParam.TargetType == WazaTarget.Self)
                {
                    if (attackerPos != targetPos)
                    {
                        targetPos = attackerPos;
                    }
                }
            }
            return targetPos;
        }

        /// <summary>
        /// Acts only when the opponent side has more than one front position, exactly one target
        /// was chosen, and that target is a dead non-friend. The dead unit is removed and a
        /// replacement is drawn from living opponents. Returns false only when the unit was removed
        /// and nothing replaced it.
        /// </summary>
        private bool RegisterWazaTargets_CorrectTargetDead(BattleUnit attacker, WazaParam wazaParam, PokePosition targetPos, PokeSet rec)
        {
            BattleRule rule = GetRule();
            int posNum = GetBattleEnvUtil().GetOpponentFrontPosNum(PokeIDtoClientID(attacker.GetID()));
            if (posNum <= 1) return true;
            if (rec.GetCount() != 1) return true;

            BattleUnit target = rec.Get(0);
            if (target == null || !target.IsDead() || CheckFriendPoke(attacker.GetID(), target.GetID()))
            {
                return true;
            }

            rec.Remove(target);

            BattleUnit[] nextTargets = new BattleUnit[5];
            byte numNextTargets = RegisterWazaTargets_StoreNextTargets(nextTargets, (byte)nextTargets.Length, attacker, wazaParam);
            if (numNextTargets == 0) return false;

            BattleUnit newTarget = RegisterWazaTargets_DecideTarget(attacker, targetPos, numNextTargets, nextTargets);
            if (newTarget != null)
            {
                rec.Add(newTarget);
                return true;
            }
            return false;
        }

        private BattleUnit RegisterWazaTargets_DecideTarget(BattleUnit attacker, PokePosition defaultTargetPos, byte targetListCount, BattleUnit[] targets)
        {
            // One candidate is taken directly, two or more go to weighted random selection, and
            // none yields null.
            if (targetListCount == 1) return targets[0];
            if (targetListCount >= 2) return RegisterWazaTargets_SelectTarget(targets, targetListCount);
            return null;
        }

        /// <summary>
        /// weightSum counts the non-null entries rather than adding up weights.
        /// RegisterWazaTargets_StoreNextTargets packs units at the front, so the first weightSum
        /// slots are the candidates. For example, levels 81 and 16 weigh 300 and 200 for a total of
        /// 500: a draw below 300 picks the first, 300 to 499 the second. If all weights are zero,
        /// targets[0] is returned.
        /// </summary>
        private BattleUnit RegisterWazaTargets_SelectTarget(BattleUnit[] targets, byte targetListCount)
        {
            uint weightSum = 0;
            uint[] weights = new uint[5];

            for (int i = 0; i < targetListCount; i++)
            {
                if (targets[i] != null)
                {
                    weights[i] = RegisterWazaTargets_CalcTargetWeight(targets[i]);
                    weightSum++;
                }
            }

            uint totalSum = 0;
            for (uint i = 0; i < weightSum; i++) totalSum += weights[i];

            if (totalSum == 0) return targets[0];

            int selectIdx = 0;
            uint rand = GetRand(totalSum);
            uint current = 0;
            for (uint i = 0; i < weightSum; i++)
            {
                current += weights[i];
                if (rand < current)
                {
                    selectIdx = (int)i;
                    break;
                }
            }
            return targets[selectIdx];
        }

        /// <summary>
        /// Weight is the fourth root of the level times 100, truncated: level 1 gives 100, level 16
        /// gives 200 and level 100 about 316. Units that can't fight weigh 0 and are never drawn
        /// while another weight is positive.
        /// </summary>
        private static uint RegisterWazaTargets_CalcTargetWeight(BattleUnit target)
        {
            if (!target.IsFightEnable()) return 0;
            uint lv = target.GetLevel();

            float fLv = lv;
            fLv = MathF.Sqrt(fLv);
            fLv = MathF.Sqrt(fLv);
            fLv *= 100.0f;
            return (uint)fLv;
        }

        /// <summary>
        /// Moves for which CanUseToTripleFar is true consider every opposing position; others only
        /// the positions that Opponent_1 expands to from the attacker. The destination is cleared,
        /// then living front units are packed from index 0, capped at 5 to match the caller's
        /// array.
        /// </summary>
        private byte RegisterWazaTargets_StoreNextTargets(BattleUnit[] dstNextTarget, byte dstNextTargetElems, BattleUnit attacker, WazaParam wazaParam)
        {
            PokePosition attackerPos = PokeIdToPokePos(attacker.GetID());
            BattleRule rule = GetRule();
            BattleMultiMode multi = GetMultiMode();
            PokePosition[] targetPos = new PokePosition[6];

            byte numPokePos;
            if (WazaDataSystem.CanUseToTripleFar(wazaParam.WazaId))
            {
                ExPokePos exPokePos = new ExPokePos(ExPosType.Opponent_All, attackerPos);
                numPokePos = exPokePos.ExpandPos(rule, multi, targetPos);
            }
            else
            {
                ExPokePos exPokePos = new ExPokePos(ExPosType.Opponent_1, attackerPos);
                numPokePos = exPokePos.ExpandPos(rule, multi, targetPos);
            }

            for (uint i = 0; i < dstNextTargetElems; i++)
            {
                dstNextTarget[i] = null;
            }

            byte numNextTarget = 0;
            for (uint i = 0; i < numPokePos; i++)
            {
                BattleUnit target = GetPokeCon().GetFrontUnitData(targetPos[i]);
                if (target != null && !target.IsDead())
                {
                    dstNextTarget[numNextTarget++] = target;
                    if (numNextTarget >= 5) break;
                }
            }
            return numNextTarget;
        }

        /// <summary>
        /// Works on a copy: the maximum count is recorded before filtering, units absent from
        /// GetPosPoke are removed, the survivors are copied back, and the pre-filter count is
        /// stored as the default target count.
        /// </summary>
        private void RegisterWazaTargets_RemoveNotExistTargets(PokeSet targets)
        {
            PokeSet tmpSet = new PokeSet();
            tmpSet.CopyFrom(targets);
            byte numDefaultTargets = (byte)tmpSet.GetCountMax();

            tmpSet.RemoveDisablePoke(GetPosPoke());
            tmpSet.CopyAlive(targets);
            targets.SetDefaultTargetCount(numDefaultTargets);
        }
        #endregion

        #region ProcessAction

        /// <summary>
        /// CheckExpGet_Execute runs every time, before the showdown checks. A showdown with skip
        /// requested wins and requests QuitShowdown. Otherwise a pending PokeChange request is kept
        /// and no level-up is requested. Only then does gained experience request LevelUp.
        /// </summary>
        private void ProcessAction_Execute(PokeAction pokeAction)
        {
            ProcessAction_ProcessActionCore(pokeAction);

            bool isExpGet = CheckExpGet_Execute();
            bool isShowdown = CheckShowdown();
            bool isSkip = CheckSkipBattleAfterShowdown();

            if (isShowdown && isSkip)
            {
                _sharedData.GetInterruptAccessor().Request(InterruptCode.QuitShowdown);
            }
            else
            {
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.PokeChange) return;

                if (isExpGet)
                {
                    _sharedData.GetInterruptAccessor().Request(InterruptCode.LevelUp);
                }
            }
        }

        private void ProcessAction_ProcessActionCore(PokeAction pokeAction)
        {
            // Push and Pop bracket the action so that its shared data sits in its own frame on the
            // stack.
            _sharedData.GetActionSharedDataStack().Push();
            ProcessActionCore_Execute(pokeAction);
            _sharedData.GetActionSharedDataStack().Pop();
        }

        private void ProcessActionCore_Execute(PokeAction pokeAction)
        {
            // IsDone is set before the validity checks, so an action skipped for a missing, unable
            // or absent unit is still consumed and a second call does nothing.
            if (pokeAction.IsDone) return;
            pokeAction.IsDone = true;

            if (pokeAction.Unit == null) return;
            BattleUnit actPoke = pokeAction.Unit;
            if (!actPoke.IsFightEnable()) return;
            if (!GetPosPoke().IsExist(actPoke.GetID())) return;

            // When ProcessActionCore_CantActionByFreeFall reports true, the action is cancelled
            // before any start event or turn flag is raised.
            if (ProcessActionCore_CantActionByFreeFall(pokeAction))
            {
                ProcessActionCore_CancelAction(pokeAction);
                return;
            }

            // Interrupt info, the start event and the ActionStart flag all come before the action
            // itself runs.
            ProcessActionCore_PutInterruptActionInfo(pokeAction);
            _eventLauncher.Event_ActProcStart(pokeAction);
            actPoke.TURNFLAG_Set(TurnFlag.ActionStart);

            ProcessActionCore_Action(pokeAction);

            // Only Fight and Item mark the unit ActionDone, both as a turn flag and as a cont flag
            // through the command putter. Changes, escapes and skips don't.
            if (pokeAction.ActionCategory == PokeActionCategory.Fight || pokeAction.ActionCategory == PokeActionCategory.Item)
            {
                actPoke.TURNFLAG_Set(TurnFlag.ActionDone);
                _serverCommandPutter.SetContFlag(actPoke, ContFlag.ActionDone);
            }

            // ActProcEnd is withheld when QuitEscape has been requested.
            if (!(_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape))
            {
                _eventLauncher.Event_ActProcEnd(actPoke, pokeAction.ActionCategory);
            }
        }
        #endregion
    }
}
