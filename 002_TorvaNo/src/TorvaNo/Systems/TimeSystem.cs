/*
 * Derives a time-of-day period from the device's local clock hour and maps it to a display name
 * and a screen tint; nothing is stored, so every read samples the clock again.
 */
using Godot;

namespace TorvaNo.Systems;

public static class TimeSystem
{
    public static int Hour => System.DateTime.Now.Hour;

    public static TimePeriod Period
    {
        get
        {
            int h = Hour;
            // Hours map as 4–9 Morning, 10–17 Day, 18–19 Evening and anything else Night, so 3 and
            // 20 both give Night.
            if (h >= 4 && h < 10) return TimePeriod.Morning;
            if (h >= 10 && h < 18) return TimePeriod.Day;
            if (h >= 18 && h < 20) return TimePeriod.Evening;
            return TimePeriod.Night;
        }
    }

    /// <summary>
    /// Reads Period twice, sampling the clock each time.
    /// </summary>
    public static bool IsDay => Period == TimePeriod.Morning || Period == TimePeriod.Day;
    public static bool IsNight => Period == TimePeriod.Night;
    public static bool IsEvening => Period == TimePeriod.Evening;

    /// <summary>
    /// The default arm is only reached for values outside the four named periods.
    /// </summary>
    public static string PeriodName => Period switch
    {
        TimePeriod.Morning => "Morning",
        TimePeriod.Day => "Day",
        TimePeriod.Evening => "Evening",
        TimePeriod.Night => "Night",
        _ => "",
    };

    /// <summary>Returns a modulate color for screen tinting based on time of day.</summary>
    public static Color OverlayColor => Period switch
    {
        TimePeriod.Morning => new Color(0.98f, 0.88f, 0.72f, 0.10f),  // warm orange
        TimePeriod.Day => new Color(0f, 0f, 0f, 0f),                   // transparent
        TimePeriod.Evening => new Color(0.9f, 0.55f, 0.2f, 0.20f),    // amber sunset
        TimePeriod.Night => new Color(0.05f, 0.08f, 0.30f, 0.45f),    // dark blue
        _ => new Color(0f, 0f, 0f, 0f),
    };
}
