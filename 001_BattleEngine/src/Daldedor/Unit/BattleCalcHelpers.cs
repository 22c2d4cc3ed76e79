/*
 * Static battle-calculation helpers. StatusRank and HitPer scale a value by a fraction picked by
 * rank from 13-entry tables. QuotMaxHP divides max HP while guarding against a zero divisor and a
 * zero result. The sick-ID and ability checks rely on a replaceable delegate for the list of
 * abilities that are hard to change. BattleSickHelper uses that delegate to decide which
 * conditions carry over through a baton-style switch.
 */
using System;
using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Unit
{
    /// <summary>
    /// バトル計算用の static メソッド群。
    /// ダメージ計算フックから参照される。
    /// </summary>
    public static class BattleCalcHelpers
    {
        /// <summary>
        /// ランクボーナスを適用する（StatusRank）。
        /// </summary>
        public static ushort StatusRank(ushort defaultVal, byte rank)
        {
            // Ranks 0–12 index the table, with rank 6 meaning 2/2, no change. Any larger rank
            // returns the input unchanged.
            if (rank < StatusRankTable.Length)
            {
                // Widening to uint keeps the product from overflowing. Example: 100 at rank 8 is
                // 100*4/2 = 200, and at rank 0 it is 100*2/8 = 25.
                uint work = (uint)defaultVal * (uint)StatusRankTable[rank].num;
                work /= StatusRankTable[rank].denom;
                return (ushort)work;
            }
            return defaultVal;
        }

        /// <summary>
        /// 命中補正値を適用する（HitPer）。max 100。
        /// </summary>
        public static byte HitPer(byte defPer, byte rank)
        {
            if (rank < HitRankTable.Length)
            {
                // Example: 70 at rank 7 is 70*8/6 = 93, and at rank 4 it is 70*6/10 = 42.
                uint work = (defPer * (uint)HitRankTable[rank].num) / HitRankTable[rank].denom;
                // Raised ranks can exceed 100 (70 at rank 8 gives 116), so the result is capped.
                if (work > 100) work = 100;
                return (byte)work;
            }
            return defPer;
        }

        /// <summary>
        /// HP の (maxHP / denom) を計算（denom が 0 の場合は 1 として扱う）。
        /// </summary>
        public static uint QuotMaxHP_Zero(uint maxHP, uint denom)
        {
            // A zero divisor returns maxHP itself.
            if (denom == 0) denom = 1;
            return maxHP / denom;
        }

        /// <summary>
        /// HP の (maxHP / denom) を計算（0 の場合は 1 を返す）。
        /// </summary>
        public static uint QuotMaxHP(this uint maxHP, uint denom)
        {
            // Example: maxHP 7 with denom 8 gives 0, which becomes 1. maxHP 0 also yields 1.
            uint val = QuotMaxHP_Zero(maxHP, denom);
            if (val == 0) val = 1;
            return val;
        }

        /// <summary>
        /// 状態異常 ID が「基本状態異常 6 種（WAZASICK）」かどうかを判定する。
        /// </summary>
        public static bool IsBasicSickID(WazaSick sickID)
        {
            // Only the numeric value is checked: IDs 0 through 5 count as basic.
            return (ushort)sickID < 6;
        }

        /// <summary>
        /// 特性が「なかなか変えられない特性一覧」に含まれるか確認する。
        /// </summary>
        public static bool IsNeverChangeTokusei(TokuseiNo tokuseiID)
        {
            // The default delegate returns false for every ability until a caller replaces it.
            return IsNeverChangeTokuseiFunc(tokuseiID);
        }

        /// <summary>
        /// ステータス ID の並び順テーブル。
        /// 0=HP, 1=こうげき, 2=ぼうぎょ, 3=とくこう, 4=とくぼう, 5=すばやさ
        /// </summary>
        public static readonly StatId[] PokePowerIdTable =
        {
            StatId.Hp, StatId.Attack, StatId.Defense,
            StatId.SpAtk, StatId.SpDef, StatId.Speed,
        };

        /// <summary>
        /// Indexed by rank. The ratio climbs from 2/8 up to 8/2.
        /// </summary>
        private static readonly (byte num, byte denom)[] StatusRankTable =
        {
            (2,8),(2,7),(2,6),(2,5),(2,4),(2,3),(2,2),
            (3,2),(4,2),(5,2),(6,2),(7,2),(8,2),
        };

        /// <summary>
        /// Indexed by rank. The ratio climbs from 6/18 up to 18/6.
        /// </summary>
        private static readonly (byte num, byte denom)[] HitRankTable =
        {
            (6,18),(6,16),(6,14),(6,12),(6,10),(6,8),(6,6),
            (8,6),(10,6),(12,6),(14,6),(16,6),(18,6),
        };

        /// <summary>
        /// 特性が「なかなか変えられない特性一覧」に含まれるか確認するデリゲート。
        /// Data 層を直接参照できないため、呼び出し元で設定する。
        /// </summary>
        public static Func<TokuseiNo, bool> IsNeverChangeTokuseiFunc { get; set; }
            = _ => false;

    }

    /// <summary>
    /// 状態異常の共通ロジック（静的メソッド群）。
    /// </summary>
    public static class BattleSickHelper
    {
        /// <summary>
        /// バトンなどによる状態異常引き継ぎ可能かを判定する。
        /// </summary>
        public static bool CheckBatonTouchInherit(WazaSick sick, TokuseiNo tokusei)
        {
            // バトン継承テーブルに含まれる場合は true
            foreach (var s in BatonPassInheritTable)
                if (s == sick) return true;

            // GastroAcid はとくせいによって引き継ぐか判定
            if (sick == WazaSick.GastroAcid)
            {
                // With the default delegate this always returns true, so GastroAcid carries over.
                if (BattleCalcHelpers.IsNeverChangeTokusei(tokusei)) return false;
                return true;
            }

            // テレキネシス
            if (sick == WazaSick.Telekinesis) return true;

            // Conditions not listed above, including any not in the table, do not carry over.
            return false;
        }

        /// <summary>
        /// Scanned linearly by CheckBatonTouchInherit. A match returns true before the GastroAcid
        /// and Telekinesis checks.
        /// </summary>
        private static readonly WazaSick[] BatonPassInheritTable =
        {
            WazaSick.Confusion,
            WazaSick.HealBlock,
            WazaSick.LeechSeed,
            WazaSick.Embargo,
            WazaSick.PerishSong,
            WazaSick.Ingrain,
            WazaSick.MagnetRise,
            WazaSick.Curse,
            WazaSick.AquaRing,
            WazaSick.MustHitTarget,
        };
    }
}
