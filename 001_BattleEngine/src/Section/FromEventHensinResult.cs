/*
 * Result flag telling whether the Hensin event succeeded.
 */
namespace BattleEngine.Section;

public class FromEventHensinResult
{
    public bool IsSucceeded;
}
