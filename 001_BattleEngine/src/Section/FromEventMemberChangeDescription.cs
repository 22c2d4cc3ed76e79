/*
 * Input for a member change: outgoing PokeID, interrupt and window flags, and start and success
 * messages.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventMemberChangeDescription
{
    public byte OutPokeID = 0;
    public bool IsInterruptDisable;
    public bool IsDisplayTokuseiWindow;
    public StrParam StartMessage = new();
    public StrParam SuccessMessage = new();
}
