/*
 * Byte-valued causes for rank effects, with Other at zero and PassiveOther last at 10.
 */
namespace BattleEngine.Core.Types;

public enum RankEffectCause : byte
{
    Other,
    Intimidate,
    Gooey,
    KingsShield,
    StickyWeb,
    MirrorArmor,
    Octolock,
    AmuletCoin,
    BattleForecast,
    Fissure,
    PassiveOther,
}
