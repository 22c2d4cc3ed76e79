/*
 * Holds the checks and small calculations that the battle sections share: the base damage formula,
 * the checks for a beaten side and for the end of the battle, the must-hit and encore checks, the
 * Iryuuzyon scan, registering ability handlers and battle talk. The class has no fields, so every
 * method works only from its arguments. The methods that put commands do so only through the
 * IServerCommandPutter they are given. CheckShowdown builds on CheckAllDeadSide. CheckAllDeadSide
 * and CheckIllusionChange look only at client IDs below ClientMax.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Event;
using BattleEngine.ServerCommand;

namespace BattleEngine.Section
{
    /// <summary>
    /// セクション処理で共通に使う判定・計算。
    /// </summary>
    public static class SectionUtil
    {
        /// <summary>
        /// Client IDs 0 to 4 are scanned. CheckAllDeadSide and CheckIllusionChange never look at an
        /// ID at or above this value.
        /// </summary>
        private const byte ClientMax = 5;

        /// <summary>
        /// 基本ダメージ：(((2×レベル÷5＋2)×威力×攻撃÷防御)÷50)＋2。
        /// MainModule が別の計算を持っていればそれを使う。
        /// </summary>
        public static uint CalcBaseDamage(IMainModuleQuery mainModule, BaseDamageParams param)
        {
            // A function supplied by the module replaces the whole formula below, including the
            // zero-defense guard and the final +2.
            var func = mainModule.GetCalcBaseDamageFunc();
            if (func != null) return func(param);

            // A defense of 0 is treated as 1, so the division below cannot divide by zero.
            uint defense = param.DefensePower == 0 ? 1u : param.DefensePower;
            // All steps use integers and multiply before they divide. For level 50, power 80,
            // attack 100 and defense 100: 50*2/5+2 = 22, then 22*80*100/100 = 1760, then 1760/50+2
            // = 37.
            uint damage = (uint)(param.AttackerLevel * 2 / 5 + 2);
            damage = damage * param.WazaPower * param.AttackPower / defense;
            damage = damage / 50 + 2;
            return damage;
        }

        /// <summary>そのサイドのクライアントが全員、戦えるメンバーを持たないか</summary>
        public static bool CheckAllDeadSide(BattleEnv.BattleEnv battleEnv, BattleSide side)
        {
            BattleEnvUtil util = battleEnv.GetBattleEnvUtil();
            // Stays false when no client on the side has party data, so a side with no clients is
            // not reported as beaten.
            bool anyClient = false;
            for (byte clientId = 0; clientId < ClientMax; clientId++)
            {
                if (!util.IsExistClient(clientId) || util.GetClientSide(clientId) != side) continue;
                var party = battleEnv.GetPokeCon().GetPartyData(clientId);
                // A client without party data counts neither as alive nor as beaten.
                if (party == null) continue;
                anyClient = true;
                // One living member anywhere on the side ends the scan with false.
                if (party.GetAliveMemberCount() > 0) return false;
            }
            return anyClient;
        }

        /// <summary>どちらかのサイドが全滅して決着がついたか</summary>
        public static bool CheckShowdown(BattleEnv.BattleEnv battleEnv)
        {
            // Side1st is checked first. If it is beaten, Side2nd is not scanned at all.
            return CheckAllDeadSide(battleEnv, BattleSide.Side1st) || CheckAllDeadSide(battleEnv, BattleSide.Side2nd);
        }

        /// <summary>決着がついたら残りの処理を飛ばすか（スタンドアロンでは常に飛ばす）</summary>
        public static bool CheckSkipBattleAfterShowdown(BattleEnv.BattleEnv battleEnv) => true;

        /// <summary>割り込みが残っていなければターンを終える</summary>
        public static bool CheckTurnEnd(InterruptCode code) => code == InterruptCode.None;

        /// <summary>
        /// Returns false outside sky battles, whatever the move.
        /// </summary>
        public static bool CheckSkyBattleFailWaza(IMainModuleQuery mainModule, WazaNo waza)
        {
            return mainModule.IsSkyBattle() && WazaDataSystem.IsFailBySkyBattle(waza);
        }

        public static byte GetFriendship(IMainModuleQuery mainModule, BattleEnv.BattleEnv battleEnv, BattleUnit unit)
        {
            return mainModule.GetPokeFriendship(battleEnv, unit);
        }

        /// <summary>
        /// 必中か：攻撃側か対象がノーガード、攻撃側の必中状態、対象を決めた必中（ロックオン）。
        /// </summary>
        public static bool CheckMustHit(BattleEnv.BattleEnv battleEnv, BattleUnit attacker, BattleUnit target)
        {
            // Noogaado on either unit is checked first. A null target skips only the checks that
            // need the target.
            if (attacker.GetEffectiveTokuseiNo() == TokuseiNo.Noogaado) return true;
            if (target != null && target.GetEffectiveTokuseiNo() == TokuseiNo.Noogaado) return true;
            if (attacker.CheckSick(WazaSick.MustHit)) return true;
            // The MustHitTarget state counts only when the unit it depends on is this target.
            // Against any other target it does not help.
            if (target != null && attacker.CheckSick(WazaSick.MustHitTarget)
                && attacker.GetSickCont(WazaSick.MustHitTarget).GetDependentPokeId() == target.GetID())
                return true;
            return false;
        }

        /// <summary>アンコール中に別のワザを選んでいたら、アンコールのワザを返す（なければ Null）</summary>
        public static WazaNo CheckEncoreWazaChange(PokeAction pokeAction)
        {
            BattleUnit unit = pokeAction.Unit;
            // Actions that are not Fight, and actions without a unit, are never redirected.
            if (unit == null || pokeAction.ActionCategory != PokeActionCategory.Fight) return WazaNo.Null;
            if (!unit.CheckSick(WazaSick.Encore)) return WazaNo.Null;
            var encoreWaza = (WazaNo)unit.GetSickCont(WazaSick.Encore).Param;
            // If the stored move is Null, or the chosen move already matches it, the result is
            // Null. So a non-Null result always means the chosen move has to change.
            if (encoreWaza == WazaNo.Null || encoreWaza == pokeAction.FightParam.Waza) return WazaNo.Null;
            return encoreWaza;
        }

        /// <summary>イリュージョンを持つメンバーがいて、見た目を更新する必要があるか</summary>
        public static bool CheckIllusionChange(BattleEnv.BattleEnv battleEnv)
        {
            BattleEnvUtil util = battleEnv.GetBattleEnvUtil();
            // Returns true as soon as any member of any existing client has Iryuuzyon, whether or
            // not that member is on the field.
            for (byte clientId = 0; clientId < ClientMax; clientId++)
            {
                if (!util.IsExistClient(clientId)) continue;
                var party = battleEnv.GetPokeCon().GetPartyData(clientId);
                if (party == null) continue;
                for (byte i = 0; i < party.GetMemberCount(); i++)
                {
                    var member = party.GetMemberDataConst(i);
                    if (member != null && member.GetTokuseiNo() == TokuseiNo.Iryuuzyon) return true;
                }
            }
            return false;
        }

        /// <summary>入場したポケモンの特性（とイベントで加わる特性）のハンドラを登録する</summary>
        public static void AddTokuseiHandler(IServerCommandPutter putter, EventLauncher eventLauncher, BattleUnit unit)
        {
            // The unit's own ability is registered first, before any added ones.
            putter.AddTokuseiHandler(unit.GetID(), unit.GetTokuseiNo());

            // There is room for two added abilities. The loop also stops at the array length, so a
            // reported count above 2 never indexes past the array.
            var additional = new ushort[2];
            byte additionalCount = eventLauncher.Event_GetAdditionalTokusei(unit.GetID(), additional);
            for (byte i = 0; i < additionalCount && i < additional.Length; i++)
            {
                // An added ability that equals the unit's own is skipped, so that handler is not
                // registered a second time.
                if ((TokuseiNo)additional[i] != unit.GetTokuseiNo())
                    putter.AddTokuseiHandler(unit.GetID(), (TokuseiNo)additional[i]);
            }
        }

        /// <summary>バトル中の台詞の条件を調べ、当てはまればその台詞を出す</summary>
        public static void PutBattleTalk(BattleEnv.BattleEnv battleEnv, IServerCommandPutter putter,
            TalkCheckCategory category, uint pokeID, WazaNo waza, BattleWeather weather, ushort itemId)
        {
            // pokeID is cut to a byte. The move, weather and item pass through unchanged.
            var param = new TalkCheckParam
            {
                PokeId = (byte)pokeID,
                Waza = waza,
                Weather = weather,
                ItemId = itemId,
            };
            int index = battleEnv.GetBattleTalk().CheckTalkEvent(category, param);
            // A negative index means no talk matched, and nothing is put.
            if (index >= 0) putter.BattleTalk((byte)index);
        }
    }
}
