/*
 * Three byte-valued view modes for rank effects, with Enable as the zero default.
 */
namespace BattleEngine.Core.Types;

public enum RankEffectViewType : byte
{
    Enable,
    EnableForce,
    Disable,
}
