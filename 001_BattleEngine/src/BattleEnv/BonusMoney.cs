/*
 * Adds up a bonus money total capped at 99999 and doubles it for each active doubling cause, of
 * which there are two slots. Adding is allowed only when the main module reports competitor
 * scenario mode. Reading the computed amount returns 0 unless the money sequence is enabled. The
 * raw total and both cause flags make up the whole state, which is copied and serialized together
 * in an 8-byte layout.
 */
using System;
using System.IO;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// 戦闘で獲得するボーナスマネーを管理するクラス。
    /// </summary>
    public class BonusMoney : Daldedor.Unit.IBattleSerializable
    {
        // ---- private ----
        private const int DblUpCauseMax = 2;
        /// <summary>
        /// The cap applies to the stored sum and again to the multiplied result.
        /// </summary>
        private const uint BonusMoneyMax = 99999;

        /// <summary>
        /// Indexed by a cause's byte value. Nonzero means that cause is active.
        /// </summary>
        private readonly byte[] _moneyDblUpCause = new byte[DblUpCauseMax];
        private uint _bonusMoney;

        private readonly IMainModuleQuery _mainModule;

        public BonusMoney(IMainModuleQuery mainModule)
        {
            _mainModule = mainModule;
            Initialize();
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        public void Initialize()
        {
            Array.Clear(_moneyDblUpCause);
            _bonusMoney = 0;
        }

        public void CopyFrom(BonusMoney src)
        {
            Array.Copy(src._moneyDblUpCause, _moneyDblUpCause, DblUpCauseMax);
            _bonusMoney = src._bonusMoney;
        }

        /// <summary>
        /// ボーナスマネー加算が可能かどうかを調べる。
        /// </summary>
        public bool CanAddBonusMoney()
        {
            return _mainModule.IsCompetitorScenarioMode();
        }

        /// <summary>
        /// ボーナスマネーを加算する。
        /// </summary>
        public void AddBonusMoney(uint volume)
        {
            // Outside competitor scenario mode the volume is simply discarded.
            if (!CanAddBonusMoney()) return;

            _bonusMoney += volume;
            // The clamp runs after adding, so 99990 plus 20 is stored as 99999.
            if (_bonusMoney > BonusMoneyMax) _bonusMoney = BonusMoneyMax;
        }

        /// <summary>
        /// 現在のボーナスマネーを計算して取得する。
        /// </summary>
        public uint GetCalcedMoney()
        {
            if (!_mainModule.IsMoneySeqEnable()) return 0;

            uint point = _bonusMoney;
            // The ratio is 1, 2 or 4.
            uint ratio = GetMoneyDblUpRatio();
            if (ratio > 1)
            {
                // The multiplier is applied on each read and is not stored back. A raw 30000 with
                // ratio 4 gives 120000, which is returned as 99999.
                point *= ratio;
                if (point > BonusMoneyMax) point = BonusMoneyMax;
            }

            return point;
        }

        /// <summary>
        /// ボーナスマネー倍増原因を設定する。
        /// </summary>
        public void SetMoneyDblUp(BattleEngine.Core.Types.MoneyDoubleUpCause cause)
        {
            // Causes whose byte value is 2 or more are ignored, and setting a cause twice has no
            // further effect.
            int index = (byte)cause;
            if (index < DblUpCauseMax)
                _moneyDblUpCause[index] = 1;
        }

        /// <summary>
        /// ボーナスマネー倍増率を取得する。
        /// </summary>
        public uint GetMoneyDblUpRatio()
        {
            uint ratio = 1;
            for (int i = 0; i < DblUpCauseMax; i++)
            {
                // Each active slot doubles the ratio, so both active gives 1×2×2 = 4.
                if (_moneyDblUpCause[i] != 0) ratio *= 2;
            }
            return ratio;
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            for (int i = 0; i < DblUpCauseMax; i++) w.Write(_moneyDblUpCause[i]);
            // Two zero bytes make the uint start at byte offset 4.
            w.Write((ushort)0); // padding
            w.Write(_bonusMoney);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int i = 0; i < DblUpCauseMax; i++) _moneyDblUpCause[i] = r.ReadByte();
            r.ReadUInt16(); // padding
            _bonusMoney = r.ReadUInt32();
            return (int)ms.Position;
        }

        /// <summary>
        /// 2 cause bytes + 2 padding bytes + 4 bytes for the total = 8.
        /// </summary>
        public int GetSerializedDataSize() => DblUpCauseMax + 2 + 4;
    }
}
