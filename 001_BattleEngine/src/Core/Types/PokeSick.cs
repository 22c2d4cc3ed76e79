/*
 * Ushort status ailments where None is zero, which is also the default value.
 */
namespace BattleEngine.Core.Types;

public enum PokeSick : ushort
{
    None = 0x0,
    Paralysis = 0x1,
    Sleep = 0x2,
    Freeze = 0x3,
    Burn = 0x4,
    Poison = 0x5,
}
