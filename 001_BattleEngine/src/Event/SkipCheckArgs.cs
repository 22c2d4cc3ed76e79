namespace BattleEngine.Event
{
    /// <summary>
    /// ハンドラスキップ判定関数の引数型
    /// </summary>
    public struct SkipCheckArgs
    {
        /// <summary>パブリックアクセス</summary>
        public object MainModule;

        /// <summary>パブリックアクセス</summary>
        public object BattleEnv;

        /// <summary>わたし</summary>
        public EventFactor MyFactor;

        /// <summary>イベントＩＤ</summary>
        public EventID EventId;

        /// <summary>わたしのタイプ</summary>
        public EventFactorType FactorType;

        /// <summary>わたしのファクターＩＤ</summary>
        public ushort SubId;

        /// <summary>呼び出しＩＤ</summary>
        public uint DependId;
    }
}
