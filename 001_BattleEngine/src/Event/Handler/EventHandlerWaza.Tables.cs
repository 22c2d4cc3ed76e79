/*
 * Holds shared read-only data and small helper types for the EventHandlerWaza partial class: fixed
 * lists of side effects, status conditions, move numbers and unit value IDs, plus a handler-getter
 * delegate, an effect enum and a parameter struct. Being static readonly, each array reference
 * cannot be reassigned, though its elements stay writable.
 */
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor;
using Unit = BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        private static readonly BtlSideEffect[] KiribaraiAttackerSideEffects = new BtlSideEffect[]
        {
            BtlSideEffect.Spikes,
            BtlSideEffect.ToxicSpikes,
            BtlSideEffect.StealthRock,
            BtlSideEffect.StickyWeb
        };

        /// <summary>
        /// Contains all four entries of the attacker table plus five more, so the two tables
        /// overlap.
        /// </summary>
        private static readonly BtlSideEffect[] KiribaraiDefenderSideEffects = new BtlSideEffect[]
        {
            BtlSideEffect.Reflector,
            BtlSideEffect.LightScreen,
            BtlSideEffect.Mist,
            BtlSideEffect.Safeguard,
            BtlSideEffect.Spikes,
            BtlSideEffect.ToxicSpikes,
            BtlSideEffect.StealthRock,
            BtlSideEffect.StickyWeb,
            BtlSideEffect.AuroraVeil
        };

        /// <summary>
        /// Index 0 is Paralysis, 1 is Burn and 2 is Freeze.
        /// </summary>
        private static readonly PokeSick[] TriAttackSickTable = new PokeSick[]
        {
            PokeSick.Paralysis,
            PokeSick.Burn,
            PokeSick.Freeze
        };

        /// <summary>
        /// Eleven move numbers.
        /// </summary>
        private static readonly WazaNo[] MamoruCheckWazaTable = new WazaNo[]
        {
            WazaNo.Mamoru,
            WazaNo.Mikiri,
            WazaNo.Koraeru,
            WazaNo.Waidogaado,
            WazaNo.Fasutogaado,
            WazaNo.Niidorugaado,
            WazaNo.Kingusiirudo,
            WazaNo.Tatamigaesi,
            WazaNo.Tootika,
            WazaNo.Daiwhooru,
            WazaNo.Burokkingu
        };

        private static readonly BtlSideEffect[] GuardTypeSideEffects = new BtlSideEffect[]
        {
            BtlSideEffect.WideGuard,
            BtlSideEffect.QuickGuard,
            BtlSideEffect.MatBlock,
            BtlSideEffect.CraftyShield
        };

        /// <summary>
        /// Seven IDs: the five stat ranks followed by HitRatio and AvoidRatio.
        /// </summary>
        private static readonly Unit.ValueID[] TuboWoTuku_RankTypes = new Unit.ValueID[]
        {
            Unit.ValueID.AttackRank,
            Unit.ValueID.DefenceRank,
            Unit.ValueID.AgilityRank,
            Unit.ValueID.SpAttackRank,
            Unit.ValueID.SpDefenceRank,
            Unit.ValueID.HitRatio,
            Unit.ValueID.AvoidRatio
        };

        /// <summary>
        /// Takes no arguments and returns an array of EventHandlerTable entries.
        /// </summary>
        private delegate EventHandlerTable[] HandlerGetFunc();

        private enum CombiEffectType
        {
            /// <summary>
            /// Null is the enum's zero value, so a default CombiEffectType is Null.
            /// </summary>
            Null,
            Rainbow,
            Burning,
            Moor
        }

        /// <summary>
        /// In a default-initialized struct, EffIndex is 0.
        /// </summary>
        private struct WeatherBallParam
        {
            public PokeType Type;

            /// <summary>
            /// Being a byte, this holds 0 to 255.
            /// </summary>
            public byte EffIndex;
        }
    }
}
