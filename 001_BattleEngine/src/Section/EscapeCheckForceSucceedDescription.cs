/*
 * Input naming the unit whose escape check may be forced to succeed.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class EscapeCheckForceSucceedDescription
{
    public BattleUnit Unit;
}
