/*
 * An ordered, optionally capped list of messages that the adapters use both as a queue and as a
 * store searched by position, data ID or server request number. New items always go to the end,
 * and when a cap is set the oldest item is dropped to make room.
 */
using System.Collections.Generic;

namespace BattleEngine.Adapter;

/// <summary>
/// 通信データコンテナ
/// </summary>
public sealed class CommunicationDataContainer
{
    /// <summary>
    /// 0 means no limit; any other value allows at most 255 items, since the type is byte.
    /// </summary>
    private readonly byte _maxSize;
    private readonly LinkedList<CommunicationData> _datas = new();

    /// <param name="maxSize">最大サイズ（0=無制限）</param>
    public CommunicationDataContainer(byte maxSize = 0)
    {
        _maxSize = maxSize;
    }

    /// <summary>
    /// 他のコンテナのデータをコピー
    /// </summary>
    public void CopyFrom(CommunicationDataContainer source)
    {
        // Shares the same CommunicationData objects with source and ignores this container's cap,
        // so the copy can hold more items than _maxSize.
        _datas.Clear();
        foreach (var data in source._datas)
            _datas.AddLast(data);
    }

    /// <summary>
    /// 最後にデータ追加
    /// </summary>
    public void PushBack(CommunicationData data)
    {
        // With maxSize 3 and three items held, a fourth push drops the first, leaving items 2, 3
        // and 4.
        if (_maxSize > 0 && _datas.Count >= _maxSize)
            _datas.RemoveFirst();
        _datas.AddLast(data);
    }

    /// <summary>
    /// データ数を取得
    /// </summary>
    public int GetDataCount() => _datas.Count;

    /// <summary>
    /// インデックスでデータを取得
    /// </summary>
    public CommunicationData? GetData(int idx)
    {
        // Walks from the head, so the cost grows with idx; an out-of-range index returns null
        // instead of throwing.
        if (idx < 0 || idx >= _datas.Count) return null;
        var node = _datas.First;
        for (int i = 0; i < idx; i++)
            node = node!.Next;
        return node!.Value;
    }

    /// <summary>
    /// インデックスでデータを除去
    /// </summary>
    public void RemoveData(int idx)
    {
        // Out-of-range indices are ignored.
        if (idx < 0 || idx >= _datas.Count) return;
        var node = _datas.First;
        for (int i = 0; i < idx; i++)
            node = node!.Next;
        _datas.Remove(node!);
    }

    /// <summary>
    /// データIDでデータを取得
    /// </summary>
    public CommunicationData? GetDataByDataID(CommunicationDataID dataID)
    {
        foreach (var data in _datas)
        {
            // When several items share a data ID, the earliest one is returned.
            if (data.GetHeader().DataID == dataID)
                return data;
        }
        return null;
    }

    /// <summary>
    /// データIDでデータを除去
    /// </summary>
    public void RemoveDataByDataID(CommunicationDataID dataID)
    {
        var node = _datas.First;
        while (node != null)
        {
            // Only the first match is removed, and later items with the same ID remain.
            if (node.Value.GetHeader().DataID == dataID)
            {
                _datas.Remove(node);
                return;
            }
            node = node.Next;
        }
    }

    /// <summary>
    /// サーバーリクエスト番号でデータを取得
    /// </summary>
    public CommunicationData? GetDataByServerRequestNo(ulong serverRequestNo)
    {
        foreach (var data in _datas)
        {
            if (data.GetHeader().ServerRequestNo == serverRequestNo)
                return data;
        }
        return null;
    }

    /// <summary>
    /// サーバーリクエスト番号でデータを除去
    /// </summary>
    public void RemoveDataByServerRequestNo(ulong serverRequestNo)
    {
        var node = _datas.First;
        while (node != null)
        {
            // As with data IDs, only the first item with this request number is removed.
            if (node.Value.GetHeader().ServerRequestNo == serverRequestNo)
            {
                _datas.Remove(node);
                return;
            }
            node = node.Next;
        }
    }

    /// <summary>
    /// 全データ削除
    /// </summary>
    public void RemoveAll() => _datas.Clear();

    /// <summary>
    /// サーバーリクエスト番号が最大のデータを取得
    /// </summary>
    public CommunicationData? GetLatestData()
    {
        CommunicationData? result = null;
        ulong maxProgress = 0;
        foreach (var data in _datas)
        {
            var header = data.GetHeader();
            // Request number 0 never counts, so a container holding only such items returns null;
            // on a tie the earlier item wins because the test is strictly greater.
            if (header.ServerRequestNo != 0 && header.ServerRequestNo > maxProgress)
            {
                maxProgress = header.ServerRequestNo;
                result = data;
            }
        }
        return result;
    }

    /// <summary>
    /// コンテナ最大サイズを取得
    /// </summary>
    public byte GetDataSize() => _maxSize;
}
