/*
 * Issues sequential action serial numbers from one counter and passes each new number to a setter
 * supplied by the caller. The counter can be reset, copied from another instance, or saved and
 * restored as a 4-byte value.
 */
using BattleEngine.Daldedor.Unit;
namespace BattleEngine.BattleEnv;

public class ActionSerialNoManager : IBattleSerializable
{
    private uint _serialNo;

    public ActionSerialNoManager()
    {
        Clear();
    }

    public void Clear()
    {
        _serialNo = 0;
    }

    public void CopyFrom(ActionSerialNoManager src)
    {
        _serialNo = src._serialNo;
    }

    public void AssignSerialNo(System.Action<uint> setSerialNo)
    {
        // Incrementing before the callback makes the first number after Clear equal 1, so
        // CurrentSerialNo reads 0 until a number is assigned.
        _serialNo++;
        setSerialNo(_serialNo);
    }

    public uint CurrentSerialNo => _serialNo;

    // ====================================================
    // Serialize / Deserialize
    // ====================================================
    public int Serialize(byte[] buffer)
    {
        using var ms = new System.IO.MemoryStream(buffer);
        using var bw = new System.IO.BinaryWriter(ms);
        bw.Write(_serialNo);
        return ((int)ms.Position);
    }

    public int Deserialize(byte[] data)
    {
        using var ms = new System.IO.MemoryStream(data);
        using var br = new System.IO.BinaryReader(ms);
        _serialNo = br.ReadUInt32();
        return ((int)ms.Position);
    }

    public int GetSerializedDataSize()
    {
        return 4;
    }
}
