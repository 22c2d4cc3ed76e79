/*
 * Result flag telling whether the forced item use happened.
 */
namespace BattleEngine.Section;

public class FromEventUseItemForceResult
{
    public bool IsUsed;
}
