namespace BattleEngine.Core.Types;

/// <summary>How running from the battle is handled.</summary>
public enum EscapeMode : byte
{
    /// <summary>A wild battle: the escape is rolled.</summary>
    Wild = 0,
    /// <summary>A trainer battle against a player: the escape is confirmed and ends the battle.</summary>
    Confirm,
    /// <summary>Running is not allowed.</summary>
    Forbidden,
}
