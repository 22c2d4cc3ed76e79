namespace TorvaNo.Data;

/// <summary>Conditions that last on one side of the battle field (BattleSide.HasCondition).</summary>
public enum SideCondition
{
    Reflect, LightScreen, Safeguard, Mist, Tailwind, Spikes, ToxicSpikes, StealthRock, StickyWeb,
    LuckyChant, WideGuard, QuickGuard, HealingWish, LunarDance
}

/// <summary>Field terrain; None = 0 is the unset state of a new battle.</summary>
public enum Terrain { None = 0, Electric, Grassy, Misty, Psychic }

/// <summary>Where a battle stands; Ongoing = 0 until one side wins, runs or catches.</summary>
public enum BattleResultType { Ongoing = 0, Win, Lose, Fled, Caught }

/// <summary>
/// What a battler does this turn. Fight is the name the adapter uses for Move, so both share a value.
/// </summary>
public enum BattleActionType { Move = 0, Switch, Flee, Fight = Move }

/// <summary>Options setting: Shift (the default, 0) offers a switch when the foe sends a new one.</summary>
public enum BattleStyle { Shift = 0, Set }

/// <summary>The persistent (non-volatile) status of a creature: another name for StatusCondition.</summary>
public static class PersistentStatus
{
    public const StatusCondition None = StatusCondition.None;
}
