namespace BattleEngine.Core.Types;

/// <summary>Whether a move's effect animation is played.</summary>
public enum EffectPlayMode : byte
{
    Enable = 0,
    Disable,
    /// <summary>Played even where it would be skipped.</summary>
    Force,
}
