/*
 * Collects up to six PokePosition change requests in insertion order; requests beyond six are
 * dropped without notice. Entries come in through Request or RequestEmptyPos, are read with
 * GetCount and GetRequest, and Clear resets the count.
 */
using BattleEngine.Core.Types;
using BattleEngine.Recorder;

namespace BattleEngine.Section;

public class PokeChangeRequest
{
    private readonly PokePosition[] _requests = new PokePosition[6];
    private byte _count;

    /// <summary>
    /// ポケモンチェンジリクエストを送る
    /// </summary>
    public void Request(PokePosition pos)
    {
        if (_count < _requests.Length)
        {
            _requests[_count++] = pos;
        }
    }

    /// <summary>
    /// ポケモンチェンジリクエストのクリア
    /// </summary>
    public void Clear()
    {
        _count = 0;
    }

    public byte GetCount() => _count;

    /// <summary>リクエストがあるか</summary>
    public bool IsExist() => _count > 0;

    /// <summary>
    /// そのクライアントのサイドの位置へのリクエストがあるか（位置の偶奇がサイド、クライアントの偶奇がサイド）
    /// </summary>
    public bool IsExist(byte clientId)
    {
        for (byte i = 0; i < _count; i++)
        {
            // Side is matched by parity: position 3 and client 1 are both odd, so they match,
            // while position 2 matches clients 0, 2 or 4.
            if ((byte)_requests[i] % 2 == clientId % 2) return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the raw slot; only indices below GetCount hold requests from the current round.
    /// </summary>
    public PokePosition GetRequest(byte index) => _requests[index];

    /// <summary>
    /// 指定クライアントのすべての空き位置に対するポケモンチェンジリクエストを送る
    /// </summary>
    public void RequestEmptyPos(PosPoke posPoke)
    {
        var work = new PokePosition[6];
        // Asks client indices 0 through 4 for their empty positions and requests each, so later
        // clients can hit the six-slot limit.
        for (byte playerIndex = 0; playerIndex < 5; playerIndex++)
        {
            var count = posPoke.GetClientEmptyPos(playerIndex, work);
            for (byte i = 0; i < count; i++)
            {
                Request(work[i]);
            }
        }
    }
}
