/*
 * Empty result type for playing a Waza effect; it holds no data.
 */
namespace BattleEngine.Section;

public class FromEventPlayWazaEffectResult
{
}
