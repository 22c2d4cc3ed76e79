/*
 * Result flag telling whether the Waza action was added.
 */
namespace BattleEngine.Section;

public class FromEventInsertWazaActionResult
{
    public bool IsAdded;
}
