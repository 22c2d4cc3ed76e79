/*
 * Input for setting weight: the PokeID, the new Weight and a success message.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventSetWeightDescription
{
    public byte PokeID = 0;
    public ushort Weight;
    public StrParam SuccessMessage = new();
}
