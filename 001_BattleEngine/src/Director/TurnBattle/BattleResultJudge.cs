/*
 * Decides the outcome of a finished battle from the player's side. Escape records are checked
 * first and settle the result on their own. Only when nobody has escaped are the player's side and
 * the opposing side each tested for being all fainted.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle
{
    /// <summary>
    /// 決着したバトルの勝敗を、逃げた記録と、プレイヤー側と相手側の全滅から判定する。
    /// </summary>
    public static class BattleResultJudge
    {
        public static BattleResult CheckBattleResult(BattleEngine.Section.IMainModuleQuery mainModule, BattleEnv.BattleEnv battleEnv, out ResultCause cause)
        {
            BattleEnvUtil util = battleEnv.GetBattleEnvUtil();
            var escapeInfo = battleEnv.GetEscapeInfo();
            // Any escape at all bypasses the faint check, so a battle where someone fled is never
            // reported with cause AllFainted.
            if (escapeInfo.GetCount() > 0)
            {
                cause = ResultCause.Other;
                return escapeInfo.CheckWinner(util, mainModule.GetPlayerClientID(), mainModule.GetCompetitor());
            }

            BattleSide playerSide = util.GetClientSide(mainModule.GetPlayerClientID());
            BattleSide enemySide = util.GetOpponentSide(playerSide);
            bool playerAllDead = SectionUtil.CheckAllDeadSide(battleEnv, playerSide);
            bool enemyAllDead = SectionUtil.CheckAllDeadSide(battleEnv, enemySide);

            if (playerAllDead || enemyAllDead)
            {
                cause = ResultCause.AllFainted;
                // Both sides wiped out together is a draw. Otherwise the side still standing wins:
                // only the enemy fainted gives Win.
                if (playerAllDead && enemyAllDead) return BattleResult.Draw;
                return enemyAllDead ? BattleResult.Win : BattleResult.Lose;
            }
            // Nobody fled and neither side is all fainted, so the result is a Draw with cause
            // Other.
            cause = ResultCause.Other;
            return BattleResult.Draw;
        }
    }
}
