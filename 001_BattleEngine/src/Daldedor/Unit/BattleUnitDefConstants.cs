namespace BattleEngine.Daldedor.Unit
{
    /// <summary>バトルユニットに関する定数</summary>
    public static class BattleUnitDefConstants
    {
        /// <summary>受けたダメージを記憶しておくターン数</summary>
        public const int WazaDmgRecTurnMax = 3;

        /// <summary>受けたダメージを記憶しておく最大数</summary>
        public const int WazaDmgRecMax = 6;

        /// <summary>対面管理する数</summary>
        public const int ConfrontPokeNum = 30;

        /// <summary>ランク最低値</summary>
        public const int RankStatusMin = 0;

        /// <summary>ランク最大値</summary>
        public const int RankStatusMax = 12;

        /// <summary>ランク初期値</summary>
        public const int RankStatusDefault = 6;

        /// <summary>PERMANENTカウンタの最大値</summary>
        public const uint PermCounterMax = 65535;

        /// <summary>ターン状態異常フラグバッファ</summary>
        public const int TurnFlagBufSize = 3;

        /// <summary>状態異常継続値バッファ</summary>
        public const int ContFlagBufSize = 4;

        /// <summary>ずっと効く状態異常のサイズ</summary>
        public const int PermFlagBufSize = 1;

        /// <summary>「とても長い時間」を定義</summary>
        public const int TurnCountNull = 10000;
    }
}
