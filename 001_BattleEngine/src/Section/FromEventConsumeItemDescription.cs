/*
 * Input for consuming an item: user PokeID, switches for the use action, Kinomi check and consume
 * message, plus success text.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventConsumeItemDescription
{
    public byte UserPokeID = 0;
    public bool IsUseActionDisable;
    public bool IsKinomiCheckDisable;
    public bool IsConsumeMessageEnable;
    public StrParam SuccessMessage = new();
}
