namespace BattleEngine.Core.Types;

/// <summary>
/// Explicit values from 0 to 5 index stat arrays; Count, at 6, is their length.
/// </summary>
public enum StatId : byte
{
    Hp = 0,
    Attack = 1,
    Defense = 2,
    SpAtk = 3,
    SpDef = 4,
    Speed = 5,
    Count = 6,
    // Short names used by the effort tables.
    Pow = Attack,
    Def = Defense,
    Sp_Pow = SpAtk,
    Sp_Def = SpDef,
    Agi = Speed,
}
