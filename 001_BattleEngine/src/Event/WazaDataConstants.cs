namespace BattleEngine.Event
{
    /// <summary>
    /// 技データの定数
    /// </summary>
    public static class WazaDataConstants
    {
        /// <summary>必ず急所になる技の急所ランク</summary>
        public const ushort CriticalMust = 255;
    }
}
