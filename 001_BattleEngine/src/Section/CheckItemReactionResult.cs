/*
 * Empty result type paired with CheckItemReactionDescription; it carries no data.
 */
namespace BattleEngine.Section;

public class CheckItemReactionResult
{
}
