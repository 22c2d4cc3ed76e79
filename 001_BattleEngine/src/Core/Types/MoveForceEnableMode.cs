/*
 * Two byte modes: None, which is zero and the default value, and Normal (1).
 */
namespace BattleEngine.Core.Types;

public enum MoveForceEnableMode : byte
{
    None,
    Normal,
}
