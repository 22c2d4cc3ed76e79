/*
 * Holds one client's chosen action as separate fight, item and change parameter structs, tagged by
 * a category, together with a priority, a description and progress flags. Clear resets an instance
 * so it can be reused. CopyFrom copies values into this instance's existing Desc rather than
 * sharing the source's, which is what lets Swap exchange two actions without the two ending up
 * sharing one description.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Action;

/// <summary>Fight param: target pos, target id, waza (BTL_ACTION_FIGHT_PARAM).</summary>
public struct PokeActionFightParam
{
    public PokePosition TargetPos;
    public byte AimTargetId;
    public WazaNo Waza;
}

/// <summary>Item param (BTL_ACTION_ITEM_PARAM).</summary>
public struct PokeActionItemParam
{
    public byte TargetId;
    public ItemNo Number;
    public byte Param;
}

/// <summary>Change param (BTL_ACTION_CHANGE_PARAM).</summary>
public struct PokeActionChangeParam
{
    public byte PosIdx;
    public byte MemberIdx;
    public bool DepleteFlag;
}

/// <summary>Per-client action: unit, category, params, priority, desc.</summary>
public class PokeAction
{
    public BattleUnit Unit;
    public PokeActionCategory ActionCategory;
    public PokeActionFightParam FightParam;
    public PokeActionItemParam ItemParam;
    public PokeActionChangeParam ChangeParam;
    public ActionDesc Desc = new();
    public uint Priority;
    public byte ClientId;
    public bool IsDone;
    public bool IsIntrCheck;
    public bool IsRecalcPriority;

    public void Clear()
    {
        Unit = null;
        ActionCategory = PokeActionCategory.Null;
        FightParam = default;
        ItemParam = default;
        ChangeParam = default;
        Desc.Clear();
        // The reset priority is the one built from Default dominance and PokeChange operation with
        // zero for the remaining parts.
        Priority = ActionPriority.Make(DominantPriority.Default, OperationPriority.PokeChange, 0, 0, 0);
        ClientId = 0;
        IsDone = false;
        IsIntrCheck = false;
        IsRecalcPriority = false;
    }

    /// <summary>
    /// Unit is copied as a reference, so both actions point to the same BattleUnit afterwards.
    /// </summary>
    public void CopyFrom(PokeAction src)
    {
        Unit = src.Unit;
        ActionCategory = src.ActionCategory;
        FightParam = src.FightParam;
        ItemParam = src.ItemParam;
        ChangeParam = src.ChangeParam;
        // Desc is copied field by field, so this.Desc stays its own object and later edits to
        // src.Desc do not reach it.
        Desc.SerialNo = src.Desc.SerialNo;
        Desc.IsOiutiInterruptAction = src.Desc.IsOiutiInterruptAction;
        Desc.IsYokodoriRobAction = src.Desc.IsYokodoriRobAction;
        Desc.IsMagicCoatReaction = src.Desc.IsMagicCoatReaction;
        Desc.IsOdorikoReaction = src.Desc.IsOdorikoReaction;
        Desc.IsSaihaiReaction = src.Desc.IsSaihaiReaction;
        Desc.InsertInfo.IsTokuseiWindowDisplay = src.Desc.InsertInfo.IsTokuseiWindowDisplay;
        Desc.InsertInfo.PrevActionMessage.CopyFrom(src.Desc.InsertInfo.PrevActionMessage);
        Priority = src.Priority;
        ClientId = src.ClientId;
        IsDone = src.IsDone;
        IsIntrCheck = src.IsIntrCheck;
        IsRecalcPriority = src.IsRecalcPriority;
    }

    /// <summary>
    /// Goes through a fresh temporary instance because CopyFrom overwrites its target. Each of a
    /// and b keeps its own Desc object and gets the other's values.
    /// </summary>
    public static void Swap(PokeAction a, PokeAction b)
    {
        var temp = new PokeAction();
        temp.CopyFrom(a);
        a.CopyFrom(b);
        b.CopyFrom(temp);
    }

    /// <summary>
    /// The stored waza counts only for Fight; any other category yields Null even if FightParam
    /// still holds old data.
    /// </summary>
    public WazaNo GetWazaId() => ActionCategory == PokeActionCategory.Fight ? FightParam.Waza : WazaNo.Null;
}
