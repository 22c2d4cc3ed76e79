/*
 * Result flag telling whether the two Poke were swapped.
 */
namespace BattleEngine.Section;

public class FromEventSwapPokeResult
{
    public bool IsSwapped;
}
