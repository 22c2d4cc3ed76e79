using BattleEngine.Action;

namespace BattleEngine.Section;

/// <summary>
/// Request to reduce PP on the move at WazaIdx. UserPokeID is the Pokémon whose move caused the
/// reduction.
/// </summary>
public class FromEventDecrementPPDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// わざ要因ポケモンID
    /// </summary>
    public byte UserPokeID = 0;

    /// <summary>
    /// 減少させるわざの位置
    /// </summary>
    public byte WazaIdx;

    /// <summary>
    /// 減少させる量
    /// </summary>
    public byte Volume;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// ひんしのポケモンでも判定に含める
    /// </summary>
    public bool IsDeadPokeEnable;

    /// <summary>
    /// 外部pp(ちえのなみきなど)を減らす場合は true
    /// </summary>
    public bool IsSurfacePP;
}

/// <summary>
/// Reports whether PP was reduced.
/// </summary>
public class FromEventDecrementPPResult
{
    public bool IsSucceeded;
}
