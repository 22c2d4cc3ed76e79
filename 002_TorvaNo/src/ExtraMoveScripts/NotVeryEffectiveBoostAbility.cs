using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Attacker's not-very-effective damage doubles.
/// </summary>
public class NotVeryEffectiveBoostAbility : AbilityScript
{
    /// <summary>
    /// Any effectiveness below 1 counts, including 0.25. An immune hit at 0 also doubles, but stays
    /// at zero.
    /// </summary>
    public override int OnAttackerModifyDamage(AbilityContext context, int damage)
    {
        // Double damage when attacking with not-very-effective move
        if (context.Effectiveness < 1.0f)
        {
            return damage * 2;
        }
        return damage;
    }
}
