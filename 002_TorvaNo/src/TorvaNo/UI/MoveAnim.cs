/*
 * Holds per-move animation settings: attack kind, two effects and power, defaulting to 2.
 */
using Godot;

namespace TorvaNo.UI
{
    public readonly record struct MoveAnim(AttackKind Attack = AttackKind.None, EffectKind Effect = EffectKind.None, EffectKind SecondaryEffect = EffectKind.None, byte Power = 2);
}
