/*
 * Input for a weight query: the PokeID to look up.
 */
namespace BattleEngine.Section;

public class FromEventGetWeightDescription
{
    public byte PokeID = 0;
}
