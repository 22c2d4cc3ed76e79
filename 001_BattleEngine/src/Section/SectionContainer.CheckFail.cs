/*
 * Decides whether a unit's chosen move fails before it runs, and plays out each failure.
 * CheckFail_1st_CheckFail runs a fixed series of status, disobedience, PP, field and event checks
 * and returns the first MoveFailCause that applies. The 2nd and 3rd checks ask the event launcher
 * again once targets are known. Every failure goes through WazaExec_Failed_Execute, which either
 * resolves confusion self-damage or puts the fail messages and effects, then fires the fail event.
 * Other helpers clear charge and hide states, react to powder, and prepare delayed and combined
 * moves by queuing commands on the shared putters.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Section類が存在しているもの。
/// </summary>
public partial class SectionContainer : ISectionExecutor
{
    /// <summary>
    /// FailCauseに対応する技失敗処理
    /// </summary>
    private void WazaExec_Failed_Execute(BattleUnit attacker, WazaNo waza, MoveFailCause failCause)
    {
        // Confusion is the only cause that skips the generic fail message; every other cause,
        // including ones raised by event handlers, goes to WazaExec_Failed_PutWazaFail.
        switch (failCause)
        {
            case MoveFailCause.Confusion:
            {
                // The attacker hits itself first, so the faint check that follows sees the HP left
                // after that damage.
                ConfDamage_Execute(attacker);

                // Showdown is checked only when the attacker fainted from its own confusion
                // damage.
                if (CheckPokeDead_Execute(attacker, null, true))
                {
                    if (CheckShowdown())
                    {
                        // 相手ポケ全滅
                        if (CheckSkipBattleAfterShowdown())
                        {
                            // Returning here skips Event_CheckWazaExeFail, so handlers get no fail
                            // event once the battle is being skipped after a showdown.
                            return;
                        }
                    }
                }
                break;
            }
            default:
            {
                WazaExec_Failed_PutWazaFail(attacker, waza, failCause);
                break;
            }
        }

        // Runs after the failure has been shown or resolved, for every cause except the showdown
        // early return above.
        _eventLauncher.Event_CheckWazaExeFail(attacker, waza, failCause);
    }

    /// <summary>
    /// 技失敗コマンド
    /// </summary>
    private void WazaExec_Failed_PutWazaFail(BattleUnit attacker, WazaNo waza, MoveFailCause failCause)
    {
        var fail_cause = failCause;

        // For these four causes the move itself is announced first (attacker and move, no target
        // position), so the fail message that follows reads as a reply to a named move.
        switch (fail_cause)
        {
            case MoveFailCause.PpZero:
            case MoveFailCause.MoveLock:
            case MoveFailCause.SkyBattle:
            case MoveFailCause.UnexpectedError:
            {
                // Both objects come from the shared action data and are filled in place, so
                // anything else reading WazaMessageParam later in the action sees these values.
                var wazaMessageParam = GetActionSharedData().WazaMessageParam;
                var param = GetActionSharedData().WazaEffectParams;

                wazaMessageParam.AttackerPokeID = attacker.GetID();
                wazaMessageParam.Waza = waza;
                wazaMessageParam.TargetPos = PokePosition.Null;

                wazaMessageParam.NeedMsgDisplay = true;
                _wazaCommandPutter.PutMessage(wazaMessageParam, param);
                break;
            }
            default:
            {
                break;
            }
        }

        // Every cause that reaches here gets this fail message; the second switch only adds a
        // status effect for some causes.
        _serverCommandPutter.MessageWazaExecuteFailed(attacker, waza, failCause);

        // Causes not listed here, such as Flinch or Taunt, add no effect after the message.
        switch (fail_cause)
        {
            case MoveFailCause.Sleep:
            {
                var pm = attacker;
                _serverCommandPutter.EffectByPos(pm, (ushort)ServerWazaEffectType.CureNemuri);
                break;
            }
            case MoveFailCause.Paralysis:
            {
                var pm = attacker;
                _serverCommandPutter.EffectByPos(pm, (ushort)ServerWazaEffectType.Shibire);
                break;
            }
            case MoveFailCause.Freeze:
            {
                // 状態異常「氷結」で技が出せないとき
                var pm = attacker;
                _serverCommandPutter.EffectByPos(pm, (ushort)ServerWazaEffectType.Koori);
                break;
            }
            case MoveFailCause.DisobeyGoSleep:
            {
                var pm = attacker;
                // The sleep status is built with the battle calculator's default settings for this
                // unit before it is added.
                var sick = _mainModule.GetBattleCalc().MakeDefaultPokeSickCont(PokeSick.Sleep, attacker);
                // Turns off the hidden charge state before the unit falls asleep, so it is not
                // left hidden while asleep.
                _serverCommandPutter.ActTameWazaHide(attacker.GetID(), false);

                _serverCommandPutter.AddSick(attacker, WazaSick.Sleep, sick);
                _serverCommandPutter.EffectByPos(pm, (ushort)ServerWazaEffectType.CureNemuri);
                break;
            }
        }
    }

    /// <summary>
    /// 技が効かなかったとき
    /// </summary>
    private void WazaExec_NotEffective_Execute(uint pokeID, WazaNo wazaID, ActionDesc actionDesc)
    {
        // 技効果終了(技が効かない場合)
        _eventLauncher.Event_WazaExeEnd_Common((byte)pokeID, wazaID, actionDesc, EventID.WazaExecuteNoEffect);
    }

    /// <summary>
    /// ターゲットが全て除外されているかチェック
    /// </summary>
    /// <returns>true なら全ターゲットが除外され、かつ失敗のキャンセルもされなかった</returns>
    private bool CheckAllTargetRemoved_Execute(BattleUnit attacker, WazaParam wazaParam, PokeSet targets)
    {
        // Fails only when every target was removed and no event handler cancels the failure; a
        // partly removed set never fails here.
        if (targets.IsRemovedAll())
        {
            if (!_eventLauncher.Event_IsRemoveAllFailCancel(attacker, wazaParam))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// タメ関係をクリア。
    /// </summary>
    private void TameLockClear_Execute(BattleUnit unit)
    {
        // Clears the charge lock before the hide flags; the lock clear also sets the TameHideOff
        // turn flag.
        TameLockClear_ClearTameLock(unit);
        TameLockClear_ClearHide(unit);
    }

    /// <summary>
    /// タメロックをクリア
    /// </summary>
    private void TameLockClear_ClearTameLock(BattleUnit unit)
    {
        // Does nothing unless ChargeLock is present, so calling it on a unit that is not charging
        // is harmless.
        if (unit.CheckSick(WazaSick.ChargeLock))
        {
            TameLockClear_CureSick(unit, WazaSick.ChargeLock);
            unit.TURNFLAG_Set(TurnFlag.TameHideOff);
        }
    }

    /// <summary>
    /// 引数で指定した unit から 引数 sick で指定した状態異常を治療する。
    /// </summary>
    private void TameLockClear_CureSick(BattleUnit unit, WazaSick sick)
    {
        // Targets only the unit itself and turns off the standard cure message, so clearing the
        // lock is silent.
        var sickslot = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)sick,
            TargetPokeCount = 1,
            IsStandardMessageDisable = true
        };
        sickslot.TargetPokeID[0] = unit.GetID();

        ExecuteCureSick(sickslot);
    }

    /// <summary>
    /// 隠れ状態クリア
    /// </summary>
    private void TameLockClear_ClearHide(BattleUnit unit)
    {
        // Asks again after each reset rather than walking a list; the loop ends only once
        // CONTFLAG_CheckWazaHide returns ContFlag.Max, so each ResetContFlag call must clear the
        // flag it was given.
        for (var flag = unit.CONTFLAG_CheckWazaHide(); flag != ContFlag.Max; flag = unit.CONTFLAG_CheckWazaHide())
        {
            _serverCommandPutter.ResetContFlag(unit, flag);
        }
    }

    /// <summary>
    /// 実行チェック(1st)
    /// </summary>
    private bool CheckFail_1st_Execute(BattleUnit attacker, WazaParam wazaParam, bool isWazaLock, ActionDesc actionDesc)
    {
        // Returns true when the move fails; the failure is already shown and the fail event
        // already fired before the caller sees it.
        var mf = CheckFail_1st_CheckFail(attacker, wazaParam, isWazaLock, actionDesc);
        if (mf != MoveFailCause.None)
        {
            CheckFail_1st_WazaExecFailed(attacker, wazaParam, mf);
            return true;
        }
        else
        {
            // Even on success this may still put sleep or thaw output, because some checks let a
            // sleeping or frozen unit act.
            CheckFail_1st_WazaExecSucceeded(attacker, wazaParam);
            return false;
        }
    }

    /// <summary>
    /// 実行チェック(1st) - チェック処理
    /// </summary>
    private MoveFailCause CheckFail_1st_CheckFail(BattleUnit attacker, WazaParam wazaParam, bool isWazaLock, ActionDesc actionDesc)
    {
        // 眠り治療
        CheckFail_1st_CureNemuriCheck(attacker);

        // 眠りチェック
        if (attacker.GetPokeSick() == PokeSick.Sleep)
        {
            // An event handler can let a sleeping unit act anyway; in that case the check moves on
            // and CheckFail_1st_WazaExecSucceeded later shows the sleep effect.
            if (!_eventLauncher.Event_ExeFailThrew(attacker, wazaParam.WazaId, MoveFailCause.Sleep))
            {
                return MoveFailCause.Sleep;
            }
        }

        // 凍り治療・解凍技
        bool isMelt = CheckFail_1st_CureKooriCheck(attacker, wazaParam.WazaId);

        // こおりチェック
        if (attacker.GetPokeSick() == PokeSick.Freeze && !isMelt)
        {
            // isMelt is true only for a move able to thaw its user; a random thaw has already
            // cured the status, so GetPokeSick no longer reports Freeze in that case.
            return MoveFailCause.Freeze;
        }

        // いうことをきかないチェック
        var wazaSabotage = CheckFail_1st_CheckSabotageType(attacker);
        // Disobedience is decided before PP and every lock check, so a disobeying unit fails with
        // Disobey or DisobeyGoSleep even when its move would also be locked. A Confuse result is
        // not returned here but is handled later by CheckFail_1st_KonranCheck.
        if (wazaSabotage == DisobeyType.DoNothing)
        {
            return MoveFailCause.Disobey;
        }
        else if (wazaSabotage == DisobeyType.GoSleep)
        {
            return MoveFailCause.DisobeyGoSleep;
        }

        // PP がゼロなら失敗する
        if (!isWazaLock && !actionDesc.IsOdorikoReaction)
        {
            // The slot search looks up OrgWazaNo, not WazaId, so the PP checked is that of the
            // slot the unit chose; when no slot matches, the PP check is skipped.
            const byte notFoundIndex = 4;
            byte index = attacker.WAZA_SearchIdx(wazaParam.OrgWazaNo);
            if (index != notFoundIndex && attacker.WAZA_GetPP(index) == 0)
            {
                return MoveFailCause.PpZero;
            }
        }

        // Invalid moves are reported as Other, not UnexpectedError.
        if (WazaDataSystem.CheckInvalidWaza(wazaParam.WazaId))
        {
            return MoveFailCause.Other;
        }

        if (CheckSkyBattleFailWaza(wazaParam.WazaId))
        {
            return MoveFailCause.SkyBattle;
        }

        // 各種 チェック(実行前にキャンセル可能なもの)
        var eft = _eventLauncher.Event_CheckWazaExecute(attacker,
            wazaParam.WazaId,
            EventID.WazaExecuteCheck1st,
            wazaParam,
            null);
        // The first cause any handler reports wins, and it is returned before flinch, disable and
        // the lock checks.
        if (eft.HasValue())
        {
            return eft;
        }

        {
            // きあいパンチ のひるみ効果。
            if (attacker.TURNFLAG_Get(TurnFlag.KiaiShrink))
            {
                // The KiaiShrink flag fails only Kiaipanti; with any other move the checks go on
                // to the plain Shrink flag.
                if (wazaParam.WazaId == WazaNo.Kiaipanti)
                {
                    return MoveFailCause.FocusFlinch;
                }
            }

            // ひるみ効果。
            if (attacker.TURNFLAG_Get(TurnFlag.Shrink))
            {
                return MoveFailCause.Flinch;
            }

            // かなしばり チェック
            if (attacker.CheckSick(WazaSick.Disable))
            {
                // Waruagaki is never blocked by Disable. For any other move, the sick cont's Param
                // holds the disabled move number, and the move fails only when it matches.
                if (wazaParam.WazaId != WazaNo.Waruagaki)
                {
                    if (attacker.GetSickCont(WazaSick.Disable).Param == (ushort)wazaParam.WazaId)
                    {
                        return MoveFailCause.Disable;
                    }
                }
            }

            // かいふくふうじ チェック
            if (attacker.CheckSick(WazaSick.HealBlock))
            {
                if (WazaDataSystem.IsKaihukuHuuziEnable(wazaParam.WazaId))
                {
                    return MoveFailCause.HealBlock;
                }
            }

            // 音技封じ
            if (attacker.CheckSick(WazaSick.SoundBlock))
            {
                if (WazaDataSystem.IsSound(wazaParam.WazaId))
                {
                    return MoveFailCause.ThroatChop;
                }
            }

            // じゅうりょく状態の判定
            if (GetFieldStatus().CheckEffect(FieldEffectType.Gravity))
            {
                // Only moves that WazaDataSystem marks as failing under gravity are blocked;
                // others pass.
                if (WazaDataSystem.IsFailByZyuuryoku(wazaParam.WazaId))
                {
                    return MoveFailCause.Gravity;
                }
            }

            // 以下はがんばるには適用しない
            if (wazaParam.WazaId != WazaNo.Waruagaki)
            {
                // アンコール技不可チェック
                if (attacker.CheckSick(WazaSick.Encore))
                {
                    // The encore sick cont's Param holds the move the unit must repeat. When that
                    // move is Waruagaki, no restriction applies.
                    var encwazano = (WazaNo)attacker.GetSickCont(WazaSick.Encore).Param;
                    if (encwazano != WazaNo.Waruagaki)
                    {
                        if (encwazano != wazaParam.WazaId)
                        {
                            // Encore, MoveLock and choice lock all report the same MoveLock cause,
                            // so PutWazaFail treats them alike and announces the move first.
                            return MoveFailCause.MoveLock;
                        }
                    }
                }

                // ワザロック
                if (attacker.CheckSick(WazaSick.MoveLock))
                {
                    // Under MoveLock, only the move used previously may be chosen; any other move
                    // fails.
                    if (attacker.GetPrevWazaID() != wazaParam.WazaId)
                    {
                        return MoveFailCause.MoveLock;
                    }
                }

                // こだわりロック
                if (CheckFail_1st_IsWazaFailByKodawariLock(attacker, wazaParam.WazaId))
                {
                    return MoveFailCause.MoveLock;
                }

                // ちょうはつ 
                if (attacker.CheckSick(WazaSick.Taunt))
                {
                    // Taunt blocks only moves that WazaDataSystem does not mark as damaging.
                    if (!WazaDataSystem.IsDamage(wazaParam.WazaId))
                    {
                        return MoveFailCause.Taunt;
                    }
                }

                // The field-wide Imprison effect is checked first; CheckFuin then decides for this
                // attacker and move.
                if (GetFieldStatus().CheckEffect(FieldEffectType.Imprison))
                {
                    // ふういん 
                    if (GetFieldStatus().CheckFuin(attacker.GetID(), wazaParam.WazaId))
                    {
                        return MoveFailCause.TormentOrImprison;
                    }
                }
            }
        }

        // Confusion, paralysis and infatuation come last, so a move already stopped by an earlier
        // check never triggers the confusion or infatuation animation or its roll.
        if (CheckFail_1st_KonranCheck(attacker, wazaSabotage))
        {
            // こんらん。
            return MoveFailCause.Confusion;
        }

        if (attacker.GetPokeSick() == PokeSick.Paralysis)
        {
            // A paralysed unit that passes this IsOccurPer(25) roll still goes on to the
            // infatuation check.
            if (IsOccurPer(25))
            {
                return MoveFailCause.Paralysis;
            }
        }

        if (CheckFail_1st_MeromeroCheck(attacker))
        {
            return MoveFailCause.Infatuation;
        }

        return MoveFailCause.None;
    }

    /// <summary>
    /// Runs before the sleep check, so a unit that wakes up this turn reaches the sleep check no
    /// longer asleep and can act.
    /// </summary>
    private void CheckFail_1st_CureNemuriCheck(BattleUnit attacker)
    {
        // 眠っているなら
        var pokeSick = attacker.GetPokeSick();
        if (pokeSick == PokeSick.Sleep)
        {
            if (attacker.CheckNemuriWakeUp())
            {
                // 確定で治療を行なう。
                CheckFail_1st_CureSick_NEMURI(attacker);
            }
        }
    }

    /// <summary>
    /// Returns whether the move itself can thaw the user, not whether a random thaw happened.
    /// Example: a frozen unit using a thawing move whose melt is not forced to fail returns true
    /// without rolling, and the cure with its move-specific message happens later in
    /// CheckFail_1st_WazaExecSucceeded.
    /// </summary>
    private bool CheckFail_1st_CureKooriCheck(BattleUnit attacker, WazaNo waza)
    {
        bool isMelt = false;
        bool isMeltFrozenPoke = false;

        var pokeSick = attacker.GetPokeSick();
        if (pokeSick == PokeSick.Freeze)
        {
            // →解凍技による解凍が失敗しないかどうか
            if (!_eventLauncher.Event_IsWazaMeltMustFail(attacker, waza))
            {
                if (WazaDataSystem.CanMeltFrozen(waza))
                {
                    isMeltFrozenPoke = true;
                }
            }

            // The IsOccurPer(20) thaw roll happens only when the move cannot thaw its user, so a
            // thawing move never rolls.
            if (!isMeltFrozenPoke)
            {
                // 氷治療
                if (IsOccurPer(20))
                {
                    isMelt = true;
                }
            }
        }

        if (isMelt)
        {
            // Cures right away with the standard message, so the freeze check that follows in
            // CheckFail_1st_CheckFail sees the unit as thawed.
            CheckFail_1st_CureSick_KOORI(attacker);
        }

        return isMeltFrozenPoke;
    }

    /// <summary>
    /// Returns true only when the unit holds ChoiceLock, the move is not Waruagaki, neither
    /// MagicRoom nor Embargo is active, and the move differs from the locked one.
    /// </summary>
    private bool CheckFail_1st_IsWazaFailByKodawariLock(BattleUnit attacker, WazaNo waza)
    {
        // がんばる不可.
        if (waza == WazaNo.Waruagaki) return false;

        // 魔法ルーム状態
        if (GetFieldStatus().CheckEffect(FieldEffectType.MagicRoom)) return false;

        // さしおさえ状態
        if (attacker.CheckSick(WazaSick.Embargo)) return false;

        // こだわり状態でない
        if (!attacker.CheckSick(WazaSick.ChoiceLock)) return false;

        // こだわっている技である
        if (attacker.GetKodawariWazaID() == waza) return false;

        return true;
    }

    private DisobeyType CheckFail_1st_CheckSabotageType(BattleUnit unit)
    {
        // Most units skip the level roll entirely; see CheckFail_1st_IsSabotageEnable.
        if (!CheckFail_1st_IsSabotageEnable(unit)) return DisobeyType.None;

        return CheckFail_1st_CheckSabotageType_ByLevel(unit);
    }

    /// <summary>
    /// Disobedience applies only in competitor scenario mode, only to units of the player's client,
    /// and only to units for which IsMyPoke returns false.
    /// </summary>
    private bool CheckFail_1st_IsSabotageEnable(BattleUnit unit)
    {
        if (!_mainModule.IsCompetitorScenarioMode()) return false;

        var clientID = PokeIDtoClientID(unit.GetID());

        if (clientID != _mainModule.GetPlayerClientID()) return false;

        if (unit.IsMyPoke()) return false;

        return true;
    }

    /// <summary>
    /// ポケモンのレベルによって、行動が成功/なまけ/こんらん/再ねむりの確定をするサボり判定
    /// </summary>
    /// <returns>行動種類</returns>
    private DisobeyType CheckFail_1st_CheckSabotageType_ByLevel(BattleUnit unit)
    {
        var capture_level = unit.GetCaptureLevel();
        var max_control_level = CheckFail_1st_GetMaxControllableLevel(unit);

        // A unit whose level is at or below the controllable limit always obeys.
        if (capture_level <= max_control_level) return DisobeyType.None;

        // The first draw lets higher-level units still obey often. Example: capture level 60 and
        // limit 50 draw with GetRand(111), and any result below 50 obeys.
        var rnd = GetRand((uint)((uint)capture_level + (uint)max_control_level) + 1);
        if (rnd < max_control_level) return DisobeyType.None;

        // 眠っているときはなまける
        if (unit.CheckNemuri(NemuriCheckMode.OnlySick)) return DisobeyType.DoNothing;

        // 再ねむり判定
        rnd = GetRand(256);
        // The second draw uses the level gap as its window. Example: with a gap of 10, results
        // below 10 send the unit to sleep unless Event_CheckInemuriFail blocks it.
        if (rnd < (capture_level - max_control_level))
        {
            if (!_eventLauncher.Event_CheckInemuriFail(unit)) return DisobeyType.GoSleep;
        }

        // こんらん判定
        rnd -= ((uint)capture_level - (uint)max_control_level);
        if (rnd < (capture_level - max_control_level)) return DisobeyType.Confuse;

        // なまける
        return DisobeyType.DoNothing;
    }

    /// <summary>
    /// ポケが言うことをきくレベルの上限と、クライアントの手持ちポケ上限レベルのうち
    /// 大きい方を返す
    /// </summary>
    private byte CheckFail_1st_GetMaxControllableLevel(BattleUnit unit)
    {
        // Returns the larger of the unit's own limit and the client's follow level. Example: a
        // unit limit of 30 with a client value of 50 gives 50.
        var idClient = GetBattleEnvUtil().PokeIdToClientId(unit.GetID());
        var limitLvl = unit.GetMaxControllableLevel();
        var max_follow_poke_level = _mainModule.GetMaxFollowPokeLevel(idClient);

        if (max_follow_poke_level > limitLvl)
        {
            return max_follow_poke_level;
        }

        return limitLvl;
    }

    /// <summary>
    /// こんらんによる失敗判定
    /// </summary>
    private bool CheckFail_1st_KonranCheck(BattleUnit attacker, DisobeyType sabotageType)
    {
        // Disobedience confusion fails the move with a message alone; there is no roll, and the
        // unit is not given the Confusion status here.
        if (sabotageType == DisobeyType.Confuse)
        {
            _serverCommandPutter.MessageStd(attacker.GetID(),
                (ushort)StringParam_ID.CombatWazaMes_003,
                (int)attacker.GetID());
            return true;
        }

        if (attacker.CheckSick(WazaSick.Confusion))
        {
            // A unit that snaps out of confusion is cured with its special message and acts
            // normally this turn.
            if (attacker.CheckKonranWakeUp())
            {
                // 確定で治療を行なう。
                CheckFail_1st_CureSick_KONRAN(attacker);
                return false;
            }
            else
            {
                _serverCommandPutter.ConfusionAct(attacker);

                // The confusion animation plays before the IsOccurPer(33) roll, so it is shown
                // whether or not the move then fails.
                return IsOccurPer(33);
            }
        }

        return false;
    }

    private void CheckFail_1st_CureSick_KONRAN(BattleUnit unit)
    {
        var sickslot = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)WazaSick.Confusion,
            TargetPokeCount = 1,
            IsStandardMessageDisable = true
        };
        sickslot.TargetPokeID[0] = unit.GetID();
        // The standard cure message is turned off and replaced by this set message, with the
        // unit's ID as its argument.
        sickslot.SuccessSpMessage.Setup(BattleStringType.Set,
            (ushort)StringParam_ID.CombatWazaMes_118);
        sickslot.SuccessSpMessage.AddArg(unit.GetID());

        ExecuteCureSick(sickslot);
    }

    private void CheckFail_1st_CureSick_NEMURI(BattleUnit unit)
    {
        // Unlike the confusion and move-thaw cures, these two sleep and freeze cures keep the
        // standard cure message.
        var sickslot = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)WazaSick.Sleep,
            TargetPokeCount = 1,
            IsStandardMessageDisable = false
        };
        sickslot.TargetPokeID[0] = unit.GetID();
        ExecuteCureSick(sickslot);
    }

    private void CheckFail_1st_CureSick_KOORI(BattleUnit unit)
    {
        var sickslot = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)WazaSick.Freeze,
            TargetPokeCount = 1,
            IsStandardMessageDisable = false
        };
        sickslot.TargetPokeID[0] = unit.GetID();
        ExecuteCureSick(sickslot);
    }

    private void CheckFail_1st_CureSick_KOORI_ByWaza(BattleUnit unit, WazaNo waza)
    {
        var cureSickDesc = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)WazaSick.Freeze,
            TargetPokeCount = 1,
            IsStandardMessageDisable = true
        };
        cureSickDesc.TargetPokeID[0] = unit.GetID();
        // This set message names both the unit and the thawing move, in place of the standard
        // freeze cure message.
        cureSickDesc.SuccessSpMessage.Setup(BattleStringType.Set,
            (ushort)StringParam_ID.CombatWazaMes_577);
        cureSickDesc.SuccessSpMessage.AddArg(unit.GetID());
        cureSickDesc.SuccessSpMessage.AddArg((ushort)waza);
        ExecuteCureSick(cureSickDesc);
    }

    /// <summary>
    /// メロメロ判定
    /// </summary>
    private bool CheckFail_1st_MeromeroCheck(BattleUnit attacker)
    {
        if (attacker.CheckSick(WazaSick.Infatuation))
        {
            // The infatuation animation plays whenever the status is present, and then the move
            // fails on an IsOccurPer(50) roll.
            _serverCommandPutter.MeromeroAct(attacker);

            if (IsOccurPer(50))
            {
                return true;
            }
        }

        return false;
    }

    private void CheckFail_1st_WazaExecFailed(BattleUnit attacker,
                                              WazaParam wazaParam,
                                              MoveFailCause failCause)
    {
        WazaExec_Failed_Execute(attacker, wazaParam.WazaId, failCause);
    }

    private void CheckFail_1st_WazaExecSucceeded(BattleUnit attacker, WazaParam wazaParam)
    {
        // 寝ているとき
        var pokeSick = attacker.GetPokeSick();
        if (pokeSick == PokeSick.Sleep)
        {
            // Reached only when an event let a sleeping unit act. It shows the sleep message and
            // effect, but the move still goes ahead.
            _serverCommandPutter.MessageWazaExecuteFailed(attacker,
                wazaParam.WazaId,
                MoveFailCause.Sleep);
            _serverCommandPutter.EffectByPos(attacker,
                (ushort)ServerWazaEffectType.CureNemuri);
        }
        else if (pokeSick == PokeSick.Freeze)
        {
            // This is the deferred cure for a move that can thaw its user
            // (CheckFail_1st_CureKooriCheck returned true), and it gives the move-specific thaw
            // message.
            bool can_melt = WazaDataSystem.CanMeltFrozen(wazaParam.WazaId);
            if (can_melt)
            {
                CheckFail_1st_CureSick_KOORI_ByWaza(attacker, wazaParam.WazaId);
            }
        }
    }

    /// <summary>
    /// 実行チェック(2nd)
    /// </summary>
    private bool CheckFail_2nd_Execute(BattleUnit attacker, WazaParam wazaParam, PokeSet targets)
    {
        // がんばるは無視する
        if (wazaParam.WazaId == WazaNo.Waruagaki) return false;

        // 技実行前にキャンセル可能なもの( 2nd )
        var mf = _eventLauncher.Event_CheckWazaExecute(attacker,
            wazaParam.WazaId,
            EventID.WazaExecuteCheck2nd,
            wazaParam,
            targets);

        // A cause reported by a handler goes through the same failure path as the first check,
        // including the confusion branch if that is the cause returned.
        if (mf.HasValue())
        {
            WazaExec_Failed_Execute(attacker, wazaParam.WazaId, mf);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 実行チェック(3rd)
    /// </summary>
    private bool CheckFail_3rd_Execute(BattleUnit attacker, WazaParam wazaParam, PokeSet targets)
    {
        // がんばるは無視する
        if (wazaParam.WazaId == WazaNo.Waruagaki) return false;

        // 技実行前にキャンセル可能なもの( 3rd )
        var mf = _eventLauncher.Event_CheckWazaExecute(attacker,
            wazaParam.WazaId,
            EventID.WazaExecuteCheck3rd,
            wazaParam,
            targets);
        // Same pattern as the second check, but with the later EventID.WazaExecuteCheck3rd event.
        if (mf.HasValue())
        {
            WazaExec_Failed_Execute(attacker, wazaParam.WazaId, mf);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 粉塵状態反応
    /// </summary>
    /// <returns>true なら反応して攻撃を中止する</returns>
    private bool CheckFail_Funjin_Execute(BattleUnit attacker, WazaParam wazaParam)
    {
        // Reacts only when the unit has PowderEffect and the move's type is Fire, so the type
        // check uses wazaParam.WazaType and not the move's default type.
        if (attacker.CheckSick(WazaSick.PowderEffect) && wazaParam.WazaType == PokeType.Fire)
        {
            var hp = attacker.GetOriginalMaxHP();
            // Damage is taken from the original max HP through MulRatioInt with 25, then passed
            // through Roundup with 1.
            var damage = (uint)BattleMath.Roundup((int)BattleMath.MulRatioInt(hp, 25), 1);

            _serverCommandPutter.EffectByPos(attacker, (ushort)ServerWazaEffectType.Funjin);
            _serverCommandPutter.MessageStd(attacker.GetID(),
                (ushort)StringParam_ID.CombatWazaMes_434,
                (ushort)wazaParam.WazaId);

            // The effect and message are shown even when the damage is not allowed, and the move
            // is stopped either way.
            if (SimpleDamage_CheckEnable(attacker, damage, DamageCause.Other))
            {
                // 技を出したポケにダメージ
                var sickCont = attacker.GetSickCont(WazaSick.PowderEffect);
                // The damage is credited to the unit that applied the powder, taken from the sick
                // cont's CausePokeId.
                var byPokeID = sickCont.CausePokeId;
                SimpleDamage_Execute(attacker,
                    damage,
                    DamageCause.PowderMove,
                    byPokeID,
                    null,
                    false);
                CheckPokeDead_Execute(attacker, null, true);
            }

            // Returns true whenever the reaction fired, whether or not damage was dealt.
            return true;
        }

        return false;
    }

    private (bool IsExecute, bool Result) DelayWazaReady_Execute(BattleUnit attacker,
                                                                 WazaParam wazaParam,
                                                                 PokePosition targetPos)
    {
        // The event handler decides whether the move is delayed and whether it is set up, and it
        // may change targetPos through the ref parameter before the effect uses it.
        _eventLauncher.Event_CheckDelayWazaSet(attacker,
            ref targetPos,
            out bool isExecute,
            out bool result);

        if (isExecute)
        {
            var attackerPos = PokeIdToPokePos(attacker.GetID());

            // On success the preparation effect is put before Event_DecideDelayWaza runs. The
            // tuple is (true, true) on success, (true, false) after the fail message, and (false,
            // false) when the move is not delayed.
            if (result)
            {
                DelayWazaReady_PutWazaEffect(attackerPos, targetPos, wazaParam);
                _eventLauncher.Event_DecideDelayWaza(attacker);
                return (true, true);
            }
            else
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                return (true, false);
            }
        }

        return (false, false);
    }

    /// <summary>
    /// 遅延技の準備エフェクトを出す。
    /// </summary>
    private void DelayWazaReady_PutWazaEffect(PokePosition attackerPos,
                                              PokePosition targetPos,
                                              WazaParam wazaParam)
    {
        var effParam = GetActionSharedData().WazaEffectParams;

        effParam.EffectWazaNo = wazaParam.WazaId;
        effParam.AttackerPos = attackerPos;
        effParam.TargetPos = targetPos;
        // The effect index, hit index, G-shock flag and reserve position are fixed values for this
        // preparation effect.
        effParam.EffectIndex = 65534;                           // 出す予定のエフェクトのindex
        effParam.PluralHitIndex = 0;                            // 連続ヒットしない技のため0でもよい
        effParam.IsGShockOccur = false;                         // Gしょっく扱いにしない。
        var eff_reserve_pos = WazaEffectReservedPos.Invalid;    // 通常処理に任せるので、エフェクトを挿入したい位置は指定しない。
        _wazaCommandPutter.PutWazaEffect(wazaParam, effParam, eff_reserve_pos);
    }

    /// <summary>
    /// Returns true only when a partner's action was found and reserved, meaning the attacker now
    /// waits for its partner.
    /// </summary>
    private bool CombiWazaReady_Execute(BattleUnit attacker, WazaNo waza, PokePosition targetPos)
    {
        // 合体技ならば、ペアになる技の候補を探し、ペアを見つけたら、
        // ペアの行動を割り込みとして予約し、相棒を待つ。
        if (!CombiWazaReady_IsCombiWaza(waza)) return false;

        // 既に合体技の準備済みなら、skip.
        if (attacker.TURNFLAG_Get(TurnFlag.CombiWazaReady) || attacker.CombiWaza_IsSetParam()) return false;

        var attackerID = attacker.GetID();
        // The buffer holds two entries, and CombiWazaReady_GetCombiPossibleActions stops
        // collecting at two to match it.
        var actions = new PokeAction[2];
        uint actionNum = 0;

        CombiWazaReady_GetCombiPossibleActions(actions, ref actionNum, attackerID, waza, targetPos);
        if (actionNum == 0) return false;

        var action = CombiWazaReady_GetCombiPartnerAction(actions, actionNum);
        var battleUnit = action.Unit;
        byte partnerID = battleUnit.GetID();
        // The flag on the attacker and the param on the partner together mark the pair as set up
        // for this turn.
        attacker.TURNFLAG_Set(TurnFlag.CombiWazaReady);
        battleUnit.CombiWaza_SetParam(attackerID, waza);

        // The partner's action is reserved as an interrupt so it acts next; WazaNo.Null is passed
        // as the move number.
        _actionContainer.ReserveInterruptAction(partnerID, WazaNo.Null);
        _serverCommandPutter.MessageSet(attackerID,
            (ushort)StringParam_ID.CombatGenericMes_700,
            (int)attackerID,
            (int)partnerID);
        return true;
    }

    private static bool CombiWazaReady_IsCombiWaza(WazaNo waza)
    {
        // A linear scan of CombiWazaTable; a move listed more than once is still reported only
        // once.
        for (int i = 0; i < CombiWazaTable.Length; ++i)
        {
            if (CombiWazaTable[i] == waza) return true;
        }

        return false;
    }

    private void CombiWazaReady_GetCombiPossibleActions(PokeAction[] actionBuffer,
                                                        ref uint actionNum,
                                                        byte attackerID,
                                                        WazaNo waza,
                                                        PokePosition targetPos)
    {
        actionNum = 0;
        for (int i = 0; i < CombiWazaTable.Length; ++i)
        {
            // Skips the attacker's own move, so a partner must be using a different move from the
            // table.
            if (CombiWazaTable[i] == waza) continue;

            var action = _actionContainer.SearchForCombiWaza(GetBattleEnvUtil(),
                CombiWazaTable[i],
                attackerID,
                targetPos);
            if (action == null) continue;

            actionBuffer[actionNum] = action;
            // Stops after two matches, so table entries later than the second match are never
            // searched.
            if (2 <= ++actionNum) return;
        }
    }

    /// <summary>
    /// Picks the action with the lowest index in the action container, meaning the one due to act
    /// earliest. Example: indices 5 and 3 select the action at 3.
    /// </summary>
    private PokeAction CombiWazaReady_GetCombiPartnerAction(PokeAction[] actions, uint actionNum)
    {
        // 早い人を選ぶ
        var action = actions[0];
        byte minActIndex = _actionContainer.GetIndex(actions[0]);
        for (uint i = 1; i < actionNum; ++i)
        {
            byte index = _actionContainer.GetIndex(actions[i]);
            if (index < minActIndex)
            {
                minActIndex = index;
                action = actions[i];
            }
        }

        return action;
    }
}
