/*
 * Byte-sized outcome codes for adding a status, with None at zero.
 */
namespace BattleEngine.Core.Types
{
    public enum AddStatusFailCode : byte
    {
        None = 0,
        Already,
        NoEffect,
        Other
    }
}
