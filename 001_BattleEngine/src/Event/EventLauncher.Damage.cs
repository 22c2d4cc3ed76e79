/*
 * Event entry points for hit checks, critical hits, type matchups, move damage, surviving a
 * knockout, damage reactions, recoil, recovery and drain. Every public method opens a variable
 * frame with Push, seeds labels with SetConst, Set, SetOnce or SetMul, runs one or more handler
 * stages through CallHandlers, reads the labels back and closes the frame with Pop, including on
 * early returns. Handlers therefore talk to the engine only through these labels, and some labels
 * have several aliases that handlers may write instead. Event_CalcDamage chains about a dozen
 * stages in a fixed order and truncates to an integer at each step, so reordering steps changes
 * results.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using WazaParam = BattleEngine.BattleEnv.WazaParam;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Section;

namespace BattleEngine.Event
{
    /// <summary>
    /// 命中・急所・相性・ダメージ計算・ダメージ反応・こらえる・吸収のイベント
    /// </summary>
    public partial class EventLauncher
    {
        /// <summary>
        /// Lower and upper bounds passed to SetMul for every ratio label seeded with Fx32.One,
        /// except the drain ratio, which gets its own bounds.
        /// </summary>
        private static readonly Fx32 RatioMin = Fx32.FromDouble(0.01);
        private static readonly Fx32 RatioMax = Fx32.FromDouble(32);

        /// <summary>命中ランク補正 (-6〜+6) の倍率 (分子/分母)</summary>
        private static readonly byte[,] HitRankTable =
        {
            { 3, 9 }, { 3, 8 }, { 3, 7 }, { 3, 6 }, { 3, 5 }, { 3, 4 }, { 3, 3 },
            { 4, 3 }, { 5, 3 }, { 6, 3 }, { 7, 3 }, { 8, 3 }, { 9, 3 },
        };

        /// <summary>
        /// Scales by a fixed-point ratio: multiplies in 64 bits, then shifts right by Fx32.Shift
        /// and floors negatives to 0. With ratio 1.5, a value of 100 gives 150 and a value of 3
        /// gives 4, because the fraction is dropped.
        /// </summary>
        private static uint MulRatio(uint value, Fx32 ratio) => (uint)System.Math.Max(0L, ((long)value * ratio.Raw) >> Fx32.Shift);

        /// <summary>能力値に対応するランク</summary>
        private static ValueID RankVid(ValueID vid) => vid switch
        {
            ValueID.Attack => ValueID.AttackRank,
            ValueID.Defence => ValueID.DefenceRank,
            ValueID.SpAttack => ValueID.SpAttackRank,
            ValueID.SpDefence => ValueID.SpDefenceRank,
            _ => ValueID.AgilityRank,
        };

        /// <summary>相性を倍率としてダメージに掛ける</summary>
        private static uint ApplyAffinity(uint damage, BattleTypeAffinity affinity)
        {
            // Times0 must return before the shift, because its distance from Times1 is not a
            // halving step.
            if (affinity == BattleTypeAffinity.Times0) return 0;
            // Each enum step above Times1 doubles the damage and each step below halves it. An
            // affinity two steps above Times1 turns 40 into 160, and one step below turns 41 into
            // 20.
            int shift = (int)affinity - (int)BattleTypeAffinity.Times1;
            return shift >= 0 ? damage << shift : damage >> -shift;
        }

        // ------------------------------------------------------------------
        // 命中
        // ------------------------------------------------------------------

        /// <summary>命中判定を飛ばして当てるか</summary>
        public bool Event_SkipAvoidCheck(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            // Handlers report a forced hit by setting GenFlag, which starts false, so with no
            // handler the normal hit check is kept.
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.SkipAvoidCheck);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>命中判定。なつき度で避けた場合は当たらず isFriendshipActive</summary>
        public bool Event_CheckHit(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam, out bool isFriendshipActive)
        {
            isFriendshipActive = false;
            // Moves that always hit, and situations the section utility reports as a sure hit,
            // return before Push, so no Pop is needed on this path.
            if (_wazaData.IsAlwaysHit(wazaParam.WazaId) || _sectionUtil.CheckMustHit(attacker, target)) return true;

            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // 必ず当たる状況 (あめのかみなり・ちいさくなるへのふみつけ等)
            SetOnce(EventVarLabel.ExcuseHit, false);
            // Handlers can force a hit through either ExcuseHit or ContinueFlag, and both are
            // reset before the stage.
            Set(EventVarLabel.ContinueFlag, false);
            CallHandlers(EventID.CalcHitCancel);
            if (GetBool(EventVarLabel.ExcuseHit) || GetBool(EventVarLabel.ContinueFlag))
            {
                // This early return must Pop because the frame is already open.
                Pop();
                return true;
            }
            // Raw hit and evasion ranks go to handlers first, which may zero or shift either one
            // before the difference is taken.
            Set(EventVarLabel.HitRank, attacker.GetValue(ValueID.HitRatio));
            Set(EventVarLabel.AvoidRank, target.GetValue(ValueID.AvoidRatio));
            CallHandlers(EventID.WazaHitRank);
            // The net rank is clamped to -6..+6 so it always indexes a table row. Hit +1 against
            // evasion -2 gives 3, which is row 9 {6,3}.
            int rank = System.Math.Clamp(Get(EventVarLabel.HitRank) - Get(EventVarLabel.AvoidRank), -6, 6);
            uint per = _wazaData.GetHitPer(wazaParam.WazaId);
            // Integer scaling of the base accuracy. With 70 and row 9, 70*6/3 = 140. With 70 and
            // rank -1 (row 5 {3,4}), 70*3/4 = 52.
            per = per * HitRankTable[rank + 6, 0] / HitRankTable[rank + 6, 1];
            // HitPer already includes the rank scaling when the ratio handlers see it, so they can
            // overwrite it or scale it through Ratio.
            Set(EventVarLabel.HitPer, (int)per);
            SetMul(EventVarLabel.Ratio, Fx32.One, RatioMin, RatioMax);
            CallHandlers(EventID.WazaHitRatio);
            // A negative HitPer is floored to 0 before the ratio is applied, so it can never hit.
            per = MulRatio((uint)System.Math.Max(0, Get(EventVarLabel.HitPer)), GetFx(EventVarLabel.Ratio));
            Pop();
            // The roll is drawn after Pop. Any per of 100 or more beats every roll below 100.
            return _mainModule.GetRand(100) < per;
        }

        /// <summary>一撃必殺の命中判定。失敗メッセージをハンドラが出したら messageSet</summary>
        public bool Event_CheckIchigeki(out bool messageSet, BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // FailFlag starts true when the target's level is above the attacker's, so the move
            // fails unless a handler clears it.
            SetOnce(EventVarLabel.FailFlag, target.GetLevel() > attacker.GetLevel());
            // MsgFlag is read at the end whatever the outcome, so any of the three stages can
            // report that it showed a failure message.
            Set(EventVarLabel.MsgFlag, false);
            SetOnce(EventVarLabel.WazaMatchFlg, false);
            CallHandlers(EventID.IchigekiCheck);
            // がんじょうは WazaMatchFlg、ばけのかわ等は DamageGuardFlag で一撃必殺を防ぐ
            bool fail = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.WazaMatchFlg);
            // The guard stage runs only if the level check and the first handler stage both
            // passed.
            if (!fail)
            {
                SetOnce(EventVarLabel.GenFlag, false);
                SetOnce(EventVarLabel.DamageGuardFlag, false);
                CallHandlers(EventID.IchigekiGuard);
                fail = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.DamageGuardFlag);
            }
            if (!fail)
            {
                // Accuracy grows by the level difference. Base 30 with attacker level 60 and
                // target level 50 gives 40.
                Set(EventVarLabel.HitPer, _wazaData.GetHitPer(wazaParam.WazaId) + attacker.GetLevel() - target.GetLevel());
                CallHandlers(EventID.WazaHitRatioIchigeki);
                // Handlers may change HitPer; a negative value is floored to 0 and so always
                // fails.
                fail = _mainModule.GetRand(100) >= (uint)System.Math.Max(0, Get(EventVarLabel.HitPer));
                // IchigekiSucceed is sent only after the roll has succeeded, still inside the same
                // frame.
                if (!fail) CallHandlers(EventID.IchigekiSucceed);
            }
            messageSet = GetBool(EventVarLabel.MsgFlag);
            Pop();
            return !fail;
        }

        /// <summary>隠れた相手に外れるかを技ハンドラが書くラベル (AvoidFlag と同じ意味)</summary>
        private static readonly EventVarLabel[] PokeHideAvoidLabels =
            { EventVarLabel.CheckPokeHideValid, EventVarLabel.Hide, EventVarLabel.CheckPokeHide_IgnoreHide, EventVarLabel.Result };

        /// <summary>溜めで隠れている相手への技を外すか</summary>
        public bool Event_CheckPokeHideAvoid(BattleUnit attacker, BattleUnit target, WazaNo waza, out bool isMessageDisplayRequired)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // PokeHide carries which hide state the target is in, while every avoid label starts
            // as the simple hidden or not hidden value.
            SetConst(EventVarLabel.PokeHide, (int)target.CONTFLAG_CheckWazaHide());
            Set(EventVarLabel.AvoidFlag, target.IsWazaHide());
            foreach (var label in PokeHideAvoidLabels) Set(label, target.IsWazaHide());
            // The message is shown by default; handlers clear MsgFlag to suppress it.
            Set(EventVarLabel.MsgFlag, true);
            CallHandlers(EventID.CheckPokeHide);
            // じしん・なみのり等は隠れた相手に当たることを、AvoidFlag の別名を下ろして答える
            bool result = GetBool(EventVarLabel.AvoidFlag) && System.Array.TrueForAll(PokeHideAvoidLabels, GetBool);
            isMessageDisplayRequired = GetBool(EventVarLabel.MsgFlag);
            Pop();
            return result;
        }

        /// <summary>
        /// Sends the miss notification with the attacker under both PokeId and PokeIdAtk, so
        /// handlers keyed on either label react.
        /// </summary>
        public void Event_WazaAvoid(BattleUnit attacker, bool isDelayAttack)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.DelayAttackFlag, isDelayAttack);
            CallHandlers(EventID.WazaAvoid);
            Pop();
        }

        /// <summary>連続技の回数など命中チェック用のパラメータ</summary>
        public void Event_HitCheckParam(BattleUnit attacker, WazaNo waza, ref HitCheckParam hitCheckParam, bool isDelayAttack)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetConst(EventVarLabel.DelayAttackFlag, isDelayAttack);
            // HitcountMax starts at the move's maximum and may be raised or lowered by handlers.
            // Hitcount 0 means that no handler chose a count.
            Set(EventVarLabel.HitcountMax, _wazaData.GetHitCountMax(waza));
            Set(EventVarLabel.Hitcount, 0);
            Set(EventVarLabel.GenFlag, false);
            Set(EventVarLabel.MaxHitFlag, false);
            Set(EventVarLabel.WazaMultiHitMaxFixed, false);
            CallHandlers(EventID.WazaHitCount);
            byte max = (byte)Get(EventVarLabel.HitcountMax);
            // スキルリンク・れんげきのかた等は最大回数に固定する
            int count = GetBool(EventVarLabel.MaxHitFlag) || GetBool(EventVarLabel.WazaMultiHitMaxFixed) ? max : Get(EventVarLabel.Hitcount);
            // GenFlag is copied out before Pop, because the frame's values are gone afterwards.
            bool isPluralHitException = GetBool(EventVarLabel.GenFlag);
            Pop();
            // 連続技は回数をここで決め、相性と倒れたメッセージは最後にまとめて出す
            byte hitCount = count > 0 ? (byte)count : _mainModule.HitCountStd(max);
            // Plurality uses max after the handlers, so a move whose maximum a handler raised
            // above 1 delays its messages too.
            bool isPlural = max > 1;
            // CountMax is never below 1, even if max was 0.
            hitCheckParam.CountMax = System.Math.Max((byte)1, hitCount);
            hitCheckParam.IsAffinityMessageDisplay = !isPlural;
            hitCheckParam.IsDeadMessageDisplay = !isPlural;
            hitCheckParam.PluralHitExceptionFlag = isPluralHitException;
        }

        // ------------------------------------------------------------------
        // 急所
        // ------------------------------------------------------------------

        /// <summary>急所判定</summary>
        public bool Event_CheckCritical(BattleUnit attacker, BattleUnit defender, WazaNo waza, out bool isCriticalByFriendship)
        {
            isCriticalByFriendship = false;
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // Starting rank is the move's own critical rank plus the attacker's current critical
            // rank, and handlers may adjust the sum.
            Set(EventVarLabel.CriticalRank, _wazaData.GetCriticalRank(waza) + attacker.GetCriticalRank());
            SetOnce(EventVarLabel.FailFlag, false);
            Set(EventVarLabel.CONTINUE_FLAG, false);
            // GenFlag starts as the move's must-critical flag, and handlers may also set it for
            // other moves.
            SetOnce(EventVarLabel.GenFlag, _wazaData.IsMustCritical(waza));
            CallHandlers(EventID.CriticalCheck);
            // A negative rank after handlers is floored to 0 before the byte cast.
            int rank = System.Math.Max(0, Get(EventVarLabel.CriticalRank));
            // シェルアーマー等は CONTINUE_FLAG で急所を防ぐ
            bool guard = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.CONTINUE_FLAG);
            bool must = GetBool(EventVarLabel.GenFlag);
            Pop();
            // A guard overrides a forced critical, and both are decided after Pop.
            if (guard) return false;
            // The random check runs only when no handler forced a critical.
            return must || _mainModule.CheckCritical((byte)rank, 1);
        }

        /// <summary>
        /// Notifies handlers after a critical has been decided, carrying both sides and the move.
        /// </summary>
        public void Event_AfterCritical(in WazaParam wazaParam, BattleUnit attacker, BattleUnit defender)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetWazaParamVars(wazaParam);
            CallHandlers(EventID.AfterCritical);
            Pop();
        }

        /// <summary>急所演出の番号</summary>
        public ushort Event_CheckCriticalEffectNo(BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // 0 is the default effect number when no handler writes one.
            Set(EventVarLabel.EffectNo, 0);
            CallHandlers(EventID.CriticalEffectNo);
            int result = Get(EventVarLabel.EffectNo);
            Pop();
            return (ushort)result;
        }

        // ------------------------------------------------------------------
        // 相性
        // ------------------------------------------------------------------

        /// <summary>1つのタイプへの相性 (ハンドラが書き換えられる)</summary>
        private BattleTypeAffinity CheckAffinityOne(EventID eventId, PokeType wazaType, PokeType pokeType)
        {
            // Runs inside the caller's frame and does not Push. It resets every per-type label
            // before each call, so results for one defender type do not leak into the next.
            var typeAff = _mainModule.TypeAff(wazaType, pokeType);
            Set(EventVarLabel.PokeType, (int)pokeType);
            Set(EventVarLabel.TypeAff, (int)typeAff);
            Set(EventVarLabel.TypeAffUni, (int)typeAff);
            Set(EventVarLabel.FlatFlag, false);
            Set(EventVarLabel.TypeAffLarge, false);
            CallHandlers(eventId);
            var result = (BattleTypeAffinity)Get(EventVarLabel.TypeAff);
            // らんきりゅうは TypeAffUni に相性を書き、きもったま (FlatFlag)・じゅうりょく (TypeAffLarge) は無効を等倍にする
            if (Get(EventVarLabel.TypeAffUni) != (int)typeAff) result = (BattleTypeAffinity)Get(EventVarLabel.TypeAffUni);
            // Either flag lifts only an immunity, to neutral. Every other result passes through
            // unchanged.
            if ((GetBool(EventVarLabel.FlatFlag) || GetBool(EventVarLabel.TypeAffLarge)) && result == BattleTypeAffinity.Times0) result = BattleTypeAffinity.Times1;
            return result;
        }

        /// <summary>技タイプと防御側のタイプの相性</summary>
        public BattleTypeAffinity Event_CheckDamageAffinity(BattleUnit attacker, BattleUnit defender, PokeType wazaType, bool checkOnlyAttacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetConst(EventVarLabel.WazaType, (int)wazaType);
            // EnableFlag starts true. When a handler clears it, or the move has no type, the
            // matchup stays Times1.
            SetOnce(EventVarLabel.EnableFlag, true);
            CallHandlers(EventID.CheckAffinityEnable);
            BattleTypeAffinity aff = BattleTypeAffinity.Times1;
            if (GetBool(EventVarLabel.EnableFlag) && wazaType != PokeType.Null)
            {
                // Uses a different handler stage when only the attacker's side should be
                // consulted.
                EventID eventId = checkOnlyAttacker ? EventID.CheckAffinityOnlyAttacker : EventID.CheckAffinity;
                PokeTypePair types = defender.GetPokeType();
                aff = CheckAffinityOne(eventId, wazaType, types.Type1);
                // Type2 is skipped when it equals Type1, so a single-type defender is not counted
                // twice.
                if (types.Type2 != types.Type1)
                {
                    // Matchups for separate types are combined by the main module's TypeAffMul,
                    // not by adding shifts.
                    aff = _mainModule.TypeAffMul(aff, CheckAffinityOne(eventId, wazaType, types.Type2));
                }
                // The extra type counts only when it is set and differs from both base types.
                if (types.TypeEx != PokeType.Null && types.TypeEx != types.Type1 && types.TypeEx != types.Type2)
                {
                    aff = _mainModule.TypeAffMul(aff, CheckAffinityOne(eventId, wazaType, types.TypeEx));
                }
            }
            Pop();
            return aff;
        }

        /// <summary>決まった相性の書き換え</summary>
        public BattleTypeAffinity Event_RewriteWazaAffinity(BattleUnit attacker, BattleUnit defender, PokeType wazaType, BattleTypeAffinity affinity)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetConst(EventVarLabel.WazaType, (int)wazaType);
            // Without handlers the given affinity is returned unchanged.
            Set(EventVarLabel.TypeAff, (int)affinity);
            CallHandlers(EventID.RewriteAffinity);
            var result = (BattleTypeAffinity)Get(EventVarLabel.TypeAff);
            Pop();
            return result;
        }

        /// <summary>浮いていることによる無効を打ち消すか</summary>
        public bool Event_AffineFloatingCancel(BattleUnit attacker, BattleUnit defender)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            // GenFlag set by a handler means that the immunity from floating is cancelled.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.AffineFloatingCancel);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>変化技でも相性を調べるか</summary>
        public bool Event_WazaAffineCheckEnable(in WazaParam wazaParam, BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // Shares the CheckAffinityEnable stage with Event_CheckDamageAffinity but reads
            // AffinityCheckFlag, which starts false, so handlers opt in here.
            SetOnce(EventVarLabel.AffinityCheckFlag, false);
            CallHandlers(EventID.CheckAffinityEnable);
            bool result = GetBool(EventVarLabel.AffinityCheckFlag);
            Pop();
            return result;
        }

        /// <summary>浮いているか (ひこうタイプを含めるか選べる)</summary>
        public bool Event_CheckFloating(BattleUnit unit, bool isIncludeHikouType)
        {
            // The Flying type counts as floating only when the caller asks for it. Otherwise it is
            // left to handlers.
            bool floating = isIncludeHikouType && unit.IsMatchType(PokeType.Flying);
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            Set(EventVarLabel.FailFlag, false);
            // 浮いているかは GenFlag (ふゆうは Flying の名で書く)、ふうせんは IgnoreFlag
            Set(EventVarLabel.GenFlag, floating);
            Set(EventVarLabel.IgnoreFlag, false);
            CallHandlers(EventID.CheckFlying);
            // FailFlag overrides everything: a Flying type unit whose handler sets FailFlag is
            // grounded. Otherwise GenFlag or IgnoreFlag makes it float.
            floating = !GetBool(EventVarLabel.FailFlag) && (GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.IgnoreFlag));
            Pop();
            return floating;
        }

        /// <summary>浮遊状態で無効になるか</summary>
        public bool Event_WazaNoEffectByFlying(BattleUnit target)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            // GenFlag starts false; a handler sets it when floating makes the move have no effect
            // on the target.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.WazaNoeffByFlying);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>
        /// こうかなしチェック (eventID は NoeffectCheck* の段)。ハンドラが1つでも呼ばれたら
        /// bEventCalled、無効になったかは strParam のメッセージと各フラグで返す
        /// </summary>
        public void Event_CheckNotEffect(in WazaParam wazaParam, BattleUnit attacker, BattleUnit target, DmgAffRec affinityRecorder,
            EventID eventID, out bool bEventCalled, out bool pSetMessageFlag, out bool pSetTokuseiFlag, out bool pSetTokuseiWindow, StrParam strParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // Handlers write a message into strParam through the WorkAdrs work object, and its
            // enabled state is one of the results.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, strParam);
            SetOnce(EventVarLabel.NoeffectFlag, false);
            Set(EventVarLabel.MsgFlag, false);
            Set(EventVarLabel.TokuseiWindowDisplay, false);
            Set(EventVarLabel.FailFlag, false);
            CallHandlers(eventID);
            // A handler counts as having acted if it set NoeffectFlag or enabled a message.
            bEventCalled = GetBool(EventVarLabel.NoeffectFlag) || strParam.IsEnable();
            pSetMessageFlag = GetBool(EventVarLabel.MsgFlag);
            // FailFlag is returned as the ability flag.
            pSetTokuseiFlag = GetBool(EventVarLabel.FailFlag);
            pSetTokuseiWindow = GetBool(EventVarLabel.TokuseiWindowDisplay);
            Pop();
        }

        /// <summary>
        /// Opens a pair with Event_CheckNoEffectBySideEffectGuard_End, letting handlers know the
        /// whole target set before and after the guard checks.
        /// </summary>
        public void Event_CheckNoEffectBySideEffectGuard_Begin(in WazaParam wazaParam, BattleUnit attacker, PokeSet targets)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            CallHandlers(EventID.NoeffectCheckSideeffGuardBegin);
            Pop();
        }

        /// <summary>
        /// Closing half of the pair, sent with the same attacker, move and target set.
        /// </summary>
        public void Event_CheckNoEffectBySideEffectGuard_End(in WazaParam wazaParam, BattleUnit attacker, PokeSet targets)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            CallHandlers(EventID.NoeffectCheckSideeffGuardEnd);
            Pop();
        }

        // ------------------------------------------------------------------
        // ダメージ計算
        // ------------------------------------------------------------------

        /// <summary>
        /// 技ダメージの計算。固定ダメージ (ハンドラが WazaDmgProc1 で決める) なら true を返す。
        /// 威力・攻撃・防御・最終補正はそれぞれのイベントでハンドラが変える。
        /// </summary>
        public bool Event_CalcDamage(BattleUnit attacker, BattleUnit defender, in WazaParam wazaParam, BattleTypeAffinity affinity,
            Fx32 targetDmgRatio, bool isCritical, bool isRandomDisable, bool isMigawari, BattleWeather weather, out ushort damage)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetWazaParamVars(wazaParam);
            // Affinity, critical, substitute and weather go in as constants so every later stage
            // reads the same values.
            SetConst(EventVarLabel.TypeAff, (int)affinity);
            SetConst(EventVarLabel.CriticalFlag, isCritical);
            SetConst(EventVarLabel.MigawariFlag, isMigawari);
            SetConst(EventVarLabel.Weather, (int)weather);

            // 固定ダメージ
            Set(EventVarLabel.FixDamage, 0);
            // A positive FixDamage ends the calculation: the value is capped at 65535 and true
            // tells the caller the damage was fixed.
            CallHandlers(EventID.WazaDmgProc1);
            int fixDamage = Get(EventVarLabel.FixDamage);
            if (fixDamage > 0)
            {
                // Every early exit from this method must Pop the frame it opened.
                Pop();
                damage = (ushort)System.Math.Min(fixDamage, ushort.MaxValue);
                return true;
            }

            // 威力
            Set(EventVarLabel.WazaPower, wazaParam.WazaPower);
            // オーラブレイクが立てる旗と、最初のオーラだけが威力を変えるための旗
            Set(EventVarLabel.AuraBreakFlag, false);
            // TokuseiFlag is shared through the frame, so a handler can see whether an earlier one
            // already changed power.
            SetOnce(EventVarLabel.TokuseiFlag, false);
            CallHandlers(EventID.WazaPowerBase);
            // A negative base power from handlers becomes 0.
            uint power = (uint)System.Math.Max(0, Get(EventVarLabel.WazaPower));
            SetMul(EventVarLabel.WazaPowerRatio, Fx32.One, RatioMin, RatioMax);
            CallHandlers(EventID.WazaPower);
            // Power after the ratio is never below 1, so a 0 power still deals damage.
            power = System.Math.Max(1u, MulRatio(power, GetFx(EventVarLabel.WazaPowerRatio)));

            // 攻撃に使う能力とその持ち主 (イカサマは相手の攻撃、ボディプレスは防御)。
            // DefRankMinus が立てば能力ランクを無視する (てんねん)
            bool isPhysic = wazaParam.DamageType == WazaDamageType.Physic;
            // Power first holds a unit ID naming whose stat is used. It is reused below for the
            // stat value itself.
            Set(EventVarLabel.Power, attacker.GetID());
            Set(EventVarLabel.DefRankMinus, 0);
            CallHandlers(EventID.AttackerPowerPrev);
            // Any ID other than the defender's falls back to the attacker.
            BattleUnit atkOwner = Get(EventVarLabel.Power) == defender.GetID() ? defender : attacker;
            bool ignoreAtkRank = GetBool(EventVarLabel.DefRankMinus);
            Set(EventVarLabel.Vid, (int)(isPhysic ? ValueID.Attack : ValueID.SpAttack));
            CallHandlers(EventID.AttackerPowerVid);
            var atkVid = (ValueID)Get(EventVarLabel.Vid);

            // 防御に使う能力 (サイコショック・ワンダールームで入れ替わる)
            ValueID defVid = isPhysic ? ValueID.Defence : ValueID.SpDefence;
            Set(EventVarLabel.Vid, (int)defVid);
            Set(EventVarLabel.VidSwapCnt, 0);
            // DefRankMinus is reset here so the attacker stage's value does not carry over into
            // the defender's decision.
            Set(EventVarLabel.DefRankMinus, 0);
            CallHandlers(EventID.DefenderGuardPrev);
            // Only an odd number of swaps changes the stat, so two handlers that each swap cancel
            // out.
            if (Get(EventVarLabel.VidSwapCnt) % 2 != 0) defVid = defVid == ValueID.Defence ? ValueID.SpDefence : ValueID.Defence;
            bool ignoreDefRank = GetBool(EventVarLabel.DefRankMinus);

            // 急所は攻撃側の下がったランク・防御側の上がったランクを無視する
            int atkRank = atkOwner.GetValue(RankVid(atkVid));
            int defRank = defender.GetValue(RankVid(defVid));
            // A critical uses the unranked stat only when the attacker's rank is below default, so
            // raised attack still counts.
            int atk = ignoreAtkRank || (isCritical && atkRank < BattleUnitDefConstants.RankStatusDefault) ? atkOwner.GetValueBase(atkVid) : atkOwner.GetValue(atkVid);
            // A critical uses the unranked stat only when the defender's rank is above default, so
            // lowered defence still counts.
            int def = ignoreDefRank || (isCritical && defRank > BattleUnitDefConstants.RankStatusDefault) ? defender.GetValueBase(defVid) : defender.GetValue(defVid);

            Set(EventVarLabel.Power, atk);
            SetMul(EventVarLabel.Ratio, Fx32.One, RatioMin, RatioMax);
            CallHandlers(EventID.AttackerPower);
            // Attack and defence after handlers are each at least 1, which keeps the base formula
            // from dividing by zero.
            uint atkPower = System.Math.Max(1u, MulRatio((uint)System.Math.Max(0, Get(EventVarLabel.Power)), GetFx(EventVarLabel.Ratio)));

            Set(EventVarLabel.Guard, def);
            SetMul(EventVarLabel.Ratio, Fx32.One, RatioMin, RatioMax);
            CallHandlers(EventID.DefenderGuard);
            uint defGuard = System.Math.Max(1u, MulRatio((uint)System.Math.Max(0, Get(EventVarLabel.Guard)), GetFx(EventVarLabel.Ratio)));

            // The base formula uses the attacker's level even when the attack stat came from the
            // defender.
            var baseParams = new BaseDamageParams
            {
                WazaPower = power,
                AtkLevel = attacker.GetLevel(),
                AtkPower = atkPower,
                DefGuard = defGuard,
            };
            uint dmg = _sectionUtil.CalcBaseDamage(in baseParams);

            // 複数対象
            dmg = MulRatio(dmg, targetDmgRatio);

            // 天候
            if (weather is BattleWeather.Sunny or BattleWeather.HarshSunlight)
            {
                // Sun multiplies fire moves by 3/2 and halves water moves. Rain mirrors it below.
                // 40 becomes 60 or 20.
                if (wazaParam.WazaType == PokeType.Fire) dmg = dmg * 3 / 2;
                else if (wazaParam.WazaType == PokeType.Water) dmg /= 2;
            }
            else if (weather is BattleWeather.Rain or BattleWeather.HeavyRain)
            {
                if (wazaParam.WazaType == PokeType.Water) dmg = dmg * 3 / 2;
                else if (wazaParam.WazaType == PokeType.Fire) dmg /= 2;
            }

            // 急所
            if (isCritical) dmg = dmg * 3 / 2;

            // 乱数 (85〜100%)
            if (!isRandomDisable) dmg = dmg * (100 - _mainModule.GetRand(16)) / 100;

            // タイプ一致
            if (wazaParam.WazaType != PokeType.Null && attacker.IsMatchType(wazaParam.WazaType))
            {
                SetConst(EventVarLabel.TypematchFlag, true);
                SetMul(EventVarLabel.Ratio, Fx32.FromDouble(1.5), RatioMin, RatioMax);
                CallHandlers(EventID.TypematchRatio);
                dmg = MulRatio(dmg, GetFx(EventVarLabel.Ratio));
            }

            // 相性
            dmg = ApplyAffinity(dmg, affinity);

            // やけど
            if (isPhysic && attacker.GetPokeSick() == PokeSick.Burn) dmg /= 2;

            // ダメージを受けない (ばけのかわ等)
            Set(EventVarLabel.DamageStop, false);
            CallHandlers(EventID.WazaDmgProc2);
            // DamageStop returns 0 and false, so callers treat it as a normal, not fixed, result.
            if (GetBool(EventVarLabel.DamageStop))
            {
                Pop();
                damage = 0;
                return false;
            }

            // 最終補正 (道具・特性・壁)
            SetMul(EventVarLabel.Ratio, Fx32.One, RatioMin, RatioMax);
            // Wall flags start false so handlers can report that a screen reduced the damage.
            Set(EventVarLabel.WallEffectFlagPhysic, false);
            Set(EventVarLabel.WallEffectFlagSpecial, false);
            CallHandlers(EventID.WazaDmgProc3);
            dmg = MulRatio(dmg, GetFx(EventVarLabel.Ratio));

            // Damage never drops to 0 through truncation unless the matchup is an immunity.
            if (dmg == 0 && affinity != BattleTypeAffinity.Times0) dmg = 1;
            Pop();
            // Damage is capped at 65535 to fit the out parameter.
            damage = (ushort)System.Math.Min(dmg, ushort.MaxValue);
            return false;
        }

        /// <summary>ダメージが確定したとき (HP を減らす前)</summary>
        public void Event_WazaDamageDetermine(BattleUnit attacker, BattleUnit defender, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetWazaParamVars(wazaParam);
            // Sent after the damage is known, for handlers that react before it is applied.
            CallHandlers(EventID.WazaDmgDetermine);
            Pop();
        }

        /// <summary>こらえる判定。ハンドラが ref のダメージを HP-1 に抑えたら、その原因を返す</summary>
        public SurviveCause Event_CheckKoraeru(BattleUnit attacker, BattleUnit defender, bool isOnlyKoraeru, ref ushort damage)
        {
            // Damage that leaves HP above 0 returns at once, before Push, so no handler runs and
            // no Pop is needed.
            if (defender.GetHP() > damage) return SurviveCause.None;
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetConst(EventVarLabel.GenFlag, isOnlyKoraeru);
            // Handlers may report a cause under any of four labels, each starting as None.
            SetOnce(EventVarLabel.KoraeruCause, (int)SurviveCause.None);
            // がんじょう (CalcKoraeruFlg)・きあいのタスキ (EndureFlag)・きあいのハチマキ (DefFlag) も原因を書く
            SetOnce(EventVarLabel.CalcKoraeruFlg, (int)SurviveCause.None);
            SetOnce(EventVarLabel.EndureFlag, (int)SurviveCause.None);
            SetOnce(EventVarLabel.DefFlag, (int)SurviveCause.None);
            CallHandlers(EventID.KoraeruCheck);
            var cause = (SurviveCause)Get(EventVarLabel.KoraeruCause);
            // Labels are checked in a fixed order: KoraeruCause, CalcKoraeruFlg, EndureFlag,
            // DefFlag. The first one that is not None wins.
            if (cause == SurviveCause.None) cause = (SurviveCause)Get(EventVarLabel.CalcKoraeruFlg);
            if (cause == SurviveCause.None) cause = (SurviveCause)Get(EventVarLabel.EndureFlag);
            if (cause == SurviveCause.None) cause = (SurviveCause)Get(EventVarLabel.DefFlag);
            Pop();
            // Damage becomes HP-1, leaving exactly 1 HP. With 1 HP left, damage becomes 0. At 0 HP
            // the damage is left unchanged.
            if (cause != SurviveCause.None && defender.GetHP() > 0) damage = (ushort)(defender.GetHP() - 1);
            return cause;
        }

        /// <summary>
        /// Runs the effect of a cause chosen by Event_CheckKoraeru, such as using up an item.
        /// </summary>
        public void Event_KoraeruExe(BattleUnit unit, SurviveCause cause)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.KoraeruCause, (int)cause);
            CallHandlers(EventID.KoraeruExe);
            Pop();
        }

        /// <summary>ダメージへの反応 (ゴツゴツメット・ほのおのからだ等)</summary>
        public void Event_WazaDamageReaction(BattleUnit attacker, BattleUnit defender, in WazaParam wazaParam, BattleTypeAffinity affinity,
            ushort damage, bool isCritical, bool isMigawari)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            SetWazaParamVars(wazaParam);
            SetConst(EventVarLabel.TypeAff, (int)affinity);
            SetConst(EventVarLabel.Damage, damage);
            SetConst(EventVarLabel.CriticalFlag, isCritical);
            SetConst(EventVarLabel.MigawariFlag, isMigawari);
            // りんぷんが前段で立て、どくしゅが読む
            Set(EventVarLabel.RinpunguardFlg, false);
            // The stages run in fixed order: Prev, main, L2, L3.
            CallHandlers(EventID.WazaDmgReactionPrev);
            CallHandlers(EventID.WazaDmgReaction);
            CallHandlers(EventID.WazaDmgReactionL2);
            CallHandlers(EventID.WazaDmgReactionL3);
            Pop();
        }

        /// <summary>
        /// Runs once after damage to a side, with the summed damage converted to int.
        /// </summary>
        public void Event_WazaDamageSideAfter(BattleUnit attacker, in WazaParam wazaParam, uint damageSum)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetConst(EventVarLabel.Damage, (int)damageSum);
            CallHandlers(EventID.WazadmgSideAfter);
            Pop();
        }

        public void Event_DamageProcStart(BattleUnit attacker, in WazaParam wazaParam, PokeSet targets)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            // Only the first target is exposed as PokeIdDef. An empty set leaves it unset.
            if (targets.GetCount() > 0) SetConst(EventVarLabel.PokeIdDef, targets.Get(0).GetID());
            CallHandlers(EventID.DamageprocStart);
            Pop();
        }

        /// <summary>ダメージ処理の後の段 (eventID は DamageprocEndHit*)。isReal は実際に当たった段</summary>
        public void Event_DamageProcEndSub(BattleUnit attacker, PokeSet targets, ActionDesc actionDesc, in WazaParam wazaParam,
            bool isDelayAttack, bool isReal, EventID eventID)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            if (targets.GetCount() > 0) SetConst(EventVarLabel.PokeIdDef, targets.Get(0).GetID());
            SetConst(EventVarLabel.DelayAttackFlag, isDelayAttack);
            // GenFlag carries isReal so handlers of a shared stage can tell whether the hit
            // actually landed.
            SetConst(EventVarLabel.GenFlag, isReal);
            SetConst(EventVarLabel.OiutiInterruptFlag, actionDesc.IsOiutiInterruptAction);
            SetConst(EventVarLabel.Damage, (int)targets.GetDamage());
            // The Prev stage runs only for the real-hit stage, in the same frame, so its flags
            // reach that stage's handlers.
            if (eventID == EventID.DamageprocEndHitReal)
            {
                // りんぷん・ちからずくが前段で立て、当たった段の追加効果が読む
                Set(EventVarLabel.RinpunguardFlg, false);
                Set(EventVarLabel.TikarazukuFlg, false);
                CallHandlers(EventID.DamageprocEndHitPrev);
            }
            CallHandlers(eventID);
            Pop();
        }

        /// <summary>
        /// Runs two end stages in order in one frame: the move damage end first, then the general
        /// one.
        /// </summary>
        public void Event_DamageProcEnd(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, bool isDelayAttack)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            SetConst(EventVarLabel.DelayAttackFlag, isDelayAttack);
            CallHandlers(EventID.WazaDmgProcEnd);
            CallHandlers(EventID.DamageprocEnd);
            Pop();
        }

        // ------------------------------------------------------------------
        // 反動・吸収・回復
        // ------------------------------------------------------------------

        /// <summary>反動ダメージ。ハンドラが量を変えたら isValModify</summary>
        public uint Event_CalcKickBack(BattleUnit attacker, WazaNo waza, uint damage, out bool isValModify)
        {
            // Recoil is a percentage of damage dealt. Damage 50 at 25 percent gives 12.
            uint kickback = damage * _wazaData.GetRecoilRatio(waza) / 100;
            // A move with any recoil deals at least 1. Damage 3 at 25 percent gives 0, which
            // becomes 1.
            if (_wazaData.GetRecoilRatio(waza) > 0 && kickback == 0) kickback = 1;
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            Set(EventVarLabel.Damage, (int)kickback);
            Set(EventVarLabel.WazaMatchFlg, false);
            CallHandlers(EventID.CalcKickback);
            // いしあたま (WazaMatchFlg) は反動を受けない
            uint result = GetBool(EventVarLabel.WazaMatchFlg) ? 0u : (uint)System.Math.Max(0, Get(EventVarLabel.Damage));
            Pop();
            // The comparison is with the value before handlers, so cancelling non-zero recoil also
            // counts as a change.
            isValModify = result != kickback;
            return result;
        }

        /// <summary>回復技の回復量</summary>
        public uint Event_CalcWazaRecoverHP(BattleUnit attacker, BattleUnit? target, WazaNo waza)
        {
            // With no target given, the attacker is the unit healed and is shown as PokeIdDef.
            BattleUnit unit = target ?? attacker;
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, unit.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // 回復割合 (固定小数の生値)。ハンドラは天候などで割合を書き換える
            int baseRatio = Fx32.FromDouble(_wazaData.GetHPRecoverRatio(waza) / 100.0).Raw;
            EventVarLabel[] ratioLabels = { EventVarLabel.WazaEffectRatio, EventVarLabel.RecoverRatioCalc, EventVarLabel.RecoverRatioRaw };
            // All three labels start equal so that a change on any of them can be detected.
            foreach (var label in ratioLabels) Set(label, baseRatio);
            CallHandlers(EventID.RecoverHpRatio);
            int ratio = baseRatio;
            // The first changed label, in array order, wins. If none changed, the move's own ratio
            // is used.
            foreach (var label in ratioLabels)
            {
                if (Get(label) != baseRatio)
                {
                    ratio = Get(label);
                    break;
                }
            }
            // Healing is max HP times the ratio, truncated: max HP 201 at 0.5 gives 100.
            uint result = MulRatio(unit.GetMaxHP(), new Fx32(ratio));
            Pop();
            // Healing is at least 1 HP.
            return System.Math.Max(1u, result);
        }

        /// <summary>回復メッセージを差し替える</summary>
        public void Event_CheckRecoverMsgCustom(StrParam message, BattleUnit attacker, BattleUnit? target, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // With no target, the attacker is also shown as the defender.
            SetConst(EventVarLabel.PokeIdDef, (target ?? attacker).GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // Handlers replace the message by writing into the StrParam passed through WorkAdrs.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, message);
            CallHandlers(EventID.CheckRecoverMsgCustom);
            Pop();
        }

        /// <summary>吸収量の再計算 (おおきなねっこ・ヘドロえき)</summary>
        public ushort Event_RecalcDrainVolume(BattleUnit attacker, BattleUnit target, ushort drainHP)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            // The ratio starts at One. Handlers adjust it in the first stage.
            SetMul(EventVarLabel.Ratio, Fx32.One, Fx32.Zero, Fx32.Zero);
            CallHandlers(EventID.CalcDrain);
            // Volume is the drain after the ratio, and the second stage may then overwrite it
            // directly.
            Set(EventVarLabel.Volume, (int)MulRatio(drainHP, GetFx(EventVarLabel.Ratio)));
            CallHandlers(EventID.CalcDrainEnd);
            int result = Get(EventVarLabel.Volume);
            Pop();
            // Negative volumes become 0 and large ones are capped at 65535.
            return (ushort)System.Math.Clamp(result, 0, ushort.MaxValue);
        }

        /// <summary>ダメージ技を回復に変えるか (ちょすい等)</summary>
        public bool Event_CheckDmgToRecover(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            SetOnce(EventVarLabel.GenFlag, false);
            SetOnce(EventVarLabel.VigorBerryDisplay, false);   // プレゼントは回復をこの名前で答える
            CallHandlers(EventID.DmgToRecoverCheck);
            // Either flag turns the damage into healing.
            bool result = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.VigorBerryDisplay);
            Pop();
            return result;
        }

        /// <summary>
        /// Applies the conversion chosen by Event_CheckDmgToRecover. Handlers do the healing.
        /// </summary>
        public void Event_DmgToRecover(BattleUnit attacker, BattleUnit target)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            CallHandlers(EventID.DmgToRecoverFix);
            Pop();
        }

        // ------------------------------------------------------------------
        // 簡易ダメージ・混乱
        // ------------------------------------------------------------------

        /// <summary>技以外のダメージを受けるか (マジックガード)</summary>
        public bool Event_CheckEnableSimpleDamage(BattleUnit unit, uint damage, DamageCause damageCause)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, unit.GetID());
            SetConst(EventVarLabel.Damage, (int)damage);
            SetConst(EventVarLabel.DamageCause, (int)damageCause);
            // Indirect damage is allowed unless a handler clears GenFlag.
            SetOnce(EventVarLabel.GenFlag, true);
            CallHandlers(EventID.SimpleDamageEnable);
            bool result = GetBool(EventVarLabel.GenFlag);
            // SimpleDamageFailed runs in the same frame only when the damage was blocked.
            if (!result) CallHandlers(EventID.SimpleDamageFailed);
            Pop();
            return result;
        }

        /// <summary>
        /// Sent before indirect damage is applied, with the amount.
        /// </summary>
        public void Event_SimpleDamage_Before(BattleUnit unit, uint damage)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Damage, (int)damage);
            CallHandlers(EventID.SimpleDamageBefore);
            Pop();
        }

        /// <summary>
        /// Sent after indirect damage is applied, with the same amount.
        /// </summary>
        public void Event_SimpleDamage_After(BattleUnit unit, uint damage)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Damage, (int)damage);
            CallHandlers(EventID.SimpleDamageAfter);
            Pop();
        }

        /// <summary>混乱ダメージの調整</summary>
        public void Event_FixConfDamage(BattleUnit unit, ref ushort damage)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            Set(EventVarLabel.Damage, damage);
            Set(EventVarLabel.DamageStop, false);
            CallHandlers(EventID.FixConfDamage);
            // ばけのかわ等は DamageStop で混乱ダメージを受けない
            damage = GetBool(EventVarLabel.DamageStop) ? (ushort)0 : (ushort)System.Math.Clamp(Get(EventVarLabel.Damage), 0, ushort.MaxValue);
            Pop();
        }

        /// <summary>
        /// Lets handlers react after a unit is hurt by its own confusion.
        /// </summary>
        public void Event_ConfDamageReaction(BattleUnit attacker, BattleUnit defender)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defender.GetID());
            CallHandlers(EventID.ConfDamageReaction);
            Pop();
        }
    }
}
