/*
 * Empty result type for the item consume event; it holds nothing.
 */
namespace BattleEngine.Section;

public class FromEventConsumeItemResult
{
}
