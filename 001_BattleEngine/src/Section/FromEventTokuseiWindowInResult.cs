/*
 * Result flag telling whether the Tokusei window was displayed.
 */
namespace BattleEngine.Section;

public class FromEventTokuseiWindowInResult
{
    public bool IsDisplayed;
}
