namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// 道具ハンドラ用定数
    /// </summary>
    public static class HandlerItemConstants
    {
        /// <summary>道具ID0</summary>
        public const ushort DummyData = 0;

        /// <summary>はっきんだま</summary>
        public const ushort HakkinDama = 112;

        /// <summary>あいいろのたま</summary>
        public const ushort AiironoTama = 0;

        /// <summary>べにいろのたま</summary>
        public const ushort BeniironoTama = 0;

        /// <summary>くちたつるぎ</summary>
        public const ushort KuchitaTsurugi = 1103;

        /// <summary>くちたたて</summary>
        public const ushort KuchitaTate = 1104;
    }
}
