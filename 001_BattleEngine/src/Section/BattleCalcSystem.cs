/*
 * Works out per-turn weather damage for a unit and gives out a fixed turn-check ordering of
 * statuses by index. The two methods share no state: RecvWeatherDamage reads only the unit and
 * weather it is given, and GetTurnCheckWazaSickByOrder lets a caller step order 0, 1, 2… until it
 * gets WazaSick.None.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// General battle calc helpers.
/// </summary>
public static class BattleCalcSystem
{
    /// <summary>
    /// A status's position in this array is its turn-check order. Moving an entry changes when it
    /// is processed, and adding or removing one shifts every later index.
    /// </summary>
    private static readonly WazaSick[] TurnCheckWazaSickOrder = new WazaSick[]
    {
        WazaSick.AquaRing,
        WazaSick.Ingrain,
        WazaSick.LeechSeed,
        WazaSick.Poison,
        WazaSick.Burn,
        WazaSick.Nightmare,
        WazaSick.Curse,
        WazaSick.Bind,
        WazaSick.Octolock,
        WazaSick.Taunt,
        WazaSick.Torment,
        WazaSick.Encore,
        WazaSick.Disable,
        WazaSick.MagnetRise,
        WazaSick.Telekinesis,
        WazaSick.HealBlock,
        WazaSick.Embargo,
        WazaSick.MustHit,
        WazaSick.MustHitTarget,
        WazaSick.PowderEffect,
        WazaSick.ForceType,
        WazaSick.Uproar,
        WazaSick.Rampage,
        WazaSick.FocusSharpness,
        WazaSick.SoundBlock,
        WazaSick.Yawn,
        WazaSick.PerishSong,
        WazaSick.Paralysis,
        WazaSick.Sleep,
        WazaSick.Freeze,
        WazaSick.Infatuation,
        WazaSick.Confusion,
        WazaSick.GastroAcid,
        WazaSick.PierceImmunity,
        WazaSick.Trapped,
        WazaSick.Roost,
        WazaSick.MoveLock,
        WazaSick.ChargeLock,
        WazaSick.ChoiceLock,
        WazaSick.GroundLock,
        WazaSick.FreeFall,
        WazaSick.AccuracyBoost,
    };

    /// <summary>Sandstorm/hail damage per turn.</summary>
    public static ushort RecvWeatherDamage(BattleUnit unit, BattleWeather weather)
    {
        // Only Sandstorm and Snow reach the damage line. Every other weather, None included, takes
        // the default branch and returns 0.
        switch (weather)
        {
            case BattleWeather.Sandstorm:
            {
                // A unit matching any one of Rock, Steel or Ground takes no sandstorm damage. For
                // example, a Rock/Water unit returns 0 at the first check.
                var type = unit;
                if (type.IsMatchType(PokeType.Rock)) return 0;
                if (type.IsMatchType(PokeType.Steel)) return 0;
                if (type.IsMatchType(PokeType.Ground)) return 0;
                break;
            }

            case BattleWeather.Snow:
            {
                if (unit.IsMatchType(PokeType.Ice)) return 0;
                break;
            }

            default:
                return 0;
        }

        // Damage comes from the unit's original max HP divided by 16 through QuotMaxHP, and is
        // then narrowed to ushort.
        return (ushort)BattleCalcHelpers.QuotMaxHP(unit.GetOriginalMaxHP(), 16);
    }

    /// <summary>Return the turn-check priority list entry.</summary>
    public static WazaSick GetTurnCheckWazaSickByOrder(uint order)
    {
        // The table has 42 entries, so orders 0 to 41 are valid and 42 or more returns None.
        // Because order is uint, a negative index cannot occur.
        if (order >= TurnCheckWazaSickOrder.Length) return WazaSick.None;
        return TurnCheckWazaSickOrder[order];
    }
}
