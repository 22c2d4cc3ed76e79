/*
 * Empty result type for the position effect parameter update.
 */
namespace BattleEngine.Section;

public class FromEventUpdatePosEffectParamResult
{
}
