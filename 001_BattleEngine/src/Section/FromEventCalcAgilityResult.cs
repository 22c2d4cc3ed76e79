/*
 * Result holding the computed agility value as an unsigned 16-bit number.
 */
namespace BattleEngine.Section;

public class FromEventCalcAgilityResult
{
    public ushort Agility;
}
