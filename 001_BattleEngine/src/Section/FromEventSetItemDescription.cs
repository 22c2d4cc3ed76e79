/*
 * Input for setting an item: ItemID, user and target PokeIDs, and a success message, plus flags
 * for clearing consume state (also for the Poke in ClearConsumePokeID), calling the consumed
 * event, window display and consuming.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventSetItemDescription
{
    public ushort ItemID;
    public bool IsClearConsume;
    public bool IsClearConsumeOtherPoke;
    public bool IsCallConsumedEvent;
    public bool IsDisplayTokuseiWindow = false;
    public bool IsConsumeItem = false;
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
    public StrParam SuccessMessage = new();
    public byte ClearConsumePokeID = 0;
}
