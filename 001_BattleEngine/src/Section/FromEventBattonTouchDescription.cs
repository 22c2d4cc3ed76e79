/*
 * Input for the BattonTouch event: user and target PokeIDs, both default 0.
 */
namespace BattleEngine.Section;

public class FromEventBattonTouchDescription
{
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
}
