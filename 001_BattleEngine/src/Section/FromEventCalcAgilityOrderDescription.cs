/*
 * Input for the agility order calculation: the target unit and an IsTrickRoomApply flag.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class FromEventCalcAgilityOrderDescription
{
    public BattleUnit Target;
    public bool IsTrickRoomApply;
}
