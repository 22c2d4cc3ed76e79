/*
 * Input for the Hensin event: user and target PokeIDs, window display flag and success message.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventHensinDescription
{
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
    public bool IsDisplayTokuseiWindow;
    public StrParam SuccessMessage = new();
}
