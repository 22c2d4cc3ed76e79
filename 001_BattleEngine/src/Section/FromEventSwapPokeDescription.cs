/*
 * Input for swapping two Poke by PokeID, with a success message.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventSwapPokeDescription
{
    public byte PokeID1 = 0;
    public byte PokeID2 = 0;
    public StrParam SuccessMessage = new();
}
