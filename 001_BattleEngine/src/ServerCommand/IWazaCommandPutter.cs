using BattleEngine.BattleEnv;
using BattleEngine.Section;

namespace BattleEngine.ServerCommand;

/// <summary>
/// 技コマンドの生成処理: the move's use message and its effect, which can be put into queue slots
/// reserved before the damage commands so that they play first.
/// </summary>
public interface IWazaCommandPutter
{
    /// <summary>Reserves a queue slot for the move message, to be filled by PutMessageToReservedPos.</summary>
    void ReserveMessage(WazaMessageParam messageParam);

    /// <summary>Puts the move message at the end of the queue.</summary>
    void PutMessage(WazaMessageParam messageParam, WazaEffectParams effectParams);

    /// <summary>Puts the move message into the slot reserved by ReserveMessage.</summary>
    void PutMessageToReservedPos(WazaMessageParam messageParam, WazaEffectParams effectParams);

    /// <summary>Puts the move effect, into the reserved slot when reservedPos is valid.</summary>
    void PutWazaEffect(WazaParam wazaParam, WazaEffectParams effectParams, WazaEffectReservedPos reservedPos);
}
