/*
 * Holds the per-action description flags, serial number and inserted-action info carried by each
 * PokeAction; Clear puts it back to the zeroed state used before reuse.
 */
namespace BattleEngine.Action;

/// <summary>Action description (serial, insert info, reaction/counter flags).</summary>
public class ActionDesc
{
    public uint SerialNo;
    public bool IsOiutiInterruptAction;
    public bool IsYokodoriRobAction;
    public bool IsMagicCoatReaction;
    public bool IsOdorikoReaction;
    public bool IsSaihaiReaction;
    public InsertActionInfo InsertInfo = new();

    public void Clear()
    {
        SerialNo = 0;
        IsOiutiInterruptAction = false;
        IsYokodoriRobAction = false;
        IsMagicCoatReaction = false;
        IsOdorikoReaction = false;
        IsSaihaiReaction = false;
        // A new InsertActionInfo is created instead of resetting the old one, so anything still
        // holding the previous instance keeps its values.
        InsertInfo = new InsertActionInfo();
    }
}
