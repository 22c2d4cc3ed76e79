namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Active weather type.
    /// </summary>
    public enum BattleWeather : byte
    {
        /// <summary>
        /// Zero means clear weather. Max counts the weather kinds and must stay last.
        /// </summary>
        None = 0,
        Sunny,
        Rain,
        Snow,
        Sandstorm,
        HeavyRain,
        HarshSunlight,
        Turbulence,

        Max,
        // Names the item handlers use.
        Sun = Sunny,
        StrongSun = HarshSunlight,
        Mist = Rain,
        StrongMist = HeavyRain,
    }
}
