/*
 * Copies an AI-chosen BattleActionParam into a caller-owned ClientInstruction. Each field is read
 * through BattleActionParam's static getters, and the move ID and target position are narrowed to
 * ushort and byte. The decoded action decides which command fields are written.
 */
using BattleEngine.Action;
using BattleEngine.Director;

namespace BattleEngine.AI;

/// <summary>
/// AI 行动转换器
/// </summary>
public static class AiActionConverter
{
    /// <summary>
    /// Only the fields for the chosen action are written. Other command fields keep whatever inst
    /// already held. Escape sets only PokeID and Command.
    /// </summary>
    public static void ApplyToInstruction(in BattleActionParam param, ClientInstruction inst)
    {
        // The action is decoded first because it picks which group of fields is copied. PokeID is
        // written before the switch, so every branch sets it, the fallback included.
        BattleAction action = BattleActionParam.GetAction(param);
        inst.PokeID = param.PokeID;

        switch (action)
        {
            case BattleAction.Fight:
                inst.Command = BattleAction.Fight;
                // The casts narrow the getter results to the widths of the instruction's fields.
                inst.FightWaza = (ushort)BattleActionParam.GetWazaID(param);
                inst.FightTargetPos = (byte)BattleActionParam.GetWazaTargetPos(param);
                break;

            case BattleAction.Change:
                inst.Command = BattleAction.Change;
                inst.ChangeMemberIdx = GetChangeMemberIdx(param);
                inst.ChangePosIdx = GetChangePosIdx(param);
                break;

            case BattleAction.Item:
                inst.Command = BattleAction.Item;
                inst.ItemNumber = BattleActionParam.GetItemNumber(param);
                inst.ItemParam = BattleActionParam.GetItemParam(param);
                inst.ItemTargetID = BattleActionParam.GetItemTargetID(param);
                break;

            case BattleAction.Escape:
                inst.Command = BattleAction.Escape;
                break;

            // Any other action value becomes a Fight using move 165 at target position 0. This way
            // inst always ends with one of the four commands.
            default:
                inst.Command = BattleAction.Fight;
                inst.FightWaza = 165;
                inst.FightTargetPos = 0;
                break;
        }
    }

    /// <summary>
    /// Both private helpers forward straight to BattleActionParam's getters of the same name.
    /// </summary>
    private static byte GetChangePosIdx(in BattleActionParam param)
    {
        return BattleActionParam.GetChangePosIdx(param);
    }

    private static byte GetChangeMemberIdx(in BattleActionParam param)
    {
        return BattleActionParam.GetChangeMemberIdx(param);
    }
}
