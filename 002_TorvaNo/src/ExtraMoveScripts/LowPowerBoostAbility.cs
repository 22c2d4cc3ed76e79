using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// ×1.5 power for moves with base power ≤60.
/// </summary>
public class LowPowerBoostAbility : AbilityScript
{
    /// <summary>
    /// Uses integer maths, so odd powers round down: 60 becomes 90, 45 becomes 67, and 61 stays 61.
    /// </summary>
    public override int OnBasePower(AbilityContext context, int basePower)
    {
        // This affects the power of this Daldedor's moves
        if (basePower <= 60)
        {
            return basePower * 3 / 2;
        }
        return basePower;
    }
}
