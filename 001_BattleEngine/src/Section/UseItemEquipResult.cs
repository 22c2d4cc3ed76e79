/*
 * Result flag telling whether the equipped item was used.
 */
namespace BattleEngine.Section;

public class UseItemEquipResult
{
    public bool IsUsed;
}
