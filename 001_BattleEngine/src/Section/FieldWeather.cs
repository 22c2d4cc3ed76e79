using BattleEngine.Core.Types;
using BattleEngine.Action;

namespace BattleEngine.Section;

/// <summary>
/// Asks for the weather as seen by one Pokémon.
/// </summary>
public class FromEventGetWeatherDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;
}

/// <summary>
/// Holds the weather seen by that Pokémon.
/// </summary>
public class FromEventGetWeatherResult
{
    /// <summary>
    /// 天気
    /// </summary>
    public BattleWeather Weather;
}

/// <summary>
/// Request to change the weather. Turn sets how many turns it lasts, and TurnUpCount adjusts that
/// count.
/// </summary>
public class FromEventChangeWeatherDescription
{
    /// <summary>
    /// 使用主体ポケ
    /// </summary>
    public byte UserPokeID = 0;

    /// <summary>
    /// 天気
    /// </summary>
    public BattleWeather Weather = BattleWeather.None;

    /// <summary>
    /// 天気演出が何ターンかを表す
    /// </summary>
    public byte Turn;

    /// <summary>
    /// ターンの増減を行う値
    /// </summary>
    public byte TurnUpCount;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;

    /// <summary>
    /// とくせい天気補正でのワザ失敗か。
    /// </summary>
    public bool ByAirLock;
}

/// <summary>
/// Reports whether the weather changed.
/// </summary>
public class FromEventChangeWeatherResult
{
    /// <summary>
    /// 天気が変化されたか
    /// </summary>
    public bool IsSucceeded;
}
