namespace BattleEngine.Event
{
    /// <summary>
    /// ハンドラ検索テーブル
    /// </summary>
    public struct EventHandlerTable
    {
        /// <summary>論理イベントID</summary>
        public EventID EventId;

        /// <summary>ハンドラ</summary>
        public EventHandler Handler;
    }
}
