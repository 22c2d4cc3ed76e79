/*
 * Empty result type for the skill swap; it carries no fields.
 */
namespace BattleEngine.Section;

public class SkillSwapResult
{
}
