/*
 * Input for postponing action: user PokeID, target PokeID and success message.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventPostponeActionDescription
{
    public byte UserPokeID = 0;
    public byte PokeID = 0;
    public StrParam SuccessMessage = new();
}
