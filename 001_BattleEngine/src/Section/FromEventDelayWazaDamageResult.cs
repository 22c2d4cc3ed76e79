/*
 * Result flag telling whether the delayed Waza damage succeeded.
 */
namespace BattleEngine.Section;

public class FromEventDelayWazaDamageResult
{
    public bool IsSucceeded;
}
