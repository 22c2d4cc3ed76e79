/*
 * Byte-sized cause of a weather change, Other being 0 and OnBattleStart 1.
 */
namespace BattleEngine.Core.Types
{
    public enum ChangeWeatherCause : byte
    {
        Other,
        OnBattleStart,
    }
}
