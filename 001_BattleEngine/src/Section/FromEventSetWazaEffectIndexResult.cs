/*
 * Empty result type for setting the Waza effect index.
 */
namespace BattleEngine.Section;

public class FromEventSetWazaEffectIndexResult
{
}
