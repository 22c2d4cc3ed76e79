/*
 * Input for swapping items between user and target PokeIDs: three success messages, a window flag,
 * and a flag counting item steals from wild Poke.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventSwapItemDescription
{
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
    public bool IsIncRecordCount_StealItemFromWildPoke;
    public StrParam SuccessMessage1 = new();
    public StrParam SuccessMessage2 = new(); 
    public bool IsDisplayTokuseiWindow;
    public StrParam SuccessMessage3 = new();
}
