/*
 * Empty result type for removing a position effect; it holds no fields.
 */
namespace BattleEngine.Section;

public class FromEventRemovePosEffectResult
{
}
