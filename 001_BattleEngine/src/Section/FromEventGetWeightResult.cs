/*
 * Result holding the queried weight as an unsigned 32-bit value.
 */
namespace BattleEngine.Section;

public class FromEventGetWeightResult
{
    public uint Weight;
}
