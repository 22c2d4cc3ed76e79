/*
 * Single byte-valued sound kind, where Nigeru is zero and therefore the default.
 */
namespace BattleEngine.Core.Types;

public enum SoundType : byte
{
    Nigeru
}
