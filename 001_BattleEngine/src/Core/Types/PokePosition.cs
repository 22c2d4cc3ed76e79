namespace BattleEngine.Core.Types;

/// <summary>
/// Four active slots take 0 to 3; Null, at 4, is the count of active slots and also means no
/// position.
/// </summary>
public enum PokePosition : byte
{
    Pos1st0 = 0x0,
    Pos2nd0,
    Pos1st1,
    Pos2nd1,
    Null,
    /// <summary>The opponent's front position in a single battle.</summary>
    SingleEnemy = Pos2nd0,
}
