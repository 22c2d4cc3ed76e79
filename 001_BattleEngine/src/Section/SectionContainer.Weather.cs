/*
 * Ends and changes the field weather through server commands. Ending the weather announces and
 * clears the current one, drops its field handler, and runs the after-change step with None. It
 * then restarts the battle's default weather when one is set. An event-driven change is checked
 * first. On success it applies the change and its message, wrapped in optional ability-window
 * commands. Only an overwrite failure produces a failure message.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public partial class SectionContainer
{
    // =========================================================================
    // 天候変更
    // =========================================================================

    /// <summary>天候終了</summary>
    /// <remarks>
    /// 移植元: ChangeWeather_EndWeather
    /// </remarks>
    private void ChangeWeather_EndWeather()
    {
        // The weather is read before EndWeather clears it, so the end animation names the weather
        // that is actually ending.
        var weatherBefore = GetFieldStatus().GetWeather();
        _serverCommandPutter.ActEndWeather(weatherBefore);
        _serverCommandPutter.EndWeather();
        _serverCommandPutter.RemoveFieldHandler(FieldEffectType.Weather);
        ChangeWeather_After(BattleWeather.None);
        // The default weather is restarted only after None has been applied. A battle whose
        // default is None keeps no weather.
        ChangeWeather_StartDefault();
    }

    /// <summary>通常天候に変更</summary>
    private void ChangeWeather_StartDefault()
    {
        BattleWeather defaultWeather = _mainModule.GetDefaultWeather();
        if (defaultWeather == BattleWeather.None) return;
        // The default weather starts with zero turn count, zero turn-up count and user ID 0, with
        // cause Other.
        ChangeWeather_Core_Execute(defaultWeather, 0, 0, 0, ChangeWeatherCause.Other);
    }

    /// <summary>天候変更。fromEvent由来版</summary>
    /// <remarks>移植元: ChangeWeather_Change</remarks>
    private bool ChangeWeather_Change(FromEventChangeWeatherDescription desc)
    {
        // Ok applies the change and returns true. FailCantOverwrite shows a failure message and
        // returns false. Any other result returns false with no message.
        var result = ChangeWeather_Check(desc.Weather, desc.Turn);
        if (result == ChangeWeatherResult.Ok)
        {
            ChangeWeather_Success(desc.UserPokeID, desc.Weather, desc.Turn,
                                  desc.TurnUpCount, desc.SuccessMessage,
                                  desc.IsDisplayTokuseiWindow);
            return true;
        }
        if (result == ChangeWeatherResult.FailCantOverwrite)
        {
            ChangeWeather_Fail(desc.UserPokeID, desc.IsDisplayTokuseiWindow);
        }
        return false;
    }

    /// <summary>天候変更に成功した</summary>
    /// <remarks>移植元: ChangeWeather_Success</remarks>
    private void ChangeWeather_Success(
        byte userPokeID, BattleWeather weather, byte turn,
        byte turnUpCount, StrParam successMessage,
        bool isTokuseiWindowDisplay)
    {
        var unit = GetUnitParam(userPokeID);
        // The ability window, when requested, opens before the weather change and closes after the
        // success message, so it wraps both.
        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinIn(unit);

        // The weather is changed before the success message is queued, so the message follows the
        // change.
        ChangeWeather_Core_Execute(weather, turn, turnUpCount, userPokeID,
                                   ChangeWeatherCause.Other);
        _serverCommandPutter.Message(userPokeID, successMessage);

        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinOut(unit);
    }

    /// <summary>天候変更に失敗した</summary>
    /// <remarks>移植元: ChangeWeather_Fail</remarks>
    private void ChangeWeather_Fail(byte userPokeID, bool isTokuseiWindowDisplay)
    {
        var unit = GetUnitParam(userPokeID);
        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinIn(unit);

        StrParam errMessage = new StrParam();
        // The message number depends on the weather currently in place. The three named weathers
        // each have their own number, and every other weather uses a shared one.
        ushort msgNo = GetFieldStatus().GetWeather() switch
        {
            BattleWeather.HeavyRain     => 775,
            BattleWeather.HarshSunlight => 776,
            BattleWeather.Turbulence    => 778,
            _                           => 567
        };
        errMessage.Setup(BattleStringType.Std, msgNo);
        _serverCommandPutter.Message(userPokeID, errMessage);

        // The window closes after the failure message, matching the success path.
        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinOut(unit);
    }
}
