/*
 * Answers which clients exist and how they relate for a rule and multi mode. It uses only client
 * parity and the multi flag: even clients belong to the 1st side, odd to the 2nd. Lookups with no
 * answer return the ClientNull value.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// ルールごとのクライアント構成。偶数クライアントが1stサイド、奇数クライアントが2ndサイド。
    /// シングル・ダブルは2クライアント、マルチ（ダブルのみ）は4クライアント。
    /// </summary>
    public static class BattleRuleHelper
    {
        /// <summary>
        /// Returned where no client exists. It lies above the real client IDs 0–3.
        /// </summary>
        private const byte ClientNull = 5;

        private static bool IsMulti(BattleRule rule, BattleMultiMode multiMode) =>
            rule == BattleRule.Double && multiMode != BattleMultiMode.None;

        public static byte GetClientNum(BattleRule rule, BattleMultiMode multiMode)
        {
            // Multi counts only together with the Double rule.
            return (byte)(IsMulti(rule, multiMode) ? 4 : 2);
        }

        public static bool IsClientExist(BattleRule rule, BattleMultiMode multiMode, byte clientId)
        {
            return clientId < GetClientNum(rule, multiMode);
        }

        public static bool IsFriendClient(BattleRule rule, byte clientId1, byte clientId2)
        {
            // Only parity decides, so the rule argument is not used.
            return clientId1 % 2 == clientId2 % 2;
        }

        public static bool IsOpponentClient(BattleRule rule, byte clientId1, byte clientId2)
        {
            return !IsFriendClient(rule, clientId1, clientId2);
        }

        /// <summary>相手側クライアントの数</summary>
        public static byte GetEnemyClientNum(BattleRule rule, BattleMultiMode multiMode, byte clientId)
        {
            // The client ID is not used, because every client faces the same number of opponents.
            return (byte)(IsMulti(rule, multiMode) ? 2 : 1);
        }

        /// <summary>味方クライアント（マルチ以外は存在しない）</summary>
        public static byte GetFriendClientId(BattleRule rule, BattleMultiMode multiMode, byte clientId, byte idx)
        {
            if (!IsMulti(rule, multiMode) || idx != 0) return ClientNull;
            // In multi the partner is two IDs away, so client 3 is paired with client 1.
            return (byte)((clientId + 2) % 4);
        }

        /// <summary>相手側の idx 番目のクライアント</summary>
        public static byte GetOpponentClientId(BattleRule rule, BattleMultiMode multiMode, byte clientId, byte idx)
        {
            if (idx >= GetEnemyClientNum(rule, multiMode, clientId)) return ClientNull;
            // Flips the parity and steps by 2 per idx. Client 0 with idx 1 gives 1 + 2 = 3, and
            // client 2 with idx 0 gives 1.
            return (byte)((clientId % 2 == 0 ? 1 : 0) + idx * 2);
        }

        /// <summary>トレーナーのいるクライアントか（野生戦の相手側にはトレーナーがいない）</summary>
        public static bool IsClientTrainer(BattleRule rule, BattleCompetitor competitor, byte clientId)
        {
            // In a wild battle every odd client has no trainer, whatever the rule.
            if (competitor == BattleCompetitor.Wild && clientId % 2 == 1) return false;
            return true;
        }
    }
}
