/*
 * Stores one ushort time limit for each of five client slots, with clearing, copying and binary
 * serialization. Client IDs of 5 or more are ignored on set and read back as 0. Both serialize
 * methods walk the slots in index order, two bytes each, for 10 bytes in all.
 */
using System;
using System.IO;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.BattleEnv;

/// <summary>
/// 时间限制器
/// </summary>
public class TimeLimit : IBattleSerializable
{
    private const int ClientNum = 5;
    private readonly ushort[] _clientLimitTime = new ushort[ClientNum];

    public TimeLimit() { Clear(); }

    public void Clear()
    {
        Array.Clear(_clientLimitTime);
    }

    public void CopyFrom(TimeLimit src)
    {
        Array.Copy(src._clientLimitTime, _clientLimitTime, ClientNum);
    }

    public ushort GetClientLimitTime(byte clientId)
    {
        if (clientId < ClientNum) return _clientLimitTime[clientId];
        return 0;
    }

    public void SetClientLimitTime(byte clientId, ushort time)
    {
        if (clientId < ClientNum) _clientLimitTime[clientId] = time;
    }

    /// <summary>
    /// The MemoryStream wraps the given array and cannot grow, so buffer needs at least 10 bytes or
    /// the write throws. The return value is the number of bytes written.
    /// </summary>
    public int Serialize(byte[] buffer)
    {
        using var ms = new MemoryStream(buffer);
        using var bw = new BinaryWriter(ms);
        for (int i = 0; i < ClientNum; i++) bw.Write(_clientLimitTime[i]);
        return (int)ms.Position;
    }

    /// <summary>
    /// If data is shorter than 10 bytes, ReadUInt16 throws, and the slots read before the failure
    /// keep their new values.
    /// </summary>
    public int Deserialize(byte[] data)
    {
        using var ms = new MemoryStream(data);
        using var br = new BinaryReader(ms);
        for (int i = 0; i < ClientNum; i++) _clientLimitTime[i] = br.ReadUInt16();
        return (int)ms.Position;
    }

    public int GetSerializedDataSize() => ClientNum * sizeof(ushort);
}
