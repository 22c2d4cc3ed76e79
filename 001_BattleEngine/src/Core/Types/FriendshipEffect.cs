namespace BattleEngine.Core.Types;

/// <summary>The effect shown when friendship helps a creature.</summary>
public enum FriendshipEffect : byte
{
    None = 0,
    Heart,
    TurnAround,
}
