namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// とくせいハンドラ
    /// </summary>
    public static partial class EventHandlerTokusei
    {
        #region カスタムワーク用定義

        /** ワークインデックス */
        private const int WIDX0 = 0;
        private const int WIDX1 = 1;
        private const int WIDX2 = 2;
        private const int WIDX3 = 3;
        /// <summary>
        /// Slot 4 is kept apart from the general slots 0 to 3 because Remove reads it on every
        /// factor it finds: any nonzero value there stops the removal loop, so a handler that
        /// stores a value here keeps its own factor and any factors found after it registered.
        /// </summary>
        private const int WIDX_REMOVE_GUARD = 4;
        private const int NUM_WIDX = 5;

        /** メッセージID */
        private const ushort BTL_MSG_ID_RankdownFail_ATK = 0;
        private const ushort BTL_MSG_ID_RankdownFail_HIT = 0;
        private const ushort BTL_MSG_ID_RankdownFail = 0;
        private const ushort BTL_MSG_ID_NoEffect = 0;
        private const ushort BTL_MSG_ID_KonranNoEffect = 0;
        private const ushort BTL_MSG_ID_AirLock = 0;
        private const ushort BTL_MSG_ID_IkarinoTubo = 0;
        private const ushort BTL_MSG_ID_Samehada = 0;
        private const ushort BTL_MSG_ID_SimpleDamage = 0;
        private const ushort BTL_MSG_ID_HorobiNoSango = 0;
        private const ushort BTL_MSG_ID_Trace = 0;
        private const ushort BTL_MSG_ID_YotimuExe = 0;
        private const ushort BTL_MSG_ID_Kikenyoti = 0;
        private const ushort BTL_MSG_ID_Omitoosi = 0;
        private const ushort BTL_MSG_ID_OmitoosiCont = 0;
        private const ushort BTL_MSG_ID_HP_Recover = 0;
        private const ushort BTL_MSG_ID_Koraeru_Exe = 0;
        private const ushort BTL_MSG_ID_Namake = 0;
        private const ushort BTL_MSG_ID_WazaCantUse = 0;
        private const ushort BTL_MSG_ID_MoraibiExe = 0;
        private const ushort BTL_MSG_ID_NightMare = 0;
        private const ushort BTL_MSG_ID_EscapeSuccess = 0;
        private const ushort BTL_MSG_ID_TurboBraze = 0;
        private const ushort BTL_MSG_ID_TeraVoltage = 0;
        private const ushort BTL_MSG_ID_Katayaburi = 0;
        private const ushort BTL_MSG_ID_ChangeForm = 0;
        private const ushort BTL_MSG_ID_WazaRecv = 0;
        private const ushort BTL_MSG_ID_Kyuuban = 0;
        private const ushort BTL_MSG_ID_HedoroEki = 0;
        private const ushort BTL_MSG_ID_Pressure = 0;
        private const ushort BTL_MSG_ID_Nenchaku = 0;
        private const ushort BTL_MSG_ID_Monohiroi = 0;
        private const ushort BTL_MSG_ID_WaruiTeguse = 0;
        private const ushort BTL_MSG_ID_AunNoIki = 0;
        private const ushort BTL_MSG_ID_Dokusyu = 0;
        private const ushort BTL_MSG_ID_RankdownFail_DEF = 0;
        private const ushort BTL_MSG_ID_DarumaOn = 0;
        private const ushort BTL_MSG_ID_DarumaOff = 0;
        private const ushort BTL_MSG_ID_Miira = 0;
        private const ushort BTL_MSG_ID_Syuukaku = 0;
        private const ushort BTL_MSG_ID_Kinchoukan = 0;
        private const ushort BTL_MSG_ID_KagakuHenkaGas = 0;
        private const ushort BTL_MSG_ID_Hensin = 0;
        private const ushort BTL_MSG_ID_MentalVeil = 0;
        private const ushort BTL_MSG_ID_FlowerVeil = 0;
        private const ushort BTL_MSG_ID_SweetVeil = 0;
        private const ushort BTL_MSG_ID_DarkAura = 0;
        private const ushort BTL_MSG_ID_FairyAura = 0;
        private const ushort BTL_MSG_ID_AuraBreak = 0;
        private const ushort BTL_MSG_ID_BattleSwitch_Shield = 0;
        private const ushort BTL_MSG_ID_BattleSwitch_Sord = 0;
        private const ushort BTL_MSG_ID_QuickDraw = 0;
        private const ushort BTL_MSG_ID_Dorobou = 0;
        private const ushort BTL_MSG_ID_Kyousei = 0;
        private const ushort BTL_MSG_ID_Gyogun_On = 0;
        private const ushort BTL_MSG_ID_Gyogun_Off = 0;
        private const ushort BTL_MSG_ID_Receiver = 0;
        private const ushort BTL_MSG_ID_LimitShieldOn = 0;
        private const ushort BTL_MSG_ID_LimitShieldOff = 0;
        private const ushort BTL_MSG_ID_SIMPLE_SwarmChange = 0;
        private const ushort BTL_MSG_ID_SwarmChange = 0;
        private const ushort BTL_MSG_ID_Gitai = 0;
        private const ushort BTL_MSG_ID_Kizunahenge = 0;
        private const ushort BTL_MSG_ID_Kizunahenge2 = 0;
        private const ushort BTL_MSG_ID_SIMPLE_Bakenokawa = 0;
        private const ushort BTL_MSG_ID_Bakenokawa = 0;
        private const ushort BTL_MSG_ID_ZettaiNemuri = 0;
        private const ushort BTL_MSG_ID_Zinbaittai = 0;
        private const ushort BTLEFF_HIMEU_UNOMISAIRU_PIKATYU = 0;
        private const ushort BTLEFF_HIMEU_UNOMISAIRU_KAWAMASU = 0;
        private const ushort BTL_MSG_ID_RankReset = 0;
        private const ushort BTL_MSG_ID_SlowStartON = 0;
        private const ushort BTL_MSG_ID_SlowStartOFF = 0;

        private const int TOK_SLOWSTART_ENABLE_TURN = 5;

        private const int MurakkeRankMax = 5;
        private const int MurakkePatternMax = 20;

        #region 特性クイックドロウ専用
        /// <summary>
        /// These quick-draw indices reuse slots 0 to 2, the same slots as WIDX0 to WIDX2, so a
        /// handler set using these names must not also use the general names for other data in
        /// those slots.
        /// </summary>
        private const byte WIDX_QUICKDRAW_RAND_CHECK_DONE = 0;
        private const byte WIDX_QUICKDRAW_RAND_CHECK_CLEAR = 1;
        private const byte WIDX_QUICKDRAW_MESSAGE_DISPLAY = 2;

        #endregion

        #region 特性ぎょぐん フォルムチェンジ専用値

        private const uint YOWASI_FORMCHANGE_LEVEL_MIN = 20;
        private const uint YOWASI_FORMCHANGE_HP_DENOMINATOR = 4;

        #endregion

        #region 特性にげごし専用定義        

        /// <summary>
        /// Same as the quick-draw indices: slots 0 and 1 overlap WIDX0 and WIDX1 and the ice-face
        /// indices below.
        /// </summary>
        private const byte WIDX_NIGEGOSI_FULFILL_ENOUGH_HP = 0;                    // HP条件満たした
        private const byte WIDX_NIGEGOSI_ATTACKER_DMG_STATUS = 1;      // ダメージ状態

        private const int NIGEGOSI_ATTACKER_DMG_STATUS_NONE = 0;           // ダメージなし（条件未達成）
        private const int NIGEGOSI_ATTACKER_DMG_STATUS_MYATTACK = 1;       // 自分の攻撃技によるダメージ
        private const int NIGEGOSI_ATTACKER_DMG_STATUS_FULFILL_ITEM_EFFECT = 2;    // 道具効果による条件充足

        #endregion

        #region 特性ばけのかわ/アイスフェイス専用定義

        private const int ICEFACE_WIDX_DAMAGE_GUARD_FLAG = 0;
        private const int ICEFACE_WIDX_MEMBERIN_FLAG = 1;

        #endregion

        #endregion

        /// <summary>
        /// 特性ハンドラをイベントへ登録
        /// </summary>
        public static void Add(EventSystem eventSystem, BattleEngine.Daldedor.Unit.BattleUnit unit, BattleEngine.Core.Types.TokuseiNo tokuseiNo)
        {
            // A tokusei with no getter yields a null table, and the method then returns without
            // registering anything.
            var (handlerTable, numHandlers) = GetEventHandlerTable(tokuseiNo);

            if (handlerTable == null) return;

            // "このとくせいハンドラ"が複数あるなら、個別に登録することもありえる。
            // そのときは handlerTable の先頭アドレスを keyCnt 分ずつずらして渡してやれば良い。
            uint pokeID = unit.GetID();

            // The unit's base agility becomes the sub-priority, ordering handlers within the same
            // event priority.
            ushort handlerPri = CalcTokHandlerSubPriority(unit);
            // numHandlers may carry a priority in its upper 16 bits; DevideNumHandlersAndPri
            // splits it, leaving only the real count in keyCnt.
            uint keyCnt = numHandlers;
            EventPriority evPri = DevideNumHandlersAndPri(ref keyCnt);

            // Each factor records the tokusei number as its sub ID and the unit ID as its owner;
            // CommonGetTokuseiNo and Remove rely on those two values.
            eventSystem.AddFactor(
                EventFactorType.Tokusei,
                (ushort)tokuseiNo,
                evPri,
                handlerPri,
                (byte)pokeID,
                handlerTable,
                (byte)keyCnt
            );
        }

        /// <summary>
        /// 特性ハンドラをイベントから削除
        /// </summary>
        public static void Remove(EventSystem eventSystem, BattleEngine.Daldedor.Unit.BattleUnit unit)
        {
            EventFactorContainer factorContainer = eventSystem.GetFactorContainer();
            byte targetPokeID = unit.GetID();
            EventFactor? pFactor;

            // Each pass searches again for a tokusei factor owned by this unit, so the loop ends
            // once none is left.
            while ((pFactor = factorContainer.SeekFactor(EventFactorType.Tokusei, targetPokeID)) != null)
            {
                // Returning here, rather than skipping to the next factor, also leaves any factors
                // found after the guarded one registered.
                if (pFactor.GetWorkValue(WIDX_REMOVE_GUARD) != 0)
                {
                    // どうあがいても削除できないとくせいが存在するので抜ける
                    return;
                }

                // Removal must happen inside the loop so the next SeekFactor call returns a
                // different factor or null.
                eventSystem.RemoveFactor(pFactor);
            }
        }

        /// <summary>
        /// 2体のとくせいハンドラを削除し、それぞれ再登録する
        /// </summary>
        public static void Swap(EventSystem eventSystem, BattleEngine.Daldedor.Unit.BattleUnit pp1, BattleEngine.Daldedor.Unit.BattleUnit pp2)
        {
            EventFactorContainer factorContainer = eventSystem.GetFactorContainer();

            byte pokeID1 = pp1.GetID();
            byte pokeID2 = pp2.GetID();
            EventFactor factor1, factor2;

            // Only the first tokusei factor found for each unit is removed, and the removal guard
            // slot is not checked here, unlike in Remove.
            factor1 = factorContainer.SeekFactor(EventFactorType.Tokusei, pokeID1)!;
            factor2 = factorContainer.SeekFactor(EventFactorType.Tokusei, pokeID2)!;

            // The null-forgiving operator only silences the compiler; SeekFactor can still return
            // null when a unit has no tokusei factor, and these checks handle that.
            if (factor1 != null)
            {
                eventSystem.RemoveFactor(factor1);
            }

            if (factor2 != null)
            {
                eventSystem.RemoveFactor(factor2);
            }

            // Re-registration uses whatever GetTokuseiNo returns at this point, so the units must
            // already hold their new tokusei numbers for the swap to take effect.
            Add(eventSystem, pp1, pp1.GetTokuseiNo());
            Add(eventSystem, pp2, pp2.GetTokuseiNo());
        }

        /// <summary>
        /// 指定した特性コードからハンドラテーブルを取得
        /// </summary>
        public static (EventHandlerTable[]? handlerTable, uint numHandlers) GetEventHandlerTable(BattleEngine.Core.Types.TokuseiNo tokuseiNo)
        {
            HandlerGetFunc handlerGetFunc = GetHandlerGetFunc(tokuseiNo);
            // A null getter means the tokusei has no handlers; callers receive (null, 0).
            if (handlerGetFunc == null) return (null, 0);

            var (handlerTable, numHandlers) = handlerGetFunc();
            return (handlerTable, numHandlers);
        }

        /// <summary>
        /// 引数のポケモンからとくせいハンドラ登録の際に必要なサブ優先度を算出
        /// </summary>
        private static ushort CalcTokHandlerSubPriority(BattleEngine.Daldedor.Unit.BattleUnit unit)
        {
            // 素早い順に並ぶように
            return unit.GetBaseAgility();
        }

        /// <summary>
        /// ハンドラの数と優先度情報をまぜこぜにして格納するビット構造。
        /// </summary>
        private static uint NumHandlersWithHandlerPri(ushort pri, ushort numHandlers)
        {
            // The priority goes in bits 16 to 31 and the count in bits 0 to 15; for example pri 2
            // and 3 handlers pack to 0x00020003.
            return (uint)pri << 16 | (uint)numHandlers;
        }

        /// <summary>
        /// NumHandlersWithHandlerPri（）で詰めた情報を、元の2つの数値に割って返す
        /// </summary>
        private static EventPriority DevideNumHandlersAndPri(ref uint numHandlers)
        {
            uint work = numHandlers;

            // Reading the upper half back out: 0x00020003 gives pri 2, while a plain count such as
            // 4 gives pri 0.
            var pri = (ushort)((work >> 16) & 0xFFFF);
            // A zero priority field means none was packed, so the handlers fall back to the normal
            // event priority.
            if (pri == 0) pri = (ushort)EventPriority.Normal;

            // The caller's variable is overwritten with just the lower 16 bits, so 0x00020003
            // becomes 3 and a plain 4 stays 4.
            numHandlers = work & 0xFFFF;
            // The priority is narrowed to a byte before it is converted to EventPriority.
            return (EventPriority)(byte)pri;
        }

        /// <summary>
        /// 確率判定（0-99値で渡す）
        /// </summary>
        private static bool IsOccurPer(EventHandlerArgs args, uint per)
        {
            // The battle calculator makes the draw; the per argument follows the 0-99 scale named
            // in the summary.
            var calc = HandlerCommon.GetBattleCalc(args);
            return calc.IsOccurPer(per);
        }

        /// <summary>
        /// 指定ポケモンのローカル天候が晴れか判定
        /// </summary>
        private static bool CommonIsShineLocalWeather(EventHandlerArgs args, uint pokeID)
        {
            // The local weather at this unit is used rather than a field-wide value, and the unit
            // ID is narrowed to a byte for the lookup.
            BattleEngine.Core.Types.BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            var calc = HandlerCommon.GetBattleCalc(args);
            return calc.IsShineWeather(weather);
        }

        /// <summary>
        /// 個別の特性コードを取得
        /// </summary>
        private static BattleEngine.Core.Types.TokuseiNo CommonGetTokuseiNo(EventHandlerArgs args)
        {
            // This returns the sub ID that Add registered for the factor, which is the tokusei
            // number.
            return (BattleEngine.Core.Types.TokuseiNo)HandlerCommon.GetSubID(args);
        }

        /// <summary>
        /// Together with CommonIkakuNoEffect_RankEffectFailed, this forms a two-step check keyed on
        /// one work slot: this step marks a rank effect whose cause was rewritten, and the failure
        /// step later shows the message.
        /// </summary>
        private static void CommonIkakuNoEffect_RankEffectLastCheck(EventHandlerArgs args, uint pokeID, int workIdx)
        {
            // Only rank effects aimed at the handler's own unit are considered.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            { return; }

            if ((BattleEngine.Core.Types.RankEffectCause)HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause)
                == BattleEngine.Core.Types.RankEffectCause.Intimidate)
            {
                // The intimidate cause is rewritten to BattleForecast; the work slot records 1
                // only if the rewrite succeeded, so a failed rewrite never leads to the failure
                // message.
                bool success = HandlerCommon.RewriteEventVar(args, EventVarLabel.RankeffectCause, (int)BattleEngine.Core.Types.RankEffectCause.BattleForecast);
                HandlerCommon.SetWorkValue(args, (byte)workIdx, success ? 1 : 0);
            }
        }

        private static void CommonIkakuNoEffect_RankEffectFailed(EventHandlerArgs args, uint pokeID, int workIdx)
        {
            // The message is shown only when the failed rank effect targets this unit and the
            // last-check step set the flag in workIdx.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID
                || HandlerCommon.GetWorkValue(args, (byte)workIdx) == 0)
            { return; }

            // The flag is cleared before the message is sent, so each marked rank effect produces
            // at most one failure message.
            HandlerCommon.SetWorkValue(args, (byte)workIdx, 0);

            var msg = new BattleEngine.Section.FromEventMessageDescription();
            // The tokusei window is shown for the owning unit, and the message always uses the
            // attack rank-down failure ID with the unit ID as its single argument.
            msg.IsDisplayTokuseiWindow = true;
            msg.PokeID = (byte)pokeID;
            msg.Message.Setup(BattleEngine.Core.Types.BattleStringType.Set, BTL_MSG_ID_RankdownFail_ATK);
            msg.Message.AddArg((int)pokeID);
            // The message is flagged as a failure message before it is handed to
            // HandlerCommon.Message.
            msg.Message.SetFailMsgFlag();
            HandlerCommon.Message(args, msg);
        }
    }
}
