/*
 * Empty result type for the FreeFall release; it holds no fields.
 */
namespace BattleEngine.Section;

public class FreeFallReleaseResult
{
}
