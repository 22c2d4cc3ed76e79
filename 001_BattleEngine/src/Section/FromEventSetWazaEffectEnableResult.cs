/*
 * Empty result type for enabling the Waza effect; it holds no fields.
 */
namespace BattleEngine.Section;

public class FromEventSetWazaEffectEnableResult
{
}
