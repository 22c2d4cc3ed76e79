/*
 * Empty result type for the AppearFreeFallTarget request; it carries no fields.
 */
namespace BattleEngine.Section;

public class AppearFreeFallTargetResult
{
}
