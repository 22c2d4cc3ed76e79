/*
 * Input for interrupting action by Waza: only the WazaNo, default Null.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventInterruptActionByWazaDescription
{
    public WazaNo Waza = WazaNo.Null;
}
