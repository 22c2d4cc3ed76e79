/*
 * Input for the shrink event: the PokeID and a Percentage byte.
 */
namespace BattleEngine.Section;

public class FromEventShrinkDescription
{
    public byte PokeID = 0;
    public byte Percentage;
}
