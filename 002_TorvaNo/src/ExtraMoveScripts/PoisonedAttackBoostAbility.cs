using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Attack is raised by 50% while the Daldedor is poisoned.
/// </summary>
public class PoisonedAttackBoostAbility : AbilityScript
{
    /// <summary>
    /// Both regular and bad poison count. Integer maths rounds down, so 101 becomes 151.
    /// </summary>
    public override int OnSourceModifyAtk(AbilityContext context, int atk)
    {
        var status = context.Daldedor.Instance.Status;
        if (status == StatusCondition.Poison || status == StatusCondition.BadPoison)
        {
            return atk * 3 / 2;
        }
        return atk;
    }
}
