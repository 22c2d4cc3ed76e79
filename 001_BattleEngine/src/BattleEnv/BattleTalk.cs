/*
 * Decides which talk event in a table should fire for a given check category, and remembers which
 * of the first ten entries have already been played. A caller sets a table with SetTalkData and
 * calls CheckTalkEvent with a category and parameters, which returns the index of the first
 * unplayed matching entry or -1. The caller then reads the event name with GetPlayTalkEventName
 * and marks the entry with PlayedTalkEvent. The checks read turn count, party, HP and client data
 * through the environment query. Only the played flags are copied and serialized, one byte each;
 * the table reference is not.
 */
using System;
using System.IO;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// One table row. The meaning of CheckValA, CheckValB and CheckValC depends on CheckType, as
    /// read by the check methods below. For HpCheck, for example, A is a client id, B is an HP
    /// percent and C is a member index.
    /// </summary>
    public class TalkDataEntry
    {
        public string EventName { get; set; } = string.Empty;
        public TalkCheckCategory CheckType { get; set; }
        public uint CheckValA { get; set; }
        public uint CheckValB { get; set; }
        public uint CheckValC { get; set; }
    }

    /// <summary>
    /// 戦闘中の会話イベントの判定と再生済み状態を管理するクラス。
    /// </summary>
    public class BattleTalk : Daldedor.Unit.IBattleSerializable
    {
        // ---- private ----
        private const int TalkEventMax = 10;

        /// <summary>
        /// Flag i belongs to table entry i. Entries at index TalkEventMax or above can never be
        /// flagged or matched.
        /// </summary>
        private readonly bool[] _isPlayedEventArray = new bool[TalkEventMax];
        /// <summary>
        /// While this is null, CheckTalkEvent returns -1 and GetPlayTalkEventName returns an empty
        /// string.
        /// </summary>
        private IBattleTalkDataTable? _talkDataTable;

        private readonly IBattleTalkEnvQuery _envQuery;

        /// <summary>
        /// The played flags start cleared. No check can succeed until SetTalkData supplies a table.
        /// </summary>
        public BattleTalk(IBattleTalkEnvQuery envQuery)
        {
            _envQuery = envQuery;
            Initialize();
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        public void Initialize()
        {
            Array.Fill(_isPlayedEventArray, false);
        }

        /// <summary>
        /// Copies only the played flags. The table and the environment query of this instance are
        /// left unchanged.
        /// </summary>
        public void CopyFrom(BattleTalk src)
        {
            Array.Copy(src._isPlayedEventArray, _isPlayedEventArray, TalkEventMax);
        }

        /// <summary>
        /// プレイする会話イベントテーブルを設定する。
        /// </summary>
        public void SetTalkData(IBattleTalkDataTable? talkDataTable)
        {
            _talkDataTable = talkDataTable;
        }

        /// <summary>
        /// 会話イベント判定を行う。
        /// </summary>
        public int CheckTalkEvent(TalkCheckCategory type)
        {
            // Passes a TalkCheckParam with all fields at their defaults. This suits categories
            // whose checks never read the parameters, such as turn, HP and start checks.
            return CheckTalkEvent(type, default);
        }

        /// <summary>
        /// 会話イベント判定を行う。
        /// </summary>
        public int CheckTalkEvent(TalkCheckCategory type, TalkCheckParam checkParam)
        {
            if (_talkDataTable == null) return -1;

            int talkCount = _talkDataTable.TalkDataCount;
            // The loop is bounded both by the table's count and by TalkEventMax, so a table longer
            // than ten rows has its extra rows ignored.
            for (int i = 0; i < talkCount && i < TalkEventMax; i++)
            {
                if (_isPlayedEventArray[i]) continue;
                var talkData = _talkDataTable.GetTalkData(i);
                if (talkData.CheckType != type) continue;

                // All three turn categories share CheckTurn, and several damage and move
                // categories share the plain client check. StartCheck matches any unplayed
                // StartCheck row, and an unlisted category never matches.
                bool isCheck = type switch
                {
                    TalkCheckCategory.TurnCheck => CheckTurn(talkData),
                    TalkCheckCategory.TurnEndCheck => CheckTurn(talkData),
                    TalkCheckCategory.SelectActionCheck => CheckTurn(talkData),
                    TalkCheckCategory.DaldedorCheck => CheckDaldedor(talkData, checkParam.PokeId),
                    TalkCheckCategory.FirstDamage => CheckClient(talkData, checkParam.PokeId),
                    TalkCheckCategory.WazaAdvantageCheck => CheckClient(talkData, checkParam.PokeId),
                    TalkCheckCategory.WazaNoneCheck => CheckClient(talkData, checkParam.PokeId),
                    TalkCheckCategory.WazaCriticalCheck => CheckClient(talkData, checkParam.PokeId),
                    TalkCheckCategory.HpCheck => CheckHp(talkData),
                    TalkCheckCategory.WazaCheck => CheckWaza(talkData, checkParam.PokeId, checkParam.Waza),
                    TalkCheckCategory.WeatherCheck => CheckWeather(talkData, checkParam.PokeId, checkParam.Weather),
                    TalkCheckCategory.StartCheck => true,
                    TalkCheckCategory.DaldedorIdCheck => CheckDaldedorId(talkData, checkParam.PokeId),
                    TalkCheckCategory.UseItem => CheckItem(talkData, checkParam.PokeId, checkParam.ItemId),
                    _ => false,
                };

                // The first match in table order wins. The entry is not marked here, so it keeps
                // matching until the caller passes this index to PlayedTalkEvent.
                if (isCheck) return i;
            }
            return -1;
        }

        /// <summary>
        /// 再生する会話イベント名を取得する。
        /// </summary>
        public string GetPlayTalkEventName(byte index)
        {
            // Bounded by the table's count rather than TalkEventMax, so rows past ten still return
            // their names.
            if (_talkDataTable != null && index < _talkDataTable.TalkDataCount)
                return _talkDataTable.GetTalkData(index).EventName;
            return string.Empty;
        }

        /// <summary>
        /// 会話イベント再生済みフラグをたてる。
        /// </summary>
        public void PlayedTalkEvent(byte index)
        {
            // Indices of TalkEventMax or more are ignored without error.
            if (index < TalkEventMax) _isPlayedEventArray[index] = true;
        }

        // ---- チェック関数群 ----

        private bool CheckTurn(TalkDataEntry data)
        {
            uint turn = data.CheckValA;         // 戦闘ターン値
            // Uses exact equality, so the row fires only on that one turn.
            return _envQuery.GetBattleTurnCount() == turn;
        }

        /// <summary>
        /// Both rules must hold: the poke belongs to client A, and client A has exactly B members
        /// alive. With A=1 and B=0, the row fires for a poke of client 1 once client 1 has no live
        /// members.
        /// </summary>
        private bool CheckDaldedor(TalkDataEntry data, byte pokeId)
        {
            if (!CheckClient(data, pokeId)) return false;

            uint clientId = data.CheckValA;                     // クライアントID
            uint pokeNum = data.CheckValB;                      // 指定クライアントの生存ポケモン数

            return (uint)_envQuery.GetPartyAliveMemberCount(clientId) == pokeNum;
        }

        private bool CheckHp(TalkDataEntry data)
        {
            uint clientId = data.CheckValA;                     // クライアントID
            uint per = data.CheckValB;                          // HP割合（％）
            byte index = (byte)data.CheckValC;                  // ポケモンIndex

            byte targetPokeId = _envQuery.GetClientPokeId((byte)clientId, index);
            // A poke id of 0 means no poke was found for that client and index.
            if (targetPokeId == 0) return false;

            ushort maxHp = _envQuery.GetPokeMaxHp(targetPokeId);
            ushort hp = _envQuery.GetPokeHp(targetPokeId);
            // maxHp is widened to uint before multiplying, and the division truncates. With maxHp
            // 200 and per 25, checkHp is 50, so hp 50 matches and 51 does not. With maxHp 150 and
            // per 33, checkHp is 49.
            uint checkHp = (uint)maxHp * per / 100;

            return hp <= checkHp;
        }

        private bool CheckWaza(TalkDataEntry data, byte pokeId, BattleEngine.Core.Types.WazaNo waza)
        {
            // For this category the client id is stored in C, not in A as the plain client check
            // expects.
            if (!CheckClientById(data.CheckValC, pokeId)) return false;

            uint memberIndex = data.CheckValA;          // メンバーIndex
            uint wazaNo = data.CheckValB;               // 技No
            uint startIndex = _envQuery.PokeIdToStartMemberIndex(pokeId);

            // The row matches only when A equals the poke's starting member index and B equals the
            // move number.
            return memberIndex == startIndex && (ushort)waza == wazaNo;
        }

        private bool CheckClient(TalkDataEntry data, byte pokeId)
        {
            return CheckClientById(data.CheckValA, pokeId);
        }

        private bool CheckWeather(TalkDataEntry data, byte pokeId, BattleEngine.Core.Types.BattleWeather weather)
        {
            if (!CheckClient(data, pokeId)) return false;

            // B is truncated to a byte before it is compared with the weather.
            BattleEngine.Core.Types.BattleWeather checkWeather = (BattleEngine.Core.Types.BattleWeather)(byte)data.CheckValB;
            return weather == checkWeather;
        }

        private bool CheckDaldedorId(TalkDataEntry data, byte pokeId)
        {
            // The client is stored in B, and A holds the starting member index to compare.
            if (!CheckClientById(data.CheckValB, pokeId)) return false;

            uint checkPokeNo = data.CheckValA;
            uint myPokeNo = _envQuery.PokeIdToStartMemberIndex(pokeId);

            return checkPokeNo == myPokeNo;
        }

        private bool CheckItem(TalkDataEntry data, byte pokeId, ushort itemId)
        {
            if (CheckClient(data, pokeId))
            {
                // A B value of 0 acts as a wildcard for any item.
                if (data.CheckValB == 0 || data.CheckValB == itemId) return true;
            }

            return false;
        }

        /// <summary>
        /// The client id for a poke comes from the environment query; every client-based check ends
        /// up here.
        /// </summary>
        private bool CheckClientById(uint clientId, byte pokeId)
        {
            return clientId == _envQuery.PokeIdToClientId(pokeId);
        }

        // ---- IBattleSerializable ----

        public int Serialize(byte[] buffer)
        {
            // Writes TalkEventMax bytes, 1 or 0. The buffer needs at least that many bytes,
            // because a MemoryStream built over an array cannot grow and throws when writing past
            // its end.
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            for (int i = 0; i < TalkEventMax; i++)
                w.Write(_isPlayedEventArray[i] ? (byte)1 : (byte)0);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int i = 0; i < TalkEventMax; i++)
                _isPlayedEventArray[i] = r.ReadByte() != 0;
            return (int)ms.Position;
        }

        /// <summary>
        /// One byte per flag, matching Serialize and Deserialize.
        /// </summary>
        public int GetSerializedDataSize() => TalkEventMax;
    }
}
