namespace BattleEngine.Field
{
    /// <summary>
    /// 陣営効果タイプ
    /// </summary>
    public enum BtlSideEffect
    {
        /// <summary>リフレクター</summary>
        Reflector = 0,

        /// <summary>ひかりのかべ</summary>
        LightScreen,

        /// <summary>しんぴのまもり</summary>
        Safeguard,

        /// <summary>しろいきり</summary>
        Mist,

        /// <summary>おいかぜ</summary>
        Tailwind,

        /// <summary>おまじない</summary>
        LuckyChant,

        /// <summary>まきびし</summary>
        Spikes,

        /// <summary>どくびし</summary>
        ToxicSpikes,

        /// <summary>ステルスロック</summary>
        StealthRock,

        /// <summary>ワイドガード</summary>
        WideGuard,

        /// <summary>ファストガード</summary>
        QuickGuard,

        /// <summary>レインボー</summary>
        Rainbow,

        /// <summary>火の海</summary>
        SeaOfFire,

        /// <summary>スワンプ</summary>
        Swamp,

        /// <summary>ねばねばネット</summary>
        StickyWeb,

        /// <summary>たたみがえし</summary>
        MatBlock,

        /// <summary>トリックガード</summary>
        CraftyShield,

        /// <summary>オーロラベール</summary>
        AuroraVeil,

        /// <summary>スポットライト</summary>
        Spotlight,

        /// <summary>最大数</summary>
        Max,

        /// <summary>無し</summary>
        Null = Max,
    }
}
