/*
 * Input for cancelling TameHide: attacker and target PokeIDs, a success message and a ContFlag,
 * default ContFlag.Max.
 */
using BattleEngine.Action;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class FromEventTameHideCancelDescription
{
    public byte AtkPokeID = 0;
    public byte TargetPokeID = 0;
    public StrParam SuccessMessage = new();
    public ContFlag Flag = ContFlag.Max;
}
