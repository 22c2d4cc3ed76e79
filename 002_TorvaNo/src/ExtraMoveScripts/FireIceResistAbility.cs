using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Halves the Attack and Special Attack used for Fire/Ice moves.
/// </summary>
public class FireIceResistAbility : AbilityScript
{
    public bool IsEnabled() => true;

    /// <summary>
    /// Moves with no type context leave the value unchanged. Integer halving rounds down, so 101
    /// becomes 50.
    /// </summary>
    public override int OnModifyAtk(AbilityContext context, int attack)
    {
        // Halves Attack stat for Fire/Ice moves
        if (context.Move != null)
        {
            if (context.Move.Type == DaldedorType.Fire ||
                context.Move.Type == DaldedorType.Ice)
            {
                return attack / 2;
            }
        }
        return attack;
    }

    /// <summary>
    /// This mirrors the Attack hook so that physical and special Fire or Ice moves are weakened
    /// alike.
    /// </summary>
    public override int OnModifySpA(AbilityContext context, int specialAttack)
    {
        // Halves Special Attack stat for Fire/Ice moves
        if (context.Move != null)
        {
            if (context.Move.Type == DaldedorType.Fire ||
                context.Move.Type == DaldedorType.Ice)
            {
                return specialAttack / 2;
            }
        }
        return specialAttack;
    }
}
