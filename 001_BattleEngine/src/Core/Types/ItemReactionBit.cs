/*
 * Byte-sized flag set where General is Hp|Pp|Status (1+2+4 = 7) and Full adds Renew (7+8 = 15).
 */
using System;


namespace BattleEngine.Core.Types;

[Flags]
public enum ItemReactionBit : byte
{
    None   = 0,
    Hp     = 1 << 0,
    Pp     = 1 << 1,
    Status = 1 << 2,
    Renew  = 1 << 3,
    General = Hp | Pp | Status,
    Full = General | Renew,

}
