/*
 * Empty request type for enabling the Waza effect; it carries no inputs.
 */
namespace BattleEngine.Section;

public class FromEventSetWazaEffectEnableDescription
{
}
