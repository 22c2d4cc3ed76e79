/*
 * Collects the per-target outcome of one damage calculation in up to six hit records, counting
 * hits on the real target and hits on a substitute separately. Records fill indices 0 up to the
 * combined count minus one, and Merge appends another result's records after them. Record is an
 * array, so copying the struct shares it, while CopyFrom copies its contents instead.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// ダメージ計算結果を格納する構造体。
    /// ダメージ値（最大6回のヒット記録）・命中回数を管理する。
    /// </summary>
    public struct DamageCalcResult
    {
        /// <summary>ダメージ記録1件分</summary>
        public struct HitRecord
        {
            public ushort Damage;
            public byte PokeId;
            public BattleTypeAffinity Affinity;
            public SurviveCause SurviveCause;
            public bool IsCritical;
            public bool IsCriticalByFriendship;
            public bool IsFixDamage;   // 固定ダメージ
            public bool IsMigawari;    // みがわり被弾
        }

        private const int HitCountMax = 6;

        public byte RealHitCount;
        public byte MigawariHitCount;
        public HitRecord[] Record;

        public static DamageCalcResult Create()
        {
            return new DamageCalcResult
            {
                RealHitCount = 0,
                MigawariHitCount = 0,
                Record = new HitRecord[HitCountMax],
            };
        }

        /// <summary>指定ソースからコピーする。</summary>
        public void CopyFrom(in DamageCalcResult src)
        {
            RealHitCount = src.RealHitCount;
            MigawariHitCount = src.MigawariHitCount;
            if (Record == null) Record = new HitRecord[HitCountMax];
            // src.Record must hold at least six entries; the HitRecord values are copied, not the
            // array reference.
            System.Array.Copy(src.Record, Record, HitCountMax);
        }

        /// <summary>同じ技に含まれる別対象のダメージ結果をマージする。</summary>
        public void Merge(in DamageCalcResult src)
        {
            uint mergedCount = GetTargetCount() + src.GetTargetCount();
            // Merging is all-or-nothing: if the total would exceed six, nothing from src is added.
            if (mergedCount > HitCountMax) return;

            for (uint i = 0; i < src.GetTargetCount(); i++)
            {
                // The counts rise after each record, which moves the target index: with 2 existing
                // hits and a src holding a substitute hit then a real hit, records land at 2 and
                // 3, ending at 3 real and 1 substitute.
                uint dstIdx = GetTargetCount();
                Record[dstIdx] = src.Record[i];
                if (Record[dstIdx].IsMigawari)
                    MigawariHitCount++;
                else
                    RealHitCount++;
            }
        }

        /// <summary>命中回数（みがわり含む）を返す。</summary>
        public readonly uint GetTargetCount() => (uint)RealHitCount + MigawariHitCount;

        /// <summary>総ダメージ値を返す。</summary>
        public readonly uint GetDamageSum()
        {
            uint sum = 0;
            uint count = GetTargetCount();
            for (uint i = 0; i < count; i++)
                sum += Record[i].Damage;
            return sum;
        }
    }
}
