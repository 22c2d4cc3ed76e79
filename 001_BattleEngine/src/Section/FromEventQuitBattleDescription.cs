/*
 * Input for quitting battle: the user PokeID plus force-success and window flags.
 */
namespace BattleEngine.Section;

public class FromEventQuitBattleDescription
{
    public byte UserPokeID = 0;
    public bool IsForceSuccess;
    public bool IsDisplayTokuseiWindow;
}
