namespace BattleEngine.Event
{
    /// <summary>
    /// イベントファクター
    /// </summary>
    public enum EventFactorType : byte
    {
        /// <summary>技</summary>
        Waza = 0,

        /// <summary>位置</summary>
        Pos,

        /// <summary>サイド</summary>
        Side,

        /// <summary>場</summary>
        Field,

        /// <summary>特性</summary>
        Tokusei,

        /// <summary>道具</summary>
        Item,

        /// <summary>威力デフォルトアップ</summary>
        DefaultPowerUp,

        /// <summary>交代封じ</summary>
        Isolate,

        /// <summary>最大数</summary>
        Num,
    }
}
