/*
 * Holds one lookup entry that ties an EventID to its EventHandler delegate, plus an optional local
 * context and a flag for copying that context at registration; the constructor leaves the context
 * null and copying off.
 */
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
        /// <summary>ハンドラに渡すローカルコンテキスト</summary>
        public object? LocalContext;
        /// <summary>登録時にローカルコンテキストを複製するか</summary>
        public bool IsCopyLocalContext;

        public EventHandlerTable(EventID eventId, EventHandler handler)
        {
            EventId = eventId;
            Handler = handler;
            LocalContext = null;
            IsCopyLocalContext = false;
        }
    }
}
