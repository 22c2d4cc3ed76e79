/*
 * Plain settings holders for setting up a battle. FieldSituation describes the battle's
 * surroundings, and SetupParam gathers the battle's rules, modes, limits, per-slot arrays and a
 * FieldSituation. Both keep defaults in their property initializers and offer Init to put values
 * back to defaults, and most of those values match the initializers.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.MainSystem;

/// <summary>フィールド状況</summary>
public class FieldSituation
{
    public bool EnableDarkBall { get; set; }
    public ushort NaturePowerWazaNo { get; set; }
    public byte WormadamFormNo { get; set; }
    public BattleWeather Weather { get; set; }
    /// <summary>
    /// Unlike the other flags here, this one defaults to true, and Init sets it back to true.
    /// </summary>
    public bool IsEnableChangeWeather { get; set; } = true;
    public byte FieldWeather { get; set; }
    public BattleGround Ground { get; set; }
    public byte Hour { get; set; }
    public byte Minute { get; set; }
    public ushort PlaceId { get; set; }
    public sbyte TrainerPokeLevelAdjust { get; set; }
    public byte FixTime { get; set; }
    public float PlayerRotate { get; set; }
    public uint SkyType { get; set; }
    public bool IsCloudEnable { get; set; }

    /// <summary>
    /// Puts every property back to its zero, None or false value, except IsEnableChangeWeather,
    /// which returns to true.
    /// </summary>
    public void Init()
    {
        EnableDarkBall = false;
        NaturePowerWazaNo = 0;
        WormadamFormNo = 0;
        Weather = BattleWeather.None;
        IsEnableChangeWeather = true;
        FieldWeather = 0;
        Ground = BattleGround.None;
        Hour = 0;
        Minute = 0;
        PlaceId = 0;
        TrainerPokeLevelAdjust = 0;
        FixTime = 0;
        PlayerRotate = 0.0f;
        SkyType = 0;
        IsCloudEnable = false;
    }
}

/// <summary>バトルサーバー初期化パラメータ</summary>
public class SetupParam
{
    public BattleCompetitor Competitor { get; set; } = BattleCompetitor.Wild;
    public BattleRule Rule { get; set; } = BattleRule.Single;
    public BattleCommMode CommMode { get; set; } = BattleCommMode.None;
    public SwitchMode ChangeMode { get; set; } = SwitchMode.Replacement;
    public FieldSituation FieldSituation { get; set; } = new();
    public uint ForceQuitTurnCount { get; set; }
    public bool IsSkyBattle { get; set; }
    public bool IsNoGainBattle { get; set; }
    public bool IsMustCapture { get; set; }
    /// <summary>
    /// Thirty-two flags, all false by default. Init replaces the array instead of clearing it.
    /// </summary>
    public bool[] StatusFlags { get; set; } = new bool[32];
    public int ExpMultiplier { get; set; } = 1;
    public bool HasExpCharm { get; set; }
    public bool HasCaptureCharm { get; set; }
    public bool IsBallExist { get; set; } = true;
    public bool ReduceHighLevelCaptureRate { get; set; }
    public ulong DebugRandomSeed { get; set; }
    public byte PlayerCommPos { get; set; }
    public ushort[] PlayerRatings { get; set; } = new ushort[5];
    public bool IsPlayerRatingDisplay { get; set; }
    public bool IsWatchMember { get; set; }
    public byte[] MaxFollowPokeLevels { get; set; } = new byte[5];
    public byte CaptureLevelCap { get; set; } = 100;
    public ushort LimitTimeGame { get; set; }
    public ushort LimitTimeClient { get; set; }
    public ushort LimitTimeCommand { get; set; }
    public uint MoneyRate { get; set; } = 1;
    public bool IsWazaEffectEnable { get; set; } = true;
    public bool EnableTimeStop { get; set; }

    /// <summary>
    /// Init allocates a fresh FieldSituation and fresh arrays rather than clearing the existing
    /// ones. Any reference taken earlier keeps its old contents and no longer belongs to this
    /// object.
    /// </summary>
    public void Init()
    {
        Competitor = BattleCompetitor.Wild;
        Rule = BattleRule.Single;
        CommMode = BattleCommMode.None;
        ChangeMode = SwitchMode.Replacement;
        FieldSituation = new FieldSituation();
        ForceQuitTurnCount = 0;
        IsSkyBattle = false;
        IsNoGainBattle = false;
        IsMustCapture = false;
        StatusFlags = new bool[32];
        HasExpCharm = false;
        HasCaptureCharm = false;
        IsBallExist = true;
        ReduceHighLevelCaptureRate = false;
        DebugRandomSeed = 0;
        PlayerCommPos = 0;
        PlayerRatings = new ushort[5];
        IsPlayerRatingDisplay = false;
        IsWatchMember = false;
        MaxFollowPokeLevels = new byte[5];
        CaptureLevelCap = 100;
        LimitTimeGame = 0;
        LimitTimeClient = 0;
        LimitTimeCommand = 0;
        MoneyRate = 1;
        IsWazaEffectEnable = true;
        EnableTimeStop = false;
    }
}
