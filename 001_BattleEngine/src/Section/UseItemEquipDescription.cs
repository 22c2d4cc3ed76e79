/*
 * Input for using an equipped item: user PokeID plus IsSkipHPFull and IsUseDead flags.
 */
namespace BattleEngine.Section;

public class UseItemEquipDescription
{
    public byte UserPokeID = 0;
    public bool IsSkipHPFull;
    public bool IsUseDead;
}
