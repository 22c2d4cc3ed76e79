/*
 * ClientInstruction holds one chosen action and its parameters. ClientInstructions keeps a grid of
 * them, five clients by six action slots, plus a per-client count that only SetCount changes. Get
 * returns the stored objects themselves, so callers fill them in place.
 */
using BattleEngine.Action;
using System.Text.Json.Serialization;

namespace BattleEngine.Director
{
    /// <summary>
    /// 行動選択
    /// </summary>
    public class ClientInstruction
    {
        public BattleAction Command;   // 行動の種類
        public uint PokeID;
        public ushort FightWaza;
        public byte FightTargetPos;
        public uint ItemTargetID;
        public ushort ItemNumber;             // 使用するアイテムID
        public byte ItemParam;
        public byte ChangePosIdx;
        public byte ChangeMemberIdx;          // パーティの0～5のうち、入れ替えたいポケモン
        public bool ChangeDepleteFlag;

        /// <summary>
        /// True only for a Change command whose deplete flag is set; any other command gives false
        /// whatever the flag holds.
        /// </summary>
        public bool IsDeplete() => Command == BattleAction.Change && ChangeDepleteFlag;

        public BattleAction GetAction() => Command;
    }

    /// <summary>
    /// クライアント全員分の行動選択パラメータ
    /// </summary>
    public class ClientInstructions
    {
        private readonly ClientInstruction[,] _params = new ClientInstruction[5, 6];
        private readonly byte[] _count = new byte[5];

        public ClientInstructions()
        {
            for (int j = 0; j < 5; j++)
            {
                _count[j] = 0;
                for (int i = 0; i < 6; i++)
                {
                    _params[j, i] = new ClientInstruction();
                }
            }
        }

        public byte GetNumAction(byte clientID) => _count[clientID];

        /// <summary>
        /// clientID must be below 5 and actionIdx below 6, or the array access throws.
        /// </summary>
        public ClientInstruction Get(byte clientID, byte actionIdx) => _params[clientID, actionIdx];

        public void Reset()
        {
            for (int j = 0; j < 5; j++)
            {
                _count[j] = 0;
                for (int i = 0; i < 6; i++)
                {
                    // Reset puts in new objects instead of clearing the old ones, so references
                    // obtained earlier from Get are no longer the stored ones.
                    _params[j, i] = new ClientInstruction();
                }
            }
        }

        public void SetCount(byte clientID, byte count)
        {
            _count[clientID] = count;
        }
    }
}
