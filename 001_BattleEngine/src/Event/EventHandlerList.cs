/*
 * Builds the flat list of handlers that one event dispatch will call, as factor and handler pairs
 * taken from the container in its call order.
 */
using System.Collections.Generic;

namespace BattleEngine.Event
{
    /// <summary>
    /// 1回のイベント呼び出しで呼ぶハンドラの一覧。呼び出し開始時点の登録ファクターから
    /// 呼び出し順に集めるので、途中で登録されたファクターはそのイベントでは呼ばれない。
    /// </summary>
    public sealed class EventHandlerList
    {
        public readonly struct Entry
        {
            public readonly EventFactor Factor;
            public readonly EventHandler Handler;

            public Entry(EventFactor factor, EventHandler handler)
            {
                Factor = factor;
                Handler = handler;
            }
        }

        private readonly List<Entry> _entries = new();

        public int Count => _entries.Count;
        public Entry this[int index] => _entries[index];

        /// <summary>eventId のハンドラを、眠っていないファクターから呼び出し順に集める</summary>
        public void Collect(EventFactorContainer container, EventID eventId)
        {
            _entries.Clear();
            foreach (var factor in container.GetFactors())
            {
                // Sleeping factors add nothing, and a factor woken later is not added to a list
                // that was already collected.
                if (factor.IsSleep()) continue;
                var table = factor.GetHandlerTable();
                // Only the first GetNumHandlers rows count. Every matching row with a handler adds
                // its own entry, so one factor can appear more than once.
                for (int i = 0; i < factor.GetNumHandlers(); i++)
                {
                    if (table[i].EventId == eventId && table[i].Handler != null)
                    {
                        _entries.Add(new Entry(factor, table[i].Handler));
                    }
                }
            }
        }
    }
}
