/*
 * Input for breaking Illusion: the target PokeID and the message shown on success.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventBreakIllusionDescription
{
    public byte TargetPokeID = 0;
    public StrParam SuccessMessage = new();
}
