#if ENABLE_EVENT_DEBUG_TRACE||ENABLE_ACTION_DEBUG_TRACE||ENABLE_DEBUG_TRACE||false
#define ENABLE_DEBUG_TRACE_BATTLE
#endif
using System;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Field;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Recorder;
using BattleEngine.Director;
using BattleEngine.Rule;
#if ENABLE_SERVER_COMMAND_DEBUG_LOG
#endif
using System.Buffers;
using System.Runtime.CompilerServices;
using BattleEngine.Section;
using BattleEngine.Core;

namespace BattleEngine.Section;

public partial class SectionContainer : ISectionExecutor
{
    // 逃げる(呼出す側でNULLチェックすること）
    private bool Escape_Sub_Execute(BattleUnit escapeUnit, bool isForceSuccess, bool isSkipAgiCheck)
    {
        Escape_Sub_CheckForceSucceed(ref isForceSuccess, ref isSkipAgiCheck, escapeUnit);

        if (!isSkipAgiCheck)
        {
            // ポケモンの素早さを考慮して逃げられるかどうか
            byte tryCount = (byte)GetCounter(BattleCounter.UniqueCounter.EscapeTriedCount);
            if (!Escape_Sub_CheckEscapeEnableByAgi(escapeUnit, tryCount))
            {
                return false;
            }
        }

        if (!Escape_Sub_EscapeCore(escapeUnit, isForceSuccess))
        {
            return false;
        }
        return true;
    }

    //ユニットから条件パターンをとってくて確定成功条件「のみ」を見る
    private void Escape_Sub_CheckForceSucceed(ref bool isForceSuccess, ref bool isSkipAgiCheck, BattleUnit escapeUnit)
    {
        if (_mainModule.GetEscapeMode() == EscapeMode.Wild)
        {
            // 野良では、確定条件を満たしていれば逃げられる（素早さチェック不要）
            if (!isForceSuccess)
            {
                isForceSuccess = Escape_Sub_CheckForceSucceedSection(escapeUnit);
            }

            // 逃げようとしているのが味方であれば、素早さによる成否チェックが必要になる
            byte clientId = PokeIDtoClientID(escapeUnit.GetID());
            if (clientId == _mainModule.GetPlayerClientID())
            {
                if (isForceSuccess)
                {
                    isSkipAgiCheck = true;
                }
            }
            else
            {
                isSkipAgiCheck = true;
            }
        }
        else
        {
            // 野生戦じゃなければ必ず成功
            isSkipAgiCheck = true;
            isForceSuccess = true;
        }
    }

    //あるポケが確定逃げ出しパターンになっているかどうか
    private bool Escape_Sub_CheckForceSucceedSection(BattleUnit unit)
    {
        EscapeCheckForceSucceedDescription desc = new EscapeCheckForceSucceedDescription()
        {
            Unit = unit,
        };
        EscapeCheckForceSucceedResult result = ExecuteEscapeCheckForceSucceed(desc);
        return result.CanEscape;
    }



    //TRY_COUNTは、CounterUniqueCounter.ESCAPE_TRIED_COUNTで統一してください
    private bool Escape_Sub_CheckEscapeEnableByAgi(BattleUnit escapeUnit, byte tryCount)
    {
        const uint RAND_MAX = 256;
        BattleUnit opponentUnit = GetUnitParam(1, 0);
        if (opponentUnit != null)
        {
            //逃げられるかどうかの確率計算
            uint rnd;

            ushort escapeAgi = escapeUnit.GetBaseAgility();
            //あいての素早さ
            ushort opponentAgi = opponentUnit.GetBaseAgility();
            if (escapeAgi <= opponentAgi && opponentAgi > 0)
            {
                rnd = (uint)(((uint)escapeAgi << 12) / opponentAgi * 128 >> 12);
                rnd += (uint)(tryCount * 80);
                if (!(rnd > GetRand(RAND_MAX)))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private bool Escape_Sub_EscapeCore(BattleUnit unit, bool isForceSuccess)
    {
        return EscapeCore_Execute(unit, isForceSuccess, true);
    }

    private void ViewEffect_Execute(ushort effectNo, PokePosition posFrom, PokePosition posTo, bool isQueueReserved, uint reservedPos)
    {
        //0:NormalOp
        //1:ByPos
        //2:ByVector
        int operationType;
        if (posTo != PokePosition.Null)
        {
            operationType = 2;
        }
        else if (posFrom != PokePosition.Null)
        {
            operationType = 1;
        }
        else
        {
            operationType = 0;
        }

        if (isQueueReserved)
        {
            switch (operationType)
            {
                case 0:
                    //キューイング予約位置にエフェクトを発動する
                    _serverCommandPutter.ActEffectSimpleToReservedPos(reservedPos, effectNo);
                    break;
                case 1:
                    //キューイング予約位置位置を指定してエフェクトを発生する
                    _serverCommandPutter.EffectByPosToReservedPos(reservedPos, posFrom, effectNo);
                    break;
                case 2:
                    //キューイング予約位置位置をベクトル(From->To)を指定してエフェクトを発生する
                    _serverCommandPutter.ActEffectByVectorToReservedPos(reservedPos, posFrom, posTo, effectNo);
                    break;
            }
        }
        else
        {
            switch (operationType)
            {
                case 0:
                    //エフェクトを発動する
                    _serverCommandPutter.ActEffectSimple(effectNo);
                    break;
                case 1:
                    //位置を指定してエフェクトを発生する
                    _serverCommandPutter.EffectByPos(posFrom, effectNo);
                    break;
                case 2:
                    //位置をベクトル(From->To)を指定してエフェクトを発生する
                    _serverCommandPutter.ActEffectByVector(posFrom, posTo, effectNo);
                    break;
            }
        }
    }

    private void RecoverHP_Core(BattleUnit unit, ushort recoverHP, bool isEffectEnable)
    {
        uint id = unit.GetID();
        PokePosition posFrom = GetPokePos(id);
        if (isEffectEnable && posFrom != PokePosition.Null)
        {
            _serverCommandPutter.EffectByPos(posFrom, BattleEffectNo.HpRecover);
        }

        _serverCommandPutter.SimpleHp(unit, recoverHP, DamageCause.Other, 0, isEffectEnable);
    }

    #region HP直接操作

    private bool RecoverHP_CheckFailBase(BattleUnit unit)
    {
        // 瀕死なら回復できない
        if (!unit.IsFightEnable())
        {
            return true;
        }

        // HPが満タンなら回復しない
        if (unit.IsHPFull())
        {
            return true;
        }

        return false;
    }

    private bool RecoverHP_CheckFailSP(BattleUnit unit, bool isFailMsgEnable)
    {
        if (unit.CheckSick(WazaSick.HealBlock))
        {
            if (isFailMsgEnable)
            {
                _serverCommandPutter.MessageSet(unit.GetID(), BattleMessageId.KaifukuFujiExe, (int)unit.GetID());
            }
            return true;
        }

        return false;
    }

    #endregion

    #region ダメージ

    private bool SimpleDamage_CheckEnable(BattleUnit unit, uint damage, DamageCause damageCause)
    {
        return _eventLauncher.Event_CheckEnableSimpleDamage(unit, damage, damageCause);
    }

    #endregion

    #region ランク効果

    private bool RankEffect_CheckEffective(uint attackerID, uint targetID, WazaRankEffect effect, int volume, RankEffectCause cause, ushort itemID, uint rankEffSerial, bool canPutFailMessage, bool canMigawariThrew, SimpleEffectFailManager failManager)
    {
        BattleUnit target = GetUnitParam(targetID);

        if (CheckShowdown() && CheckSkipBattleAfterShowdown())
        {
            return false;
        }

        if (!_battleEnv.GetPosPoke().IsExist((byte)targetID))
        {
            // すでにいなかったら何もしない。
            return false;
        }

        int rankEffectPower = _eventLauncher.Event_RankValueChange(target, effect, (byte)attackerID, itemID, volume);

        // Check limits of the effect
        bool invalidByLimit = RankEffect_IsInvalidByLimit(target, effect, rankEffectPower);

        if (invalidByLimit)
        {
            if (canPutFailMessage)
            {
                RankEffect_PutFailMessage_Limit(attackerID, target, effect, rankEffectPower);
                this.GetActionSharedData().IsWazaFailMessageDisplayed = true;
            }
            failManager?.AddCause(SimpleEffectFailManager.FailCause.Limit);
            return false;
        }

        // Check if Migawari prevents it
        if (target.MIGAWARI_IsExist() && !canMigawariThrew)
        {
            if (target.GetID() != attackerID)
            {
                if (canPutFailMessage)
                {
                    RankEffect_PutFailMessage_Migawari(attackerID, target);
                }
                failManager?.AddCause(SimpleEffectFailManager.FailCause.Migawari);
                return false;
            }
        }

        // どうぐ、とくせいなどでの阻害 or で防ぐ
        if (!_eventLauncher.Event_CheckRankEffectSuccess(target, effect, (byte)attackerID, rankEffectPower, cause, rankEffSerial))
        {
            if (canPutFailMessage)
            {
                this.GetActionSharedData().IsWazaFailMessageDisplayed = true;
                _eventLauncher.Event_RankEffect_Failed(target, rankEffSerial);
            }
            failManager?.AddCause(SimpleEffectFailManager.FailCause.OtherEffects);
            return false;
        }

        return true;
    }

    private static bool RankEffect_IsInvalidByLimit(BattleUnit target, WazaRankEffect effect, int volume)
    {
        if (effect == WazaRankEffect.CriticalRate)
        {
            byte now = target.GetCriticalRank();
            // Critical rate is maxed or minimized already
            if (volume > 0 && now == 3
                || volume < 0 && now == 0)
            {
                return true;
            }

            return false;
        }
        else
        {
            // The effect is limited
            return !target.IsRankEffectValid((ValueID)effect, volume);
        }
    }

    private void RankEffect_PutFailMessage_Limit(uint atkPokeID, BattleUnit target, WazaRankEffect effect, int volume)
    {
        if (effect == WazaRankEffect.CriticalRate)
        {
            return;
        }

        uint defPokeID = target.GetID();
        if (volume > 0)
        {
            //NG:能力上昇限界
            _serverCommandPutter.RankUpLimitMessage(atkPokeID, defPokeID, effect);
        }
        else
        {
            // NG:能力落下限界
            _serverCommandPutter.RankDownLimitMessage(atkPokeID, defPokeID, effect);
        }
    }

    private void RankEffect_PutFailMessage_Migawari(uint atkPokeID, BattleUnit target)
    {
        _serverCommandPutter.MessageSet(atkPokeID, target, BattleMessageId.NoEffect);
    }

    #endregion

    #region バトルウェザー

    private ChangeWeatherResult ChangeWeather_Check(BattleWeather weather, byte turn)
    {
        if ((byte)weather >= 8)
        {
            return ChangeWeatherResult.Fail;
        }

        FieldStatus fieldStatus = GetFieldStatus();

        if (!fieldStatus.IsEnableChange())
        {
            return ChangeWeatherResult.FailCantOverwrite;
        }

        //上書きが可能かどうか
        if (!ChangeWeather_CanOverwrite(weather))
        {
            return ChangeWeatherResult.FailCantOverwrite;
        }

        if (fieldStatus.GetWeather() == weather)
        {
            //ターンを指定したとき、またはすでに無制限にバトルウェザーが設定されているとき
            if (turn != 255 ||
                fieldStatus.GetWeatherRemainingTurn() == 255)
            {
                return ChangeWeatherResult.Fail;
            }
        }

        return ChangeWeatherResult.Ok;
    }

    private bool ChangeWeather_CanOverwrite(BattleWeather nextWeather)
    {
        BattleWeather weatherT = GetFieldStatus().GetWeather();
        if (weatherT is BattleWeather.HeavyRain or BattleWeather.HarshSunlight or BattleWeather.Turbulence)
        {
            if (nextWeather is BattleWeather.Sunny or BattleWeather.Rain or BattleWeather.Snow or BattleWeather.Sandstorm)
            {
                return false;
            }
        }

        return true;
    }

    private void ChangeWeather_After(BattleWeather weather)
    {
        _eventLauncher.Event_AfterChangeWeather(weather);
    }

    #endregion

    #region ひるみ

    private bool Shrink_Execute(BattleUnit target, uint percentage)
    {
        if (target.TURNFLAG_Get(TurnFlag.KiaiReady))
        {
            // キアい中は100％必ずひるんでもらう
            target.TURNFLAG_Set(TurnFlag.KiaiShrink);
            return true;
        }
        if (_eventLauncher.Event_CheckShrink(target, percentage))
        {
            //ひるみ正常に働きました。
            target.TURNFLAG_Set(TurnFlag.Shrink);
            return true;
        }
        else
        {
            if (percentage >= 100)
            {
                //100%で失敗した場合はイベントで個別に、ひるみ失敗となった事を知らせる
                _eventLauncher.Event_FailShrink(target);
            }
        }

        return false;
    }

    #endregion

    #region イベント・特性

    #region FromEventMessage

    public FromEventMessageResult ExecuteFromEventMessage(FromEventMessageDescription desc)
    {
        FromEventMessageResult result = new FromEventMessageResult();

        BattleUnit pokeParam = null;
        if (desc.PokeID != 0)
        {
            // The ability window is presented only if the Daldedor is valid
            pokeParam = GetUnitParam(desc.PokeID);
        }

        if (desc.IsDisplayTokuseiWindow && pokeParam != null)
        {
            _serverCommandPutter.TokWinIn(pokeParam);
        }

        _serverCommandPutter.Message(desc.PokeID, desc.Message);

        if (desc.IsDisplayTokuseiWindow && pokeParam != null)
        {
            _serverCommandPutter.TokWinOut(pokeParam);
        }

        if (desc.Message.IsFailMsg())
        {
            this.GetActionSharedData().IsWazaFailMessageDisplayed = true;
        }

        return result;
    }

    #endregion

    #region FromEventAddViewEffect

    public FromEventAddViewEffectResult ExecuteFromEventAddViewEffect(FromEventAddViewEffectDescription desc)
    {
        FromEventAddViewEffectResult result = new FromEventAddViewEffectResult();

        if (desc.IsMessageWindowVanish)
        {
            // メッセージウィンドウを一時的に隠す
            _serverCommandPutter.ActHideMessageWindow();
        }

        // Display effect and potential variations
        ViewEffect_Execute(desc.EffectNo, desc.Pos_From, desc.Pos_To, desc.IsQueueReserved, desc.ReservedQueuePos);

        // Display after effect message
        if (desc.AfterMessage.GetStrType() != 0)
        {
            _serverCommandPutter.Message(desc.TargetPokeID, desc.AfterMessage);
        }

        return result;
    }

    #endregion

    #region FromEventFriendshipEffect

    public FromEventFriendshipEffectResult ExecuteFromEventFriendshipEffect(FromEventFriendshipEffectDescription desc)
    {
        FromEventFriendshipEffectResult result = new FromEventFriendshipEffectResult();

        System.Diagnostics.Debug.Assert(desc.Message.GetArgsCount() <= 2);
        System.ReadOnlySpan<int> args = desc.Message.GetArgs();
        ushort arg0 = args.Length > 0 ? (ushort)args[0] : (ushort)0;
        ushort arg1 = args.Length > 1 ? (ushort)args[1] : (ushort)0;
        _serverCommandPutter.ActFriendshipEffectWithMsg(desc.PokeID, desc.EffectType,
            desc.Message.GetStrType(), desc.Message.GetStrID(), arg0, arg1);

        return result;
    }

    #endregion

    #region FromEventTokuseiWindowIn

    public FromEventTokuseiWindowInResult ExecuteFromEventTokuseiWindowIn(FromEventTokuseiWindowInDescription desc)
    {
        FromEventTokuseiWindowInResult result = new FromEventTokuseiWindowInResult();
        result.IsDisplayed = false;

        // Only display if the Daldedor is on the battlefield
        if (GetPosPoke().IsExist(desc.PokeID))
        {
            BattleUnit pokeParam = GetUnitParam(desc.PokeID);

            // Show ability window
            _serverCommandPutter.TokWinIn(pokeParam, desc.TokuseiNo);
            result.IsDisplayed = true;
        }

        return result;
    }

    #endregion

    #region FromEventTokuseiWindowOut

    public FromEventTokuseiWindowOutResult ExecuteFromEventTokuseiWindowOut(FromEventTokuseiWindowOutDescription desc)
    {
        FromEventTokuseiWindowOutResult result = new FromEventTokuseiWindowOutResult();

        BattleUnit pokeParam = GetUnitParam(desc.PokeID);
        _serverCommandPutter.TokWinOut(pokeParam);
        result.IsVanished = true;

        return result;
    }

    #endregion

    #region BonusMoney

    public AddBonusMoneyResult ExecuteAddBonusMoney(AddBonusMoneyDescription desc)
    {
        AddBonusMoneyResult result = new AddBonusMoneyResult();

        // 値が増加し、さらに上限値に達しなければ増加する
        if (desc.AddVolume > 0 && _battleEnv.GetBonusMoney().CanAddBonusMoney())
        {
            _serverCommandPutter.AddBonusMoney(desc.AddVolume);
            result.IsAddVolumeSucceeded = true;
        }

        if ((byte)desc.DoubleUpCause < 2)
        {
            _serverCommandPutter.SetMoneyDblUp(desc.DoubleUpCause);
        }

        return result;
    }

    #endregion

    #region WazaEffect

    public FromEventPlayWazaEffectResult ExecuteFromEventPlayWazaEffect(FromEventPlayWazaEffectDescription desc)
    {
        FromEventPlayWazaEffectResult result = new FromEventPlayWazaEffectResult();

        WazaTarget wazaTarget = WazaDataSystem.GetWazaTarget(desc.Waza);
        _serverCommandPutter.ActWazaEffect(desc.AtkPos, desc.DefPos, desc.Waza, desc.WazaType, desc.TurnType, desc.PluralHitIndex, desc.IsSyncEffect, false, wazaTarget);

        return result;
    }

    #endregion

    #region アップデートワザ

    public FromEventUpdateWazaResult ExecuteFromEventUpdateWaza(FromEventUpdateWazaDescription desc)
    {
        FromEventUpdateWazaResult result = new FromEventUpdateWazaResult();

        _serverCommandPutter.UpdateWazaNo(desc.PokeID, desc.WazaIdx, desc.Waza, desc.PpMax, (byte)(desc.IsPermanent ? 1 : 0));

        return result;
    }

    #endregion

    #region 体重設定

    public FromEventSetWeightResult ExecuteFromEventSetWeight(FromEventSetWeightDescription desc)
    {
        FromEventSetWeightResult result = new FromEventSetWeightResult();

        _serverCommandPutter.SetWeight(desc.PokeID, desc.Weight);
        _serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);

        return result;
    }

    #endregion

    #region 能力値設定

    public FromEventSetPowerResult ExecuteFromEventSetPower(FromEventSetPowerDescription desc)
    {
        FromEventSetPowerResult result = new FromEventSetPowerResult();
        result.IsSucceeded = false;

        if (GetPosPoke().IsExist(desc.PokeID))
        {
            if (desc.IsAttackEnable)
            {
                _serverCommandPutter.SetBaseStatus(desc.PokeID, ValueID.Attack, desc.Attack);
            }
            if (desc.IsDefenceEnable)
            {
                _serverCommandPutter.SetBaseStatus(desc.PokeID, ValueID.Defence, desc.Defence);
            }
            if (desc.IsSpAttackEnable)
            {
                _serverCommandPutter.SetBaseStatus(desc.PokeID, ValueID.SpAttack, desc.SpAttack);
            }
            if (desc.IsSpDefenceEnable)
            {
                _serverCommandPutter.SetBaseStatus(desc.PokeID, ValueID.SpDefence, desc.SpDefence);
            }
            if (desc.IsAgilityEnable)
            {
                _serverCommandPutter.SetBaseStatus(desc.PokeID, ValueID.Agility, desc.Agility);
            }

            _serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);

            result.IsSucceeded = true;
        }

        return result;
    }

    #endregion

    #region Shrink

    public FromEventShrinkResult ExecuteFromEventShrink(FromEventShrinkDescription desc)
    {
        FromEventShrinkResult result = new FromEventShrinkResult();

        BattleUnit pokeParam = GetPokeParam(desc.PokeID);
        if (pokeParam != null)
        {
            result.IsSucceeded = Shrink_Execute(pokeParam, desc.Percentage);
        }

        return result;
    }

    #endregion

    #region へんしん

    public FromEventHensinResult ExecuteFromEventHensin(FromEventHensinDescription desc)
    {
        FromEventHensinResult result = new FromEventHensinResult();

        result.IsSucceeded = false;

        BattleUnit userPokeParam = GetPokeParam(desc.UserPokeID);
        BattleUnit targetPokeParam = GetPokeParam(desc.TargetPokeID);
        if (userPokeParam == null || targetPokeParam == null)
        {
            return result;
        }

        //残影のポケモンもしくは変身できないポケモンをへんしんはできない。
        if (userPokeParam.IsFakeEnable() || targetPokeParam.IsFakeEnable())
        {
            return result;
        }

        if (userPokeParam.IsWazaHide())
        {
            return result;
        }

        TokuseiNo tokuseiNoPre = userPokeParam.GetTokuseiNo();
        if (userPokeParam.HENSIN_CheckEnable(targetPokeParam))
        {
            _eventLauncher.Event_ChangePokeBefore(userPokeParam);
            if (desc.IsDisplayTokuseiWindow)
                _serverCommandPutter.TokWinIn(userPokeParam);
            _serverCommandPutter.OpHensin(userPokeParam.GetID(), targetPokeParam.GetID());

            uint userPokeID = userPokeParam.GetID();
            uint targetPokeID = targetPokeParam.GetID();
            _serverCommandPutter.RemoveForceAllWazaHandler(userPokeID);
            _serverCommandPutter.RemoveTokuseiHandler(userPokeID);
            SectionUtil.AddTokuseiHandler(_serverCommandPutter, _eventLauncher, userPokeParam);
            _serverCommandPutter.ActHensin(userPokeID, targetPokeID);
            _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);
            if (desc.IsDisplayTokuseiWindow)
                _serverCommandPutter.TokWinOut(userPokeParam);

            TokuseiNo tokuseiNoNow = userPokeParam.GetEffectiveTokuseiNo();
            if (tokuseiNoPre != tokuseiNoNow)
            {
                AfterTokuseiChanged_Event_Execute(userPokeParam);
                AfterTokuseiChanged_Item_Execute(userPokeParam, tokuseiNoPre, tokuseiNoNow);
            }

            result.IsSucceeded = true;
        }

        return result;
    }

    #endregion

    #region ゾロアークの幻影を解除

    public FromEventBreakIllusionResult ExecuteFromEventBreakIllusion(FromEventBreakIllusionDescription desc)
    {
        FromEventBreakIllusionResult result = new FromEventBreakIllusionResult();

        result.IsSucceeded = false;

        if (!_battleEnv.GetPosPoke().IsExist(desc.TargetPokeID))
        {
            return result;
        }

        BattleUnit pokeParam = GetPokeParam(desc.TargetPokeID);
        if (pokeParam == null)
        {
            return result;
        }

        //変型してるかが問題で使用者の生死は問題ではないみたいね
        if (!pokeParam.IsFakeEnable())
        {
            return result;
        }

        _serverCommandPutter.FakeDisable(desc.TargetPokeID);
        _serverCommandPutter.PublishClientInformationAppearedDaldedor(pokeParam);
        _serverCommandPutter.ActFakeDisable(desc.TargetPokeID);

        if (desc.SuccessMessage.IsEnable())
        {
            _serverCommandPutter.Message(desc.TargetPokeID, desc.SuccessMessage);
        }
        else
        {
            //メッセージが指定されていなければデフォルトメッセージを表示する
            _serverCommandPutter.MessageSet(pokeParam.GetID(), BattleMessageId.IllusionBreak, (int)pokeParam.GetID());
        }

        result.IsSucceeded = true;
        return result;
    }

    #endregion

    #region ためて解除

    public FromEventTameHideCancelResult ExecuteFromEventTameHideCancel(FromEventTameHideCancelDescription desc)
    {
        FromEventTameHideCancelResult result = new FromEventTameHideCancelResult();

        result.IsSucceeded = false;

        BattleUnit pokeParam = GetPokeParam(desc.TargetPokeID);
        if (pokeParam == null)
        {
            return result;
        }

        if (pokeParam.IsDead())
        {
            return result;
        }

        if (TameHideCancel_Execute(pokeParam, desc.Flag, false))
        {
            _serverCommandPutter.Message(desc.AtkPokeID, desc.SuccessMessage);
            result.IsSucceeded = true;
        }

        return result;
    }

    #endregion

    #region そらをとぶ開始

    public FromEventFreeFallStartResult ExecuteFromEventFreeFallStart(FromEventFreeFallStartDescription desc)
    {
        FromEventFreeFallStartResult result = new FromEventFreeFallStartResult();

        result.IsSucceeded = false;
        result.IsFailMessageDisplayed = false;

        BattleUnit attacker = GetPokeParam(desc.AttackerID);
        BattleUnit target = GetPokeParam(desc.TargetID);
        if (attacker == null || target == null)
        {
            return result;
        }

        if (target.IsDead() || target.MIGAWARI_IsExist())
        {
            return result;
        }

        if (target.IsWazaHide())
        {
            return result;
        }

        if (FreeFallStart_GetWeight(target) >= 2000)
        {
            _serverCommandPutter.MessageSet(desc.AttackerID, target, BattleMessageId.FreeFallFail);
            result.IsFailMessageDisplayed = true;
            return result;
        }

        if (target.TURNFLAG_Get(TurnFlag.Mamoru))
        {
            //守られなどの守護ワザに成功した時の処理をそらをとばれた側で行う
            MamoruSuccess_Execute(attacker, target, desc.WazaParam);
            result.IsFailMessageDisplayed = true;
            return result;
        }
        if (FreeFallStart_CheckGuard(attacker, target, desc.WazaParam))
        {
            result.IsFailMessageDisplayed = true;
            return result;
        }

        uint targetID = target.GetID();
        _serverCommandPutter.SetContFlag(attacker, ContFlag.SoraWoTobu);
        _serverCommandPutter.SetContFlag(target, ContFlag.SoraWoTobu);
        _serverCommandPutter.SetBppCounter(attacker, Counter.FreeFall, (byte)targetID);
        FreeFallStart_SetSick(attacker, target);

        result.IsSucceeded = true;
        return result;
    }

    private uint FreeFallStart_GetWeight(BattleUnit target)
    {
        Fx32 weightRatio = _eventLauncher.Event_GetWeightRatio(target);
        uint weight = target.GetWeight();
        weight = BattleMath.MulRatio(weight, weightRatio);
        if (weight < 1)
        {
            weight = 1;
        }
        return weight;
    }

    private void MamoruSuccess_Execute(BattleUnit attacker, BattleUnit target, WazaParam? wazaParam)
    {
        //守られなどの守護ワザに成功した時の処理をそらをとばれた側で行う
        _serverCommandPutter.EffectByPos(target, BattleEffectNo.Guard);
        _serverCommandPutter.MessageSet(attacker.GetID(), BattleMessageId.Mamoru, (int)target.GetID());
        if (wazaParam != null)
        {
            _eventLauncher.Event_MamoruSuccess(attacker, target, wazaParam.Value);
        }
    }

    private bool FreeFallStart_CheckGuard(BattleUnit attacker, BattleUnit target, WazaParam? wazaParam)
    {
        if (wazaParam == null)
        {
            return false;
        }
        StrParam message = new StrParam();
        bool result = _eventLauncher.Event_Check_FreeFallStart_Guard(attacker, target, wazaParam.Value, message);
        if (result)
        {
            _serverCommandPutter.Message(attacker.GetID(), message);
        }
        return result;
    }

    private void FreeFallStart_SetSick(BattleUnit attacker, BattleUnit target)
    {
        AddSick_Core_Execute(attacker, target, WazaSick.FreeFall, SickCont.MakePoke(attacker.GetID(), attacker.GetID()), true, false, null, false);
    }

    #endregion

    #region そらをとぶ解除

    public FreeFallReleaseResult ExecuteFreeFallRelease(FreeFallReleaseDescription desc)
    {
        FreeFallReleaseResult result = new FreeFallReleaseResult();

        if (desc.Attacker != null)
        {
            FreeFall_Release_Execute(desc.Attacker, desc.CanAppearSelf, desc.CanAppearTarget);
        }

        return result;
    }

    #endregion

    #region そらをとぶ相手を出現させる

    public AppearFreeFallTargetResult ExecuteAppearFreeFallTarget(AppearFreeFallTargetDescription desc)
    {
        AppearFreeFallTargetResult result = new AppearFreeFallTargetResult();

        if (_battleEnv.GetPosPoke().IsExist(desc.TargetPokeID))
        {
            BattleUnit target = GetPokeParam(desc.TargetPokeID);
            if (target != null)
            {
                _serverCommandPutter.ActTameWazaHide(desc.TargetPokeID, false);
                _serverCommandPutter.MessageSet(target.GetID(), target, BattleMessageId.FreeFallEnd);
            }
        }

        return result;
    }

    #endregion

    #region 素早さ計算

    public FromEventCalcAgilityResult ExecuteFromEventCalcAgility(FromEventCalcAgilityDescription desc)
    {
        FromEventCalcAgilityResult result = new FromEventCalcAgilityResult();

        if (desc.Unit != null)
        {
            result.Agility = _eventLauncher.Event_CalcAgility(desc.Unit, desc.IsTrickRoomApply);
        }

        return result;
    }

    #endregion

    #region そくどの順位を求める

    public FromEventCalcAgilityOrderResult ExecuteFromEventCalcAgilityOrder(FromEventCalcAgilityOrderDescription desc)
    {
        FromEventCalcAgilityOrderResult result = new FromEventCalcAgilityOrderResult();

        result.Order = 0;

        // NOTE: まずはないと思うけど、指定した時点でNullならNullの値として返す
        if (desc.Target == null)
        {
            return result;
        }

        //前提条件を作る
        ushort value = _eventLauncher.Event_CalcAgility(desc.Target, desc.IsTrickRoomApply);
        uint targetId = desc.Target.GetID();

        FrontPokeAccessor accessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());

        // 順位を取得する
        while (accessor.GetNext(out BattleUnit poke))
        {
            // Nullはスキップ
            if (poke == null)
            {
                continue;
            }

            // 対象と同一ポケモンはスキップ
            if (poke.GetID() == targetId)
            {
                continue;
            }

            ushort pokeValue = _eventLauncher.Event_CalcAgility(poke, desc.IsTrickRoomApply);

            if (value < pokeValue)
            {
                // My speed is less that the next Daldedor's, so the position is lower
                result.Order += 1;
            }
        }

        return result;
    }

    #endregion

    #region ふゆうしているか判定する

    public CheckFloatingResult ExecuteCheckFloating(CheckFloatingDescription desc)
    {
        CheckFloatingResult result = new CheckFloatingResult();

        result.IsFloating = false;

        // 重力が働いていたら浮いていない
        if (_battleEnv.GetFieldStatus().CheckEffect(FieldEffectType.Gravity))
        {
            return result;
        }

        if (desc.Target != null)
        {
            result.IsFloating = _eventLauncher.Event_CheckFloating(desc.Target, desc.IsIncludeHikouType);
        }

        return result;
    }

    #endregion

    #endregion
    
    #region Battle Actions

    #region Processors

    internal InterruptCode Root_ProcessActions_Execute(ClientInstructions clientInstructions)
    {
        _sharedData.GetInterruptAccessor().Clear();

        GetServerCommandQueue().Initialize();

        //ターン開始処理が済んでいなければここで初期化をする
        if (!_sharedData.GetTurnFlag(SectionTurnFlag.TurnStartProcessDone))
        {
            _sharedData.SetTurnFlag(SectionTurnFlag.TurnStartProcessDone);

            TurnStart_Execute();

            GetDaldedorActionContainer().Clear();

            StoreActions_Execute(GetDaldedorActionContainer(), clientInstructions);
            SortActionOrder_Execute(GetDaldedorActionContainer());

            SetSpActPriority_Execute(GetDaldedorActionContainer());
            SortActionOrder_Execute(GetDaldedorActionContainer());
        }

        ProcessUnfinishedAction_Execute(GetDaldedorActionContainer());//未処理の行動を実施する

        if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
        {
            TurnCheck_Execute();
        }

        if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
        {
            CoverCheck_Execute();
        }

        if (SectionUtil.CheckTurnEnd(_sharedData.GetInterruptAccessor().GetRequest()))
        {
            _sharedData.GetInterruptAccessor().Request(TurnEnd_Execute());
        }
        return _sharedData.GetInterruptAccessor().GetRequest();
    }

    internal InterruptCode Root_Cover_Execute(ClientInstructions clientInstructions)
    {
        _sharedData.GetInterruptAccessor().Clear();

        GetServerCommandQueue().Initialize();
        this.GetPokeChangeRequest().Clear();
        this._eventLauncher.Sys.EventVarCheckStackCleared();

        GetDaldedorActionContainer().Clear();

        StoreActions_Execute(GetDaldedorActionContainer(), clientInstructions);

        SortActionOrder_Execute(GetDaldedorActionContainer());

        ProcessCoverAction_Execute();
        if (SectionUtil.CheckTurnEnd(_sharedData.GetInterruptAccessor().GetRequest()))
        {
            _sharedData.GetInterruptAccessor().Request(TurnEnd_Execute());
        }
        return _sharedData.GetInterruptAccessor().GetRequest();
    }

    internal bool Root_Escape_Execute()
    {
        _sharedData.GetInterruptAccessor().Request(InterruptCode.QuitEscape);

        byte clientID = _mainModule.GetPlayerClientID();
        BattleUnit escapeUnit = GetUnitParam(clientID, 0);
        if (escapeUnit == null)
        { return false; }

        bool escapeSucceeded = Escape_Execute(escapeUnit);
        if (escapeSucceeded)
        {
            TurnEnd_Execute();
        }
        return escapeSucceeded;
    }


    #endregion

    #endregion
}
