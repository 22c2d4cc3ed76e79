/*
 * Capture data: captured PokeID, ball ItemID, ClientID, target position and an IsZukanRegistered
 * flag.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class PokeCapturedContext
{
    public uint CapturedPokeID;
    public ushort BallItemID;
    public byte ClientID;
    public PokePosition TargetPos;
    public bool IsZukanRegistered;
}
