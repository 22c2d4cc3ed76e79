using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request for HP changes to several targets. Only the first TargetPokeCount entries of the size-5
/// arrays are used, with Volume matched to TargetPokeID by index.
/// </summary>
public class FromEventShiftHPDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// ターゲットポケモンID
    /// </summary>
    public byte[] TargetPokeID = new byte[5];

    /// <summary>
    /// ターゲットポケの数
    /// </summary>
    public byte TargetPokeCount;

    /// <summary>
    /// ダメージ要因
    /// </summary>
    public DamageCause DamageCause = DamageCause.Other;

    /// <summary>
    /// HP増減値(正で回復、負でダメージ)
    /// </summary>
    public int[] Volume = new int[5];

    /// <summary>
    /// アイテム効果抑制フラグ
    /// </summary>
    public bool IsItemReactionDisable;

    /// <summary>
    /// 効果を無効にするフラグ
    /// </summary>
    public bool IsEffectDisable;
}

/// <summary>
/// Reports whether any HP change took place.
/// </summary>
public class FromEventShiftHPResult
{
    public bool IsSucceeded;
}
