/*
 * Byte-valued lure causes, from None (0) through Other (3).
 */
namespace BattleEngine.Core.Types;

public enum TargetLureCause : byte
{
    None,
    StormDrain,
    LightningRod,
    Other
}
