namespace TorvaNo.Client.Data;

using TorvaNo.Battle;

/// <summary>
/// Named battle texts for the move scripts, read from the game's text table (GameText).
/// </summary>
public static class TextData
{
    /// <summary>Appended to volatile ids; empty, so "confusion" + IdSuffix is the engine's own key.</summary>
    public const string IdSuffix = "";

    public static string OneHitKOFailed => GameText.Get("TextData.OneHitKOFailed");
    public static string OneHitKOMessage => GameText.Get("TextData.OneHitKOMessage");
    public static string SturdyAbilityName => GameText.Get("TextData.SturdyAbilityName");
    public static string EnduredTheHit => GameText.Get("TextData.EnduredTheHit");
    public static string CoverInConfusion => GameText.Get("TextData.CoverInConfusion");
    public static string ShroomSynthesisShared => GameText.Get("TextData.ShroomSynthesisShared");
    public static string AttackersStatRose => GameText.Get("TextData.AttackersStatRose");
    public static string PerishSongTakesEffect => GameText.Get("TextData.PerishSongTakesEffect");
    public static string PerishSongStarted => GameText.Get("TextData.PerishSongStarted");
    public static string FailedGeneric => GameText.Get("TextData.FailedGeneric");
    public static string MoveCalledOut => GameText.Get("TextData.MoveCalledOut");
    public static string FallbackMove => GameText.Get("TextData.FallbackMove");
    public static string BangStyle => GameText.Get("TextData.BangStyle");
}
