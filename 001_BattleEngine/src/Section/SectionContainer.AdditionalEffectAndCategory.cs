/*
 * Carries out item effects and move effects inside a battle section. It covers PP and HP restoring
 * item commands, the follow-up effects after a damaging move (flinch, drain, stat-rank changes,
 * status conditions), the per-category dispatch for non-damaging moves, and the two-turn charging
 * flow. It also answers event requests such as weight, forced escape, forced item use, inserted
 * move actions, special additional-effect rolls, delayed move damage and auto targeting: each
 * reads a description object and fills a result object. Most steps ask _eventLauncher for a value
 * or a yes/no, then emit client commands through _serverCommandPutter. Non-damaging effects that
 * succeed call SetEnable on the shared WazaEffectParams, which ExecuteFromEventDelayWazaDamage
 * saves and restores around its nested damage run.
 */
using System.Diagnostics.CodeAnalysis;
using BattleEngine.BattleEnv;
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Section;

public partial class SectionContainer : ISectionExecutor
{
    /// <summary>
    /// Walks every original move slot and restores that slot's missing PP. A nonzero recoverLimit
    /// caps the amount and zero means no cap: a shortfall of 8 with limit 5 restores 5, and with
    /// limit 0 restores 8. Each slot that restores PP gets its own recover event, and fainted units
    /// are allowed. Returns true if at least one slot was restored.
    /// </summary>
    private bool ItemCmd_RecoverAllPP(BattleUnit target, byte recoverLimit, bool stdMsg)
    {
        uint pokeId = target.GetID();
        bool isRecovered = false;
        byte wazaCount = target.WAZA_GetCount_Org();

        for (byte i = 0; i < wazaCount; i++)
        {
            byte recoverPP = target.WAZA_GetPPShort_Org(i);
            if (recoverLimit != 0 && recoverLimit < recoverPP)
            {
                recoverPP = recoverLimit;
            }
            if (recoverPP > 0)
            {
                FromEventRecoverPPDescription recoverDesc = new FromEventRecoverPPDescription
                {
                    WazaIdx = i,
                    PokeID = (byte)pokeId,
                    Volume = recoverPP,
                    IsDeadPokeEnable = true,
                };
                ExecuteFromEventRecoverPP(recoverDesc);
                isRecovered = true;
            }
        }

        // One summary message after the loop, not one per slot, and only when something was
        // actually restored.
        if (isRecovered && stdMsg)
        {
            FromEventMessageDescription msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeId;
            msgDesc.Message.Setup(BattleStringType.Set, BattleMessageId.PpAllRecover);
            msgDesc.Message.AddArg((int)pokeId);
            ExecuteFromEventMessage(msgDesc);
        }

        return isRecovered;
    }

    /// <summary>
    /// Returns false without doing anything when the target is at full HP or has fainted. Otherwise
    /// it turns the item's HpRcv parameter into an HP amount and heals with the standard message. A
    /// friendship of 150 or more adds an extra friendship effect message after the heal. Returns
    /// true once the heal has been issued.
    /// </summary>
    private bool ItemEff_HpRcv(BattleUnit target, ushort itemID)
    {
        if (target.IsHPFull() || target.IsDead()) return false;

        int hpRcvParam = ItemDataSystem.GetParam(itemID, ItemParamId.HpRcv);
        uint recoverHP = (uint)ResolveHpRecoverAmount(target, hpRcvParam);

        ItemCmd_RecoverHP(target, recoverHP, true);

        if (GetFriendship(target) >= 150)
        {
            FromEventFriendshipEffectDescription friendDesc = new FromEventFriendshipEffectDescription
            {
                PokeID = target.GetID(),
                EffectType = FriendshipEffect.TurnAround,
            };
            friendDesc.Message.Setup(BattleStringType.Std, BattleMessageId.FrItemRecover);
            friendDesc.Message.AddArg(target.GetID());
            friendDesc.Message.AddArg(PokeIDtoClientID(target.GetID()));
            ExecuteFromEventFriendshipEffect(friendDesc);
        }

        return true;
    }

    /// <summary>
    /// The unit is both user and target of the recovery, and the SP fail check is skipped. The
    /// amount is narrowed to ushort, and the success message is attached only when stdMsg is set.
    /// </summary>
    private void ItemCmd_RecoverHP(BattleUnit target, uint recoverHP, bool stdMsg)
    {
        uint pokeId = target.GetID();
        RecoverHPDescription recoverDesc = new RecoverHPDescription
        {
            UserPokeID = (byte)pokeId,
            TargetPokeID = (byte)pokeId,
            IsSkipFailCheckSP = true,
            RecoverHP = (ushort)recoverHP,
        };

        if (stdMsg)
        {
            recoverDesc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.HpRecover);
            recoverDesc.SuccessMessage.AddArg((int)pokeId);
        }

        ExecuteRecoverHP(recoverDesc);
    }

    /// <summary>
    /// The low byte of the parameter selects the mode: 255 heals the current max HP, 254 half and
    /// 253 a quarter of the original max HP (through QuotMaxHP). Any other value is a fixed amount
    /// taken from the whole parameter, so a parameter of 60 heals 60 HP.
    /// </summary>
    private static ushort ResolveHpRecoverAmount(BattleUnit target, int hpRcvParam)
    {
        return (byte)hpRcvParam switch
        {
            255 => target.GetMaxHP(),
            254 => (ushort)BattleCalcHelpers.QuotMaxHP(target.GetOriginalMaxHP(), 2),
            253 => (ushort)BattleCalcHelpers.QuotMaxHP(target.GetOriginalMaxHP(), 4),
            _ => (ushort)hpRcvParam,
        };
    }

    /// <summary>
    /// Visits the first pokeCnt slots of procParams, skipping null units, and pairs each defender
    /// with the damage at the same index. For each defender the order is flinch, then drain, then
    /// the category effect on the target. The attacker's own effect runs once after the loop, even
    /// when every slot was null.
    /// </summary>
    internal void WazaAdditionalEffect_Execute(ActionDesc actionDesc, WazaParam wazaParam, BattleUnit attacker, DamageProcParams procParams, byte pokeCnt)
    {
        byte defenderIdx = 0;
        while (defenderIdx < pokeCnt)
        {
            BattleUnit? defender = procParams.Unit[defenderIdx];
            if (defender == null) { defenderIdx++; continue; }

            WazaAdditionalEffect_Shrink(wazaParam, attacker, defender);
            WazaAdditionalEffect_Drain(wazaParam, attacker, defender, procParams.Dmg[defenderIdx]);
            WazaAdditionalEffect_Target_Execute(actionDesc, wazaParam, attacker, defender, procParams.Dmg[defenderIdx]);

            defenderIdx++;
        }

        WazaAdditionalEffect_User_Execute(actionDesc, wazaParam, attacker);
    }

    /// <summary>
    /// Shrink_Execute receives the event-adjusted flinch percent and decides from it whether the
    /// defender flinches.
    /// </summary>
    private void WazaAdditionalEffect_Shrink(WazaParam wazaParam, BattleUnit attacker, BattleUnit defender)
    {
        uint shrinkPercent = _eventLauncher.Event_GetWazaShrinkPer(wazaParam.WazaId, attacker);
        Shrink_Execute(defender, shrinkPercent);
    }

    /// <summary>
    /// Only Drain-category moves heal. The heal is the damage scaled by the move's recover ratio
    /// through MulRatioInt. A zero result skips both the heal and the message, and the message
    /// needs DamageDrain_Core_Execute to report success.
    /// </summary>
    private void WazaAdditionalEffect_Drain(WazaParam wazaParam, BattleUnit attacker, BattleUnit defender, ushort damage)
    {
        if (_wazaData.GetCategory(wazaParam.WazaId) != WazaCategory.Drain) return;

        uint recoverRatio = _wazaData.GetRecoverRatio(wazaParam.WazaId);
        uint recoverHP = BattleMath.MulRatioInt(damage, recoverRatio);
        if (recoverHP == 0) return;

        if (DamageDrain_Core_Execute(attacker, defender, (ushort)recoverHP, false))
        {
            _serverCommandPutter.MessageSet(attacker.GetID(), defender, BattleMessageId.Drain);
        }
    }

    /// <summary>
    /// DamageEffect moves change ranks on the defender and DamageSick moves try to inflict a
    /// condition. Other categories have no per-target effect here.
    /// </summary>
    private void WazaAdditionalEffect_Target_Execute(ActionDesc actionDesc, WazaParam wazaParam, BattleUnit attacker, BattleUnit defender, ushort damage)
    {
        WazaCategory category = _wazaData.GetCategory(wazaParam.WazaId);
        switch (category)
        {
            case WazaCategory.DamageEffect:
                WazaAdditionalEffect_RankEffect_Execute(actionDesc, wazaParam, attacker, defender);
                break;

            case WazaCategory.DamageSick:
                WazaAdditionalEffect_AddSick(wazaParam, attacker, defender);
                break;
        }
    }

    /// <summary>
    /// The event chooses the condition and its duration. The check for a fainted target comes after
    /// that event has fired, so handlers still run for a fainted defender.
    /// </summary>
    private void WazaAdditionalEffect_AddSick(WazaParam wazaParam, BattleUnit attacker, BattleUnit target)
    {
        WazaSick sickID = _eventLauncher.Event_CheckWazaAddSick(wazaParam.WazaId, attacker, target, out var sickContParam);
        if (sickID == WazaSick.None) return;
        if (target.IsDead()) return;

        WazaSick_Execute(attacker, target, sickID, sickContParam, false, false, false);
    }

    /// <summary>
    /// Only DamageEffectUser moves affect the user, applying the rank change with the attacker as
    /// its own target.
    /// </summary>
    private void WazaAdditionalEffect_User_Execute(ActionDesc actionDesc, WazaParam wazaParam, BattleUnit attacker)
    {
        WazaCategory category = _wazaData.GetCategory(wazaParam.WazaId);
        switch (category)
        {
            case WazaCategory.DamageEffectUser:
                WazaAdditionalEffect_RankEffect_Execute(actionDesc, wazaParam, attacker, attacker);
                break;
        }
    }

    /// <summary>
    /// Fainted targets are skipped. Otherwise the event decides whether the rank change happens at
    /// all before WazaRankEffect_Execute applies it.
    /// </summary>
    private void WazaAdditionalEffect_RankEffect_Execute(ActionDesc actionDesc, WazaParam wazaParam, BattleUnit attacker, BattleUnit target)
    {
        if (target.IsDead()) return;

        if (_eventLauncher.Event_CheckAddRankEffectOccur(wazaParam, attacker, target))
        {
            WazaRankEffect_Execute(actionDesc, wazaParam, attacker, target);
        }
    }

    /// <summary>
    /// Scales the unit's base weight by the event-supplied fixed-point ratio. If the scaled weight
    /// comes out as 0, the result is clamped to 1, so callers never receive a zero weight.
    /// </summary>
    public FromEventGetWeightResult ExecuteFromEventGetWeight(FromEventGetWeightDescription desc)
    {
        FromEventGetWeightResult result = new FromEventGetWeightResult();
        BattleUnit unit = GetUnitParam(desc.PokeID);
        Fx32 weightRatio = _eventLauncher.Event_GetWeightRatio(unit);
        uint weight = unit.GetWeight();
        weight = BattleMath.MulRatio(weight, weightRatio);
        if (weight < 1)
        {
            weight = 1;
        }

        result.Weight = weight;
        return result;
    }
    
    /// <summary>
    /// Ghost-type units always escape without any event being consulted. For every other unit the
    /// event result alone decides.
    /// </summary>
    public EscapeCheckForceSucceedResult ExecuteEscapeCheckForceSucceed(EscapeCheckForceSucceedDescription desc)
    {
        EscapeCheckForceSucceedResult result = new EscapeCheckForceSucceedResult();

        if (desc.Unit.IsMatchType(PokeType.Ghost))
        {
            result.CanEscape = true;
            return result;
        }

        result.CanEscape = _eventLauncher.Event_SkipNigeruCalc(desc.Unit);
        return result;
    }

    /// <summary>
    /// Forces an item to take effect on the target. A fainted target, or a failure to register a
    /// temporary item handler, returns IsUsed false. The handler stays registered only around the
    /// equip event and is removed before any follow-up. The berry-eaten flag depends only on
    /// IsAteKinomi and IsNuts, not on whether the item acted. AfterItemEquip_Execute runs only when
    /// the event reports use, yet IsUsed is returned true whenever the handler was registered.
    /// </summary>
    public FromEventUseItemForceResult ExecuteFromEventUseItemForce(FromEventUseItemForceDescription desc)
    {
        FromEventUseItemForceResult result = new FromEventUseItemForceResult();
        result.IsUsed = false;
        BattleUnit unit = GetUnitParam(desc.TargetPokeID);

        if (unit.IsDead()) return result;

        EventFactor eventFactor = EventHandlerItem.TMP_Add(_eventLauncher.Sys, unit, desc.ItemID);
        if (eventFactor == null) return result;

        UseItemCommandParam useItemCommandParam = new UseItemCommandParam();
        useItemCommandParam.PokeID = desc.TargetPokeID;
        useItemCommandParam.ItemID = desc.ItemID;

        // The use-item commands are reserved before the equip event runs; they are put only later,
        // by UseItemForce_DisplayItemEffect.
        _serverCommandPutter.ReserveUseItemCommands(useItemCommandParam);

        // The event writes NeedTokuseiWindowDisplay straight into the command parameter, so the
        // display step below sees the value it set.
        bool isUsed = _eventLauncher.Event_ItemEquipTmp(unit, desc.UserPokeID, out useItemCommandParam.NeedTokuseiWindowDisplay);

        UseItemForce_DisplayItemEffect(useItemCommandParam, desc.UseEffectType, isUsed);

        EventHandlerItem.TMP_Remove(_eventLauncher.Sys, eventFactor);

        if (desc.IsAteKinomi && ItemDataSystem.IsNuts(desc.ItemID))
        {
            _serverCommandPutter.SetPermFlag(unit, PermFlag.AteKinomi);
        }

        if (isUsed)
        {
            AfterItemEquip_Execute(unit, desc.ItemID, true);
        }

        result.IsUsed = true;
        return result;
    }

    /// <summary>
    /// Disable never shows the item effect and IfUsed shows it only when the item acted. Any other
    /// effect type always puts the commands.
    /// </summary>
    private void UseItemForce_DisplayItemEffect(UseItemCommandParam param, UseEffectType effectType, bool isUsed)
    {
        if (effectType == UseEffectType.Disable) return;
        if (effectType == UseEffectType.IfUsed & !isUsed) return;
        _serverCommandPutter.PutUseItemCommands(param);
    }

    /// <summary>
    /// Builds a fight action for ActPokeID that aims at the unit standing in front of TargetPos,
    /// and marks it as not done and not interrupt-checked. It then inserts the action into the
    /// action container. IsAdded reports whether the insertion succeeded.
    /// </summary>
    public FromEventInsertWazaActionResult ExecuteFromEventInsertWazaAction(FromEventInsertWazaActionDescription desc)
    {
        FromEventInsertWazaActionResult result = new FromEventInsertWazaActionResult();
        PokeAction pokeAction = new PokeAction();
        // Clear resets the reused PokeAction before its fields are filled in.
        pokeAction.Clear();
        pokeAction.ActionCategory = PokeActionCategory.Fight;
        pokeAction.FightParam = new PokeActionFightParam
        {
            Waza = desc.ActWazaNo,
            TargetPos = desc.TargetPos,
            AimTargetId = GetPokeCon().GetFrontPokeID(desc.TargetPos),
        };
        pokeAction.Unit = GetUnitParam(desc.ActPokeID);
        pokeAction.ClientId = PokeIDtoClientID(desc.ActPokeID);
        pokeAction.IsDone = false;
        pokeAction.IsIntrCheck = false;
        pokeAction.Desc = desc.ActionDesc;
        pokeAction.Priority = InsertWazaAction_CalcActionPriority(pokeAction);

        bool isAdded = _actionContainer.InsertAction(pokeAction);
        result.IsAdded = isAdded;
        return result;
    }

    /// <summary>
    /// Every inserted action gets the Interrupt dominant priority and the PokeChange operation
    /// priority, with both move-priority fields at zero. Only the unit's agility differs between
    /// two inserted actions.
    /// </summary>
    private uint InsertWazaAction_CalcActionPriority(PokeAction pokeAction)
    {
        BattleUnit unit = pokeAction.Unit;
        byte wazaPriority = 0;
        byte tmpWazaPriority = 0;
        ushort agility = unit.GetAgility();

        return ActionPriority.Make(DominantPriority.Interrupt, OperationPriority.PokeChange, wazaPriority, tmpWazaPriority, agility);
    }

    /// <summary>
    /// The event adjusts the default percent, then a random roll below that percent means the
    /// effect occurs. A percent of 0 can never occur because the comparison is unsigned.
    /// </summary>
    public FromEventCheckSpecialWazaAdditionalEffectOccurResult ExecuteFromEventCheckSpecialWazaAdditionalEffectOccur(FromEventCheckSpecialWazaAdditionalEffectOccurDescription desc)
    {
        FromEventCheckSpecialWazaAdditionalEffectOccurResult result = new FromEventCheckSpecialWazaAdditionalEffectOccurResult();
        result.IsOccur = false;

        uint addPer = _eventLauncher.Event_CheckSpecialWazaAdditionalPer(desc.AtkPokeID, desc.DefPokeID, desc.DefaultPer);
        if (GetRand(100) < addPer)
        {
            result.IsOccur = true;
        }

        return result;
    }

    /// <summary>
    /// Runs a delayed move's damage now, against a single target. If the target has been removed as
    /// disabled, a fail message is sent and IsSucceeded stays false. Otherwise the shared effect
    /// parameters are saved, cleared and set up for this attacker at its recorded position with
    /// effect index 1. The damage root then runs in its final mode, and the saved parameters are
    /// restored afterwards. This restore keeps the action that triggered this event from losing its
    /// own effect state.
    /// </summary>
    public FromEventDelayWazaDamageResult ExecuteFromEventDelayWazaDamage(FromEventDelayWazaDamageDescription desc)
    {
        FromEventDelayWazaDamageResult result = new FromEventDelayWazaDamageResult();
        result.IsSucceeded = false;

        BattleUnit unit = GetUnitParam(desc.AttackerPokeID);
        BattleUnit targetUnit = GetUnitParam(desc.TargetPokeID);

        WazaParam wazaParam = default;
        // The same move ID is passed as both move arguments, and the event fills wazaParam in
        // place through ref.
        _eventLauncher.Event_GetWazaParam(desc.WazaID, desc.WazaID, 0, unit, ref wazaParam);

        PokeSet targets = new PokeSet();
        targets.Add(targetUnit);
        targets.SetDefaultTargetCount(1);
        targets.RemoveDisablePoke(GetPosPoke());

        if (targets.IsRemovedAll())
        {
            _serverCommandPutter.MessageWazaFailed(desc.AttackerPokeID);
            return result;
        }

        DmgAffRec dmgAffRec = new DmgAffRec();
        ActionDesc actionDesc = new ActionDesc();
        actionDesc.Clear();

        var actionSharedData = GetActionSharedData();
        // The snapshot must be taken before Clear, because Clear wipes the state that has to come
        // back.
        var savedParams = actionSharedData.WazaEffectParams.Snapshot();
        actionSharedData.WazaEffectParams.Clear();
        actionSharedData.WazaEffectParams.Setup(unit, targets, GetPosPoke());
        actionSharedData.WazaEffectParams.ChangeAttackerPos(desc.AttackerPos);
        actionSharedData.WazaEffectParams.SetEffectIndex(1);
        FightDamage_Root_Execute(unit, wazaParam, actionDesc, dmgAffRec, targets, true);

        // The success flag is read before CopyFrom overwrites it with the saved state.
        result.IsSucceeded = actionSharedData.WazaEffectParams.GetIsEnable();
        actionSharedData.WazaEffectParams.CopyFrom(savedParams);

        return result;
    }

    /// <summary>
    /// When no unit matches PokeID, TargetPos keeps the result object's default value.
    /// </summary>
    public FromEventDecideWazaTargetAutoResult ExecuteFromEventDecideWazaTargetAuto(FromEventDecideWazaTargetAutoDescription desc)
    {
        FromEventDecideWazaTargetAutoResult result = new FromEventDecideWazaTargetAutoResult();

        BattleUnit unit = GetUnitParam(desc.PokeID);
        if (unit != null)
        {
            result.TargetPos = _mainModule.DecideWazaTargetAuto(_battleEnv, unit, desc.Waza);
        }

        return result;
    }

    // ─── 技実行カテゴリ分岐 ─────────────────────────────────────────

    private void WazaExec_Category_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        DmgAffRec dmgAffRec,
        PokeSet targets,
        WazaEffectParams wazaEffectParams,
        bool isDamageWaza)
    {
        // Damaging moves go straight to the damage root in non-final mode. Non-damaging moves are
        // dispatched on their data category. SideEffect, Others and any category not listed all
        // share the uncategorized path. Event_UnDamageProcEnd fires after every non-damaging
        // dispatch and never for damaging moves.
        if (isDamageWaza)
        {
            WazaExec_Category_DamageWaza(attacker, actionDesc, wazaParam, dmgAffRec, targets);
        }
        else
        {
            WazaCategory category = _wazaData.GetCategory(wazaParam.WazaId);
            switch (category)
            {
                case WazaCategory.SimpleEffect:
                    WazaExec_Category_SimpleEffect_Execute(actionDesc, attacker, wazaParam, targets, wazaEffectParams);
                    break;

                case WazaCategory.SimpleSick:
                    WazaExec_Category_SimpleSick_Execute(attacker, wazaParam, targets, wazaEffectParams);
                    break;

                case WazaCategory.EffectSick:
                    WazaExec_Category_EffectSick_Execute(actionDesc, attacker, wazaParam, targets, wazaEffectParams);
                    break;

                case WazaCategory.PushOut:
                    WazaExec_Category_PushOut_Execute(attacker, wazaParam, targets, wazaEffectParams);
                    break;

                case WazaCategory.SimpleRecover:
                    WazaExec_Category_SimpleRecover_Execute(attacker, wazaParam, targets, wazaEffectParams);
                    break;

                case WazaCategory.FieldEffect:
                    WazaExec_Category_FieldEffect_Execute(attacker, wazaParam, wazaEffectParams);
                    break;

                case WazaCategory.SideEffect:
                case WazaCategory.Others:
                    WazaExec_Category_Uncategory_Execute(attacker, wazaParam, targets, wazaEffectParams);
                    break;

                default:
                    WazaExec_Category_Uncategory_Execute(attacker, wazaParam, targets, wazaEffectParams);
                    break;
            }
            _eventLauncher.Event_UnDamageProcEnd(wazaParam, attacker);
        }
    }

    /// <summary>
    /// Thin wrapper: the false last argument distinguishes a normal hit from the delayed-damage
    /// call, which passes true.
    /// </summary>
    private void WazaExec_Category_DamageWaza(
        BattleUnit attacker,
        ActionDesc actionDesc,
        WazaParam wazaParam,
        DmgAffRec dmgAffRec,
        PokeSet targets)
    {
        FightDamage_Root_Execute(attacker, wazaParam, actionDesc, dmgAffRec, targets, false);
    }

    /// <summary>
    /// Applies the rank change to each non-null target and enables the effect on every success. The
    /// fail message appears only when no target changed and no fail message has yet been shown
    /// during this action.
    /// </summary>
    private void WazaExec_Category_SimpleEffect_Execute(
        ActionDesc actionDesc,
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        bool isEffectOccurred = false;

        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit? target = targets.Get(i);
            if (target == null) continue;

            bool isOccurred = WazaRankEffect_Execute(actionDesc, wazaParam, attacker, target);
            if (isOccurred)
            {
                wazaEffectParams.SetEnable();
                isEffectOccurred = true;
            }
        }

        if (!isEffectOccurred && !GetActionSharedData().IsWazaFailMessageDisplayed)
        {
            _serverCommandPutter.MessageWazaFailed(attacker.GetID());
        }
    }

    /// <summary>
    /// An empty target set fails at once with a message. The condition and its duration are read
    /// from move data once, converted relative to the attacker, and then tried on each target. No
    /// fail message is sent here when every target resists.
    /// </summary>
    private void WazaExec_Category_SimpleSick_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        if (targets.GetCount() == 0)
        {
            _serverCommandPutter.MessageWazaFailed(attacker.GetID());
            return;
        }

        WazaSick sickID = _wazaData.GetSickID(wazaParam.WazaId);
        SickContParam sickContParam = _wazaData.GetSickCont(wazaParam.WazaId);
        SickCont sickCont = ((IEventLauncherMainModule)_mainModule).WazaSickContToBppSickCont(sickContParam, attacker);

        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit? target = targets.Get(i);
            if (target == null) continue;

            bool isOccurred = WazaSick_Core(attacker, target, sickID, sickCont);
            if (isOccurred)
            {
                wazaEffectParams.SetEnable();
            }
        }
    }

    /// <summary>
    /// For each target the rank change runs first and its outcome is passed into WazaSick_Execute.
    /// Either outcome enables the effect. There is no empty-set check, so an empty set simply does
    /// nothing.
    /// </summary>
    private void WazaExec_Category_EffectSick_Execute(
        ActionDesc actionDesc,
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        WazaSick sickID = _wazaData.GetSickID(wazaParam.WazaId);
        SickContParam sickContParam = _wazaData.GetSickCont(wazaParam.WazaId);
        SickCont sickCont = ((IEventLauncherMainModule)_mainModule).WazaSickContToBppSickCont(sickContParam, attacker);

        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit? target = targets.Get(i);
            if (target == null) continue;

            bool isRankOccurred = WazaRankEffect_Execute(actionDesc, wazaParam, attacker, target);
            bool isSickOccurred = WazaSick_Execute(attacker, target, sickID, sickCont,
                true, true, isRankOccurred);

            if (isRankOccurred || isSickOccurred)
            {
                wazaEffectParams.SetEnable();
            }
        }
    }

    /// <summary>
    /// For each target the heal amount comes from the event. A default HP-recover message is built,
    /// then handed to an event that may customise it. RecoverHP_Execute heals with that message,
    /// with the amount narrowed to ushort, and enables the effect on success.
    /// </summary>
    private void WazaExec_Category_SimpleRecover_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit? target = targets.Get(i);
            if (target == null) continue;

            uint recoverHP = _eventLauncher.Event_CalcWazaRecoverHP(attacker, target, wazaParam.WazaId);

            StrParam defaultMessage = new StrParam();
            defaultMessage.Setup(BattleStringType.Set, BattleMessageId.HPRecover);
            defaultMessage.AddArg(target.GetID());

            _eventLauncher.Event_CheckRecoverMsgCustom(defaultMessage, attacker, target, wazaParam.WazaId);

            bool isRecovered = RecoverHP_Execute(
                target.GetID(),
                (ushort)recoverHP,
                false, false, 0, false, true,
                defaultMessage, 0);

            if (isRecovered)
            {
                wazaEffectParams.SetEnable();
            }
        }
    }

    /// <summary>
    /// Moves that carry a weather set that weather; any other field move is handled entirely by
    /// events.
    /// </summary>
    private void WazaExec_Category_FieldEffect_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        WazaEffectParams wazaEffectParams)
    {
        BattleWeather weather = WazaDataSystem.GetWeather(wazaParam.WazaId);

        if (weather != BattleWeather.None)
        {
            WazaExec_Category_FieldEffect_Weather(attacker, weather, wazaEffectParams);
        }
        else
        {
            WazaExec_Category_FieldEffect_Others(wazaParam, attacker, wazaEffectParams);
        }
    }

    /// <summary>
    /// The weather change is checked with a base of 5 turns. On success, the event supplies a turn
    /// adjustment that is passed alongside the base to the core change, with cause Other. A refusal
    /// because the current weather cannot be overwritten gets a specific message, and every other
    /// refusal gets the generic fail message.
    /// </summary>
    private void WazaExec_Category_FieldEffect_Weather(
        BattleUnit attacker,
        BattleWeather weather,
        WazaEffectParams wazaEffectParams)
    {
        ChangeWeatherResult result = ChangeWeather_Check(weather, 5);

        if (result == ChangeWeatherResult.Ok)
        {
            byte turns = _eventLauncher.Event_WazaWeatherTurnUp(weather, attacker);
            ChangeWeather_Core_Execute(weather, 5, turns, attacker.GetID(), ChangeWeatherCause.Other);
            wazaEffectParams.SetEnable();
        }
        else if (result == ChangeWeatherResult.FailCantOverwrite)
        {
            WazaExec_Category_FieldEffect_FailByStrongWeather(attacker);
        }
        else
        {
            _serverCommandPutter.MessageWazaFailed(attacker.GetID());
        }
    }

    /// <summary>
    /// Picks the message ID from the current weather, and any weather not listed falls back to 567.
    /// The numeric IDs are used as they stand and are sent with the attacker's ID as argument.
    /// </summary>
    private void WazaExec_Category_FieldEffect_FailByStrongWeather(BattleUnit attacker)
    {
        BattleWeather currentWeather = GetFieldStatus().GetWeather();

        ushort messageID = currentWeather switch
        {
            BattleWeather.HeavyRain => 775,
            BattleWeather.HarshSunlight => 776,
            BattleWeather.Turbulence => 778,
            _ => 567,
        };

        _serverCommandPutter.MessageSet(
            attacker.GetID(),
            messageID,
            (int)attacker.GetID());
    }

    /// <summary>
    /// The event both performs the effect and reports it. No fail message is sent here when it
    /// reports false.
    /// </summary>
    private void WazaExec_Category_FieldEffect_Others(
        WazaParam wazaParam,
        BattleUnit attacker,
        WazaEffectParams wazaEffectParams)
    {
        bool isOccurred = _eventLauncher.Event_FieldEffectCall(attacker, wazaParam.WazaId);
        if (isOccurred)
        {
            wazaEffectParams.SetEnable();
        }
    }

    /// <summary>
    /// The push-out effect number is queried from the event on each pass of the loop. A failed
    /// push-out shows the generic fail message only when ExecutePushOut did not already show one,
    /// so several failing targets can each produce a message.
    /// </summary>
    private void WazaExec_Category_PushOut_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit? target = targets.Get(i);
            if (target == null) continue;

            ushort pushOutEffectNo = _eventLauncher.Event_CheckPushOutEffectNo(attacker, wazaParam.WazaId);

            PushOutDescription desc = new PushOutDescription
            {
                AttackerID = attacker.GetID(),
                TargetID = target.GetID(),
                EffectNo = pushOutEffectNo,
            };

            PushOutResult pushOutResult = ExecutePushOut(desc);

            if (pushOutResult.IsSucceeded)
            {
                wazaEffectParams.SetEnable();
            }
            else if (!pushOutResult.IsFailMessageDisplayed)
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
            }
        }
    }

    /// <summary>
    /// Dispatches on the concrete move number. The skill-swap branch never calls SetEnable itself.
    /// The substitute branch enables the effect only when a substitute is created. All other moves
    /// go to the event, and a fail message is sent only when the event flags a failed effect and no
    /// fail message has been shown yet.
    /// </summary>
    private void WazaExec_Category_Uncategory_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets,
        WazaEffectParams wazaEffectParams)
    {
        switch ((WazaNo)wazaParam.WazaId)
        {
            case WazaNo.Sukirusuwappu:
                SkillSwapDescription skillSwapDesc = new SkillSwapDescription
                {
                    Attacker = attacker,
                    Targets = targets,
                };
                SkillSwapResult skillSwapResult = ExecuteSkillSwap(skillSwapDesc);
                break;

            case WazaNo.Migawari:
                bool migawariCreated = Migawari_Create_Execute(attacker);
                if (migawariCreated)
                {
                    wazaEffectParams.SetEnable();
                }
                break;

            default:
                bool isOccurred = _eventLauncher.Event_UnCategoryWaza(wazaParam, attacker, targets, out bool isFailedEffect);
                if (isOccurred)
                {
                    wazaEffectParams.SetEnable();
                }
                else if (!GetActionSharedData().IsWazaFailMessageDisplayed && isFailedEffect)
                {
                    _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                }
                break;
        }
    }

    /// <summary>
    /// Handles two-turn charging moves, with ChargeLock marking the turn. Without the lock, the
    /// charge starts: the start effect is sent, plus a hide command when a hide target is reported.
    /// If a turn skip applies, the move is released in the same turn. Otherwise ChargeLock is added
    /// for 2 turns and StartOK is returned. With the lock present, the move is released and the
    /// lock cleared. Each successful release sets effect index 65533 before returning ReleaseOK.
    /// </summary>
    private TameWazaResult WazaExec_TameWaza_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targetRec,
        WazaEffectParams wazaEffectParams)
    {
        if (!attacker.CheckSick(WazaSick.ChargeLock))
        {
            // The turn-skip check is queried before the start event runs, so its answer is decided
            // before any charging handlers have acted.
            bool isAdditionalTurn = _eventLauncher.Event_CheckTameTurnSkip(attacker, wazaParam.WazaId);
            bool isTameStarted = _eventLauncher.Event_TameStart(attacker, targetRec, wazaParam,
                out byte hideTargetPokeID, out bool isHidable);

            if (!isTameStarted)
            {
                return TameWazaResult.StartFail;
            }

            WazaExec_TameWaza_PutTameStartCommand(attacker, wazaParam, targetRec);

            if (hideTargetPokeID != 0)
            {
                WazaExec_TameWaza_PutHideCommand(attacker, hideTargetPokeID);
            }

            if (isAdditionalTurn)
            {
                _eventLauncher.Event_TameSkip(attacker, wazaParam.WazaId);

                bool isReleased = _eventLauncher.Event_TameRelease(attacker, targetRec, wazaParam.WazaId);
                if (!isReleased)
                {
                    return TameWazaResult.ReleaseFail;
                }

                wazaEffectParams.SetEffectIndex(65533);
                return TameWazaResult.ReleaseOK;
            }

            _eventLauncher.Event_TameStartFixed(attacker);

            SickCont sickCont = SickCont.MakeTurn(attacker.GetID(), 2);
            _serverCommandPutter.AddSick(attacker, WazaSick.ChargeLock, sickCont);

            return TameWazaResult.StartOK;
        }

        // TameLockClear_Execute runs before the release result is checked, so the lock is removed
        // whether or not the release succeeded.
        bool isClearReleased = _eventLauncher.Event_TameRelease(attacker, targetRec, wazaParam.WazaId);
        TameLockClear_Execute(attacker);

        if (!isClearReleased)
        {
            return TameWazaResult.ReleaseFail;
        }

        wazaEffectParams.SetEffectIndex(65533);
        return TameWazaResult.ReleaseOK;
    }

    /// <summary>
    /// The effect is aimed at the first target's position. It falls back to PokePosition.Null when
    /// the set is empty or its first entry is null, and it uses the shared effect index as it
    /// stands at this moment.
    /// </summary>
    private void WazaExec_TameWaza_PutTameStartCommand(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targetRec)
    {
        PokePosition attackerPos = GetPokePos(attacker.GetID());
        PokePosition targetPos = PokePosition.Null;

        if (targetRec.GetCount() != 0)
        {
            BattleUnit? firstTarget = targetRec.Get(0);
            if (firstTarget != null)
            {
                targetPos = GetPokePos(firstTarget.GetID());
            }
        }

        _serverCommandPutter.ActWazaEffect(
            attackerPos,
            targetPos,
            wazaParam.WazaId,
            wazaParam.WazaType,
            GetActionSharedData().WazaEffectParams.EffectIndex,
            0,
            false,
            false,
            WazaDataSystem.GetWazaTarget(wazaParam.WazaId));
    }

    /// <summary>
    /// Sends the hide command for the attacker's own ID with the flag set to true.
    /// </summary>
    private void WazaExec_TameWaza_PutHideCommand(BattleUnit attacker, byte hideTargetPokeID)
    {
        _serverCommandPutter.ActTameWazaHide(attacker.GetID(), true);
    }
}
