/*
 * Client kind byte: None aliases Max (2), and Spectator sits at 255.
 */
namespace BattleEngine.Core.Types
{
    public enum ClientType : byte
    {
        Player = 0,
        Ai,
        Max,
        None = Max,
        Spectator = 255,
    }
}
