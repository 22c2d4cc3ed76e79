/*
 * Input for a floating check: the unit to test and an IsIncludeHikouType flag.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class CheckFloatingDescription
{
    public BattleUnit Target;
    public bool IsIncludeHikouType;
}
