/*
 * Keeps server commands in an ordered list that writers append to and readers consume with a
 * forward pointer that passes over ExSkip entries. Put stamps each record with the client set by
 * BeginAssignClient until EndAssignClient clears it. A slot can be reserved and filled later, and
 * variable-length arguments grow by extending the last ExVariableArgs record. Readers save the
 * pointer with PushReadState and restore it with PopReadState, and ReplaceWithSkipCmd turns a
 * written record into ExSkip so later reads pass over it.
 */
using System;
using System.Collections.Generic;

namespace BattleEngine.ServerCommand;

/// <summary>
/// サーバーコマンドキューシステム
/// </summary>
public class ServerCommandQueue
{
    private readonly List<ServerCommandRecord> _records;
    private readonly Stack<int> _readStateStack;
    private int _readPtr;
    /// <summary>
    /// -1 means no client is assigned; any value of 0 or more is written into every record put
    /// until EndAssignClient.
    /// </summary>
    private int _currentAssignClient;

    public const ushort InvalidPtrValue = 0xFFFF;
    public const uint MsgArgTerminator = 0xFFFF0000;

    public ServerCommandQueue()
    {
        _records = new List<ServerCommandRecord>();
        _readStateStack = new Stack<int>();
        _readPtr = 0;
        _currentAssignClient = -1;
    }

    public void Initialize()
    {
        _records.Clear();
        _readPtr = 0;
        _readStateStack.Clear();
        _currentAssignClient = -1;
    }

    /// <summary>
    /// Only record references are copied and the read pointer restarts at 0; the read-state stack
    /// and assign client are left as they were. Both queues share the same record objects, so
    /// in-place edits such as PutExArgOnly extending Args show in both.
    /// </summary>
    public void CopyFrom(ServerCommandQueue source)
    {
        _records.Clear();
        _records.AddRange(source._records);
        _readPtr = 0;
    }

    public int GetRecordCount() => _records.Count;
    public IReadOnlyList<ServerCommandRecord> GetRecords() => _records;

    public bool IsContainActCommand(int startIndex, int endIndex)
    {
        // endIndex is exclusive and clamped to the count, so endIndex 10 on 6 records checks
        // indexes startIndex to 5.
        int actualEnd = Math.Min(endIndex, _records.Count);

        for (int i = startIndex; i < actualEnd; i++)
        {
            var cmd = _records[i].Command;
            // Depends on enum order: any command whose value lies between ScriptSignaling and
            // ExCheckSpEffectFinished, inclusive, counts as an act command.
            if (cmd >= ServerCommandType.ScriptSignaling &&
                cmd <= ServerCommandType.ExCheckSpEffectFinished)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves past any number of ExSkip records in a row; once the end is reached it returns null
    /// and the pointer stays at the count.
    /// </summary>
    public ServerCommandRecord? Read()
    {
        while (_readPtr < _records.Count)
        {
            var record = _records[_readPtr++];
            if (record.Command == ServerCommandType.ExSkip) continue;
            return record;
        }
        return null;
    }

    public bool IsReadFinished() => _readPtr >= _records.Count;
    public void ResetReadPosition() => _readPtr = 0;

    public void Put(ServerCommandRecord record)
    {
        if (_currentAssignClient >= 0)
        {
            record.AssignedClientID = _currentAssignClient;
        }
        _records.Add(record);
    }

    public void Put(ServerCommandType command, params int[] args)
    {
        Put(new ServerCommandRecord(command, args));
    }

    public void PutMessage(ServerCommandType command, uint subjectPokeID,
                          ushort strID, uint[]? msgArgs = null)
    {
        var record = new ServerCommandRecord
        {
            Command = command,
            Args = new[] { (int)subjectPokeID, (int)strID },
            MsgArgs = msgArgs
        };
        Put(record);
    }

    public void PutMessageSE(ServerCommandType command, uint subjectPokeID,
                            ushort strID, uint seNo, uint[]? msgArgs = null)
    {
        var record = new ServerCommandRecord
        {
            Command = command,
            Args = new[] { (int)subjectPokeID, (int)strID, (int)seNo },
            MsgArgs = msgArgs
        };
        Put(record);
    }

    public void PutWazaSyncChapter()
    {
        Put(ServerCommandType.ExWazaSyncChapter);
    }

    /// <summary>
    /// Appends an ExReserve placeholder and returns its index, so records put afterwards stay
    /// behind it when PutToReservedPos fills the slot.
    /// </summary>
    public int ReservePutPos()
    {
        int reservedIndex = _records.Count;
        var record = new ServerCommandRecord
        {
            Command = ServerCommandType.ExReserve,
            ReservedIndex = reservedIndex
        };
        _records.Add(record);
        return reservedIndex;
    }

    public void PutToReservedPos(int reservedIndex, ServerCommandRecord record)
    {
        // An index out of range is ignored without error.
        if (reservedIndex >= 0 && reservedIndex < _records.Count)
        {
            record.ReservedIndex = reservedIndex;
            if (_currentAssignClient >= 0)
            {
                record.AssignedClientID = _currentAssignClient;
            }
            _records[reservedIndex] = record;
        }
    }

    /// <summary>
    /// The stack only tracks nesting depth; PopReadState restores whatever value it is given and
    /// pops one entry if any remain.
    /// </summary>
    public int PushReadState()
    {
        int currentState = _readPtr;
        _readStateStack.Push(currentState);
        return currentState;
    }

    public void PopReadState(int state)
    {
        _readPtr = state;
        if (_readStateStack.Count > 0)
        {
            _readStateStack.Pop();
        }
    }

    /// <summary>
    /// Takes a record index, such as a saved read position, and replaces that record with an empty
    /// ExSkip, which Read then passes over.
    /// </summary>
    public void ReplaceWithSkipCmd(int state)
    {
        if (state >= 0 && state < _records.Count)
        {
            _records[state] = new ServerCommandRecord(
                ServerCommandType.ExSkip,
                Array.Empty<int>());
        }
    }

    public void BeginAssignClient(byte clientID)
    {
        _currentAssignClient = clientID;
    }

    public void EndAssignClient()
    {
        _currentAssignClient = -1;
    }

    public void PutExArgStart(byte argCnt)
    {
        Put(ServerCommandType.ExVariableArgs, argCnt);
    }

    /// <summary>
    /// PutExArgStart(2), then PutExArgOnly(5) and PutExArgOnly(7), gives one ExVariableArgs record
    /// with Args {2,5,7}. Extending in place does not restamp the assigned client.
    /// </summary>
    public void PutExArgOnly(byte arg)
    {
        // 最後のレコードがExVariableArgs型の場合はその引数に追加する
        if (_records.Count > 0)
        {
            var last = _records[^1];
            if (last.Command == ServerCommandType.ExVariableArgs)
            {
                var newArgs = new int[last.Args.Length + 1];
                last.Args.CopyTo(newArgs, 0);
                newArgs[^1] = arg;
                last.Args = newArgs;
                return;
            }
        }

        Put(ServerCommandType.ExVariableArgs, arg);
    }
}

/// <summary>
/// サーバコマンドレコード
/// </summary>
public sealed class ServerCommandRecord
{
    public ServerCommandType Command { get; set; }
    public int[] Args { get; set; } = Array.Empty<int>();
    public uint[]? MsgArgs { get; set; }
    public int[]? ExArgs { get; set; }
    /// <summary>
    /// Stays -1 unless the record was created by ReservePutPos or placed with PutToReservedPos.
    /// </summary>
    public int ReservedIndex { get; set; } = -1;
    public int AssignedClientID { get; set; } = -1;

    public ServerCommandRecord() { }

    public ServerCommandRecord(ServerCommandType command, params int[] args)
    {
        Command = command;
        Args = args;
    }
}
