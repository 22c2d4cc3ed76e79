/*
 * Result of a push out: a success flag and whether a fail message appeared.
 */
namespace BattleEngine.Section;

public class PushOutResult
{
    public bool IsSucceeded;
    public bool IsFailMessageDisplayed;
}
