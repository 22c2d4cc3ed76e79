/*
 * Weather-change outcome byte: Ok is 0, followed by two failure kinds.
 */
namespace BattleEngine.Core.Types
{
    public enum ChangeWeatherResult : byte
    {
        Ok = 0,
        Fail,
        FailCantOverwrite,
    }
}
