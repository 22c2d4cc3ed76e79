/*
 * Two FreeFall tests on a unit: the first checks only whether it is using FreeFall, while the
 * second also counts a unit carrying the FreeFall sick.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public static class FreeFallHelper
{
    public static bool CheckFreeFallUserPoke(BattleUnit unit)
    {
        return unit.IsUsingFreeFall();
    }

    public static bool CheckFreeFallPoke(BattleUnit unit)
    {
        return unit.IsUsingFreeFall() || unit.CheckSick(WazaSick.FreeFall);
    }
}
