/*
 * A static class holding a single ushort bound, EffectMax.
 */
namespace BattleEngine.Core.Types
{
    public static class BattleEffectConstants
    {
        public const ushort EffectMax = 269;
    }
}
