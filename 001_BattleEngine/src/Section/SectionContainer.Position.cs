/*
 * Applies event requests that add, remove or update an effect placed on a battle position. Adding
 * first works out the parameters for the effect's event handler, then creates the effect through
 * the command putter. It registers a position handler only if that creation succeeded. Removing
 * and updating look up the effect's current status and change it only when it exists. Removal
 * still queues the handler removal either way.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.ServerCommand;
using static BattleEngine.Section.WazaDataSystem;

namespace BattleEngine.Section;

public partial class SectionContainer
{
    // =========================================================================
    // 場のエフェクト（Position effect）
    // =========================================================================

    /// <summary>場のエフェクト追加</summary>
    /// <remarks>移植元: PosEffect_EventAdd</remarks>
    public FromEventPosEffectAddResult ExecuteFromEventPosEffectAdd(
        FromEventPosEffectAddDescription desc)
    {
        var result = new FromEventPosEffectAddResult();
        // IsAdded stays false whenever PosEffectAdd refuses the effect, and in that case no
        // handler is registered.
        result.IsAdded = false;

        // 追加時に呼ぶイベント要素IDと、渡すパラメータ・パラメータ数を決める
        int[] factorParam = new int[4];
        // There are four parameter slots, of which at most three get filled. factorParamNum tells
        // AddPosHandler how many are valid.
        byte factorParamNum = 0;
        // The parameters are computed before the effect is added, so a delay attack's due turn is
        // based on the turn counter at the moment of the request. A missing EffectParam becomes
        // its default value.
        PosEffect_GetEventFactorParam(factorParam, ref factorParamNum,
                                      desc.UserPokeID, desc.Pos,
                                      desc.Effect, desc.EffectParam.GetValueOrDefault(),
                                      desc.IsSkipHpRecoverSpFailCheck);

        // 場のエフェクト実態追加
        result.IsAdded = _serverCommandPutter.PosEffectAdd(
            desc.Pos, desc.Effect, desc.EffectParam.GetValueOrDefault());

        // イベント要素の追加
        if (result.IsAdded)
        {
            // The handler is tied to the effect type, the position and the user's ID, and it gets
            // only the first factorParamNum parameters.
            _serverCommandPutter.AddPosHandler(
                desc.Effect, desc.Pos, desc.UserPokeID,
                factorParam, factorParamNum);
        }
        return result;
    }

    /// <summary>場のエフェクト追加時に渡すイベント要素パラメータ取得</summary>
    /// <remarks>移植元: PosEffect_GetEventFactorParam</remarks>
    private void PosEffect_GetEventFactorParam(
        int[] factorParam, ref byte factorParamNum,
        byte userPokeID, PokePosition pos,
        BtlPosEffect effect, PosEffectParam effectParam,
        bool isSkipHpRecoverSpFailCheck)
    {
        var paramType = PosEffectHelper.GetEffectParamType(effect);
        switch (paramType)
        {
            case PosEffectParamType.DelayAttack:
                // The due turn is the current battle turn count plus DelayAttackExecTurnMax; for
                // example, turn 5 plus 2 gives 7. Slot 1 holds the move number and slot 2 the
                // user's position.
                factorParam[0] = (int)(
                    GetCounter(BattleCounter.UniqueCounter.BattleTurnCount) +
                    effectParam.DelayAttackExecTurnMax);
                factorParam[1] = (ushort)effectParam.DelayAttackWazaNo;
                factorParam[2] = (byte)PokeIdToPokePos(userPokeID);
                factorParamNum = 3;
                break;
            case PosEffectParamType.DelayRecover:
                // The fail-check skip request is passed as 1 or 0 in the only slot used.
                factorParam[0] = isSkipHpRecoverSpFailCheck ? 1 : 0;
                factorParamNum = 1;
                break;
            default:
                // Other effect types register their handler with no parameters.
                factorParamNum = 0;
                break;
        }
    }

    /// <summary>場のエフェクト除去</summary>
    /// <remarks>移植元: PosEffect_EventRemove</remarks>
    public FromEventRemovePosEffectResult ExecuteFromEventRemovePosEffect(
        FromEventRemovePosEffectDescription desc)
    {
        var result = new FromEventRemovePosEffectResult();

        // The status is cleared and the removal command queued only if the effect exists at that
        // position.
        var posEff = _battleEnv.GetPosEffectStatus(desc.Pos, desc.Effect);
        if (posEff != null)
        {
            posEff.RemoveEffect();
            _serverCommandPutter.RemovePosEffect(desc.Effect, desc.Pos);
        }

        // The handler removal is queued even when no status was found, so any leftover handler is
        // still dropped.
        _serverCommandPutter.RemovePosHandler(desc.Effect, desc.Pos);
        return result;
    }

    /// <summary>場のエフェクトのパラメータを更新</summary>
    /// <remarks>移植元: PosEffect_EventUpdateParam</remarks>
    public FromEventUpdatePosEffectParamResult ExecuteFromEventUpdatePosEffectParam(
        FromEventUpdatePosEffectParamDescription desc)
    {
        var result = new FromEventUpdatePosEffectParamResult();

        var posEff = _battleEnv.GetPosEffectStatus(desc.Pos, desc.Effect);
        if (posEff != null)
        {
            // The stored parameter and the queued update both use the same value, with a missing
            // parameter becoming its default. The command carries the raw parameter as an int.
            posEff.SetEffectParam(desc.EffectParam.GetValueOrDefault());
            _serverCommandPutter.UpdatePosEffectParam(
                desc.Effect, desc.Pos, (int)desc.EffectParam.GetValueOrDefault().RawParam);
        }
        return result;
    }
}
