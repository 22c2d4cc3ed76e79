/*
 * Maps battle positions to sides, side indexes and covering clients, and back. The whole layout
 * rests on the formula position = side + 2 × index. So side is position % 2 and index is position
 * / 2, and most helpers here combine those two steps. Invalid sides, indexes or positions give
 * PokePosition.Null, BattleSide.Null, 0 or ClientNull, which callers must check.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// 立ち位置（PokePosition）とサイド・クライアントの対応を求める。
    /// 位置は「サイド + 2 * サイド内インデックス」で並ぶ（Pos1st0, Pos2nd0, Pos1st1, Pos2nd1）。
    /// シングルは各サイド1体、ダブルは各サイド2体。マルチでは各クライアントが1体ずつ受け持つ。
    /// </summary>
    public static class DaldedorPositionHelper
    {
        /// <summary>
        /// The same no-client value that BattleRuleHelper returns.
        /// </summary>
        private const byte ClientNull = 5;

        private static bool IsMulti(BattleMultiMode multiMode) => multiMode != BattleMultiMode.None;

        /// <summary>サイドごとの前衛位置数</summary>
        public static int GetFrontPosNum(BattleRule rule, BattleMultiMode multiMode, BattleSide side)
        {
            if (side != BattleSide.Side1st && side != BattleSide.Side2nd) return 0;
            // Multi mode does not change how many front positions a side has.
            return rule == BattleRule.Double ? 2 : 1;
        }

        /// <summary>最後の有効位置の次（= 有効位置数）</summary>
        public static PokePosition GetValidPosMax(BattleRule rule)
        {
            // In a single battle only the two index-0 positions come before Pos1st1, so they alone
            // are valid. In a double all four come before Null.
            return rule == BattleRule.Double ? PokePosition.Null : PokePosition.Pos1st1;
        }

        public static bool IsPokePosExist(BattleRule rule, BattleMultiMode multiMode, PokePosition pos)
        {
            // Validity is an enum-order comparison with the bound above.
            return pos < GetValidPosMax(rule);
        }

        public static BattleSide PosToSide(BattleRule rule, BattleMultiMode multiMode, PokePosition pos)
        {
            if (pos >= PokePosition.Null) return BattleSide.Null;
            // Values at or past Null have no side. Any other position's side is its parity.
            return (BattleSide)((byte)pos % 2);
        }

        public static byte PosToSidePosIndex(BattleRule rule, BattleMultiMode multiMode, PokePosition pos)
        {
            // The index within a side: both index-1 positions give 1.
            return (byte)((byte)pos / 2);
        }

        public static PokePosition GetSidePos(BattleRule rule, BattleMultiMode multiMode, BattleSide side, byte posIdx)
        {
            if (side != BattleSide.Side1st && side != BattleSide.Side2nd) return PokePosition.Null;
            if (posIdx >= GetFrontPosNum(rule, multiMode, side)) return PokePosition.Null;
            // Side 2nd with index 1 gives 1 + 2 = 3, the fourth value in the layout (Pos2nd1).
            return (PokePosition)((byte)side + posIdx * 2);
        }

        /// <summary>クライアントの属するサイド（偶数クライアントが1st、奇数が2nd）</summary>
        public static BattleSide GetClientSide(BattleRule rule, byte clientId)
        {
            return (BattleSide)(clientId % 2);
        }

        public static BattleSide GetOpponentSide(BattleRule rule, BattleSide side)
        {
            return side switch
            {
                BattleSide.Side1st => BattleSide.Side2nd,
                BattleSide.Side2nd => BattleSide.Side1st,
                _ => BattleSide.Null,
            };
        }

        /// <summary>その位置をカバーするクライアント</summary>
        public static byte GetPosCoverClientId(BattleRule rule, BattleMultiMode multiMode, PokePosition pos)
        {
            if (!IsPokePosExist(rule, multiMode, pos)) return ClientNull;
            // The side number doubles as the client ID outside multi.
            byte side = (byte)((byte)pos % 2);
            // マルチでは2体目の位置を味方クライアント（+2）が受け持つ
            if (IsMulti(multiMode) && rule == BattleRule.Double)
                return (byte)(side + 2 * PosToSidePosIndex(rule, multiMode, pos));
            return side;
        }

        /// <summary>クライアントが受け持つ位置数</summary>
        public static int GetClientCoverPosNum(BattleRule rule, BattleMultiMode multiMode, byte clientId)
        {
            if (!BattleRuleHelper.IsClientExist(rule, multiMode, clientId)) return 0;
            // In multi a client covers one position. Otherwise it covers every front position of
            // its side.
            if (IsMulti(multiMode) && rule == BattleRule.Double) return 1;
            return GetFrontPosNum(rule, multiMode, GetClientSide(rule, clientId));
        }

        public static byte GetClientNumForSide(BattleRule rule, BattleMultiMode multiMode, BattleSide side)
        {
            if (side != BattleSide.Side1st && side != BattleSide.Side2nd) return 0;
            // Multi double puts two clients on each side, and every other setup puts one.
            return (byte)(IsMulti(multiMode) && rule == BattleRule.Double ? 2 : 1);
        }

        /// <summary>basePos から見た相手側の idx 番目の位置</summary>
        public static PokePosition GetOpponentPokePos(BattleRule rule, BattleMultiMode multiMode, PokePosition basePos, byte idx)
        {
            // An out-of-range idx gives Null through GetSidePos.
            BattleSide side = GetOpponentSide(rule, PosToSide(rule, multiMode, basePos));
            return GetSidePos(rule, multiMode, side, idx);
        }

        /// <summary>basePos の味方側の idx 番目の位置（0 は basePos 自身）</summary>
        public static PokePosition GetFriendPokePos(BattleRule rule, BattleMultiMode multiMode, PokePosition basePos, byte idx)
        {
            BattleSide side = PosToSide(rule, multiMode, basePos);
            int num = GetFrontPosNum(rule, multiMode, side);
            // Indexes count round the side from basePos. In a double, base index 1 with idx 1
            // wraps to index 0.
            if (num == 0 || idx >= num) return PokePosition.Null;
            byte baseIdx = PosToSidePosIndex(rule, multiMode, basePos);
            return GetSidePos(rule, multiMode, side, (byte)((baseIdx + idx) % num));
        }

        public static bool IsFriendPokePos(BattleRule rule, BattleMultiMode multiMode, PokePosition pos1, PokePosition pos2)
        {
            return PosToSide(rule, multiMode, pos1) == PosToSide(rule, multiMode, pos2);
        }

        /// <summary>正面の相手位置</summary>
        public static PokePosition GetFacedPokePos(BattleRule rule, BattleMultiMode multiMode, PokePosition pos)
        {
            if (!IsPokePosExist(rule, multiMode, pos)) return PokePosition.Null;
            byte idx = PosToSidePosIndex(rule, multiMode, pos);
            // The index is mirrored. In a double, Pos1st0 (index 0) faces index 1 of the 2nd side,
            // Pos2nd1. In a single the result is index 0, Pos2nd0.
            int num = GetFrontPosNum(rule, multiMode, PosToSide(rule, multiMode, pos));
            // 向かい合う相手は並びが逆になる
            return GetOpponentPokePos(rule, multiMode, pos, (byte)(num - 1 - idx));
        }

        public static bool IsPlayerSide(BattleSide playerSide, BattleSide side) => playerSide == side;

        public static bool IsSideExist(BattleRule rule, BattleSide side)
        {
            // The rule argument is not used.
            return side == BattleSide.Side1st || side == BattleSide.Side2nd;
        }

        /// <summary>サイド指定（全サイド・除外指定を含む）を個々のサイドに展開する</summary>
        public static byte ExpandSide(BattleSide[] expandSide, BattleRule rule, BattleSide side)
        {
            // The caller's array needs room for two sides. The return value is how many were
            // written. A value with no matching case writes nothing and returns 0.
            byte num = 0;
            switch (side)
            {
                case BattleSide.Side1st:
                case BattleSide.Side2nd:
                    expandSide[num++] = side;
                    break;
                case BattleSide.AllSides:
                    expandSide[num++] = BattleSide.Side1st;
                    expandSide[num++] = BattleSide.Side2nd;
                    break;
                case BattleSide.AllExcept1st:
                    expandSide[num++] = BattleSide.Side2nd;
                    break;
                case BattleSide.AllExcept2nd:
                    expandSide[num++] = BattleSide.Side1st;
                    break;
            }
            return num;
        }
    }
}
