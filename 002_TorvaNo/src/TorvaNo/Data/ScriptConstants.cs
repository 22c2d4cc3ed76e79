using Godot;

namespace TorvaNo.Data;

/// <summary>
/// Shared constants for dialog/cutscene script parsing.
/// </summary>
public static class ScriptConstants
{
    /// <summary>
    /// Direction string constants.
    /// </summary>
    public static class Direction
    {
        public const string Up = "up";
        public const string Down = "down";
        public const string Left = "left";
        public const string Right = "right";

        /// <summary>Parse a facing string into a Vector2I. Defaults to Down.</summary>
        public static Vector2I Parse(string facing) =>
            facing?.ToLowerInvariant() switch
            {
                Up => Vector2I.Up,
                Down => Vector2I.Down,
                Left => Vector2I.Left,
                Right => Vector2I.Right,
                _ => Vector2I.Down,
            };

        /// <summary>Cycle facing forward. Defaults to Down.</summary>
        public static string CycleForward(string facing) =>
            facing?.ToLowerInvariant() switch
            {
                Down => Left,
                Left => Up,
                Up => Right,
                Right => Down,
                _ => Down,
            };
    }

    /// <summary>
    /// Action type strings used in condition-result actions.
    /// </summary>
    public static class ActionType
    {
        /// <summary>
        /// These strings come from script data, so changing a value breaks existing scripts rather
        /// than just code.
        /// </summary>
        public const string SetFlag = "set_flag";
        public const string ClearFlag = "clear_flag";
        public const string GiveItem = "give_item";
        public const string RemoveItem = "remove_item";
        public const string GiveDaldedor = "give_daldedor";
        public const string StartBattle = "start_battle";
        public const string OpenTrade = "open_trade";
        public const string OpenShop = "open_shop";
        public const string Warp = "warp";
        public const string StartQuest = "start_quest";
        public const string AdvanceQuest = "advance_quest";
        public const string RefreshNpcs = "refresh_npcs";
    }

    /// <summary>
    /// Condition type strings used in condition-branch conditions.
    /// </summary>
    public static class ConditionType
    {
        /// <summary>
        /// Badge, JohtoBadge and KantoBadge are distinct keys; scripts must use the exact text.
        /// </summary>
        public const string Flag = "flag";
        public const string Badge = "badge";
        public const string Item = "item";
        public const string JohtoBadge = "johto_badge";
        public const string KantoBadge = "kanto_badge";
        public const string PartyCount = "party_count";
        public const string HasDaldedor = "has_daldedor";
        public const string QuestStep = "quest_step";
        public const string QuestActive = "quest_active";
        public const string QuestComplete = "quest_complete";
    }

    /// <summary>
    /// Screen effect type strings used in cutscene screen_effect steps.
    /// </summary>
    public static class EffectType
    {
        public const string FadeBlack = "fade_black";
        public const string FadeWhite = "fade_white";
        public const string Flash = "flash";
        public const string Shake = "shake";
    }

    /// <summary>
    /// Emote character strings used in cutscene FloatingEmote.
    /// </summary>
    public static class EmoteChar
    {
        public const string Exclamation = "!";
        public const string Question = "?";
        public const string Heart = "♥";
        public const string Music = "♪";
        public const string Angry = "#";
        public const string Sweat = "~";
    }

    /// <summary>
    /// Emote type strings used in cutscene FloatingEmote parsing.
    /// </summary>
    public static class EmoteType
    {
        /// <summary>
        /// Exclamation and Question use the same text as the drawn glyphs, while the other emotes
        /// use words.
        /// </summary>
        public const string Exclamation = "!";
        public const string Question = "?";
        public const string Heart = "heart";
        public const string Sweat = "sweat";
        public const string Music = "music";
        public const string Angry = "angry";
    }

    /// <summary>
    /// NPC reference scheme strings.
    /// </summary>
    public static class NpcRef
    {
        public const string Self = "self";
        public const string Player = "player";
        /// <summary>
        /// ByTile also begins with ByName, so checks for the tile form must run before the name
        /// form or "npc:tile:" refs will be read as names.
        /// </summary>
        public const string ByName = "npc:";
        public const string ByTile = "npc:tile:";
    }

    /// <summary>
    /// Common parameter key strings used across actions, conditions, and start entries.
    /// </summary>
    public static class ParamKey
    {
        /// <summary>
        /// Shares its text with ConditionType.Flag, so the same string serves as a condition type
        /// and as a parameter key.
        /// </summary>
        public const string Flag = "flag";
        public const string ItemId = "itemId";
        public const string Quantity = "quantity";
        public const string Species = "species";
        public const string Level = "level";
        public const string ShopId = "shopId";
        public const string QuestId = "questId";
        public const string Team = "team";
        public const string Offered = "offered";
        public const string Wanted = "wanted";
        public const string MapX = "mapX";
        public const string MapY = "mapY";
        public const string TileX = "tileX";
        public const string TileY = "tileY";
        public const string NpcTileX = "npcTileX";
        public const string NpcTileY = "npcTileY";
    }

    /// <summary>
    /// Quest type strings.
    /// </summary>
    public static class QuestType
    {
        public const string Main = "main";
        public const string Side = "side";
    }

    /// <summary>
    /// Cutscene step type strings.
    /// </summary>
    public static class StepType
    {
        public const string Dialog = "dialog";
        public const string Choice = "choice";
        public const string Condition = "condition";
        public const string Action = "action";
        public const string NpcFace = "npc_face";
        public const string NpcWalk = "npc_walk";
        public const string NpcApproach = "npc_approach";
        public const string NpcDespawn = "npc_despawn";
        public const string NpcSpawn = "npc_spawn";
        public const string Emote = "emote";
        public const string PlayerLock = "player_lock";
        public const string PlayerFace = "player_face";
        public const string CameraPan = "camera_pan";
        public const string CameraReset = "camera_reset";
        public const string ScreenEffect = "screen_effect";
        public const string Wait = "wait";
        public const string Sound = "sound";
        public const string PlayerWalk = "player_walk";
        public const string HealParty = "heal_party";
        /// <summary>
        /// Values are matched against the step's type text; renaming one breaks every script that
        /// uses the old text.
        /// </summary>
        public const string Parallel = "parallel";
    }

    /// <summary>
    /// Text variable substitution key prefixes.
    /// </summary>
    public static class TextVar
    {
        public const string PlayerName = "player_name";
        public const string RivalName = "rival_name";
        public const string Money = "money";
        public const string BadgeCount = "badge_count";
        public const string DaldedorPrefix = "daldedor";
        /// <summary>
        /// DaldedorSpeciesPrefix begins with DaldedorPrefix; a prefix match on "daldedor" first would
        /// also catch species keys, so test the longer one first.
        /// </summary>
        public const string DaldedorSpeciesPrefix = "daldedor_species";
        public const string ItemName = "item_name";
    }

    /// <summary>
    /// Trigger type strings used in start entries and cutscene playback triggers.
    /// </summary>
    public static class TriggerType
    {
        public const string MapEnter = "map_enter";
        public const string TileStep = "tile_step";
    }
}
