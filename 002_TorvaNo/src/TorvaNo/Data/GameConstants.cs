/*
 * Holds compile-time limits, screen and tile sizes, and the exact strings used as keys for stats,
 * story events, map types and Tiled (TMX) map layers and properties. Because these are const,
 * their values are copied into the code that uses them at compile time, so changing one means
 * rebuilding that code too.
 */
namespace TorvaNo.Data;

public static class GameConstants
{
    public const int MaxLevel = 100;
    public const int MaxPartySize = 6;
    /// <summary>
    /// At 16 pixels per tile, the 480 by 270 viewport below spans 30 tiles across and 16.875 tiles
    /// down, so the bottom row is only partly visible.
    /// </summary>
    public const int TileSize = 16;
    public const int ShedinjaDexNumber = 292;
    public const int DefaultSpriteId = 1;

    public const int ViewportWidth = 480;
    public const int ViewportHeight = 270;
    /// <summary>
    /// This is an alias of ViewportWidth, so it changes whenever the viewport width changes.
    /// </summary>
    public const int ScreenWidth = ViewportWidth;

    public const int MaxStatStage = 6;
    /// <summary>
    /// 20 boxes of 50 slots each give 1000 storage slots in total.
    /// </summary>
    public const int PcBoxCount = 20;
    public const int PcBoxSlotCount = 50;
    public const int MaxElevationLevel = 4;

    public static class AppVersion
    {
        public const int BuildNumber = 14;
        public const string UpdateUrl = "https://downloads.game-updates.example/other";
        public const string LaunchToken = "YOUR_LAUNCH_TOKEN";
    }

    public static class MapType
    {
        public const string Overworld = "overworld";
    }

    public static class NpcName
    {
        public const string ProfOak = "Prof. Oak";
    }

    public static class RodId
    {
        public const string OldRod = "old_rod";
        public const string GoodRod = "good_rod";
    }

    public static class StatKey
    {
        /// <summary>
        /// These keys are all lowercase, so any lookup that compares strings by exact case must use
        /// the same spelling.
        /// </summary>
        public const string Atk = "atk";
        public const string Def = "def";
        public const string SpA = "spa";
        public const string SpD = "spd";
        public const string Spe = "spe";
        public const string Accuracy = "accuracy";
        public const string Evasion = "evasion";
    }

    public static class StoryEventType
    {
        public const string EnterMap = "enter_map";
        public const string DefeatBoss = "defeat_boss";
        public const string DefeatAll = "defeat_all";
    }

    /// <summary>
    /// In TMX files, base64 is a value of the data element's encoding attribute and gzip is a value
    /// of its compression attribute, so these two strings belong to different attributes.
    /// </summary>
    public static class TmxEncoding
    {
        public const string Base64 = "base64";
        public const string Gzip = "gzip";
    }

    public static class TmxLayer
    {
        /// <summary>
        /// Unlike the lowercase keys above, these layer names are PascalCase and must be matched
        /// with that exact casing.
        /// </summary>
        public const string WalkBehind = "WalkBehind";
        public const string Grass = "Grass";
        public const string Water = "Water";
        public const string Collisions = "Collisions";
        public const string LedgesDown = "LedgesDown";
        public const string LedgesLeft = "LedgesLeft";
        public const string LedgesRight = "LedgesRight";
    }

    public static class TmxProperty
    {
        /// <summary>
        /// Property names are camelCase, and each Daldedor chances key is paired with a levels key
        /// for day, night, fish and water.
        /// </summary>
        public const string Elevation = "elevation";
        public const string DayDaldedorChances = "dayDaldedorChances";
        public const string DayDaldedorLevels = "dayDaldedorLevels";
        public const string NightDaldedorChances = "nightDaldedorChances";
        public const string NightDaldedorLevels = "nightDaldedorLevels";
        public const string FishDaldedorChances = "fishDaldedorChances";
        public const string FishDaldedorLevels = "fishDaldedorLevels";
        public const string WaterDaldedorChances = "waterDaldedorChances";
        public const string WaterDaldedorLevels = "waterDaldedorLevels";
        public const string WildProbability = "wildProbability";
        public const string IsCave = "isCave";
        public const string Pvp = "pvp";
        public const string XOffsetModifier = "xOffsetModifier";
        public const string YOffsetModifier = "yOffsetModifier";
        public const string WeatherType = "weatherType";
        public const string Transition = "transition";
    }
}
