/*
 * Result flag telling whether the forced escape check lets the unit escape.
 */
namespace BattleEngine.Section;

public class EscapeCheckForceSucceedResult
{
    public bool CanEscape;
}
