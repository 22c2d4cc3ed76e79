/*
 * Walks the living front-line units of every client, in client order and then position order,
 * visiting only positions below each client's cover count. Initialize moves a cursor to the first
 * living unit, and each GetNext hands back the unit under the cursor and then moves the cursor to
 * the next living one. When no further unit exists, GetNext still returns true for the last unit
 * and sets the end flag, so the following call returns false.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Rule
{
    /// <summary>
    /// 前衛ポケ走査クラス。
    /// クライアントをまたいで、生存している前衛ポケモンを順に巡回する。
    /// 使用例:
    ///   var accessor = new FrontPokeAccessor(envUtil, pokeCon);
    ///   while (accessor.GetNext(out BattleUnit unit)) { ... }
    /// </summary>
    public class FrontPokeAccessor
    {
        private const byte ClientNumMax = 5;

        private readonly BattleEnvUtil _envUtil;
        private readonly DaldedorContainer _pokeCon;

        private byte _clientId;
        private byte _pokeIndex;
        private bool _endFlag;

        /// <summary>走査対象を受け取り、最初のアクセス先へ初期化する。</summary>
		public FrontPokeAccessor(BattleEnvUtil envUtil, DaldedorContainer pokeCon)
        {
            _envUtil = envUtil;
            _pokeCon = pokeCon;
            _clientId = 0;
            _pokeIndex = 0;
            _endFlag = true;
            Initialize();
        }

        /// <summary>走査状態を初期化し、最初のアクセス先へ移動する。</summary>
        public void Initialize()
        {
            _clientId = 0;
            _pokeIndex = 0;
            _endFlag = true;

            for (byte clientId = 0; clientId < ClientNumMax; clientId++)
            {
                // Clients for which IsExistClient is false are skipped; if no living unit is
                // found, the end flag stays set and GetNext returns false at once.
                if (!_envUtil.IsExistClient(clientId))
                    continue;

                var party = _pokeCon.GetPartyData(clientId);
                int coverNum = _envUtil.GetClientCoverPosNum(clientId);

                for (byte pokeIndex = 0; pokeIndex < coverNum; pokeIndex++)
                {
                    var unit = party.GetMemberData(pokeIndex);
                    if (IsAccessTarget(unit))
                    {
                        _clientId = clientId;
                        _pokeIndex = pokeIndex;
                        _endFlag = false;
                        return;
                    }
                }
            }
        }

        /// <summary>次のアクセス先の取得を試みる。</summary>
        public bool GetNext(out BattleUnit unit)
        {
            unit = null;
            if (_endFlag) return false;

            // 現在値を返す
            var party = _pokeCon.GetPartyData(_clientId);
            // The unit is not checked again here; it was judged alive when the cursor reached it.
            unit = party.GetMemberData(_pokeIndex);

            // 1つ進めてから次を探す
            _pokeIndex++;
            while (_clientId < ClientNumMax)
            {
                var nextParty = _pokeCon.GetPartyData(_clientId);
                // This advance loop skips a client only when GetPartyData returns null, and it
                // does not consult IsExistClient.
                if (nextParty != null)
                {
                    byte coverNum = (byte)_envUtil.GetClientCoverPosNum(_clientId);
                    while (_pokeIndex < coverNum)
                    {
                        BattleUnit nextUnit = nextParty.GetMemberData(_pokeIndex);
                        if (IsAccessTarget(nextUnit))
                            return true;
                        _pokeIndex++;
                    }
                }
                _clientId++;
                _pokeIndex = 0;
            }

            // Example: client 0 covers two positions with unit A alive and B dead, and client 1
            // covers one position with C alive; the calls return A, then C with the end flag set,
            // then false.
            _endFlag = true;
            return true; // 最後の値を返して終了
        }

        private static bool IsAccessTarget(BattleUnit unit) =>
            unit != null && !unit.IsDead();
    }
}
