/*
 * Declares an ability script with no members, so every hook keeps the AbilityScript base behavior.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class PassiveAbility : AbilityScript
    {
    }
}
