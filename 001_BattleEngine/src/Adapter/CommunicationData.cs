/*
 * Holds one message as a fixed-size header followed by a raw byte body, and converts between that
 * form and a single byte array for transport.
 */
using System;
using System.Runtime.InteropServices;

namespace BattleEngine.Adapter;

/// <summary>
/// 通信データ本体クラス
/// </summary>
public sealed class CommunicationData
{
    /// <summary>
    /// Marshalled size of the header struct; both parsing and GetData use it as the offset where
    /// the body starts.
    /// </summary>
    public static readonly int HeaderSize = Marshal.SizeOf<CommunicationDataHeader>();

    private readonly CommunicationDataHeader _header;
    private readonly byte[] _body;

    /// <summary>
    /// 生バイト配列から構築
    /// </summary>
    public CommunicationData(byte[] rawData)
    {
        // Input shorter than the header throws, while input exactly the header size gives an empty
        // body.
        if (rawData.Length < HeaderSize)
            throw new ArgumentException("Data too small to contain header");

        // ヘッダー読み取り
        _header = MemoryMarshal.Read<CommunicationDataHeader>(rawData.AsSpan(0, HeaderSize));
        // ボディコピー
        _body = new byte[rawData.Length - HeaderSize];
        if (_body.Length > 0)
            Array.Copy(rawData, HeaderSize, _body, 0, _body.Length);
    }

    /// <summary>
    /// ヘッダーとボディから構築
    /// </summary>
    public CommunicationData(CommunicationDataHeader header, byte[]? body = null)
    {
        _header = header;
        // The given array is kept rather than copied, so later writes to it by the caller show up
        // in GetData and GetBody.
        _body = body ?? Array.Empty<byte>();
    }

    /// <summary>
    /// 通信データを取得
    /// </summary>
    /// <returns>ヘッダー + ボディのバイト配列</returns>
    public byte[] GetData()
    {
        // Builds a new array on each call; a 10-byte body gives HeaderSize + 10 bytes, with the
        // header first.
        var result = new byte[HeaderSize + _body.Length];
        MemoryMarshal.Write(result.AsSpan(0, HeaderSize), in _header);
        if (_body.Length > 0)
            _body.CopyTo(result, HeaderSize);
        return result;
    }

    /// <summary>
    /// ヘッダーを取得
    /// </summary>
    public CommunicationDataHeader GetHeader() => _header;

    /// <summary>
    /// 通信データサイズを取得
    /// </summary>
    public int GetDataSize() => HeaderSize + _body.Length;

    /// <summary>
    /// ボディを参照として取得
    /// </summary>
    public ReadOnlySpan<byte> GetBody() => _body;

    /// <summary>
    /// ボディサイズを取得
    /// </summary>
    public int GetBodySize() => _body.Length;
}
