using TorvaNo.Data;
using TorvaNo.Battle;

namespace ExtraMoveScripts;

/// <summary>
/// Unburden — after consuming item, Speed doubles.
/// </summary>
public class NoItemSpeedAbility : AbilityScript
{
    /// <summary>
    /// Both conditions are needed: no held item and the Unburden volatile. The volatile id is
    /// looked up through GameText.
    /// </summary>
    public int OnModifySpe(AbilityContext context, int speed)
    {
        // Check if the Daldedor already used its item
        if (string.IsNullOrEmpty(context.Daldedor.HeldItemString) &&
            context.Daldedor.HasVolatile(GameText.Get("Battle.VolatileIds.Unburden")))
        {
            // Doubling is applied to the speed value passed in, so 75 becomes 150.
            return speed * 2;
        }
        return speed;
    }
}
