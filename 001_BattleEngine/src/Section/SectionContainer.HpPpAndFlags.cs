/*
 * Carries out battle sections that run after a move's damage has been calculated. Each hit record
 * in DamageCalcResult either goes to Migawari damage or, if it is not flagged IsMigawari, to the
 * real-hit, critical-message and death checks. The same class also answers event requests that set
 * flags, change HP or PP, revive units, and apply rank, weather, ground and status changes. State
 * changes go out as commands through _serverCommandPutter. Hooks on _eventLauncher can veto,
 * resize or redirect them, for example item use, drain amount, rank reflection and status failure.
 * Many entry points look up a unit by ID, skip dead units and report success in a newly created
 * result object.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    /// <summary>
    /// セクション関数コンテナ
    /// </summary>
    public partial class SectionContainer : ISectionExecutor
    {
        /// <summary>
        /// Walks every hit record in the damage result and applies only the ones flagged
        /// IsMigawari. Direct-hit records are left to the real-hit, critical and death paths, which
        /// skip Migawari records in turn. The attacker and targets parameters are not read here.
        /// </summary>
        private void FightDamageSide_MigawariDamage_Execute(
          BattleUnit attacker,
          WazaParam wazaParam,
          PokeSet targets,
          in DamageCalcResult dmgResult)
        {
            for (byte index = 0; index < dmgResult.GetTargetCount(); ++index)
            {
                ref DamageCalcResult.HitRecord record = ref dmgResult.Record[index];
                if (record.IsMigawari)
                {
                    BattleUnit unitParam = this.GetUnitParam(record.PokeId);
                    this.FightDamageSide_AddDamageToMigawari(unitParam, wazaParam, record.Damage, record.Affinity);
                }
            }
        }

        /// <summary>
        /// Emits the Migawari damage action before applying the damage. MIGAWARI_AddDamage takes
        /// the damage by ref, and only a true return triggers the delete action followed by the
        /// standard MigawariDelete message. On a false return, only the damage action has been
        /// sent.
        /// </summary>
        private void FightDamageSide_AddDamageToMigawari(
          BattleUnit target,
          WazaParam wazaParam,
          ushort damage,
          BattleTypeAffinity affinity)
        {
            this._serverCommandPutter.ActMigawariDamage(target.GetID(), affinity, wazaParam.WazaId);
            if (target.MIGAWARI_AddDamage(ref damage))
            {
                // The delete action is addressed by battle position, while the message is
                // addressed by unit ID.
                PokePosition pokePos = this.GetPokePos(target.GetID());
                this._serverCommandPutter.ActMigawariDelete(pokePos);
                this._serverCommandPutter.MessageStd(target.GetID(), BattleMessageId.MigawariDelete, target.GetID());
            }
        }

        /// <summary>
        /// Checks whether the attacker itself has died, unless Event_CheckAttackerDeadPreTarget
        /// returns false. No record param is passed, and the death message is always enabled for
        /// the attacker.
        /// </summary>
        private void CheckAttackerDead_Execute(BattleUnit attacker, WazaParam wazaParam)
        {
            if (!this._eventLauncher.Event_CheckAttackerDeadPreTarget(attacker, in wazaParam))
                return;
            this.CheckPokeDead_Execute(attacker, null, true);
        }

        /// <summary>
        /// Death checks run in a fixed order: the attacker first (gated by the pre-target event),
        /// then each directly hit target, then the attacker again. The trailing call skips the
        /// event gate, so the attacker is checked even when the pre-target hook declined.
        /// </summary>
        private void CheckDeadAfterWazaDamage_Execute(
          BattleUnit attacker,
          WazaParam wazaParam,
          HitCheckParam hitCheckParam,
          in DamageCalcResult dmgResult)
        {
            this.CheckAttackerDead_Execute(attacker, wazaParam);
            for (byte idx = 0; idx < dmgResult.GetTargetCount(); ++idx)
            {
                ref DamageCalcResult.HitRecord record = ref dmgResult.Record[idx];
                // Targets behind Migawari took no HP damage, so they are not death-checked here.
                if (!record.IsMigawari)
                {
                    BattleUnit unitParam = this.GetUnitParam(record.PokeId);
                    // Each directly hit target gets its own record param built from the attacker
                    // and OrgWazaNo. Whether the death message shows comes from hitCheckParam
                    // rather than being forced on.
                    PglRecordParam pglRecordParam = new PglRecordParam(attacker, wazaParam.OrgWazaNo);
                    this.CheckPokeDead_Execute(unitParam, pglRecordParam, hitCheckParam.IsDeadMessageDisplay);
                }
            }
            this.CheckPokeDead_Execute(attacker, null, true);
        }

        private void CriticalMsg_Execute(
          BattleUnit attacker,
          WazaParam wazaParam,
          in DamageCalcResult dmgResult)
        {
            // Any move with more than one real hit switches every critical effect to the plural
            // variant. For example, 2 real hits with a single critical record still plays
            // BtlEffCriticalHitPlural, even for a friendship critical.
            bool isPluralHitWaza = dmgResult.RealHitCount > 1;
            for (byte index = 0; index < dmgResult.GetTargetCount(); ++index)
            {
                ref DamageCalcResult.HitRecord record = ref dmgResult.Record[index];
                // Only direct hits can show a critical; a critical flag on a Migawari record is
                // ignored here.
                if (!record.IsMigawari && record.IsCritical)
                {
                    BattleUnit unitParam = this.GetUnitParam(record.PokeId);
                    CriticalType criticalType = record.IsCriticalByFriendship ? CriticalType.Friendship : CriticalType.Normal;
                    this.CriticalMsg_PutMessage(attacker, unitParam, criticalType, isPluralHitWaza);
                    // For each critical target the order is: effect, then battle talk check for
                    // that target, then the AfterCritical event.
                    this.CheckBattleTalk(TalkCheckCategory.Critical, unitParam.GetID());
                    this._eventLauncher.Event_AfterCritical(wazaParam, attacker, unitParam);
                }
            }
        }

        /// <summary>
        /// Plays one effect per critical, checking the plural flag first regardless of
        /// criticalType. Otherwise, a normal critical plays the effect number returned by
        /// Event_CheckCriticalEffectNo at the target's position. A friendship critical plays on the
        /// attacker's position together with a heart friendship action.
        /// </summary>
        private void CriticalMsg_PutMessage(
          BattleUnit attacker,
          BattleUnit target,
          CriticalType criticalType,
          bool isPluralHitWaza)
        {
            if (isPluralHitWaza)
            {
                this._serverCommandPutter.EffectByPos(target, BtlEffCriticalHitPlural);
            }
            else if (criticalType == CriticalType.Normal)
            {
                this._serverCommandPutter.EffectByPos(target, this._eventLauncher.Event_CheckCriticalEffectNo(attacker));
            }
            else
            {
                this._serverCommandPutter.EffectByPos(attacker, BtlEffCriticalHitKawaigari);
                this._serverCommandPutter.ActFriendshipEffect(attacker.GetID(), FriendshipEffect.Heart);
            }
        }

        /// <summary>
        /// Compacts the non-Migawari records into the parallel arrays of outParams, starting at
        /// slot 0, and returns how many it wrote. For example, records [direct, Migawari, direct]
        /// fill slots 0 and 1 and return 2. Each array must have room for as many entries as there
        /// are targets.
        /// </summary>
        private byte CheckRealHitPoke_Execute(in DamageCalcResult dmgResult, DamageProcParams outParams)
        {
            byte realHitCount = 0;
            for (byte index = 0; index < dmgResult.GetTargetCount(); ++index)
            {
                ref DamageCalcResult.HitRecord record = ref dmgResult.Record[index];
                if (!record.IsMigawari)
                {
                    outParams.Unit[realHitCount] = this.GetUnitParam(record.PokeId);
                    outParams.Dmg[realHitCount] = record.Damage;
                    outParams.AffAry[realHitCount] = record.Affinity;
                    outParams.KoraeruCause[realHitCount] = record.SurviveCause;
                    // The critical type is derived the same way as in CriticalMsg_Execute, and
                    // None is written explicitly so a reused slot never keeps an old value.
                    if (record.IsCritical)
                        outParams.CriticalTypes[realHitCount] = record.IsCriticalByFriendship ? CriticalType.Friendship : CriticalType.Normal;
                    else
                        outParams.CriticalTypes[realHitCount] = CriticalType.None;
                    ++realHitCount;
                }
            }
            return realHitCount;
        }

        /// <summary>
        /// The turn flag is refused for a dead unit, and in that case IsSucceeded is never set
        /// true.
        /// </summary>
        public FromEventSetTurnFlagResult ExecuteFromEventSetTurnFlag(FromEventSetTurnFlagDescription desc)
        {
            FromEventSetTurnFlagResult result = new FromEventSetTurnFlagResult();
            var unit = GetUnitParam((uint)desc.PokeID);
            if (!unit.IsDead())
            {
                // The turn flag is written directly on the unit, whereas the cont and perm flag
                // handlers below go through server commands.
                unit.TURNFLAG_Set(desc.Flag);
                result.IsSucceeded = true;
            }

            return result;
        }

        public FromEventResetTurnFlagResult ExecuteFromEventResetTurnFlag(FromEventResetTurnFlagDescription desc)
        {
            FromEventResetTurnFlagResult result = new FromEventResetTurnFlagResult();
            var unit = GetUnitParam((uint)desc.PokeID);
            if (!unit.IsDead())
            {
                // ForceOff is used to clear the flag, and the same dead-unit guard applies.
                unit.TURNFLAG_ForceOff(desc.Flag);
                result.IsSucceeded = true;
            }

            return result;
        }

        public FromEventSetContFlagResult ExecuteFromEventSetContFlag(FromEventSetContFlagDescription desc)
        {
            FromEventSetContFlagResult result = new FromEventSetContFlagResult();
            var unit = GetUnitParam((uint)desc.PokeID);
            if (!unit.IsDead())
            {
                // Cont flags are changed through a server command rather than on the unit
                // directly.
                _serverCommandPutter.SetContFlag(unit, desc.Flag);
                result.IsSucceeded = true;
            }

            return result;
        }

        public FromEventResetContFlagResult ExecuteFromEventResetContFlag(FromEventResetContFlagDescription desc)
        {
            FromEventResetContFlagResult result = new FromEventResetContFlagResult();
            var unit = GetUnitParam((uint)desc.PokeID);
            if (!unit.IsDead())
            {
                _serverCommandPutter.ResetContFlag(unit, desc.Flag);
                result.IsSucceeded = true;
            }

            return result;
        }

        /// <summary>
        /// The perm flag is applied whether or not the unit is dead, and this method sets no
        /// success flag on the result.
        /// </summary>
        public FromEventSetPermFlagResult ExecuteFromEventSetPermFlag(FromEventSetPermFlagDescription desc)
        {
            FromEventSetPermFlagResult result = new FromEventSetPermFlagResult();
            BattleUnit unit = GetUnitParam((uint)desc.PokeID);
            _serverCommandPutter.SetPermFlag(unit, desc.Flag);

            return result;
        }

        public FromEventSetCounterResult ExecuteFromEventSetCounter(FromEventSetCounterDescription desc)
        {
            FromEventSetCounterResult result = new FromEventSetCounterResult();
            BattleUnit unit = GetUnitParam((uint)desc.PokeID);
            // CounterID is cast to Counter, and the value is sent through a server command without
            // any dead check.
            _serverCommandPutter.SetBppCounter(unit, (Counter)desc.CounterID, desc.Value);

            return result;
        }

        public FromEventGetWeatherResult ExecuteFromEventGetWeather(FromEventGetWeatherDescription desc)
        {
            FromEventGetWeatherResult result = new FromEventGetWeatherResult();
            // Weather is looked up per unit ID, the same lookup used by the local shine-weather
            // check for status failure.
            result.Weather = FromEvent_GetWeather_Execute(desc.PokeID);

            return result;
        }

        public FromEventSetWazaEffectIndexResult ExecuteFromEventSetWazaEffectIndex(FromEventSetWazaEffectIndexDescription desc)
        {
            FromEventSetWazaEffectIndexResult result = new FromEventSetWazaEffectIndexResult();
            var sharedData = GetActionSharedData();
            // Writes into the action shared data, so the effect index applies to the move
            // currently being processed.
            sharedData.WazaEffectParams.SetEffectIndex(desc.EffectIndex);
            return result;
        }

        public FromEventSetWazaEffectEnableResult ExecuteFromEventSetWazaEffectEnable(FromEventSetWazaEffectEnableDescription desc)
        {
            FromEventSetWazaEffectEnableResult result = new FromEventSetWazaEffectEnableResult();

            var sharedData = GetActionSharedData();
            sharedData.WazaEffectParams.SetEnable();

            return result;
        }

        public FromEventVanishMessageWindowResult ExecuteFromEventVanishMessageWindow(FromEventVanishMessageWindowDescription desc)
        {
            FromEventVanishMessageWindowResult result = new FromEventVanishMessageWindowResult();
            _serverCommandPutter.ActHideMessageWindow();

            return result;
        }

        public RecoverHPResult ExecuteRecoverHP(RecoverHPDescription desc)
        {
            RecoverHPResult result = new RecoverHPResult();
            // Forwards every description field to RecoverHP_Execute in that method's positional
            // order; the drain path below calls it with a shorter argument list.
            result.IsRecovered = RecoverHP_Execute(
              desc.TargetPokeID, desc.RecoverHP, desc.IsSkipFailCheckSP,
              desc.IsDisplayFailMessage_HPFull, desc.UserPokeID,
              desc.IsDisplayTokuseiWindow, desc.IsDisplayRecoverEffect,
              desc.SuccessMessage, desc.ItemID);
            return result;
        }

        public CheckRecoverHPResult ExecuteCheckRecoverHP(CheckRecoverHPDescription desc)
        {
            CheckRecoverHPResult result = new CheckRecoverHPResult();
            // Only classifies the failure and changes nothing: the special check is skipped when
            // IsSkipFailCheckSP is set.
            result.Cause = CheckRecoverHP_Execute(desc.Unit, desc.IsSkipFailCheckSP);
            return result;
        }

        public FromEventDamageResult ExecuteFromEventDamage(FromEventDamageDescription desc)
        {
            FromEventDamageResult result = new FromEventDamageResult();

            // Returns early, leaving success unset, in three cases: no target unit, damage
            // rejected by SimpleDamage_CheckEnable, or a hidden target when CanHidePokeAvoid is
            // set. The extra effect plays only after all three checks pass.
            BattleUnit target = GetPokeParam(desc.TargetPokeID);
            if (target == null)
            {
                return result;
            }

            if (!SimpleDamage_CheckEnable(target, desc.Damage, desc.DamageCause))
            {
                return result;
            }

            if (desc.CanHidePokeAvoid && target.IsWazaHide())
            {
                return result;
            }

            // Both Force and Enable play the extra effect; any other mode skips it.
            bool isDispEffect = (
              (desc.ExEffectPlayMode == EffectPlayMode.Force) ||
              (desc.ExEffectPlayMode == EffectPlayMode.Enable)
            );

            if (isDispEffect)
            {
                ViewEffect_Execute(
                  desc.ExEffectNo, desc.ExEffectPos_From, desc.ExEffectPos_To, false,
                  0);
            }

            // DisableDeadProcess is inverted, so by default SimpleDamage_Execute runs its death
            // handling.
            bool enableDead = !desc.DisableDeadProcess;


            // A disabled success message is replaced by null, so SimpleDamage_Execute receives no
            // message.
            StrParam successMessage = desc.SuccessMessage.IsEnable()
              ? desc.SuccessMessage
              : null;

            bool isSuccess = SimpleDamage_Execute(
              target, desc.Damage, desc.DamageCause, desc.DamageCausePokeID,
              successMessage, enableDead);
            result.IsSucceeded = isSuccess;


            return result;
        }

        public FromEventDrainHPResult ExecuteFromEventDrainHP(FromEventDrainHPDescription desc)
        {
            FromEventDrainHPResult result = new FromEventDrainHPResult();
            result.IsSucceeded = false;

            var damagedPoke = default(BattleUnit);
            // An ID of 0 leaves damagedPoke null, and it is passed that way to the drain
            // recalculation event.
            if(desc.DamagedPokeID != 0)
            {
                damagedPoke = GetUnitParam(desc.DamagedPokeID);
            }

            // The recovering unit must be on the field and alive. Otherwise the result stays false
            // and no drain is attempted.
            if (GetPosPoke().IsExist(desc.RecoverPokeID))
            {
                var recPoke = GetUnitParam(desc.RecoverPokeID);
                if (!recPoke.IsDead()){
                    if (DamageDrain_Core_Execute(recPoke, damagedPoke, desc.RecoverHP, desc.IsSkipFailCheckSP))
                    {
                        // The success message is sent only when its string type is not Null and
                        // the drain actually recovered HP.
                        if (desc.SuccessMessage.GetStrType() != BattleStringType.Null)
                        {
                            _serverCommandPutter.Message(desc.RecoverPokeID, desc.SuccessMessage);
                        }

                        result.IsSucceeded = true;
                    }
                }
            }

            return result;
        }

        public FromEventShiftHPResult ExecuteFromEventShiftHP(FromEventShiftHPDescription desc)
        {
            FromEventShiftHPResult result = new FromEventShiftHPResult();
            result.IsSucceeded = false;

            // Applies Volume[i] to TargetPokeID[i] for the first TargetPokeCount entries. Targets
            // not on the field or already dead are skipped. Success is true if at least one target
            // was changed.
            for (int index = 0; index < desc.TargetPokeCount; index++)
            {
                if (!GetPosPoke().IsExist(desc.TargetPokeID[index]))
                {
                    continue;
                }

                BattleUnit unit = GetUnitParam((uint)desc.TargetPokeID[index]);
                if (!unit.IsDead())
                {
                    // IsEffectDisable is inverted into the effect flag. Unless
                    // IsItemReactionDisable is set, each HP change is followed by an HP item
                    // reaction check for that unit.
                    _serverCommandPutter.SimpleHp(unit, desc.Volume[index], desc.DamageCause, desc.PokeID, !desc.IsEffectDisable);
                    if (!desc.IsItemReactionDisable)
                    {
                        CheckItemReaction_Execute((uint)unit.GetID(), ItemReactionBit.Hp);
                    }

                    result.IsSucceeded = true;
                }
            }

            return result;
        }

        public FromEventRecoverPPResult ExecuteFromEventRecoverPP(FromEventRecoverPPDescription desc)
        {
            FromEventRecoverPPResult result = new FromEventRecoverPPResult();
            result.IsSucceeded = false;

            BattleUnit unit = GetUnitParam((uint)desc.PokeID);
            // A unit that can fight qualifies, and so does any unit when IsDeadPokeEnable is set.
            if (unit.IsFightEnable() || desc.IsDeadPokeEnable)
            {
                // IsSurfacePP is inverted once, and the same flag goes to both the full check and
                // the recovery, so both look at the same PP value.
                bool isViableSurfacePP = !desc.IsSurfacePP;
                if (!unit.WAZA_IsPPFull(desc.WazaIdx, isViableSurfacePP))
                {
                    _serverCommandPutter.RecoverPP(unit, desc.WazaIdx, desc.Volume, isViableSurfacePP);
                    _serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);
                    result.IsSucceeded = true;
                }
            }

            return result;
        }

        public FromEventDecrementPPResult ExecuteFromEventDecrementPP(FromEventDecrementPPDescription desc)
        {
            FromEventDecrementPPResult result = new FromEventDecrementPPResult();
            result.IsSucceeded = false;

            BattleUnit unit = GetUnitParam(desc.PokeID);
            if (!unit.IsDead() || desc.IsDeadPokeEnable)
            {
                // Only a decrement that actually happened sends the message and asks
                // Event_DecrementPP_Reaction whether the unit should use its held item at once.
                if (DecrementPP_Execute(unit, desc.WazaIdx, desc.Volume))
                {
                    _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);
                    if (_eventLauncher.Event_DecrementPP_Reaction(unit, desc.WazaIdx))
                    {
                        UseItemEquip_Execute(unit.GetID());
                    }

                    result.IsSucceeded = true;
                }
            }

            return result;
        }

        public ReliveResult ExecuteRelive(ReliveDescription desc)
        {
            ReliveResult result = new ReliveResult();

            // The revive command is sent and the dead record is cleared before any message or
            // member-in step.
            _serverCommandPutter.Relive(desc.PokeID, desc.RecoverHP);

            _battleEnv.GetDeadRec().Relive(desc.PokeID);
            if (desc.ReliveMessage.IsEnable())
            {
                this._serverCommandPutter.Message(desc.UserPokeID, desc.ReliveMessage);
            }

            PokePosition pos = this._battleEnv.GetBattleEnvUtil().PokeIdToPokePos(desc.PokeID);
            // A unit without a field position is revived but not brought in.
            if (pos != PokePosition.Null)
            {
                byte clientId = this.PokeIDtoClientID(desc.PokeID);
                byte posIdx = this._battleEnv.GetBattleEnvUtil().BtlPosToPosIdx(pos);
                // Member-in uses the same index as both source and destination position. The
                // returned bits are wrapped in a PokeIDRegister for the after-member-in
                // processing.
                uint memberInBits = this.MemberIn_Execute(clientId, posIdx, posIdx, true);
                var pokeIdReg = new PokeIDRegister();
                pokeIdReg.Register(memberInBits);
                this.AfterMemberIn_Execute(pokeIdReg);
            }

            return result;
        }

        // ===== 内部実装メソッド（PP/アイテム） =====

        private bool DecrementPP_Execute(BattleUnit unit, byte wazaIndex, byte volume)
        {
            // An index of 4 returns false before any PP is read.
            if (wazaIndex == 4)
            {
                return false;
            }

            // The decrement is clamped to the current PP. For example, PP 3 with volume 5
            // decrements 3, and PP 7 with volume 2 decrements 2.
            byte decrementPP = volume;
            ushort currentPP = unit.WAZA_GetPP(wazaIndex);
            if (currentPP <= volume)
            {
                decrementPP = (byte)currentPP;
            }

            // When PP is already 0 or volume is 0, no command is sent and false is returned.
            if (decrementPP > 0)
            {
                _serverCommandPutter.DecrementPP(unit, wazaIndex, decrementPP);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fails in these cases: a dead unit unless isUseDead is set, a full-HP unit when
        /// isSkipHPFull is set, a unit not on the field, or a veto from Event_CheckItemEquipFail.
        /// Returns true only when Event_ItemEquip accepts the item.
        /// </summary>
        private bool UseItemEquip_Execute(uint userPokeID, bool isSkipHPFull = false, bool isUseDead = false)
        {
            BattleUnit unit = GetUnitParam(userPokeID);
            if (!isUseDead && unit.IsDead())
            {
                return false;
            }

            if (isSkipHPFull && unit.IsHPFull())
            {
                return false;
            }

            if (!GetPosPoke().IsExist((uint)unit.GetID()))
            {
                return false;
            }

            ushort itemID = unit.GetItem();
            uint unitID = (uint)unit.GetID();

            bool canUseItem = !_eventLauncher.Event_CheckItemEquipFail(unit, itemID);
            if (canUseItem)
            {
                // The change count is captured before the item event, so a change made during
                // Event_ItemEquip can be detected afterwards.
                ushort changeCount = this._sharedData.GetItemChangeCount(unitID);
                UseItemCommandParam cmdParam = new UseItemCommandParam();
                cmdParam.ItemID = itemID;
                cmdParam.PokeID = unitID;
                // Use-item commands are reserved before the event but put only when
                // Event_ItemEquip returns true; NeedTokuseiWindowDisplay is filled in by that
                // event.
                _serverCommandPutter.ReserveUseItemCommands(cmdParam);

                bool isForceTokuseiWindow = false;
                if (_eventLauncher.Event_ItemEquip(unit, out cmdParam.NeedTokuseiWindowDisplay, out isForceTokuseiWindow))
                {
                    _serverCommandPutter.PutUseItemCommands(cmdParam);
                    // Items whose Spend param is nonzero are consumed. The lost-item message is
                    // shown only when the event forced the tokusei window and
                    // IsPokeItemConsumeBattle holds.
                    if (ItemDataSystem.GetParam(itemID, ItemParamId.Spend) != 0)
                    {
                        if (isForceTokuseiWindow && this._mainModule.IsPokeItemConsumeBattle())
                        {
                            _serverCommandPutter.MessageStd(userPokeID, BattleMessageId.ItemLost, (int)itemID);
                        }

                        // The held item is cleared to 0 only if the change count is unchanged, so
                        // an item swapped in during the event is kept.
                        if (this._sharedData.GetItemChangeCount(unitID) == changeCount)
                        {
                            ChangeItem_Execute(unit, 0, true);
                        }

                        AfterItemEquip_Execute(unit, itemID, true);
                    }

                    return true;
                }
            }

            return false;
        }

        private void AfterItemEquip_Execute(BattleUnit unit, ushort itemID, bool isKinomiCheckEnable)
        {
            // When the check is enabled, an item for which IsNuts holds sets the AteKinomi perm
            // flag. The after-equip event receives the same flag either way.
            if (isKinomiCheckEnable)
            {
                if (ItemDataSystem.IsNuts(itemID))
                {
                    this._serverCommandPutter.SetPermFlag(unit, PermFlag.AteKinomi);
                }
            }

            _eventLauncher.Event_AfterItemEquip(unit, itemID, isKinomiCheckEnable);
        }

        // ===== HP回復系 =====

        private HpRecoverFailCause CheckRecoverHP_Execute(BattleUnit unit, bool isSkipFailCheckSP)
        {
            // A base failure is reported as Full when HP is full and as Other otherwise. The
            // special check, which yields HealBlock, runs only after the base check passes and
            // only when it is not skipped.
            if (RecoverHP_CheckFailBase(unit))
            {
                return unit.IsHPFull()
                  ? HpRecoverFailCause.Full
                  : HpRecoverFailCause.Other;
            }

            if (!isSkipFailCheckSP && RecoverHP_CheckFailSP(unit, false))
            {
                return HpRecoverFailCause.HealBlock;
            }

            return HpRecoverFailCause.None;
        }

        // ===== ランク効果 =====

        /// <summary>
        /// ランク効果の実行
        /// 成功なら true とその量をセットする。
        /// </summary>
        private (bool isSuccess, int rankVolume) RankEffect_Execute(
            uint atkPokeID,
            BattleUnit target,
            WazaRankEffect effect,
            int volume,
            RankEffectCause cause,
            ushort itemID = 0,
            uint rankEffSerial = 0,
            bool canPutFailMessage = false,
            bool canMigawariThrew = false,
            SimpleEffectFailManager failManager = null,
            bool isStdMsg = false,
            StrParam preMessage = null,
            RankEffectViewType effectViewType = RankEffectViewType.Disable
          )
        {
            // Returns (false, 0) if RankEffect_CheckEffective rejects the change. Otherwise
            // Event_RankValueChange may alter the volume, and the reflect check decides which path
            // runs. A reflected change fires only the reflect event and returns (true, 0). For
            // example, volume -1 changed to -2 without reflection returns (true, -2).
            if (!this.RankEffect_CheckEffective(
              atkPokeID, target.GetID(), effect, volume, cause, itemID, rankEffSerial,
              canPutFailMessage, canMigawariThrew, failManager))
            {
                return (false, 0);
            }

            // The optional pre-message is attributed to the attacker, not the target.
            if (preMessage is not null && preMessage.IsEnable())
            {
                this._serverCommandPutter.Message(atkPokeID, preMessage);
            }

            int changedVolume = _eventLauncher.Event_RankValueChange(target, effect, (byte)atkPokeID, itemID, volume);
            // The reflect check sees the changed volume, not the requested one.
            bool isReflect = _eventLauncher.Event_CheckRankEffectReflect(target, (byte)atkPokeID, effect, changedVolume, cause);

            if (!isReflect)
            {
                // For an unreflected change, the order is: turn flag on the target, then the rank
                // command, then the Fix event.
                RankEffect_SetTurnFlag(target, effect, changedVolume);
                _serverCommandPutter.RankEffect(atkPokeID, target, effect, changedVolume, itemID, isStdMsg, effectViewType);
                _eventLauncher.Event_RankEffect_Fix((byte)atkPokeID, target, effect, changedVolume);
            }

            if (isReflect)
            {
                _eventLauncher.Event_RankEffectReflect(target, (byte)atkPokeID, effect, changedVolume);
            }

            return (true, isReflect ? 0 : changedVolume);
        }

        private static void RankEffect_SetTurnFlag(BattleUnit target, WazaRankEffect effect, int volume)
        {
            // Critical-rate changes set no turn flag. A negative volume sets RankDown, a positive
            // one sets RankUp, and 0 sets neither.
            if (effect == WazaRankEffect.CriticalRate)
            {
                return;
            }

            if (volume < 0)
            {
                target.TURNFLAG_Set(TurnFlag.RankDown);
            }

            if (volume > 0)
            {
                target.TURNFLAG_Set(TurnFlag.RankUp);
            }
        }

        // ===== 天候変更 =====

        private void ChangeWeather_Core_Execute(
          BattleWeather weather,
          byte turn,
          byte turnUpCount,
          uint causePokeID,
          ChangeWeatherCause cause)
        {
            // The old weather handler is removed before the new one is added. The start command,
            // after-weather processing and battle talk check follow, in that order.
            this._serverCommandPutter.RemoveFieldHandler(FieldEffectType.Weather);
            this._serverCommandPutter.AddFieldHandler(FieldEffectType.Weather, (byte)weather);
            this._serverCommandPutter.StartWeather(weather, turn, turnUpCount, causePokeID, cause);
            this.ChangeWeather_After(weather);
            SectionUtil.PutBattleTalk(this._battleEnv, this._serverCommandPutter, TalkCheckCategory.WeatherCheck, causePokeID, WazaNo.Null, weather, 0);
        }

        private bool ChangeGround_Execute(BattleGround ground, SickCont contParam, ChangeTerrainCause cause)
        {
            // If the ChangeGround command returns false, no handler or effect changes happen and
            // false is returned.
            if (!this._serverCommandPutter.ChangeGround(ground, contParam))
                return false;

            // The ground handler is removed before the optional animation and re-added afterwards,
            // using the new ground value.
            this._serverCommandPutter.RemoveFieldHandler(FieldEffectType.Ground);

            if (ChangeGround_NeedEffect(cause))
            {
                this._serverCommandPutter.ActHideMessageWindow();
                this._serverCommandPutter.ActChangeGround(ground);
            }

            this._serverCommandPutter.AddFieldHandler(FieldEffectType.Ground, (byte)ground);

            return true;
        }

        private static bool ChangeGround_NeedEffect(ChangeTerrainCause cause)
        {
            // Only OnBattleStart skips hiding the message window and the ground animation; every
            // other cause shows them.
            switch (cause)
            {
                case ChangeTerrainCause.OnBattleStart:
                    return false;
                default:
                    return true;
            }
        }

        private bool DamageDrain_Core_Execute(BattleUnit attacker, BattleUnit target, ushort drainHP, bool skipSpFailCheck)
        {
            // Event_RecalcDrainVolume may resize the drain, and a result of 0 means no recovery
            // and a false return. The recovery passes user ID 0, no HP-full fail message and no
            // tokusei window, but does show the recover effect.
            var realDrainHP = _eventLauncher.Event_RecalcDrainVolume(attacker, target, drainHP);

            if (realDrainHP > 0)
            {
                return RecoverHP_Execute(
                  attacker.GetID(), realDrainHP, skipSpFailCheck, false, 0,
                  false, true);
            }

            return false;
        }

        private bool AddSickCheckFail_Execute(
          BattleUnit attacker,
          BattleUnit target,
          WazaSick sick,
          SickCont sickCont,
          StatusCause sickCause,
          SickOverwriteMode overwriteMode,
          uint wazaSerial = 0,
          bool isFailResultDisplay_ByBasicRules = false,
          bool isFailResultDisplay_BySpecialFactors = false,
          bool isOtherEffectDisplayed = false)
        {
            // Returns true when the status must fail. The overwrite and basic checks run first,
            // and their message appears only when requested and allowed. Otherwise
            // Event_WazaSick_CheckFail decides. When it reports failure, the failed event and
            // shared flag are raised only if display is requested or the failure is special. True
            // is returned either way.
            AddStatusFailCode failCode = this.AddSickCheckFail_CheckFail(attacker, target, sick, sickCont, sickCause, overwriteMode);
            if (failCode != AddStatusFailCode.None)
            {
                if (isFailResultDisplay_ByBasicRules && AddSickCheckFail_IsFailMessageEnable(failCode, sickCause, isOtherEffectDisplayed))
                {
                    this.AddSickCheckFail_PutFailMessage(attacker.GetID(), target, failCode, sick, sickCause);
                }

                return true;
            }

            if (!this._eventLauncher.Event_WazaSick_CheckFail(attacker, target, sick, sickCause, out var isSpecialFailed))
                return false;

            if (isFailResultDisplay_BySpecialFactors || isSpecialFailed)
            {
                this._eventLauncher.Event_AddSick_Failed(target, attacker, sick, sickCause, wazaSerial);
                // Records in the action shared data that a fail message has been displayed for
                // this action.
                this.GetActionSharedData().IsWazaFailMessageDisplayed = true;
            }

            return true;
        }

        private AddStatusFailCode AddSickCheckFail_CheckFail(BattleUnit attacker, BattleUnit target, WazaSick sick, SickCont sickCont, StatusCause sickCause, SickOverwriteMode overwriteMode)
        {
            // The overwrite-mode check comes first. Basic rules run only if it passes and
            // Event_CheckAddSickFailStdSkip does not ask to skip them.
            AddStatusFailCode addStatusFailCode = AddSickCheckFail_CheckByOverwriteMode(target, sick, overwriteMode);
            if (addStatusFailCode == AddStatusFailCode.None)
            {
                if (!this._eventLauncher.Event_CheckAddSickFailStdSkip(target, attacker, sick, sickCause))
                    addStatusFailCode = AddSickCheckFail_CheckByBasicRules(target, sick, sickCont);
            }
            return addStatusFailCode;
        }

        private static AddStatusFailCode AddSickCheckFail_CheckByOverwriteMode(BattleUnit target, WazaSick sick, SickOverwriteMode overwriteMode)
        {
            // Reapplying a status the unit already has fails as Already, unless the mode is
            // Strong.
            if (target.CheckSick(sick))
            {
                if (!(overwriteMode == SickOverwriteMode.Strong))
                    return AddStatusFailCode.Already;
            }

            // A basic status on a unit that already holds a PokeSick fails as Other only in Cant
            // mode; other modes fall through to None.
            if (BattleCalcHelpers.IsBasicSickID(sick) && target.GetPokeSick() != PokeSick.None)
            {
                if (overwriteMode == SickOverwriteMode.Cant)
                    return AddStatusFailCode.Other;
            }

            return AddStatusFailCode.None;
        }

        private AddStatusFailCode AddSickCheckFail_CheckByBasicRules(BattleUnit target, WazaSick sick, SickCont sickCont)
        {
            // Rules are checked in order and the first match wins. For example, Freeze under local
            // shine weather returns Other before the Ice-type check can return NoEffect.
            if (this.AddSickCheckFail_IsLocalShineWeather(target) && sick == WazaSick.Freeze)
            {
                return AddStatusFailCode.Other;
            }

            if (sick == WazaSick.Poison)
            {
                PokeTypePair type = target.GetPokeType();
                // A unit matching either Steel or Poison type blocks Poison.
                if (type.IsMatch(PokeType.Steel) || type.IsMatch(PokeType.Poison))
                {
                    return AddStatusFailCode.NoEffect;
                }
            }

            if (sick == WazaSick.Burn)
            {
                if (target.GetPokeType().IsMatch(PokeType.Fire))
                {
                    return AddStatusFailCode.NoEffect;
                }
            }

            if (sick == WazaSick.Freeze)
            {
                if (target.GetPokeType().IsMatch(PokeType.Ice))
                {
                    return AddStatusFailCode.NoEffect;
                }
            }

            if (sick == WazaSick.LeechSeed)
            {
                if (target.GetPokeType().IsMatch(PokeType.Grass))
                {
                    return AddStatusFailCode.NoEffect;
                }
            }

            if (sick == WazaSick.Paralysis)
            {
                if (target.GetPokeType().IsMatch(PokeType.Electric))
                {
                    return AddStatusFailCode.NoEffect;
                }
            }

            if (sick == WazaSick.Yawn)
            {
                // Yawn fails as Other on a unit that already holds any PokeSick.
                if (target.GetPokeSick() != PokeSick.None)
                {
                    return AddStatusFailCode.Other;
                }
            }

            if (sick == WazaSick.GastroAcid)
            {
                var tokuseiNo = (TokuseiNo)target.GetTokuseiNo();
                if (BattleCalcHelpers.IsNeverChangeTokusei(tokuseiNo))
                {
                    return AddStatusFailCode.Other;
                }
            }

            if (sick == WazaSick.ChoiceLock)
            {
                // For ChoiceLock, sickCont.Param is read as a WazaNo, and the value Waruagaki
                // makes the lock fail.
                ushort add = sickCont.Param;
                WazaNo aff = (WazaNo)add;
                if (aff == WazaNo.Waruagaki)
                {
                    return AddStatusFailCode.Other;
                }
            }

            return AddStatusFailCode.None;
        }

        private bool AddSickCheckFail_IsLocalShineWeather(BattleUnit unit)
        {
            // Uses the weather as seen by this unit's ID rather than a single field-wide value.
            var battleWeather = this.FromEvent_GetWeather_Execute(unit.GetID());
            return IsShineWeather(battleWeather);
        }

        private static bool AddSickCheckFail_IsFailMessageEnable(
          AddStatusFailCode failCode,
          StatusCause sickCause,
          bool isOtherEffectDisplayed)
        {
            // The message is suppressed only when all three conditions hold: cause
            // MoveEffectStatus, failCode Other, and another effect already displayed. For example,
            // MoveEffectStatus with failCode NoEffect still shows the message.
            if (sickCause != StatusCause.MoveEffectStatus)
                return true;
            if (failCode != AddStatusFailCode.Other)
                return true;
            if (!isOtherEffectDisplayed)
                return true;
            return false;
        }
    }
}
