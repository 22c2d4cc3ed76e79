/*
 * Skip-check handler IDs as ushort; Invalid is 0, the six others 1 through 6.
 */
namespace BattleEngine.Event
{
    /// <summary>
    /// スキップ判定ハンドラＩＤ
    /// </summary>
    public enum SkipCheckHandlerID : ushort
    {
        /// <summary>無効</summary>
        Invalid,

        Simerike,

        Katayaburi,

        Bukiyou,

        Surinuke,

        Kinchoukan,

        Kawarawari,
    }
}
