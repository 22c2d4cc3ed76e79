/*
 * Decides a yes/no check for each id through a static seven-entry table of delegates that every
 * caller shares. Check returns false for Invalid, prefers a registered delegate, and otherwise
 * falls back to the built-in rules for Surinuke and Kawarawari; any other id gives false.
 */
using BattleEngine.Field;

namespace BattleEngine.Event;

public static class SkipCheckHandler {
    public delegate bool SkipCheckFunc(in SkipCheckArgs args);

    private static readonly SkipCheckFunc?[] _checkFunctions = new SkipCheckFunc?[7];

    /// <summary>
    /// Replaces any earlier delegate for the id, which also overrides the built-in rule; an id of 7
    /// or more throws because it falls outside the array.
    /// </summary>
    public static void RegisterCheck(SkipCheckHandlerID id, SkipCheckFunc func) {
        _checkFunctions[(int)id] = func;
    }

    public static bool Check(SkipCheckHandlerID id, in SkipCheckArgs args) {
        if (id == SkipCheckHandlerID.Invalid) return false;

        int index = (int)id;
        if (index < _checkFunctions.Length && _checkFunctions[index] is { } func)
            return func(in args);

        return id switch {
            SkipCheckHandlerID.Surinuke => SurinukeCheck(in args),
            SkipCheckHandlerID.Kawarawari => KawarawariCheck(in args),
            _ => false
        };
    }

    private static bool SurinukeCheck(in SkipCheckArgs args) {
        if (args.FactorType != EventFactorType.Side) return false;
        return args.SubId switch {
            (ushort)BtlSideEffect.Reflector => true,
            (ushort)BtlSideEffect.LightScreen => true,
            (ushort)BtlSideEffect.Safeguard => true,
            (ushort)BtlSideEffect.Mist => true,
            (ushort)BtlSideEffect.AuroraVeil => true,
            _ => false
        };
    }

    /// <summary>
    /// Accepts only side factors whose SubId is Reflector, LightScreen or AuroraVeil; unlike
    /// SurinukeCheck, it rejects Safeguard and Mist.
    /// </summary>
    private static bool KawarawariCheck(in SkipCheckArgs args) {
        if (args.FactorType != EventFactorType.Side) return false;
        return args.SubId switch {
            (ushort)BtlSideEffect.Reflector => true,
            (ushort)BtlSideEffect.LightScreen => true,
            (ushort)BtlSideEffect.AuroraVeil => true,
            _ => false
        };
    }
}
