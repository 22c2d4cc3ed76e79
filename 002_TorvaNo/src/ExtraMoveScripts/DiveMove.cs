/*
 * Lets a move strike a target that is semi-invulnerable while charging Dive, and doubles its
 * damage only when that target is invulnerable and its charged move is Dive.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts
{
    public class DiveMove : MoveScripts.BindingMove
    {
        public override bool CanHitSemiInvulnerable(MoveContext context)
        {
            return context.Defender.ChargingMove == MoveId.Dive;
        }

        public override float DamageModifier(MoveContext context)
        {
            if (context.Defender != null && context.Defender.IsInvulnerable && context.Defender.ChargingMove == MoveId.Dive)
            {
                return 2.0f; // 2.0x damage
            }
            return 1.0f;
        }

        public DiveMove() { }
    }
}
