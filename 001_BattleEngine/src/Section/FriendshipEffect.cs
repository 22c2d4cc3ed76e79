using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request to show a friendship effect. The default is Heart.
/// </summary>
public class FromEventFriendshipEffectDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// エフェクト種別
    /// </summary>
    public FriendshipEffect EffectType = Core.Types.FriendshipEffect.Heart;

    /// <summary>
    /// 表示するメッセージ
    /// </summary>
    public StrParam Message = new();
}

/// <summary>
/// Carries no data.
/// </summary>
public class FromEventFriendshipEffectResult
{
}
