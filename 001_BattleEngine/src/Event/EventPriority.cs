namespace BattleEngine.Event
{
    /// <summary>
    /// イベント関連付け優先度定数
    /// </summary>
    public enum EventPriority : byte
    {
        /// <summary>威力デフォルトアップ効果</summary>
        DefaultPowerUp = 0,

        /// <summary>技の効果</summary>
        Waza,

        /// <summary>位置の効果</summary>
        Pos,

        /// <summary>サイドの効果</summary>
        Side,

        /// <summary>場の効果</summary>
        Field,

        /// <summary>特性(毒系)</summary>
        TokuseiDokusyu,

        /// <summary>特性(通常)</summary>
        Tokusei,

        /// <summary>道具</summary>
        Item,

        /// <summary>特性(アトダシ)</summary>
        TokuseiAtodasi,

        /// <summary>全エフェクト数</summary>
        Num,
        /// <summary>特性の標準優先度 (ハンドラ数に優先度が詰められていないとき)</summary>
        Normal = Tokusei,
    }
}
