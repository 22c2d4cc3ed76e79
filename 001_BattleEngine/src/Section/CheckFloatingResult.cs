/*
 * Result holder whose single flag reports whether the unit was judged floating.
 */
namespace BattleEngine.Section;

public class CheckFloatingResult
{
    public bool IsFloating;
}
