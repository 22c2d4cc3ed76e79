using BattleEngine.Core.Types;

namespace BattleEngine.BattleEnv;

/// <summary>Category for talk check param (legacy TalkCheckCategory / BTL_TALK_CHECK_PARAM::Category).</summary>
public enum TalkCheckCategory : byte
{
    /// <summary>
    /// Values count up from TurnCheck = 0, so UseItem is 13. Add new members at the end to keep
    /// existing numbers.
    /// </summary>
    TurnCheck = 0,
    DaldedorCheck,
    FirstDamage,
    HpCheck,
    WazaCheck,
    TurnEndCheck,
    WazaAdvantageCheck,
    WazaNoneCheck,
    WazaCriticalCheck,
    WeatherCheck,
    StartCheck,
    SelectActionCheck,
    DaldedorIdCheck,
    UseItem,
    // Names the callers use for the checks above.
    TurnStart = TurnCheck,
    TurnEnd = TurnEndCheck,
    MEMBER_IN = DaldedorCheck,
    ByChange = DaldedorCheck,
    MEMBER_IN_TARGET = DaldedorIdCheck,
    ByDamage = HpCheck,
    WazaExe = WazaCheck,
    OnAffinity0 = WazaNoneCheck,
    Critical = WazaCriticalCheck,
}

/// <summary>Talk condition params used to determine message args and flow control (legacy BTL_TALK_CHECK_PARAM).</summary>
public struct TalkCheckParam
{
    public byte PokeId;
    public WazaNo Waza;
    public BattleWeather Weather;
    /// <summary>
    /// A ushort, the same width as the item numbers in BattleActionParam and AiItemUseInfo.
    /// </summary>
    public ushort ItemId;
}
