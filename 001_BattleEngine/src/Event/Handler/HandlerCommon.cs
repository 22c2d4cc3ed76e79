/*
 * Gives event handlers one static entry point for reading and rewriting the current event's
 * variables, changing the handler's own factor, and reaching the battle tables. Most members
 * forward to args.EventSystem or args.MyFactor, so they act on whatever event and factor the
 * caller's args carry. The table provider, section utility and IFreeFallChecker are kept in static
 * fields that every battle shares, set by InjectDependencies. GetBattleCalc throws until that call
 * has been made.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ハンドラ共通処理：イベント変数・ファクターのワーク・戦闘状態の参照と、セクションへの
    /// 処理依頼 (ダメージ・回復・状態異常・ランク効果など)
    /// </summary>
    public static partial class HandlerCommon
    {
        /// <summary>
        /// These are static, so a later InjectDependencies call replaces them for every handler;
        /// each stays null until the first call.
        /// </summary>
        private static IBattleTableProvider? _battleTable;
        private static ISectionUtilQuery? _sectionUtil;
        private static IFreeFallChecker? _freeFallChecker;

        /// <summary>戦闘の生成時に依存先を渡す (BattleSetup)</summary>
        public static void InjectDependencies(IBattleTableProvider battleTable, ISectionUtilQuery sectionUtil, IFreeFallChecker freeFallChecker)
        {
            // Each call overwrites all three fields together.
            _battleTable = battleTable;
            _sectionUtil = sectionUtil;
            _freeFallChecker = freeFallChecker;
        }

        /// <summary>
        /// These cast the untyped members of args to their concrete types; if args carries a
        /// different type, the cast throws InvalidCastException.
        /// </summary>
        private static BattleEnv.BattleEnv Env(EventHandlerArgs args) => (BattleEnv.BattleEnv)args.BattleEnv;
        private static SectionContainer Section(EventHandlerArgs args) => (SectionContainer)args.SectionContainer;
        private static IHandlerMainModule MainModule(EventHandlerArgs args) => (IHandlerMainModule)args.MainModule;

        /// <summary>技・道具・タイプ相性などの表と計算</summary>
        public static IBattleTableProvider GetBattleCalc(EventHandlerArgs args)
            => _battleTable ?? throw new InvalidOperationException("HandlerCommon.InjectDependencies has not been called");

        // ------------------------------------------------------------------
        // イベント変数
        // ------------------------------------------------------------------

        /// <summary>現在のイベントの変数。積まれていなければ 0</summary>
        public static int GetEventVar(EventHandlerArgs args, EventVarLabel label) => args.EventSystem.GetValue(label);

        /// <summary>現在のイベントに変数が積まれていれば true と値</summary>
        public static bool GetEventVarIfExist(EventHandlerArgs args, EventVarLabel label, out int value)
            => args.EventSystem.TryGetValue(label, out value);

        /// <summary>
        /// These read the int event variable and cast it to the enum, so a variable that was never
        /// pushed reads 0 and becomes the enum's zero value.
        /// </summary>
        public static PokeType GetEventVar_WAZA_TYPE(EventHandlerArgs args) => (PokeType)GetEventVar(args, EventVarLabel.WazaType);
        public static WazaDamageType GetEventVar_DAMAGE_TYPE(EventHandlerArgs args) => (WazaDamageType)GetEventVar(args, EventVarLabel.DamageType);
        public static PokeType GetEventVar_POKE_TYPE(EventHandlerArgs args) => (PokeType)GetEventVar(args, EventVarLabel.PokeType);

        /// <summary>
        /// 変数を書き換える。積まれていない変数・書き換えを許さない変数 (定数・書き換え済みの1回限り・
        /// 乗算値) は書き換えず false
        /// </summary>
        public static bool RewriteEventVar(EventHandlerArgs args, EventVarLabel label, int value) => args.EventSystem.RewriteValue(label, value);
        /// <summary>
        /// Booleans are stored as 1 or 0, fixed-point values as their raw integer, and enums
        /// through Convert.ToInt32, so every overload ends in the int rewrite and follows its
        /// refusal rules.
        /// </summary>
        public static bool RewriteEventVar(EventHandlerArgs args, EventVarLabel label, bool value) => RewriteEventVar(args, label, value ? 1 : 0);
        public static bool RewriteEventVar(EventHandlerArgs args, EventVarLabel label, Fx32 value) => RewriteEventVar(args, label, value.Raw);
        public static bool RewriteEventVar<T>(EventHandlerArgs args, EventVarLabel label, T value) where T : struct, Enum
            => RewriteEventVar(args, label, Convert.ToInt32(value));

        /// <summary>乗算値に倍率を掛ける。乗算値でなければ何もしない</summary>
        public static bool MulEventVar(EventHandlerArgs args, EventVarLabel label, Fx32 ratio) => args.EventSystem.MulValue(label, ratio);

        /// <summary>参照で渡された変数 (文字列パラメータ・継続パラメータの箱など)</summary>
        public static T? GetWorkObject<T>(EventHandlerArgs args, EventVarLabel label) where T : class
            => args.EventSystem.GetWorkObject<T>(label);

        /// <summary>技威力 (WazaPower) を倍にする</summary>
        public static bool MulWazaBasePower(EventHandlerArgs args, int ratio)
            => RewriteEventVar(args, EventVarLabel.WazaPower, GetEventVar(args, EventVarLabel.WazaPower) * ratio);

        // ------------------------------------------------------------------
        // 自分のファクター
        // ------------------------------------------------------------------

        public static int GetWorkValue(EventHandlerArgs args, int index) => args.MyFactor.GetWorkValue(index);
        public static void SetWorkValue(EventHandlerArgs args, int index, int value) => args.MyFactor.SetWorkValue(index, value);
        /// <summary>
        /// The uint is cast to int; in an unchecked context a value above int.MaxValue keeps its
        /// bits and reads back negative through GetWorkValue.
        /// </summary>
        public static void SetWorkValue(EventHandlerArgs args, int index, uint value) => args.MyFactor.SetWorkValue(index, (int)value);

        /// <summary>ファクターのサブID (技番号・特性番号・道具番号など)</summary>
        public static ushort GetSubID(EventHandlerArgs args) => args.MyFactor.GetSubID();

        /// <summary>自分のファクターを削除する</summary>
        public static void RemoveFactor(EventHandlerArgs args) => args.EventSystem.RemoveFactor(args.MyFactor);

        /// <summary>自分のファクターを持ち主から切り離す (行動の終わりまで残る)</summary>
        public static void ConvertForIsolate(EventHandlerArgs args) => args.MyFactor.ConvertForIsolate();

        /// <summary>他のファクターのハンドラを飛ばす判定を付ける (かたやぶり等)</summary>
        public static void AttachSkipCheckHandler(EventHandlerArgs args, SkipCheckHandlerID id) => args.MyFactor.AttachSkipCheckHandler(id);
        public static void DetachSkipCheckHandler(EventHandlerArgs args) => args.MyFactor.DetachSkipCheckHandler();

        /// <summary>追加とくせい (Event_GetAdditionalTokusei) に1つ加える</summary>
        public static void AddAdditionalTokusei(EventHandlerArgs args, TokuseiNo tokusei)
        {
            // Slots fill in order: with a count of 0 the ability goes to AdditionalTokuseiNo1 and
            // the count becomes 1; with a count of 1 it goes to the label right after
            // AdditionalTokuseiNo1 and the count becomes 2; at 2 or more nothing happens.
            int num = GetEventVar(args, EventVarLabel.AdditionalTokuseiNum);
            if (num >= 2) return;
            // The count rises only if the slot rewrite succeeded, so a refused write leaves both
            // the slot and the count unchanged.
            if (RewriteEventVar(args, EventVarLabel.AdditionalTokuseiNo1 + num, (int)tokusei))
            {
                RewriteEventVar(args, EventVarLabel.AdditionalTokuseiNum, num + 1);
            }
        }
    }
}
