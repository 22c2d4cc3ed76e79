/*
 * Item use command data: PokeID, ItemID, a window flag and three command queue positions, each
 * defaulting to -1.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class UseItemCommandParam
{
    public uint PokeID;
    public ushort ItemID;
    public bool NeedTokuseiWindowDisplay;
    public int CmdQueuePosTokWinIn = -1;
    public int CmdQueuePosItemUseAction = -1;
    public int CmdQueuePosTokWinOut = -1;
}
