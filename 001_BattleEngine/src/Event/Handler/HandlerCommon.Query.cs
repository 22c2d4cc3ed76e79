/*
 * Queries that event handlers use to read battle state. Most methods get the battle environment
 * from the handler arguments through Env(args). They then forward to its Pokémon container,
 * position table, environment utility or field status, casting the uint Pokémon ID to byte, which
 * keeps only its low 8 bits. Action-order queries walk the PokeActionContainer carried in the
 * arguments, and target queries read the current event's variables. The weather queries that
 * reflect other effects go through the section instead, while a few checks rely on the static
 * helpers _battleTable, _freeFallChecker and _sectionUtil and answer false when those are null.
 */
using System;
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using BattleEngine.Recorder;
using BattleEngine.Rule;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ハンドラ共通処理：戦闘状態の参照
    /// </summary>
    public static partial class HandlerCommon
    {
        // ------------------------------------------------------------------
        // ポケモン
        // ------------------------------------------------------------------

        public static BattleUnit GetUnitParam(EventHandlerArgs args, uint pokeID) => Env(args).GetPokeCon().GetUnitParam((byte)pokeID);

        /// <summary>
        /// Returns the data stored for the Pokémon (species, form, level, item), unlike
        /// GetUnitParam, which returns the in-battle unit with its turn and sickness state.
        /// </summary>
        public static PokeParam GetPokeParam(EventHandlerArgs args, uint pokeID) => Env(args).GetPokeCon().GetPokeParam((byte)pokeID);

        /// <summary>
        /// Resolves the owning client first, so the party returned is the whole team of whoever
        /// owns pokeID, including its benched members.
        /// </summary>
        public static BattleParty GetPartyDataByPokeID(EventHandlerArgs args, uint pokeID)
            => Env(args).GetPokeCon().GetPartyData(PokeIDtoClientID(args, pokeID));

        public static byte PokeIDtoClientID(EventHandlerArgs args, uint pokeID) => Env(args).GetBattleEnvUtil().PokeIdToClientId((byte)pokeID);

        public static BattleSide PokeIDtoSide(EventHandlerArgs args, uint pokeID) => Env(args).GetBattleEnvUtil().PokeIdToSide((byte)pokeID);

        /// <summary>イベント変数に入っているポケモンの陣営</summary>
        public static BattleSide PokeIDtoSide(EventHandlerArgs args, EventVarLabel pokeIDLabel) => PokeIDtoSide(args, (uint)GetEventVar(args, pokeIDLabel));

        public static BattleSide PokeIDtoOpponentSide(EventHandlerArgs args, uint pokeID) => Env(args).GetBattleEnvUtil().PokeIdToOpponentSide((byte)pokeID);

        public static PokePosition PokeIDtoPokePos(EventHandlerArgs args, uint pokeID) => Env(args).GetBattleEnvUtil().PokeIdToPokePos((byte)pokeID);

        public static bool IsFriendPokeID(EventHandlerArgs args, uint pokeID1, uint pokeID2)
            => Env(args).GetBattleEnvUtil().IsFriendPokeId((byte)pokeID1, (byte)pokeID2);

        public static bool IsPlayerSide(EventHandlerArgs args, BattleSide side) => Env(args).GetBattleEnvUtil().IsPlayerSide(side);

        public static bool IsClientTrainerExist(EventHandlerArgs args, byte clientID) => Env(args).GetBattleEnvUtil().IsClientTrainerExist(clientID);

        /// <summary>場に出ているポケモンの位置 (出ていなければ Null)</summary>
        public static PokePosition GetExistFrontPokePos(EventHandlerArgs args, uint pokeID)
            => Env(args).GetPosPoke().IsExist((byte)pokeID) ? PokeIDtoPokePos(args, pokeID) : PokePosition.Null;

        /// <summary>その位置にいるポケモンのID (いなければ 0)</summary>
        public static byte GetExistPokeID(EventHandlerArgs args, PokePosition pos) => Env(args).GetPosPoke().GetExistPokeId(pos);

        /// <summary>
        /// Same lookup as GetExistPokeID under a second name.
        /// </summary>
        public static byte GetFrontPokeID(EventHandlerArgs args, PokePosition pos) => GetExistPokeID(args, pos);

        public static PokePosition GetFacedPokePos(EventHandlerArgs args, PokePosition pos) => Env(args).GetBattleEnvUtil().GetFacedPokePos(pos);

        public static PokePosition GetFriendPokePos(EventHandlerArgs args, PokePosition pos, byte idx) => Env(args).GetBattleEnvUtil().GetFriendPokePos(pos, idx);

        /// <summary>最後にいた位置 (退場後も残る)</summary>
        public static PokePosition GetPokeLastPos(EventHandlerArgs args, uint pokeID) => Env(args).GetPosPoke().GetPokeLastPos((byte)pokeID);

        /// <summary>場に出ているか</summary>
        public static bool IsExistPoke(EventHandlerArgs args, uint pokeID) => Env(args).GetPosPoke().IsExist((byte)pokeID);

        /// <summary>位置の範囲に出ているポケモンIDを並べ、その数を返す</summary>
        public static byte ExpandExistPokeID(EventHandlerArgs args, ExPokePos exPos, Span<byte> pokeIDs)
        {
            // The expansion needs the rule and multi mode because which positions a range covers
            // depends on the battle format.
            var env = Env(args);
            // The count returned tells how many leading entries of pokeIDs are valid, so pokeIDs
            // must be large enough for the widest range.
            return exPos.ExpandExistPokeID(env.GetRule(), env.GetMultiMode(), env.GetPokeCon(), pokeIDs);
        }

        /// <summary>相手の場に出ている全ポケモンのID</summary>
        public static byte GetAllOpponentFrontPokeID(EventHandlerArgs args, byte pokeID, Span<byte> pokeIDs)
            => ExpandExistPokeID(args, new ExPokePos(ExPosType.FullEnemy, PokeIDtoPokePos(args, pokeID)), pokeIDs);

        /// <summary>控えに戦えるポケモンがいるか</summary>
        public static bool IsExistBenchPoke(EventHandlerArgs args, uint pokeID)
        {
            var env = Env(args);
            // Bench members are counted per client, not per side, so a partner's bench in a multi
            // battle is not considered.
            byte clientID = PokeIDtoClientID(args, pokeID);
            BattleParty party = env.GetPokeCon().GetPartyData(clientID);
            // Party slots below the number of front positions are treated as the members on the
            // field, so the scan starts after them; if GetFrontPosNum returns 2 and the party has
            // 6 members, only indices 2 to 5 are checked.
            int front = env.GetBattleEnvUtil().GetFrontPosNum(clientID);
            for (int i = front; i < party.GetMemberCount(); i++)
            {
                BattleUnit member = party.GetMemberData((byte)i);
                // Empty slots are skipped, and the first member that can still fight ends the scan
                // with true.
                if (member != null && member.IsFightEnable()) return true;
            }
            return false;
        }

        /// <summary>交代できるポケモンが控えにいるか</summary>
        public static bool CheckChangeEnablePokeExist(EventHandlerArgs args, uint pokeID) => IsExistBenchPoke(args, pokeID);

        /// <summary>
        /// Without a registered _freeFallChecker no Pokémon counts as being carried off.
        /// </summary>
        public static bool CheckFreeFallPoke(EventHandlerArgs args, uint pokeID)
            => _freeFallChecker != null && _freeFallChecker.CheckFreeFallPoke(GetUnitParam(args, pokeID));

        /// <summary>溜め技で姿を消しているか</summary>
        public static bool CheckTameHidePoke(EventHandlerArgs args, uint pokeID) => GetUnitParam(args, pokeID).IsWazaHide();

        /// <summary>場に出てから1度でも行動したか</summary>
        public static bool CheckActionDoneOnce(EventHandlerArgs args, uint pokeID) => GetUnitParam(args, pokeID).GetTurnCount() > 0;

        /// <summary>倒した数</summary>
        public static uint GetKillCount(EventHandlerArgs args, uint pokeID) => GetUnitParam(args, pokeID).GetKillCount();

        /// <summary>道具の効果が使えるか (さしおさえ・マジックルーム・ぶきようで使えない)</summary>
        public static bool CheckItemUsable(EventHandlerArgs args, uint pokeID)
        {
            BattleUnit unit = GetUnitParam(args, pokeID);
            // An empty item slot is rejected first, so the later checks only run for a Pokémon
            // that holds something.
            if (unit.GetItem() == ConstantValues.ITEM_DUMMY_DATA) return false;
            if (unit.CheckSick(WazaSick.Embargo)) return false;
            // Magic Room is a field-wide check, so it blocks items for every Pokémon regardless of
            // who set it.
            if (CheckFieldEffect(args, FieldEffectType.MagicRoom)) return false;
            // Uses the effective ability, so an ability that is suppressed or replaced no longer
            // blocks item use.
            return unit.GetEffectiveTokuseiNo() != TokuseiNo.Bukiyou;
        }

        /// <summary>使える道具 (使えなければ 0)</summary>
        public static ushort GetUsableItem(EventHandlerArgs args, uint pokeID)
            => CheckItemUsable(args, pokeID) ? GetUnitParam(args, pokeID).GetItem() : ConstantValues.ITEM_DUMMY_DATA;

        /// <summary>そのポケモン専用で外せない道具か (プレート・メモリ・はっきんだま)</summary>
        public static bool CheckUnbreakablePokeItem(DevNo devNo, ushort itemID)
        {
            // An empty item or a missing battle table always means the item can be removed.
            if (itemID == ConstantValues.ITEM_DUMMY_DATA || _battleTable == null) return false;
            return devNo switch
            {
                DevNo.Aruseusu => _battleTable.IsMatchAruseusPlate(itemID),
                DevNo.Siruvhadhi => _battleTable.IsMatchSilvallyMemory(itemID),
                DevNo.Girathina => itemID == (ushort)ItemNo.HAKKINDAMA,
                _ => false,
            };
        }

        /// <summary>持ち物を変えられないポケモンか</summary>
        public static bool CheckCantChangeItemPoke(EventHandlerArgs args, uint pokeID)
        {
            // A missing PokeParam counts as "can change item".
            PokeParam pp = GetPokeParam(args, pokeID);
            return pp != null && CheckUnbreakablePokeItem(pp.GetDevNo(), pp.GetItem());
        }

        /// <summary>pokeID が targetPokeID の道具を奪えないか</summary>
        public static bool CheckCantStealPoke(EventHandlerArgs args, byte pokeID, byte targetPokeID)
        {
            // The wild-battle rule is checked first and overrides the item rules.
            if (CheckCantStealWildPoke(args, pokeID)) return true;
            PokeParam user = GetPokeParam(args, pokeID);
            PokeParam target = GetPokeParam(args, targetPokeID);
            ushort item = target.GetItem();
            // The target's item is checked against both species, so the theft fails if the item is
            // bound to the target or if it would be bound to the thief once taken.
            return CheckUnbreakablePokeItem(target.GetDevNo(), item) || CheckUnbreakablePokeItem(user.GetDevNo(), item);
        }

        /// <summary>野生戦で野生のポケモンは道具を奪えない</summary>
        public static bool CheckCantStealWildPoke(EventHandlerArgs args, byte pokeID)
            => GetCompetitor(args) == BattleCompetitor.Wild && !IsPlayerSide(args, PokeIDtoSide(args, pokeID));

        /// <summary>進化前のポケモンか (しんかのきせき)</summary>
        public static bool CheckEvolutionIncompleted(EventHandlerArgs args, uint pokeID)
        {
            PokeParam pp = GetPokeParam(args, pokeID);
            // The level is passed too, so whether the Pokémon still counts as unevolved can depend
            // on it and not only on species and form.
            return pp != null && PersonalDataSystem.IsEvoCancelDaldedor((ushort)pp.GetDevNo(), (ushort)pp.GetFormNo(), pp.GetLevel());
        }

        /// <summary>めざめるパワーのタイプ (個体値の下位ビットから)</summary>
        public static PokeType GetMezapaType(EventHandlerArgs args, uint pokeID)
        {
            IUnitSourceParameter src = GetUnitParam(args, pokeID).GetSrcData();
            // With no source data the type falls back to Normal instead of being computed.
            if (src == null) return PokeType.Normal;
            // This order fixes which stat supplies which bit: HP gives bit 0 and Sp. Def gives bit
            // 5.
            StatId[] order = { StatId.Hp, StatId.Attack, StatId.Defense, StatId.Speed, StatId.SpAtk, StatId.SpDef };
            uint bits = 0;
            // Takes the lowest bit of each individual value, giving a number from 0 to 63; for
            // example, odd HP and Attack values with even others give bits = 1 | 2 = 3.
            for (int i = 0; i < order.Length; i++) bits |= (src.GetNativeTalentPower(order[i]) & 1) << i;
            // Scales 0–63 onto 16 steps counted from Fighting: bits 3 gives 3*15/63 = 0, so
            // Fighting, and bits 63 gives 15, the last step.
            return (PokeType)((int)PokeType.Fighting + bits * 15 / 63);
        }

        // ------------------------------------------------------------------
        // 行動
        // ------------------------------------------------------------------

        private static PokeActionContainer Actions(EventHandlerArgs args) => (PokeActionContainer)args.PokeActionContainer;

        public static bool IsAllActDoneByPokeID(EventHandlerArgs args, uint pokeID) => Actions(args).IsAllActDoneByPokeId((byte)pokeID);

        /// <summary>このターンで行動が最後か (自分以外の行動が全て終わっている)</summary>
        public static bool CheckPokeOrderLast(EventHandlerArgs args, uint pokeID)
        {
            PokeActionContainer actions = Actions(args);
            for (byte i = 0; i < actions.GetCount(); i++)
            {
                PokeAction action = actions.Get(i);
                // Slots with no unit and the Pokémon's own actions are ignored, so a Pokémon with
                // several actions does not block itself.
                if (action?.Unit == null || action.Unit.GetID() == pokeID) continue;
                // Any unfinished action of another Pokémon means this one is not last; if no other
                // actions exist, the result is true.
                if (!action.IsDone) return false;
            }
            return true;
        }

        /// <summary>このターンの行動を探す (onlyNotDone ならまだ行動していないものだけ)</summary>
        public static PokeAction? SearchByPokeID(EventHandlerArgs args, uint pokeID, bool onlyNotDone)
        {
            PokeActionContainer actions = Actions(args);
            for (byte i = 0; i < actions.GetCount(); i++)
            {
                PokeAction action = actions.Get(i);
                // Returns the first matching action in container order, not necessarily the
                // earliest unfinished one unless onlyNotDone is set.
                if (action?.Unit == null || action.Unit.GetID() != pokeID) continue;
                if (onlyNotDone && action.IsDone) continue;
                return action;
            }
            return null;
        }

        /// <summary>交代の割り込み行動 (だっしゅつボタン等) が進行中か</summary>
        public static bool CheckMemberOutInterruptActionProceeding(EventHandlerArgs args)
            => ((SectionSharedData)args.SectionSharedData).GetActionSharedDataStack().GetCurrent().IsInterruptAction;

        public static bool IsExistPokeChangeRequest(EventHandlerArgs args)
            => ((SectionSharedData)args.SectionSharedData).GetPokeChangeRequest().IsExist();

        // ------------------------------------------------------------------
        // 場
        // ------------------------------------------------------------------

        public static BattleRule GetRule(EventHandlerArgs args) => Env(args).GetRule();
        public static BattleCompetitor GetCompetitor(EventHandlerArgs args) => Env(args).GetCompetitor();
        public static bool IsEscapeEnableBattle(EventHandlerArgs args) => MainModule(args).IsEscapeEnableBattle();
        public static bool CheckWazaEffectEnable(EventHandlerArgs args) => MainModule(args).IsWazaEffectEnable();
        public static BattleWeather GetDefaultWeather(EventHandlerArgs args) => MainModule(args).GetDefaultWeather();
        public static uint GetRand(EventHandlerArgs args, uint range) => MainModule(args).GetRand(range);

        /// <summary>
        /// Without a registered section utility this always reports no showdown.
        /// </summary>
        public static bool CheckShowDown(EventHandlerArgs args) => _sectionUtil != null && _sectionUtil.CheckShowdown(Env(args));

        /// <summary>経過ターン数</summary>
        public static int GetTurnCount(EventHandlerArgs args) => (int)Env(args).GetBattleCounter().Get(BattleCounter.UniqueCounter.BattleTurnCount);

        public static WazaRec GetWazaRec(EventHandlerArgs args) => Env(args).GetWazaRec();

        /// <summary>ものひろいで拾えるボール</summary>
        public static ushort GetTamaHiroiBall(EventHandlerArgs args) => Env(args).GetTamaHiroiData();

        /// <summary>イベント経由の天候 (エアロック等を反映)</summary>
        public static BattleWeather GetWeather(EventHandlerArgs args)
            => Section(args).ExecuteFromEventGetWeather(new FromEventGetWeatherDescription { PokeID = 0 }).Weather;

        /// <summary>ポケモンごとの天候 (ばんのうがさ等を反映)</summary>
        public static BattleWeather GetLocalWeather(EventHandlerArgs args, byte pokeID)
            => Section(args).ExecuteFromEventGetWeather(new FromEventGetWeatherDescription { PokeID = pokeID }).Weather;

        /// <summary>場の本当の天候</summary>
        public static BattleWeather GetWeather_True(EventHandlerArgs args) => Env(args).GetFieldStatus().GetWeather();

        public static byte GetWeatherCausePokeID(EventHandlerArgs args) => Env(args).GetFieldStatus().GetWeatherCausePokeID();

        public static BattleGround GetGround(EventHandlerArgs args) => Env(args).GetFieldStatus().GetGround();

        public static bool CheckFieldEffect(EventHandlerArgs args, FieldEffectType effect) => Env(args).GetFieldStatus().CheckEffect(effect);

        /// <summary>自分 (サイド効果) の重ねがけ回数</summary>
        public static byte GetMyAddCounter(EventHandlerArgs args, BattleSide side)
            => (byte)Env(args).GetSideEffectStatus(side, (BtlSideEffect)GetSubID(args)).GetAddCount();

        /// <summary>位置効果のパラメータ</summary>
        public static PosEffectParam GetEffectParam(EventHandlerArgs args, PokePosition pos, BtlPosEffect effect)
            => Env(args).GetPosEffectStatus(pos, effect).GetEffectParam();

        // ------------------------------------------------------------------
        // 対象
        // ------------------------------------------------------------------

        /// <summary>pokeID が現在のイベントの対象に入っているか</summary>
        public static bool CheckTargetPokeID(EventHandlerArgs args, uint pokeID)
        {
            // A count of 0 skips the loop and returns false.
            int count = GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (int i = 0; i < count; i++)
            {
                // Relies on PokeIdTarget1 onward being consecutive labels, so the i-th target's ID
                // sits at PokeIdTarget1 + i.
                if (GetEventVar(args, EventVarLabel.PokeIdTarget1 + i) == pokeID) return true;
            }
            return false;
        }

        /// <summary>対象に side の陣営のポケモンがいるか</summary>
        public static bool CheckTargetSide(EventHandlerArgs args, BattleSide side)
        {
            int count = GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (int i = 0; i < count; i++)
            {
                // Each target's ID is turned into its side; one match is enough.
                if (PokeIDtoSide(args, (uint)GetEventVar(args, EventVarLabel.PokeIdTarget1 + i)) == side) return true;
            }
            return false;
        }

        /// <summary>追加効果が使用者の得にしかならない技か</summary>
        public static bool CheckSimpleEffectOnlyAdvantage(WazaNo waza)
        {
            // Without a battle table no move counts as self-beneficial.
            if (_battleTable == null) return false;
            uint count = _battleTable.GetRankEffectCount(waza);
            // A move with no stat-stage effects is not counted as beneficial.
            if (count == 0) return false;
            for (uint i = 0; i < count; i++)
            {
                // Any negative stage change, such as -1, disqualifies the move, so only moves
                // whose changes are all zero or positive return true.
                if (_battleTable.GetRankEffect(waza, i) < 0) return false;
            }
            return true;
        }
    }
}
