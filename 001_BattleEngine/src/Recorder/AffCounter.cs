/*
 * Tallies type-affinity outcomes of damaging hits in two directions: hits dealt by the side allied
 * with client 0 and hits taken by it. CountUp classifies each hit into one of four buckets and
 * increments a saturating ushort. The rest of the class clears, copies and serializes the eight
 * counters.
 */
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// ダメージワザの相性結果を数える（プレイヤー側が与えた分と受けた分を別々に）。
    /// </summary>
    public class AffCounter : IBattleSerializable
    {
        private enum Kind { NoEffect, Resist, Normal, Advantage, Max }

        /// <summary>[0] プレイヤー側が攻撃した回数、[1] プレイヤー側が攻撃された回数</summary>
        private readonly ushort[,] _count = new ushort[2, (int)Kind.Max];

        public void Clear()
        {
            System.Array.Clear(_count);
        }

        public void CountUp(IBattleEnvUtil util, byte attackerPokeId, byte defenderPokeId, BattleTypeAffinity affinity)
        {
            // クライアント 0 の味方側をプレイヤー側とする
            byte atkClient = util.PokeIdToClientId(attackerPokeId);
            byte defClient = util.PokeIdToClientId(defenderPokeId);
            int dir;
            // Direction 0 applies when only the attacker is on client 0's side, and 1 when only
            // the defender is. Hits within one side, or between two sides neither allied with
            // client 0, are not counted.
            if (util.IsFriendClientId(atkClient, 0) && !util.IsFriendClientId(defClient, 0)) dir = 0;
            else if (util.IsFriendClientId(defClient, 0) && !util.IsFriendClientId(atkClient, 0)) dir = 1;
            else return;

            // Times0 is tested first because it also compares below Times1. The rest rely on the
            // enum's order: anything between Times0 and Times1 is Resist, and anything above
            // Times1 is Advantage.
            Kind kind = affinity == BattleTypeAffinity.Times0 ? Kind.NoEffect
                : affinity < BattleTypeAffinity.Times1 ? Kind.Resist
                : affinity == BattleTypeAffinity.Times1 ? Kind.Normal
                : Kind.Advantage;
            // Stops at 65535 instead of wrapping to 0.
            if (_count[dir, (int)kind] < ushort.MaxValue) _count[dir, (int)kind]++;
        }

        public void CopyFrom(AffCounter src)
        {
            System.Array.Copy(src._count, _count, _count.Length);
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            foreach (var v in _count) w.Write(v);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int d = 0; d < 2; d++)
                for (int k = 0; k < (int)Kind.Max; k++)
                    _count[d, k] = r.ReadUInt16();
            return (int)ms.Position;
        }

        public int GetSerializedDataSize() => _count.Length * 2;
    }
}
