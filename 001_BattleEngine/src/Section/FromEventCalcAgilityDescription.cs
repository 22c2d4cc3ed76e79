/*
 * Input for the agility calculation: the unit and an IsTrickRoomApply flag.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class FromEventCalcAgilityDescription
{
    public BattleUnit Unit;
    public bool IsTrickRoomApply;
}
