namespace BattleEngine.Event
{
    /// <summary>
    /// なつき度系定数
    /// </summary>
    public static class KawaigariConstants
    {
        /// <summary>必ず急所に当たるなつき度基準値 (KAWAIGARI_CRITICAL_NATSUKI)</summary>
        public const byte CriticalNatsuki = 255;

        /// <summary>絶対避けるなつき度基準値(KAWAIGARI_AVOID_NATSUKI)</summary>
        public const byte AvoidNatsuki = 255;

        /// <summary>技回避率がアップ(WAZA_AVOID_VALUE)</summary>
        public const byte AvoidValue = 10;

        /// <summary>こらえるが命中率２５％で発動するなつき度条件(KAWAIGARI_KORAE_NATSUKI_1)</summary>
        public const byte KoraeruNatsuki1 = 255;

        /// <summary>こらえるが命中率２０％で発動するなつき度条件(KAWAIGARI_KORAE_NATSUKI_2)</summary>
        public const byte KoraeruNatsuki2 = 220;

        /// <summary>こらえるが命中率１５％で発動するなつき度条件(KAWAIGARI_KORAE_NATSUKI_3)</summary>
        public const byte KoraeruNatsuki3 = 180;

        /// <summary>こらえるが命中率２０％で発動する場合の確率(CONST_KAWAIGARI_KORAE_1_PER)</summary>
        public const byte KoraeruPercentage1 = 20;

        /// <summary>こらえるが命中率１５％で発動する場合の確率(CONST_KAWAIGARI_KORAE_2_PER)</summary>
        public const byte KoraeruPercentage2 = 15;

        /// <summary>こらえるが命中率１０％で発動する場合の確率(CONST_KAWAIGARI_KORAE_3_PER)</summary>
        public const byte KoraeruPercentage3 = 10;

        /// <summary>ねむけが発動するなつき度最大条件値(KAWAIGARI_NEMURI_NATSUKI)(余談 なつき度最高だと対象技ねむりとさいみんじゅつは失敗になります)</summary>
        public const byte SleepNatsuki = 255;

        /// <summary>「そんげん」が発動するなつき度条件(HAWAIGARI_BATSUGUN_NATSUKI)</summary>
        public const byte BatsugunNatsuki = 255;
    }
}
