using System;
using BattleEngine.Core.Types;

namespace BattleEngine.Action;

/// <summary>
/// 表示するメッセージの指定: the string type and id, its arguments, an optional sound effect and
/// whether the message reports a failure.
/// </summary>
public class StrParam
{
    /// <summary>Arguments beyond this count are dropped.</summary>
    public const int ArgMax = 8;

    private BattleStringType _type;
    private ushort _strID;
    private readonly int[] _args = new int[ArgMax];
    private byte _argCount;
    private bool _hasSE;
    private uint _seNo;
    private bool _failMsg;

    public StrParam()
    {
        Clear();
    }

    public void Clear()
    {
        _type = BattleStringType.Null;
        _strID = 0;
        Array.Clear(_args);
        _argCount = 0;
        _hasSE = false;
        _seNo = 0;
        _failMsg = false;
    }

    /// <summary>Starts a new message: arguments, sound and fail flag are reset.</summary>
    public void Setup(BattleStringType type, int strID = 0)
    {
        Clear();
        _type = type;
        _strID = (ushort)strID;
    }

    public void AddArg(int arg)
    {
        if (_argCount < ArgMax)
        {
            _args[_argCount++] = arg;
        }
    }

    /// <summary>Replaces an argument already added; an index past the added ones is ignored.</summary>
    public void ChangeArg(int index, int arg)
    {
        if (index >= 0 && index < _argCount)
        {
            _args[index] = arg;
        }
    }

    /// <summary>The message is played with a sound effect.</summary>
    public void AddSE(uint seNo)
    {
        _hasSE = true;
        _seNo = seNo;
    }

    public void SetFailMsgFlag() => _failMsg = true;

    public void CopyFrom(StrParam src)
    {
        _type = src._type;
        _strID = src._strID;
        Array.Copy(src._args, _args, ArgMax);
        _argCount = src._argCount;
        _hasSE = src._hasSE;
        _seNo = src._seNo;
        _failMsg = src._failMsg;
    }

    public BattleStringType GetStrType() => _type;
    public ushort GetStrID() => _strID;
    public ReadOnlySpan<int> GetArgs() => new ReadOnlySpan<int>(_args, 0, _argCount);
    public int GetArgsCount() => _argCount;
    public bool IsSE() => _hasSE;
    public uint GetSENo() => _seNo;
    public bool IsFailMsg() => _failMsg;

    /// <summary>A message is set up when its type is not Null (NoMsg).</summary>
    public bool IsEnable() => _type != BattleStringType.Null;
}
