/*
 * Result holding the computed agility order as a single byte.
 */
namespace BattleEngine.Section;

public class FromEventCalcAgilityOrderResult
{
    public byte Order;
}
