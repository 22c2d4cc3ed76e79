/*
 * Empty result type for setting weight; it carries no data.
 */
namespace BattleEngine.Section;

public class FromEventSetWeightResult
{
}
