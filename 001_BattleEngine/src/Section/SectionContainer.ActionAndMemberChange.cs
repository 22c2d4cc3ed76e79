/*
 * Runs the battle section's turn actions and member changes. A PokeAction is routed by category to
 * fight, item, member change, escape or skip handling. Member changes go out, then in, then
 * AfterMemberIn_Execute, with the IDs of incoming members collected in a PokeIDRegister. Leftover
 * change and cover actions are replayed after an interrupt. The public ExecuteFromEvent* methods
 * let event code start kills, death checks, swaps, push-outs, escapes and action reservations. All
 * parts coordinate through the interrupt code on _sharedData: methods post PokeCover, PokeChange,
 * QuitEscape, QuitShowdown or LevelUp, and loops and follow-up steps stop on them.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.ServerCommand;

namespace BattleEngine.Section
{
    /// <summary>
    /// セクション処理を抱える.
    /// </summary>
    public partial class SectionContainer : ISectionExecutor
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="mainModule">バトルのメインモジュール.</param>
        /// <param name="battleEnv">バトルの環境情報.</param>
        /// <param name="serverCommandPutter">サーバーコマンドの生成処理.</param>
        /// <param name="wazaCommandPutter">技コマンドの生成処理.</param>
        /// <param name="eventLauncher">イベント発行.</param>
        /// <param name="sharedData">セクション共有データ.</param>
        /// <param name="actionContainer">行動コンテナ.</param>
        /// <param name="wazaData">技データ.</param>
        /// <param name="serverCommandQueue">サーバーコマンドキュー.</param>
        public SectionContainer(
            IMainModuleQuery mainModule,
            BattleEnv.BattleEnv battleEnv,
            IServerCommandPutter serverCommandPutter,
            IWazaCommandPutter wazaCommandPutter,
            EventLauncher eventLauncher,
            SectionSharedData sharedData,
            PokeActionContainer actionContainer,
            IWazaDataProvider wazaData,
            ServerCommandQueue serverCommandQueue)
        {
            // Each collaborator is stored as given, with no null check. The helpers below
            // dereference these fields directly, so a null argument only fails when a helper first
            // uses that field.
            this._mainModule = mainModule;
            this._battleEnv = battleEnv;
            this._serverCommandPutter = serverCommandPutter;
            this._wazaCommandPutter = wazaCommandPutter;
            this._eventLauncher = eventLauncher;
            this._sharedData = sharedData;
            this._actionContainer = actionContainer;
            this._wazaData = wazaData;
            this._serverCommandQueue = serverCommandQueue;
        }

        // ======================================================================
        // 共通処理
        // ======================================================================

        /// <summary>ポケモンコンテナを取得.</summary>
        private DaldedorContainer GetPokeCon()
        {
            // The container is read from _battleEnv on every call rather than cached, so every
            // helper sees whatever container the environment holds at that moment.
            return this._battleEnv.GetPokeCon();
        }

        /// <summary>フィールド状態を取得.</summary>
        private FieldStatus GetFieldStatus()
        {
            return this._battleEnv.GetFieldStatus();
        }

        /// <summary>位置とポケモンの対応を取得.</summary>
        private PosPoke GetPosPoke()
        {
            return this._battleEnv.GetPosPoke();
        }

        /// <summary>ポケモンIDからユニットパラメータを取得.</summary>
        private BattleUnit GetUnitParam(uint pokeID)
        {
            // Only the low 8 bits of pokeID reach the container because of the byte cast. For
            // example, 257 would look up ID 1, so callers must keep IDs within byte range.
            return this.GetPokeCon().GetUnitParam((byte)pokeID);
        }

        /// <summary>ポケモンIDからポケパラを取得.</summary>
        private PokeParam GetPokeParam(uint pokeID)
        {
            // The ExecuteFromEvent methods store this result in BattleUnit variables and
            // null-check it before use. The ID is narrowed to a byte, as in GetUnitParam.
            return this.GetPokeCon().GetPokeParam((byte)pokeID);
        }

        /// <summary>対戦相手の種別を取得.</summary>
        private BattleCompetitor GetCompetitor()
        {
            return this._battleEnv.GetCompetitor();
        }

        /// <summary>決着がついているかどうか.</summary>
        private bool CheckShowdown()
        {
            // The showdown decision is made entirely by SectionUtil from the environment.
            // ExecuteFromEventMemberChange and ProcessCoverAction_Execute use it to refuse work or
            // to post QuitShowdown.
            return SectionUtil.CheckShowdown(this._battleEnv);
        }

        /// <summary>バトルルールを取得.</summary>
        private BattleRule GetRule()
        {
            return this._battleEnv.GetRule();
        }

        /// <summary>ポケモンIDから場に出ている位置を取得.</summary>
        private PokePosition GetPokePos(uint pokeID)
        {
            // GetPokeExistPos gives the current on-field position. Callers such as
            // ExecuteFromEventBattonTouch compare the result with PokePosition.Null before acting
            // on it.
            return this._battleEnv.GetPosPoke().GetPokeExistPos((byte)pokeID);
        }

        /// <summary>決着後のバトルをスキップするかどうか.</summary>
        private bool CheckSkipBattleAfterShowdown()
        {
            return SectionUtil.CheckSkipBattleAfterShowdown(this._battleEnv);
        }

        /// <summary>現在の行動共有データを取得.</summary>
        private ActionSharedData GetActionSharedData()
        {
            // Returns the top entry of the action shared-data stack, so the result depends on
            // which action is currently pushed.
            return this._sharedData.GetActionSharedDataStack().GetCurrent();
        }

        /// <summary>味方同士のポケモンかどうか.</summary>
        private bool CheckFriendPoke(uint pokeID1, uint pokeID2)
        {
            // Friendship is decided by BattleEnvUtil from the two IDs narrowed to bytes.
            return this._battleEnv.GetBattleEnvUtil().IsFriendPokeId((byte)pokeID1, (byte)pokeID2);
        }

        /// <summary>日差しが強い天候かどうか.</summary>
        private static bool IsShineWeather(BattleWeather weather)
        {
            // True for exactly two weather values, Sunny and HarshSunlight. Every other weather,
            // including none, gives false.
            return weather == BattleWeather.Sunny || weather == BattleWeather.HarshSunlight;
        }

        /// <summary>クライアントのパーティを取得.</summary>
        private BattleParty GetPokeParty(byte clientID)
        {
            return this.GetPokeCon().GetPartyData(clientID);
        }

        /// <summary>カウンタの値を取得.</summary>
        private ulong GetCounter(BattleCounter.UniqueCounter counterID)
        {
            // Reads a uniquely identified battle counter from the environment. The value is
            // returned as ulong, unchanged.
            return this._battleEnv.GetBattleCounter().Get(counterID);
        }

        /// <summary>乱数を取得.</summary>
        private uint GetRand(uint range)
        {
            // All randomness in this file goes through _mainModule.GetRand, including RandRange,
            // IsOccurPer and PushOut_GetNextInPokeIndex.
            return this._mainModule.GetRand(range);
        }

        /// <summary>ポケモンIDからクライアントIDを取得.</summary>
        private byte PokeIDtoClientID(uint pokeID)
        {
            return this._battleEnv.GetBattleEnvUtil().PokeIdToClientId((byte)pokeID);
        }

        /// <summary>ポケモンIDから位置を取得.</summary>
        private PokePosition PokeIdToPokePos(uint pokeID)
        {
            return this._battleEnv.GetBattleEnvUtil().PokeIdToPokePos((byte)pokeID);
        }

        /// <summary>バトル環境ユーティリティを取得.</summary>
        private BattleEnvUtil GetBattleEnvUtil()
        {
            return this._battleEnv.GetBattleEnvUtil();
        }

        /// <summary>バトル中の会話チェック.</summary>
        private void CheckBattleTalk(TalkCheckCategory category, uint pokeID)
        {
            // A talk check with no specific waza: WazaNo.Null is passed, along with the weather
            // read at the moment of the call.
            SectionUtil.PutBattleTalk(
                this._battleEnv,
                this._serverCommandPutter,
                category,
                pokeID,
                WazaNo.Null,
                this._battleEnv.GetFieldStatus().GetWeather(),
                0);
        }

        /// <summary>バトル中の会話チェック.</summary>
        private void CheckBattleTalk(TalkCheckCategory category)
        {
            // This overload passes 0u as the pokeID to the overload above.
            this.CheckBattleTalk(category, 0u);
        }

        /// <summary>ポケモンチェンジ要求を取得.</summary>
        private PokeChangeRequest GetPokeChangeRequest()
        {
            return this._sharedData.GetPokeChangeRequest();
        }

        /// <summary>プレイヤーのポケモンかどうか.</summary>
        private bool CheckPlayersPoke(uint pokeID)
        {
            // A unit counts as the player's when its client ID equals the main module's player
            // client ID. The ID mapping comes from BattleEnvUtil.
            byte clientID = this.PokeIDtoClientID(pokeID);
            return clientID == this._mainModule.GetPlayerClientID();
        }

        /// <summary>クライアントとメンバー番号からユニットパラメータを取得.</summary>
        private BattleUnit GetUnitParam(byte clientID, int memberIndex)
        {
            // Looks the unit up by client and member slot, not by ID. memberIndex is narrowed to a
            // byte.
            return this.GetPokeCon().GetClientUnitData(clientID, (byte)memberIndex);
        }

        /// <summary>マルチモードを取得.</summary>
        private BattleMultiMode GetMultiMode()
        {
            return this._battleEnv.GetMultiMode();
        }

        /// <summary>位置に出ているポケモンのIDを取得.</summary>
        private byte GetPokeID(PokePosition pos)
        {
            // Reads the ID of whatever unit currently occupies pos, as recorded by PosPoke.
            return this.GetPosPoke().GetExistPokeId(pos);
        }

        /// <summary>バトル環境を取得.</summary>
        private BattleEnv.BattleEnv GetBattleEnv()
        {
            return this._battleEnv;
        }

        /// <summary>百分率の確率で発生するかどうか.</summary>
        private bool IsOccurPer(uint per)
        {
            // Compares one draw from GetRand(100) against per. For example, per 30 passes when the
            // draw is below 30. A per of 0 can never pass, because an unsigned draw cannot be
            // below zero.
            return this.GetRand(100u) < per;
        }

        /// <summary>バトル中の会話チェック(技指定).</summary>
        private void CheckBattleTalk(TalkCheckCategory category, uint pokeID, WazaNo waza)
        {
            // Same as the two-argument talk check, except that the caller's waza replaces
            // WazaNo.Null.
            SectionUtil.PutBattleTalk(
                this._battleEnv,
                this._serverCommandPutter,
                category,
                pokeID,
                waza,
                this._battleEnv.GetFieldStatus().GetWeather(),
                0);
        }

        /// <summary>スカイバトルで失敗する技かどうか.</summary>
        private bool CheckSkyBattleFailWaza(WazaNo waza)
        {
            return SectionUtil.CheckSkyBattleFailWaza(this._mainModule, waza);
        }

        /// <summary>min以上max以下の乱数を取得.</summary>
        private int RandRange(int min, int max)
        {
            // A range with min equal to or above max returns min without calling GetRand at all.
            if (min >= max)
            {
                return min;
            }

            // The width is max - min + 1, so both ends are included. For example, min 2 and max 5
            // call GetRand(4) and add 2.
            return (int)this.GetRand((uint)(max - min + 1)) + min;
        }

        /// <summary>なつき度を取得.</summary>
        private byte GetFriendship(BattleUnit unit)
        {
            // Friendship is computed by SectionUtil from the main module, the environment and the
            // unit.
            return SectionUtil.GetFriendship(this._mainModule, this._battleEnv, unit);
        }

        /// <summary>行動コンテナを取得.</summary>
        private PokeActionContainer GetDaldedorActionContainer()
        {
            return this._actionContainer;
        }

        /// <summary>技コマンドの生成処理を取得.</summary>
        private IWazaCommandPutter GetWazaCommandPutter()
        {
            return this._wazaCommandPutter;
        }

        /// <summary>サーバーコマンドキューを取得.</summary>
        private ServerCommandQueue GetServerCommandQueue()
        {
            return this._serverCommandQueue;
        }

        /// <summary>ポケモンIDから陣営を取得.</summary>
        private BattleSide GetPokeSide(uint pokeID)
        {
            return this.GetBattleEnvUtil().PokeIdToSide((byte)pokeID);
        }

        /// <summary>プレイヤー側の陣営かどうか.</summary>
        private bool IsPlayerSide(BattleSide side)
        {
            return this.GetBattleEnvUtil().IsPlayerSide(side);
        }

        /// <summary>セットアップのステータスフラグを調べる.</summary>
        private bool CheckStatusFlag(byte flag)
        {
            // The flag byte is passed straight to the main module's setup status lookup.
            return this._mainModule.GetSetupStatusFlag(flag);
        }

        /// <summary>サーバーコマンドの生成処理を取得.</summary>
        private IServerCommandPutter GetServerCommandPutter()
        {
            return this._serverCommandPutter;
        }

        /// <summary>通信対戦かどうか.</summary>
        private bool CheckCommMode()
        {
            // Any comm mode other than BattleCommMode.None counts as a communication battle.
            return this._mainModule.GetCommMode() != BattleCommMode.None;
        }

        /// <summary>
        /// 行動できないときの処理.
        /// </summary>
        /// <param name="unit">行動者ポケモンのユニットパラメータ.</param>
        private void CantAction_Execute(BattleUnit unit)
        {
            // Only emits the can't-act command for the unit. No state in this section changes.
            this._serverCommandPutter.CantAction(unit);
        }

        /// <summary>
        /// 空いた位置を埋めるカバーが必要か調べ、必要ならポケモンチェンジを要求.
        /// </summary>
        private void CoverCheck_Execute()
        {
            // Decides whether empty field slots must be refilled. If so, it posts a PokeCover
            // interrupt together with a change request for the empty positions.
            DeadRec deadRec = this._battleEnv.GetDeadRec();
            PosPoke posPoke = this.GetPosPoke();

            // GetClientEmptyPosCount is passed as a method group, so DeadRec can ask PosPoke for
            // each client's empty-slot count while it evaluates revived units.
            bool relived = deadRec.IsRelivedPokePuttableEmptyPos(posPoke.GetClientEmptyPosCount);
            // Any nonzero count of dead player-type units also triggers the cover path, even when
            // no revived unit can be placed.
            bool dead = deadRec.GetCount(PlayerType.Player) != 0;

            if (relived || dead)
            {
                // The illusion state is refreshed before the cover request: updated when
                // SectionUtil reports a change, otherwise reset.
                if (SectionUtil.CheckIllusionChange(this._battleEnv))
                {
                    this._serverCommandPutter.UpdateIllusion();
                }
                else
                {
                    this._serverCommandPutter.ResetIllusion();
                }

                // The request covers every empty position in PosPoke. The PokeCover interrupt then
                // makes the outer flow stop and handle the request.
                this.GetPokeChangeRequest().RequestEmptyPos(posPoke);
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.PokeCover);
            }
        }

        // ======================================================================
        // ProcessActionCore系
        // ======================================================================
        //
        // + ProcessActionCore_Action
        //      - ProcessActionCore_ActionChange
        //      - ProcessActionCore_ActionItemUse
        //      - Escape_Execute
        //      - CantAction_Execute
        // + ProcessActionCore_ActionChange
        //      - MemberChange_Execute
        //          - MemberOut_Execute
        //          - MemberChange_MemberIn
        //              - MemberIn_Execute
        //
        // ======================================================================

        /// <summary>
        /// フリーフォール状態のポケモンが行動可能かどうかを調べる.
        /// </summary>
        /// <param name="pokeAction">チェック対象の行動.</param>
        /// <returns>行動できない場合は<c>true</c>.</returns>
        private bool ProcessActionCore_CantActionByFreeFall(PokeAction pokeAction)
        {
            // A unit without the FreeFall sick is never blocked here, so false means it may act.
            if (pokeAction.Unit.CheckSick(WazaSick.FreeFall) == false)
            {
                return false;
            }

            // フリーフォール中の逃走処理は特別扱い
            if (pokeAction.ActionCategory == PokeActionCategory.Escape)
            {
                // Under EscapeMode.Confirm, an escape action is allowed to run even while the unit
                // is in FreeFall. Every other escape mode and every other category stays blocked.
                if (this._mainModule.GetEscapeMode() == EscapeMode.Confirm)
                {
                    return false;
                }
            }

            // Reaching this point means FreeFall blocks the action. Note the inverted sense: true
            // means the unit cannot act.
            return true;
        }

        /// <summary>
        /// キャンセル状態になった行動を後処理.
        /// </summary>
        /// <param name="pokeAction">キャンセルされた行動.</param>
        private void ProcessActionCore_CancelAction(PokeAction pokeAction)
        {
            // Clean-up for an action that was cancelled before running. It clears the Mamoru
            // counter, then notifies event handlers.
            PokeAction action = pokeAction;

            // ぼうぎょカウンタ消去
            if (action.Unit.COUNTER_Get(Daldedor.Unit.Counter.Mamoru) != 0)
            {
                // The counter is only written when it is nonzero, so no SetBppCounter command is
                // emitted for a unit whose counter is already 0.
                this._serverCommandPutter.SetBppCounter(action.Unit, Daldedor.Unit.Counter.Mamoru, 0);
            }

            // 行動キャンセルイベント
            this._eventLauncher.Event_ActProcCanceled(action);
        }

        /// <summary>
        /// 割り込み行動の情報を登録する.
        /// </summary>
        /// <param name="pokeAction">登録する行動.</param>
        private void ProcessActionCore_PutInterruptActionInfo(PokeAction pokeAction)
        {
            // Only actions flagged as Odoriko or Saihai reactions produce insert info. Every other
            // action returns here without emitting anything.
            if (!pokeAction.Desc.IsOdorikoReaction && !pokeAction.Desc.IsSaihaiReaction)
            {
                return;
            }

            // The insert info carries the acting unit's ID, whether the tokusei window is shown,
            // and the message tied to the preceding action, all taken from Desc.InsertInfo.
            this._serverCommandPutter.InsertWazaInfo(
                pokeAction.Unit.GetID(),
                pokeAction.Desc.InsertInfo.IsTokuseiWindowDisplay,
                pokeAction.Desc.InsertInfo.PrevActionMessage);
        }

        /// <summary>
        /// 行動の核となる処理.
        /// </summary>
        /// <param name="pokeAction">処理する行動.</param>
        private void ProcessActionCore_Action(PokeAction pokeAction)
        {
            // Routes one action by category. Categories not listed fall through and do nothing.
            // Interrupt codes posted here are read by ProcessUnfinishedAction_Execute after this
            // returns.
            switch (pokeAction.ActionCategory)
            {
                case PokeActionCategory.Fight:
                    this.Fight_Execute(pokeAction);
                    break;
                case PokeActionCategory.Item:
                    this.ProcessActionCore_ActionItemUse(pokeAction);
                    break;
                case PokeActionCategory.PokeChange:
                    this.ProcessActionCore_ActionChange(pokeAction);
                    break;
                case PokeActionCategory.Escape:
                    // Escape_Execute already shows the failure messages. Only success changes
                    // flow, by posting QuitEscape.
                    bool success = this.Escape_Execute(pokeAction.Unit);

                    if (success)
                    {
                        // With QuitEscape posted, the action loop keeps running, but it marks
                        // every remaining non-escape action as done instead of executing it.
                        this._sharedData.GetInterruptAccessor().Request(InterruptCode.QuitEscape);
                    }

                    break;
                case PokeActionCategory.RecPlayTimeOver:
                    // A recorded-playback time-over ends the battle by posting QuitShowdown, which
                    // stops the action loop.
                    this._sharedData.GetInterruptAccessor().Request(InterruptCode.QuitShowdown);
                    break;
                case PokeActionCategory.Skip:
                    // Skip actions just emit the can't-act command for the unit.
                    this.CantAction_Execute(pokeAction.Unit);
                    break;
            }
        }

        /// <summary>
        /// 「ポケモンチェンジ」行動を処理.
        /// </summary>
        /// <param name="pokeAction">ポケモンチェンジ行動.</param>
        private void ProcessActionCore_ActionChange(PokeAction pokeAction)
        {
            // The incoming unit's ID from the change is fed into AfterMemberIn_Execute through a
            // fresh register, so after-entry handling covers only this one change.
            uint next = this.MemberChange_Execute(
                pokeAction.Unit,
                pokeAction.ChangeParam.MemberIdx);

            var registerer = new PokeIDRegister();
            registerer.Register((byte)next);
            this.AfterMemberIn_Execute(registerer);
        }

        /// <summary>
        /// 行動者の交代処理を行う.
        /// </summary>
        /// <param name="outUnit">行動者のポケパラ.</param>
        /// <param name="nextPokeIdx">交代相手ポケモンの入場序列.</param>
        /// <returns>交代相手ポケモンのポケモンID.</returns>
        private uint MemberChange_Execute(BattleUnit outUnit, byte nextPokeIdx)
        {
            // Starts at 0, which is returned when the outgoing unit is on the field but
            // MemberOut_Execute fails.
            uint nextPokeID = 0;

            // 場に出ているポケモンと入れ替える場合は退場処理
            bool existFlag = this.GetPosPoke().IsExist(outUnit.GetID());
            // A unit that is no longer on the field, for example one already removed after
            // fainting, skips the out message and out step and goes straight to member-in.
            if (existFlag)
            {
                // 退場メッセージ.
                this._serverCommandPutter.MessageMemberOut(outUnit);

                // 退場処理. 失敗したら中断.
                if (!this.MemberOut_Execute(outUnit))
                {
                    // Returning here skips member-in and the MemberChangeCount increment, so a
                    // failed out leaves the slot and the counter untouched.
                    return nextPokeID;
                }
            }

            // The incoming unit takes the outgoing unit's last position, which is still known even
            // when the outgoing unit has already left the field.
            nextPokeID = this.MemberChange_MemberIn(outUnit, nextPokeIdx);

            // 入場回数更新
            byte clientID = this.PokeIDtoClientID(outUnit.GetID());
            // The change counter is bumped for the outgoing unit's client, once per completed
            // change.
            this._serverCommandPutter.IncBattleCount(BattleCounter.ClientCounter.MemberChangeCount, clientID);

            return nextPokeID;
        }

        /// <summary>
        /// 交代行動者のための入場処理.
        /// </summary>
        /// <param name="outUnit">交代行動者のポケパラ.</param>
        /// <param name="nextPokeIdx">入場相手ポケモンの入場序列.</param>
        /// <returns>入場相手ポケモンのポケモンID.</returns>
        private uint MemberChange_MemberIn(BattleUnit outUnit, byte nextPokeIdx)
        {
            // Works from the outgoing unit's last position rather than its current one, so this
            // also works after the unit has already been taken off the field.
            byte outPokeID = outUnit.GetID();
            PokePosition pos = this.GetPosPoke().GetPokeLastPos(outPokeID);

            byte clientID;
            byte posInClientIdx;
            // The battle position is split into the owning client and that client's slot index.
            // MemberIn_Execute needs both.
            this.GetBattleEnvUtil().BtlPosToClientIdAndPosIdx(pos, out clientID, out posInClientIdx);
            // nextPokeIdx selects the party member to send in. The returned value is the ID of the
            // unit that entered.
            return this.MemberIn_Execute(clientID, posInClientIdx, nextPokeIdx, true);
        }

        /// <summary>
        /// 「アイテムを使う」行動を処理.
        /// </summary>
        /// <param name="pokeAction">アイテムを使う行動.</param>
        private void ProcessActionCore_ActionItemUse(PokeAction pokeAction)
        {
            BattleUnit unit = pokeAction.Unit;
            // Binding ItemParam by ref avoids copying it. Only its number, param and target ID are
            // read.
            ref PokeActionItemParam param = ref pokeAction.ItemParam;

            // The item number is narrowed to ushort before being handed to UseItem_Execute, along
            // with the unit and the target ID.
            this.UseItem_Execute(unit, (ushort)param.Number, param.Param, param.TargetId);
        }

        // ======================================================================
        // ProcessUnfinishedAction系
        // ======================================================================
        //
        // + ProcessUnfinishedAction_Execute
        //      - SortActionOrder_Execute
        //      - ProcessAction_Execute
        // + ProcessCoverAction_Execute
        //      - ProcessCoverAction_Change
        //          - MemberChange_Execute
        //      - ProcessCoverAction_Cover
        //          - MemberChange_Execute
        //      - CheckExpGet_Execute
        // + ProcessInterruptPokeChangeAction_Execute
        //      - ProcessInterruptPokeChangeAction_OnlyPokeChange
        //          - ProcessInterruptPokeChangeAction_MemberChange
        //              - MemberChange_Execute
        //      - CheckExpGet_Execute
        //
        // ======================================================================

        /// <summary>
        /// 未処理の行動を順に処理する.
        /// </summary>
        /// <param name="actionContainer">登録済みの行動コンテナ.</param>
        private void ProcessUnfinishedAction_Execute(PokeActionContainer actionContainer)
        {
            // Runs the remaining actions one at a time until every action is done, Next yields
            // nothing, or an interrupt other than Default or QuitEscape is posted.
            while (!actionContainer.IsAllActionDone())
            {
                // Sorting before every pick means reservations or postponements made while the
                // previous action ran, such as ReserveInterruptAction or PostponeAction, decide
                // which action comes next.
                this.SortActionOrder_Execute(actionContainer);
                PokeAction pokeAction = actionContainer.Next();

                if (pokeAction == null)
                {
                    // A null from Next ends the loop even if IsAllActionDone is still false.
                    break;
                }

                // 逃走済みなら逃走以外の行動は済んだことにする
                if (this._sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape &&
                    pokeAction.ActionCategory != PokeActionCategory.Escape)
                {
                    // After a successful escape, any remaining non-escape action is only marked
                    // done and never executed.
                    pokeAction.IsDone = true;
                }
                else
                {
                    // Escape actions still run after QuitEscape, so a second escape in the same
                    // turn is processed normally.
                    this.ProcessAction_Execute(pokeAction);
                }

                InterruptCode interruptCode = this._sharedData.GetInterruptAccessor().GetRequest();
                // QuitEscape does not stop the loop, so the remaining actions get marked done. Any
                // other code, such as PokeCover, PokeChange or QuitShowdown, exits and leaves the
                // actions that are not done for the caller.
                if (interruptCode != InterruptCode.Default && interruptCode != InterruptCode.QuitEscape)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// カバー処理を行った際に残っている行動処理.
        /// </summary>
        private void ProcessCoverAction_Execute()
        {
            // The player dead count is taken before any change or cover runs, so deaths caused
            // during this pass can be detected afterwards.
            byte deadPokeNum = this._battleEnv.GetDeadRec().GetCount(PlayerType.Player);

            // One register collects every incoming ID from both passes, so AfterMemberIn_Execute
            // runs once for all of them together.
            PokeIDRegister p = new PokeIDRegister();

            // 未処理のポケモンチェンジ行動を処理.
            this.ProcessCoverAction_Change(p);

            // カバー行動を処理.
            this.ProcessCoverAction_Cover(p);

            // The voluntary changes run first and the replacements for fainted units second.
            // After-entry handling then sees all entrants at once.
            this.AfterMemberIn_Execute(p);

            // だっしゅつパック発動
            this._eventLauncher.Event_DasshutuPackLaunch();

            // 行動後処理のイベントでポケモンチェンジ要求が発生したら中断
            if (this._sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.PokeChange)
            {
                // A PokeChange request posted by the after-entry events ends this pass early,
                // before experience and showdown checks.
                return;
            }

            // 経験値獲得処理
            this.CheckExpGet_Execute();

            // 対戦終了チェック
            if (this.CheckShowdown())
            {
                // When the battle is decided, QuitShowdown is posted and no new cover is
                // requested.
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.QuitShowdown);
                return;
            }

            // 非カバー行動でポケモンが死んだなら再度カバーが必要
            byte post = this._battleEnv.GetDeadRec().GetCount(PlayerType.Player);
            // For example, 1 dead before the passes and 2 after means a unit fainted during entry,
            // so another cover is needed.
            if (deadPokeNum != post)
            {
                // The same illusion refresh and empty-position request as CoverCheck_Execute,
                // followed by the PokeCover interrupt.
                if (SectionUtil.CheckIllusionChange(this._battleEnv))
                {
                    this._serverCommandPutter.UpdateIllusion();
                }
                else
                {
                    this._serverCommandPutter.ResetIllusion();
                }

                this.GetPokeChangeRequest().RequestEmptyPos(this.GetPosPoke());
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.PokeCover);
            }
        }

        /// <summary>
        /// カバー処理を行ったために必要になったポケモンチェンジ行動を処理.
        /// </summary>
        /// <param name="inPokeIDRegister">処理したポケモンのポケID登録先.</param>
        private void ProcessCoverAction_Change(PokeIDRegister inPokeIDRegister)
        {
            // Handles PokeChange actions whose unit is still alive, which are voluntary switches
            // left pending when a cover interrupt happened.
            PokeActionContainer p = this.GetDaldedorActionContainer();
            // The count is read once before the loop. Entries can be null and are skipped.
            byte c = p.GetCount();

            for (byte i = 0; i < c; ++i)
            {
                PokeAction a = p.Get(i);

                if (a == null)
                {
                    continue;
                }

                // ポケモン交代以外を除外
                if (a.ActionCategory != PokeActionCategory.PokeChange)
                {
                    continue;
                }

                // 死によるポケモン交代入力は除外
                if (a.ChangeParam.DepleteFlag)
                {
                    // DepleteFlag marks change input given because a unit fainted. Those actions
                    // are left for other handling.
                    continue;
                }

                // ポケが死んでいる場合は対象外.
                if (!a.Unit.IsDead())
                {
                    // The change runs for units that are alive. ProcessCoverAction_Cover handles
                    // the dead ones with the same filters.
                    uint next = this.MemberChange_Execute(
                        a.Unit,
                        a.ChangeParam.MemberIdx);

                    inPokeIDRegister.Register((byte)next);
                    // Marking the action done keeps the action loop from running this change
                    // again.
                    a.IsDone = true;
                }
            }
        }

        /// <summary>
        /// カバー処理を行ったために必要になったカバー行動を処理.
        /// </summary>
        /// <param name="inPokeIDRegister">処理したポケモンのポケID登録先.</param>
        private void ProcessCoverAction_Cover(PokeIDRegister inPokeIDRegister)
        {
            // Mirror of ProcessCoverAction_Change: the same category and DepleteFlag filters, but
            // only actions whose unit is dead are run.
            PokeActionContainer p = this.GetDaldedorActionContainer();
            byte c = p.GetCount();

            for (byte i = 0; i < c; ++i)
            {
                PokeAction a = p.Get(i);

                if (a == null)
                {
                    continue;
                }

                // ポケモン交代以外を除外
                if (a.ActionCategory != PokeActionCategory.PokeChange)
                {
                    continue;
                }

                // 死によるポケモン交代入力は除外
                if (a.ChangeParam.DepleteFlag)
                {
                    continue;
                }

                // ポケが死んでいない場合は対象外.
                if (a.Unit.IsDead())
                {
                    // A dead unit is usually off the field, so MemberChange_Execute skips the out
                    // step and only sends the replacement in.
                    uint next = this.MemberChange_Execute(
                        a.Unit,
                        a.ChangeParam.MemberIdx);

                    inPokeIDRegister.Register((byte)next);
                    // Like the alive pass, each handled action is registered and marked done.
                    a.IsDone = true;
                }
            }
        }

        /// <summary>
        /// 割込処理によって必要になった未実行の処理.
        /// </summary>
        /// <param name="actionContainer">ターン終了時のコマンド登録を受け取ったコンテナ.</param>
        private void ProcessInterruptPokeChangeAction_Execute(PokeActionContainer actionContainer)
        {
            // Runs PokeChange actions left unfinished by an interrupt, applies after-entry
            // handling, then checks experience.
            PokeIDRegister p = new PokeIDRegister();

            // 未処理のポケモンチェンジ行動を処理
            this.ProcessInterruptPokeChangeAction_OnlyPokeChange(p, actionContainer);

            // After-entry handling runs once for every unit registered by the change pass.
            this.AfterMemberIn_Execute(p);

            // 経験値獲得処理
            if (this.CheckExpGet_Execute())
            {
                // When experience processing reports true, a LevelUp interrupt is posted so the
                // caller can handle it.
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.LevelUp);
                return;
            }
        }

        /// <summary>
        /// 割込処理によって必要になったポケモンチェンジ処理.
        /// </summary>
        /// <param name="inPokeIDRegister">処理したポケモンのポケID登録先.</param>
        /// <param name="actionContainer">ターン終了時のコマンド登録を受け取ったコンテナ.</param>
        private void ProcessInterruptPokeChangeAction_OnlyPokeChange(
            PokeIDRegister inPokeIDRegister,
            PokeActionContainer actionContainer)
        {
            // Walks the container passed in, not the section's own _actionContainer.
            byte count = actionContainer.GetCount();

            for (byte i = 0; i < count; i++)
            {
                PokeAction action = actionContainer.Get(i);

                if (action == null)
                {
                    continue;
                }

                // Skips done actions, non-change actions and DepleteFlag input. Only pending
                // voluntary changes remain.
                if (action.IsDone || action.ActionCategory != PokeActionCategory.PokeChange || action.ChangeParam.DepleteFlag)
                {
                    continue;
                }

                uint pokeId = action.Unit.GetID();
                byte clientID = this.PokeIDtoClientID(pokeId);

                // The outgoing unit is found again from the client's party slot PosIdx rather than
                // taken from action.Unit.
                uint nextID = this.ProcessInterruptPokeChangeAction_MemberChange(
                    clientID,
                    action.ChangeParam.PosIdx,
                    action.ChangeParam.MemberIdx);

                inPokeIDRegister.Register((byte)nextID);
                // Marked done after the change so later passes do not repeat it.
                action.IsDone = true;
            }
        }

        /// <summary>
        /// 割込処理によって必要になったメンバー交代処理.
        /// </summary>
        /// <param name="clientID">クライアントid.</param>
        /// <param name="outPosIndex">メンバーの場所.</param>
        /// <param name="inPokeIndex">交代先のメンバーのインデックス.</param>
        /// <returns>交代相手のポケモンID.</returns>
        private uint ProcessInterruptPokeChangeAction_MemberChange(
            byte clientID,
            byte outPosIndex,
            byte inPokeIndex)
        {
            // The out unit is looked up by member slot in the client's party. An empty slot
            // returns 0 without changing anything.
            BattleParty playerParty = this.GetPokeParty(clientID);
            BattleUnit outUnit = playerParty.GetMemberData(outPosIndex);
            if (outUnit == null)
            {
                return 0;
            }

            // Delegates to the normal change sequence, so the out, in and counter rules of
            // MemberChange_Execute all apply.
            return this.MemberChange_Execute(
                outUnit,
                inPokeIndex);
        }

        // ======================================================================
        // イベントからセクション処理を引き出すインターフェイス
        // ======================================================================

        /// <summary>
        /// イベント特殊効果による指定対象のポケモンのKill処理の呼び出し
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventKillResult ExecuteFromEventKill(FromEventKillDescription desc)
        {
            // The result starts with IsKilled false. Only a kill that is actually carried out sets
            // it.
            FromEventKillResult result = new FromEventKillResult();

            BattleUnit target = this.GetPokeParam(desc.TargetPokeID);
            if (target == null)
            {
                // An unknown target ID ends the call with IsKilled still false.
                return result;
            }

            // 死亡済みのポケモンを対象とする区別判定
            if (!desc.IsDeadPokeEnable && target.IsDead())
            {
                // Already-dead targets are only accepted when IsDeadPokeEnable is set. Otherwise
                // IsKilled stays false.
                return result;
            }

            // The record stays null unless both a user ID and a record waza are given.
            PglRecordParam record = null;

            // とどめを刺した記録
            if (desc.UserPokeID != 0 && desc.RecordWazaNo != WazaNo.Null)
            {
                BattleUnit unit = this.GetPokeParam(desc.UserPokeID);

                // The record ties the finishing blow to the user's unit and the given waza.
                record = new PglRecordParam(unit, desc.RecordWazaNo);
            }

            // 死亡処理を行うかどうかの判定フラグ
            bool doIgnored = !desc.IsDisableDeadProcess;

            // 死を実行
            this.Kill_Execute(target, desc.UserPokeID, desc.DeadCause, record, doIgnored);

            // Set after Kill_Execute returns. doIgnored, the inverse of IsDisableDeadProcess, is
            // what controls whether the death processing runs.
            result.IsKilled = true;
            return result;
        }

        /// <summary>
        /// 場に出ているポケモンが死んでいるかチェックし、死んでいれば処理する処理の呼び出し.
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventDeadCheckResult ExecuteFromEventDeadCheck(FromEventDeadCheckDescription desc)
        {
            // IsChecked stays false when the ID is unknown or the unit is not on the field.
            FromEventDeadCheckResult result = new FromEventDeadCheckResult();

            BattleUnit pokeParam = this.GetPokeParam(desc.PokeID);

            if (pokeParam == null)
            {
                return result;
            }

            // 出ているポケじゃないと中止
            if (!this._battleEnv.GetPosPoke().IsExist((byte)desc.PokeID))
            {
                // Only units currently on the field are checked. Benched or removed units return
                // early.
                return result;
            }

            // The second argument is null and the third is true. The check's own return value
            // becomes IsChecked.
            result.IsChecked = this.CheckPokeDead_Execute(pokeParam, null, true);
            return result;
        }

        /// <summary>
        /// ポケモンの交代処理の呼び出し.
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventMemberChangeResult ExecuteFromEventMemberChange(FromEventMemberChangeDescription desc)
        {
            // Event-driven switch-out. Each guard returns with IsSucceeded false. On success, a
            // replacement request is posted if the party still has a usable bench member.
            FromEventMemberChangeResult result = new FromEventMemberChangeResult();

            // 対戦終了中は処理しない
            if (this.CheckShowdown())
            {
                // Nothing is done once the battle is decided.
                return result;
            }

            BattleUnit outPoke = this.GetPokeParam(desc.OutPokeID);

            if (outPoke == null)
            {
                return result;
            }

            // フリーフォール状態で中断
            if (FreeFallHelper.CheckFreeFallPoke(outPoke))
            {
                // A unit held by FreeFall cannot be switched out by an event.
                return result;
            }

            // With IsInterruptDisable set, the switch is refused while any interrupt other than
            // Default is pending.
            if (desc.IsInterruptDisable)
            {
                // 割込み要求中かどうか
                if (this._sharedData.GetInterruptAccessor().GetRequest() != InterruptCode.Default)
                {
                    return result;
                }
            }

            // とくせいウインドウ表示をするかどうか
            if (desc.IsDisplayTokuseiWindow)
            {
                // The tokusei window opened here is closed again on both the failure and the
                // success path below.
                FromEventTokuseiWindowInDescription testWindowInDesc = new FromEventTokuseiWindowInDescription()
                {
                    PokeID = desc.OutPokeID
                };

                this.ExecuteFromEventTokuseiWindowIn(testWindowInDesc);
            }

            if (desc.StartMessage.IsEnable())
            {
                // The start message is shown before the out step, so it appears even when the out
                // step fails.
                this._serverCommandPutter.Message(desc.OutPokeID, desc.StartMessage);
            }

            // When MemberOut_Execute fails, the window is closed and the call returns without
            // success and without a replacement request.
            if (!this.MemberOut_Execute(outPoke))
            {
                // とくせいウインドウ表示をするかどうか
                if (desc.IsDisplayTokuseiWindow)
                {
                    FromEventTokuseiWindowOutDescription testWindowOutDesc = new FromEventTokuseiWindowOutDescription()
                    {
                        PokeID = desc.OutPokeID
                    };

                    this.ExecuteFromEventTokuseiWindowOut(testWindowOutDesc);
                }

                return result;
            }

            // 退場成功時のメッセージ
            if (desc.SuccessMessage.IsEnable())
            {
                // Shown only after a successful out, and before the window closes.
                this._serverCommandPutter.Message(desc.OutPokeID, desc.SuccessMessage);
            }

            // とくせいウインドウ表示をするかどうか
            if (desc.IsDisplayTokuseiWindow)
            {
                FromEventTokuseiWindowOutDescription testWindowOutDesc = new FromEventTokuseiWindowOutDescription()
                {
                    PokeID = desc.OutPokeID
                };

                this.ExecuteFromEventTokuseiWindowOut(testWindowOutDesc);
            }

            byte clientID = this.PokeIDtoClientID(desc.OutPokeID);

            // The bench starts at this index in the client's party. Only members from there on
            // count as possible replacements.
            byte benchIndex = this.GetBattleEnvUtil().GetClientBenchPosIndex(clientID);

            BattleParty party = this.GetPokeParty(clientID);

            // 交代出来るならポケモンチェンジ要求
            if (party.GetAliveMemberCountRear(benchIndex) > 0)
            {
                // The unit's last position is used because it has just left the field and no
                // longer has a current position.
                PokePosition oldpos = this.GetPosPoke().GetPokeLastPos((byte)desc.OutPokeID);

                // After the request, a PokeChange interrupt is posted so the outer flow asks for
                // and sends in the replacement.
                this.GetPokeChangeRequest().Request(oldpos);

                // 割り込みを要求する.
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.PokeChange);
            }

            // Success means the out step worked, even when no replacement request was made because
            // the bench had no usable members.
            result.IsSucceeded = true;
            return result;
        }

        /// <summary>
        /// バトンタッチの処理の呼び出し
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventBattonTouchResult ExecuteFromEventBattonTouch(FromEventBattonTouchDescription desc)
        {
            // Applies the baton-touch handover from user to target. The result is returned as
            // created on every path.
            FromEventBattonTouchResult result = new FromEventBattonTouchResult();

            BattleUnit userPoke = this.GetPokeParam(desc.UserPokeID);
            BattleUnit tgtPoke = this.GetPokeParam(desc.TargetPokeID);

            if (userPoke == null || tgtPoke == null)
            {
                return result;
            }

            // Parameters are copied before the substitute check, so the target already holds the
            // user's inherited state when the substitute is created.
            this._serverCommandPutter.CopyBatonTouchParams(desc.UserPokeID, desc.TargetPokeID);

            // When the user still has a Migawari, a new one is created at the target's current
            // position, if the target has a position.
            if (userPoke.MIGAWARI_IsExist())
            {
                // ターゲットポケIDの登録されている位置を取得
                PokePosition pos = this.GetPokePos(desc.TargetPokeID);

                if (pos != PokePosition.Null)
                {
                    // みがわり作成処理
                    this._serverCommandPutter.ActCreateMigawari(pos);
                }
            }

            // A target carrying GastroAcid after the copy triggers the tokusei-disabled event.
            if (tgtPoke.CheckSick(WazaSick.GastroAcid))
            {
                // とくせい無効化イベント
                this._eventLauncher.Event_TokuseiDisabled(tgtPoke);
            }

            return result;
        }

        /// <summary>
        /// 味方同士のポケモンの位置を入れ替える処理
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventSwapPokeResult ExecuteFromEventSwapPoke(FromEventSwapPokeDescription desc)
        {
            // Swaps the field positions of two units that belong to the same client. Any failed
            // guard leaves IsSwapped false.
            FromEventSwapPokeResult result = new FromEventSwapPokeResult();

            BattleUnit playerUnit1 = this.GetPokeParam(desc.PokeID1);
            BattleUnit playerUnit2 = this.GetPokeParam(desc.PokeID2);

            if (playerUnit1 == null || playerUnit2 == null)
            {
                return result;
            }

            byte side1ClientID = this.PokeIDtoClientID(desc.PokeID1);
            byte side2ClientID = this.PokeIDtoClientID(desc.PokeID2);

            // 違うクライアント同士は入れ替えられない
            if (side1ClientID != side2ClientID)
            {
                // Units of different clients are never swapped, even when they are allies.
                return result;
            }

            // どちらかが死んでいる時は入れ替えられない
            if (playerUnit1.IsDead() || playerUnit2.IsDead())
            {
                // Both units must be alive.
                return result;
            }

            // Both positions are read before the swap commands, while each unit still sits in its
            // original slot.
            PokePosition srcPos = this.GetPokePos(desc.PokeID1);
            PokePosition dstPos = this.GetPokePos(desc.PokeID2);

            // 位置変更処理
            this._serverCommandPutter.SwapPokePos(side1ClientID, srcPos, dstPos);
            // SwapPokePos is emitted before ActSwapPokePos, with the same client and positions.
            this._serverCommandPutter.ActSwapPokePos(side1ClientID, srcPos, dstPos);

            // 位置変更完了MSG
            if (desc.SuccessMessage.IsEnable())
            {
                this._serverCommandPutter.Message(desc.PokeID1, desc.SuccessMessage);
            }

            // ポケモンが移動後処理のイベント
            this._eventLauncher.Event_AfterMove(playerUnit1);
            // Each unit gets its own after-move event, first unit first.
            this._eventLauncher.Event_AfterMove(playerUnit2);

            result.IsSwapped = true;
            return result;
        }

        /// <summary>
        /// ポケモンの割り込み行動を予約する処理
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventInterruptActionResult ExecuteFromEventInterruptAction(FromEventInterruptActionDescription desc)
        {
            FromEventInterruptActionResult result = new FromEventInterruptActionResult();

            // ReserveInterruptAction is given the unit and the waza. It decides on its own whether
            // an interrupt can be reserved, and its result becomes the success flag.
            bool success = this._actionContainer.ReserveInterruptAction(desc.PokeID, desc.WazaNo);

            if (!success)
            {
                return result;
            }

            // The message is only shown after a successful reservation.
            if (desc.SuccessMessage.IsEnable())
            {
                this._serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);
            }

            result.IsSucceeded = true;
            return result;
        }

        /// <summary>
        /// 技を指定して割り込み行動を予約する処理.
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventInterruptActionByWazaResult ExecuteFromEventInterruptActionByWaza(FromEventInterruptActionByWazaDescription desc)
        {
            FromEventInterruptActionByWazaResult result = new FromEventInterruptActionByWazaResult();

            // Unlike the unit-based variant, no message is shown. The success flag comes straight
            // from ReserveInterruptActionByWaza.
            result.IsSucceeded = this._actionContainer.ReserveInterruptActionByWaza(desc.Waza);

            return result;
        }

        /// <summary>
        /// ポケモンの行動を後回しにする処理
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventPostponeActionResult ExecuteFromEventPostponeAction(FromEventPostponeActionDescription desc)
        {
            FromEventPostponeActionResult result = new FromEventPostponeActionResult();

            // The container decides whether PokeID's action can be moved later. Failure returns
            // without a message.
            bool success = this._actionContainer.PostponeAction(desc.PokeID);

            if (!success)
            {
                return result;
            }

            if (desc.SuccessMessage.IsEnable())
            {
                // The message is attributed to UserPokeID, while the postponed action belongs to
                // PokeID.
                this._serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);
            }

            result.IsSucceeded = true;

            return result;
        }

        /// <summary>
        /// ポケモンの吹き飛ばし処理.
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public PushOutResult ExecutePushOut(PushOutDescription desc)
        {
            // Push-out: the effect is chosen first, then fail checks run, then the target is
            // either swapped for a bench member or escapes.
            PushOutResult result = new PushOutResult();

            BattleUnit attacker = this.GetPokeParam(desc.AttackerID);
            BattleUnit target = this.GetPokeParam(desc.TargetID);

            if (attacker == null || target == null)
            {
                return result;
            }

            // The effect is decided before the evasion checks. A MustFail result shows its own
            // message and never reaches PushOut_CheckFail.
            PushOutEffect effect = this.PushOut_GetPushOutEffect(desc.TargetID);

            if (effect == PushOutEffect.MustFail)
            {
                // 失敗メッセージを表示した場合はtrue
                result.IsFailMessageDisplayed = this.PushOut_PutFailMessage(target);
                return result;
            }

            // 回避チェック
            if (this.PushOut_CheckFail(attacker, target, ref result))
            {
                // On a fail check, IsFailMessageDisplayed has already been set by
                // PushOut_CheckFail as needed.
                return result;
            }

            // Only Change and Escape act here. MustFail was handled above.
            switch (effect)
            {
                case PushOutEffect.Change:
                    this.PushOut_EffectChange(attacker, target, desc, ref result);
                    break;

                case PushOutEffect.Escape:
                    this.PushOut_EffectEscape(attacker, target, desc, ref result);
                    break;
            }

            return result;
        }

        /// <summary>
        /// ターゲットポケモンの控えの参加可能者チェック.
        /// </summary>
        /// <param name="targetPokeID">ターゲットポケモンのポケモンID.</param>
        /// <returns>効果判定.</returns>
        private PushOutEffect PushOut_GetPushOutEffect(uint targetPokeID)
        {
            // Picks the push-out effect for the target's side.
            byte clientID = this.PokeIDtoClientID(targetPokeID);

            byte benchIndex = this.GetBattleEnvUtil().GetClientBenchPosIndex(clientID);

            BattleParty party = this.GetPokeParty(clientID);

            // For example, a party with a usable member at or after the bench index gives Change.
            if (party.GetAliveMemberCountRear(benchIndex) > 0)
            {
                return PushOutEffect.Change;
            }
            // With no usable bench member, only a wild battle lets a non-player target be pushed
            // out by escaping. In every other case the push-out must fail.
            if (this.GetCompetitor() == BattleCompetitor.Wild)
            {
                byte playerClientID = this._mainModule.GetPlayerClientID();

                if (clientID != playerClientID)
                {
                    return PushOutEffect.Escape;
                }
            }

            // For example, a trainer battle whose target has no usable bench member ends here.
            return PushOutEffect.MustFail;
        }

        /// <summary>
        /// 失敗メッセージ：ふきとばせない
        /// </summary>
        /// <param name="target">ターゲットポケ.</param>
        /// <returns>かならずtrue.</returns>
        private bool PushOut_PutFailMessage(BattleUnit target)
        {
            // Message ID 567 is shown with the target's ID as both the speaker and the parameter.
            this._serverCommandPutter.MessageSet(
                target.GetID(),
                (ushort)567,
                target.GetID());

            // The return value is always true, so ExecutePushOut reports the fail message as
            // shown.
            return true;
        }

        /// <summary>
        /// 回避チェック
        /// </summary>
        /// <param name="attacker">攻撃ポケ.</param>
        /// <param name="target">ターゲットポケ.</param>
        /// <param name="result">処理戻り値(out).</param>
        /// <returns>失敗したらtrue.</returns>
        private bool PushOut_CheckFail(BattleUnit attacker, BattleUnit target, ref PushOutResult result)
        {
            // Ingrain fails the push-out with its own message, which is marked as displayed.
            if (target.CheckSick(WazaSick.Ingrain))
            {
                this._serverCommandPutter.MessageSet(target.GetID(), BattleMessageId.NeWoHaruStick, target.GetID());
                result.IsFailMessageDisplayed = true;
                return true;
            }

            // FreeFall fails the push-out silently, leaving IsFailMessageDisplayed unchanged.
            if (FreeFallHelper.CheckFreeFallPoke(target))
            {
                return true;
            }

            bool isFail;
            bool isDisplayedMessage;
            // Event handlers decide any other failure, and whether they already showed a message.
            this._eventLauncher.Event_CheckPushOutFail(out isFail, out isDisplayedMessage, attacker, target);

            if (isFail)
            {
                // The displayed flag is copied only when an event reported failure.
                result.IsFailMessageDisplayed = isDisplayedMessage;
                return true;
            }

            return false;
        }

        /// <summary>
        /// ふきとばす効果:交替
        /// </summary>
        /// <param name="attacker">攻撃ポケ.</param>
        /// <param name="target">ターゲットポケ.</param>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <param name="result">処理戻り値(out).</param>
        private void PushOut_EffectChange(BattleUnit attacker, BattleUnit target, PushOutDescription desc, ref PushOutResult result)
        {
            // The target's client and bench start decide where the replacement is drawn from.
            byte clientID = this.PokeIDtoClientID(target.GetID());
            byte benchIndex = this.GetBattleEnvUtil().GetClientBenchPosIndex(clientID);

            // 入場するポケモン選出
            byte nextPokeIdx = this.PushOut_GetNextInPokeIndex(clientID, benchIndex);
            // The target's position is read before MemberOutCore_Execute runs, while the target
            // still occupies it.
            PokePosition pos = this.GetPokePos(target.GetID());

            // The core out step runs with the push-out's EffectNo. Unlike MemberOut_Execute, its
            // result is not checked.
            this.MemberOutCore_Execute(target, desc.EffectNo);

            // 入場
            var registerer = new PokeIDRegister();
            // Only the slot index within the client is needed. The client ID is already known.
            this.GetBattleEnvUtil().BtlPosToClientIdAndPosIdx(pos, out _, out byte posIdx);
            // The randomly chosen bench member enters the slot the target left.
            uint inPokeID = this.MemberIn_Execute(clientID, posIdx, nextPokeIdx, true);
            // The returned ID is registered as-is for the after-entry step.
            registerer.Register(inPokeID);

            // メッセージ：入場したポケ
            this._serverCommandPutter.MessageSet(inPokeID, BattleMessageId.PushOutChange, (int)inPokeID);

            // 行動完了MSG
            if (desc.SucceedMessage != null && desc.SucceedMessage.IsEnable())
            {
                // The success message is shown only when one is given and enabled.
                this._serverCommandPutter.Message(desc.AttackerID, desc.SucceedMessage);
            }

            // After-entry handling runs after the messages, for the one entrant.
            this.AfterMemberIn_Execute(registerer);

            result.IsSucceeded = true;
        }

        /// <summary>
        /// ふきとばす先のポケモン取得用の関数
        /// </summary>
        /// <param name="clientID">クライアントのID.</param>
        /// <param name="benchStartIdx">ベンチ開始indexの番号.</param>
        /// <returns>交代先相手のポケモンのindex.</returns>
        private byte PushOut_GetNextInPokeIndex(byte clientID, byte benchStartIdx)
        {
            // Picks a uniformly random usable bench member in two passes: the first counts them,
            // the second returns the one at the drawn rank.
            BattleParty party = this.GetPokeParty(clientID);
            byte memberCount = party.GetMemberCount();

            byte aliveMemberCount = 0;

            // Only members from benchStartIdx onwards count. Null entries and members that cannot
            // fight are skipped.
            for (byte i = benchStartIdx; i < memberCount; ++i)
            {
                BattleUnit member = party.GetMemberDataConst(i);

                // 戦闘不能確認
                if (member != null && member.IsFightEnable())
                {
                    aliveMemberCount++;
                }
            }

            // 生きているポケモンが存在しない場合はベンチ開始位置を返す
            if (aliveMemberCount == 0)
            {
                // With no usable member, benchStartIdx is returned without drawing a random
                // number.
                return benchStartIdx;
            }

            // 控えポケモンからランダムで交代相手を選出
            uint rndIdx = this.GetRand((uint)aliveMemberCount);
            // cnt ranks only the usable members, so dead ones in between do not shift the pick.
            byte cnt = 0;
            for (byte i = benchStartIdx; i < memberCount; ++i)
            {
                BattleUnit member = party.GetMemberDataConst(i);

                if (member != null && member.IsFightEnable())
                {
                    // For example, with the bench starting at 2, six members, and usable members
                    // at 2, 4 and 5, a draw of 1 returns index 4.
                    if (cnt == rndIdx)
                    {
                        return i;
                    }

                    ++cnt;
                }
            }
            // Reached only if the draw matches no rank. The bench start is returned then.
            return benchStartIdx;
        }

        /// <summary>
        /// ふきとばす効果:逃亡
        /// </summary>
        /// <param name="attacker">攻撃ポケ.</param>
        /// <param name="target">ターゲットポケ.</param>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <param name="result">処理戻り値(out).</param>
        private void PushOut_EffectEscape(BattleUnit attacker, BattleUnit target, PushOutDescription desc, ref PushOutResult result)
        {
            // IsIgnoreLevelがfalseの時はレベルチェックを行う
            if (!desc.IsIgnoreLevel)
            {
                // 逃げられないレベル差
                if (target.GetLevel() > attacker.GetLevel())
                {
                    // A higher-level target cannot be pushed out unless IsIgnoreLevel is set. For
                    // example, attacker level 30 against target level 31 fails, while equal levels
                    // pass. No message is shown and IsSucceeded stays false.
                    return;
                }
            }

            // The target leaves through the core out step, and its client is then recorded as
            // escaped.
            this.MemberOutCore_Execute(target, desc.EffectNo);

            // 逃げ出した
            byte clientID = this.PokeIDtoClientID(target.GetID());
            // The escape info is added for the target's client, not the attacker's.
            this._serverCommandPutter.AddEscapeInfo(clientID);

            // 行動完了MSG
            if (desc.SucceedMessage != null && desc.SucceedMessage.IsEnable())
            {
                this._serverCommandPutter.Message(desc.AttackerID, desc.SucceedMessage);
            }

            // Success is set only after the out step and the escape info.
            result.IsSucceeded = true;
        }

        /// <summary>
        /// ポケモンの離脱処理.
        /// </summary>
        /// <param name="desc">特殊効果依存の実行パラメーター.</param>
        /// <returns>特殊効果依存の実行結果.</returns>
        public FromEventQuitBattleResult ExecuteFromEventQuitBattle(FromEventQuitBattleDescription desc)
        {
            // Event-driven escape for one unit. On success, a QuitEscape interrupt is posted.
            FromEventQuitBattleResult result = new FromEventQuitBattleResult();

            BattleUnit unit = this.GetPokeParam(desc.UserPokeID);

            if (unit == null)
            {
                return result;
            }

            // A unit in FreeFall cannot escape this way, and no window is shown.
            if (FreeFallHelper.CheckFreeFallPoke(unit))
            {
                // のがれられない.
                return result;
            }

            if (desc.IsDisplayTokuseiWindow)
            {
                FromEventTokuseiWindowInDescription testWindowInDesc = new FromEventTokuseiWindowInDescription()
                {
                    PokeID = desc.UserPokeID
                };

                // The tokusei window is opened before the attempt and closed after it, whatever
                // the outcome.
                this.ExecuteFromEventTokuseiWindowIn(testWindowInDesc);
            }

            // IsForceSuccess is passed through, so the event can force the escape.
            bool success = this.Escape_Sub_Execute(unit, desc.IsForceSuccess, false);

            if (desc.IsDisplayTokuseiWindow)
            {
                FromEventTokuseiWindowOutDescription testWindowOutDesc = new FromEventTokuseiWindowOutDescription()
                {
                    PokeID = desc.UserPokeID
                };

                this.ExecuteFromEventTokuseiWindowOut(testWindowOutDesc);
            }

            if (success)
            {
                // QuitEscape makes the action loop mark the remaining non-escape actions as done.
                this._sharedData.GetInterruptAccessor().Request(InterruptCode.QuitEscape);
            }

            result.IsSucceeded = success;
            return result;
        }

        // ======================================================================
        // EscapeCore系
        // ======================================================================

        /// <summary>
        /// 逃走可能かどうかを調べ、可能な場合は逃走を行う.
        /// </summary>
        /// <param name="unit">行動者ポケモンのユニットパラメータ.</param>
        /// <returns>逃走に成功したらTRUE.</returns>
        private bool Escape_Execute(BattleUnit unit)
        {
            // The escape is not forced here. Failure messages are left to Escape_OnFailed.
            bool success = this.Escape_Sub_Execute(unit, false, false);

            if (!success)
            {
                // Only failures produce messages. Escape_Sub_Execute handles the successful case.
                this.Escape_OnFailed(unit);
            }

            return success;
        }

        /// <summary>
        /// 逃げるが失敗したときのメッセージとか.
        /// </summary>
        /// <param name="unit">行動者ポケモンのユニットパラメータ.</param>
        private void Escape_OnFailed(BattleUnit unit)
        {
            // The acting unit's client decides which failure message is shown and whether player
            // statistics change.
            byte clientID = this.PokeIDtoClientID(unit.GetID());
            byte playerClientID = this._mainModule.GetPlayerClientID();

            if (clientID == playerClientID)
            {
                // The player's side gets the standard EscapeFail message. Other clients get
                // EscapeFailed with the unit as a parameter.
                this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.EscapeFail);
            }
            else
            {
                this._serverCommandPutter.MessageSet(unit.GetID(), unit, BattleMessageId.EscapeFailed);
            }

            if (clientID == playerClientID)
            {
                // Only the player's failed attempts update the escape-failed record and the
                // EscapeTriedCount counter.
                this._mainModule.IncrementRecordEscapeFailedCount();

                this._serverCommandPutter.IncBattleCount(BattleCounter.UniqueCounter.EscapeTriedCount);
            }
        }
    }
}
