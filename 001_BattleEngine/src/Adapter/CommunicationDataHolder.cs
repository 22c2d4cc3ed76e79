/*
 * Gives typed access to a message body by reading its leading bytes as an unmanaged T; the read
 * throws if the body is shorter than T.
 */
using System.Runtime.InteropServices;

namespace BattleEngine.Adapter;

/// <summary>
/// 型付きデータホルダー
/// </summary>
public readonly struct CommunicationDataHolder<T> where T : unmanaged
{
    private readonly CommunicationData _data;

    public CommunicationDataHolder(CommunicationData data)
    {
        _data = data;
    }

    /// <summary>
    /// ボディから型Tに変換して取得
    /// </summary>
    public T GetData()
    {
        return MemoryMarshal.Read<T>(_data.GetBody());
    }

    public CommunicationData GetCommunicationData() => _data;
}
