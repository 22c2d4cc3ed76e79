/*
 * Empty result type for the Waza update; it holds no fields.
 */
namespace BattleEngine.Section;

public class FromEventUpdateWazaResult
{
}
