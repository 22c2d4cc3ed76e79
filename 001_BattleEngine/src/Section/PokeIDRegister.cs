namespace BattleEngine.Section;

/// <summary>
/// ポケIDを複数保持するためのクラス
/// </summary>
public class PokeIDRegister
{
    private const int MaxEntries = 6;

    private readonly byte[] _ids = new byte[MaxEntries];
    private byte _count;

    /// <summary>
    /// ポケIDを登録します
    /// </summary>
    /// <param name="pokeID">登録するポケID</param>
    public void Register(uint pokeID)
    {
        // Registrations past six are dropped; duplicates are stored and counted again.
        if (_count < MaxEntries)
        {
            // The cast keeps only the low byte, so 256 is stored as 0 and matches a later
            // IsRegistered(0).
            _ids[_count++] = (byte)pokeID;
        }
    }

    /// <summary>
    /// 指定IDが登録済みかを判定します
    /// </summary>
    /// <param name="pokeID">チェック対象のポケID</param>
    /// <returns>登録済みならtrue、そうでなければfalse</returns>
    public bool IsRegistered(uint pokeID)
    {
        for (var i = 0; i < _count; i++)
        {
            if (_ids[i] == (byte)pokeID) return true;
        }
        return false;
    }

    /// <summary>
    /// 登録をクリアします
    /// </summary>
    public void Clear()
    {
        _count = 0;
    }

    /// <summary>
    /// 現在の登録数を取得します
    /// </summary>
    /// <returns>登録数</returns>
    public byte GetCount()
    {
        return _count;
    }
}
