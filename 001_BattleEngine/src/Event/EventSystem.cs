/*
 * Keeps the registered factors, a stack of event variable frames, and the dispatch of handlers.
 * Factors live in the container that the context supplies, and adding, removing, sleeping and
 * waking act on that container and on each factor's flags. Callers push a frame, set labelled
 * values, call CallHandlers and read the results, while handlers read and rewrite the same frame.
 * Before each handler runs, the context and the other factors' skip checks may veto it, and a
 * handler can stop all the rest by setting SkipRemainHandler.
 */
using BattleEngine.Core.Math;

namespace BattleEngine.Event
{
    /// <summary>
    /// イベントシステム：ファクターの登録・削除・休止と、イベント変数スタック、ハンドラ呼び出し
    /// </summary>
    public sealed class EventSystem
    {
        private readonly IEventSystemContext _context;
        private readonly EventVarStack _varStack = new();
        /// <summary>
        /// A single shared EventVar that holds a reference to the variable stack. Every
        /// CallHandlers passes this same object to the handlers as EventWork.
        /// </summary>
        private readonly EventVar _eventWork = new();

        public EventSystem(IEventSystemContext context)
        {
            _context = context;
            _eventWork.SetWorkObject(_varStack);
        }

        public EventFactorContainer GetFactorContainer() => _context.GetEventFactorContainer();

        /// <summary>
        /// ファクターを登録する。ハンドラテーブルが無いか、箱が満杯なら null
        /// </summary>
        public EventFactor? AddFactor(EventFactorType factorType, ushort subId, EventPriority priority, uint subPriority,
            uint dependId, EventHandlerTable[] handlerTable, byte numHandlers)
        {
            // A null table is refused before any factor is built. When the container rejects the
            // new factor, it is dropped and null is returned.
            if (handlerTable == null) return null;
            var factor = new EventFactor(factorType, subId, priority, subPriority, dependId, handlerTable, numHandlers);
            return GetFactorContainer().AddFactor(factor) ? factor : null;
        }

        /// <summary>
        /// ファクターを削除する。呼び出し中のイベントでも、まだ呼ばれていないハンドラは呼ばれない
        /// </summary>
        public void RemoveFactor(EventFactor factor)
        {
            // The removed mark is set first, because a CallHandlers already in progress still
            // holds this factor in its collected list and checks IsRemoved before each call.
            factor.MarkRemoved();
            GetFactorContainer().RemoveFactor(factor);
        }

        /// <summary>指定ポケモンの指定種類のファクターを休止</summary>
        public void SleepFactors(uint dependId, EventFactorType factorType)
        {
            foreach (var f in GetFactorContainer().GetFactors())
            {
                // Both the type and the owner ID must match, so a factor of another type on the
                // same Pokémon stays awake.
                if (f.GetFactorType() == factorType && f.GetDependID() == dependId) f.Sleep();
            }
        }

        /// <summary>指定ポケモンの指定種類のファクターを再開</summary>
        public void WakeFactors(uint dependId, EventFactorType factorType)
        {
            foreach (var f in GetFactorContainer().GetFactors())
            {
                if (f.GetFactorType() == factorType && f.GetDependID() == dependId) f.Wake();
            }
        }

        /// <summary>全ファクターを再開</summary>
        public void WakeAllFactors()
        {
            foreach (var f in GetFactorContainer().GetFactors()) f.Wake();
        }

        /// <summary>持ち主から切り離されたファクターを全て削除</summary>
        public void RemoveIsolateFactors()
        {
            var container = GetFactorContainer();
            EventFactor? f;
            // Each pass seeks the next Isolate factor again. The loop ends only because
            // RemoveFactor takes each found factor out of the container; otherwise SeekFactor
            // would keep returning it.
            while ((f = container.SeekFactor(EventFactorType.Isolate)) != null)
            {
                RemoveFactor(f);
            }
        }

        /// <summary>
        /// イベント変数スタックが空であることを確かめ、積み残しがあれば空に戻す
        /// </summary>
        public bool EventVarCheckStackCleared()
        {
            // A non-empty stack here means some Push had no matching Pop. The stack is emptied so
            // the next event starts from nothing, and false reports the leftover.
            if (_varStack.IsEmpty()) return true;
            _varStack.ToEmpty();
            return false;
        }

        // ------------------------------------------------------------------
        // イベント変数
        // ------------------------------------------------------------------

        /// <summary>新しいイベント変数フレームを積む</summary>
        public void PushVars() => _varStack.Push();

        /// <summary>現在のイベント変数フレームを降ろす</summary>
        public void PopVars() => _varStack.Pop();

        private EventVar? NewVar(EventVarLabel label)
        {
            // GetNewPoint may yield null. In that case the label is not set, and the Set call that
            // asked for it does nothing, without any error.
            EventVar? var = _varStack.GetNewPoint(label);
            var?.SetLabel(label);
            return var;
        }

        /// <summary>自由に書き換えられる値</summary>
        public void SetValue(EventVarLabel label, int value) => NewVar(label)?.SetValue(value);

        /// <summary>書き換えできない値</summary>
        public void SetConstValue(EventVarLabel label, int value) => NewVar(label)?.SetConstValue(value);

        /// <summary>1度だけ書き換えられる値</summary>
        public void SetRewriteOnceValue(EventVarLabel label, int value) => NewVar(label)?.SetRewriteOnceValue(value);

        /// <summary>乗算だけができる値 (固定小数の生値)。min/max が両方0なら上下限なし</summary>
        public void SetMulValue(EventVarLabel label, int value, Fx32 min, Fx32 max) => NewVar(label)?.SetMulValue(value, min, max);

        /// <summary>参照を渡す値</summary>
        public void SetWorkObject(EventVarLabel label, object obj) => NewVar(label)?.SetWorkObject(obj);

        /// <summary>現在のフレームの値。無ければ 0</summary>
        public int GetValue(EventVarLabel label) => _varStack.Find(label)?.GetValue() ?? 0;

        /// <summary>現在のフレームの値があるか</summary>
        public bool TryGetValue(EventVarLabel label, out int value)
        {
            EventVar? var = _varStack.Find(label);
            // A missing label yields 0, just as GetValue does. Only the return value tells a
            // stored 0 apart from an absent label.
            value = var?.GetValue() ?? 0;
            return var != null;
        }

        /// <summary>値を書き換える。無い変数と書き換えを許さない変数は false</summary>
        public bool RewriteValue(EventVarLabel label, int value) => _varStack.Find(label)?.RewriteValue(value) ?? false;

        /// <summary>乗算値に掛ける。無い変数と乗算値でない変数は false</summary>
        public bool MulValue(EventVarLabel label, Fx32 ratio)
        {
            EventVar? var = _varStack.Find(label);
            if (var == null) return false;
            var.MulValue(ratio);
            return true;
        }

        public T? GetWorkObject<T>(EventVarLabel label) where T : class => _varStack.Find(label)?.GetWorkObject<T>();

        // ------------------------------------------------------------------
        // ハンドラ呼び出し
        // ------------------------------------------------------------------

        /// <summary>
        /// eventId のハンドラを、呼び出し開始時点で登録されているファクターから呼び出し順に呼ぶ。
        /// 途中で削除・休止されたファクターと、スキップチェックにかかったファクターは呼ばない。
        /// ハンドラが SkipRemainHandler を立てたら、残りのハンドラは呼ばない。
        /// </summary>
        public void CallHandlers(EventID eventId, EventHandlerArgs args)
        {
            // The list is collected once, before the loop, so a factor added by a handler during
            // this event is not called. Removal and sleep, by contrast, are checked for each
            // entry.
            var list = new EventHandlerList();
            list.Collect(GetFactorContainer(), eventId);
            args.EventSystem = this;
            args.EventWork = _eventWork;
            for (int i = 0; i < list.Count; i++)
            {
                var entry = list[i];
                var factor = entry.Factor;
                if (factor.IsRemoved() || factor.IsSleep()) continue;
                if (IsSkipped(factor, eventId, args)) continue;
                args.MyFactor = factor;
                entry.Handler(args, factor.GetDependID());
                // The flag is read through GetValue, so it counts as 0 unless a frame holds that
                // label. A handler that sets it to 1 ends the loop right after its own call.
                if (GetValue(EventVarLabel.SkipRemainHandler) != 0) break;
            }
        }

        /// <summary>
        /// 他のファクターが付けたスキップチェック (かたやぶり・すりぬけ等) か、コンテキストが
        /// このファクターのハンドラを飛ばすと判定したか
        /// </summary>
        private bool IsSkipped(EventFactor factor, EventID eventId, EventHandlerArgs args)
        {
            if (_context.CheckHandlerSkip(factor, eventId)) return true;
            foreach (var checker in GetFactorContainer().GetFactors())
            {
                SkipCheckHandlerID id = checker.GetSkipCheckHandler();
                // Checkers without a skip handler, sleeping checkers, and the factor itself are
                // passed over, so a factor never skips its own handlers.
                if (id == SkipCheckHandlerID.Invalid || checker == factor || checker.IsSleep()) continue;
                var skipArgs = new SkipCheckArgs
                {
                    MainModule = args.MainModule,
                    BattleEnv = args.BattleEnv,
                    MyFactor = checker,
                    EventId = eventId,
                    FactorType = factor.GetFactorType(),
                    SubId = factor.GetSubID(),
                    DependId = factor.GetDependID(),
                };
                // The first checker that returns true skips the handler, and the remaining
                // checkers are not asked.
                if (SkipCheckHandler.Check(id, in skipArgs)) return true;
            }
            return false;
        }
    }
}
