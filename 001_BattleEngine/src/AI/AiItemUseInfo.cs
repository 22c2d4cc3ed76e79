namespace BattleEngine.AI;

/// <summary>Item-use AI result (channel Item). Legacy ITEMUSE_INFO.</summary>
public struct AiItemUseInfo
{
    /// <summary>
    /// The fields match the arguments of BattleActionParam.SetItemParam.
    /// </summary>
    public byte PokeID;
    public ushort ItemNumber;
    public byte TargetID;
    public byte WazaIdx;
    public int Score;
}
