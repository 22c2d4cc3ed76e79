/*
 * Ability script whose only added member, IsEnabled, returns false.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

public class InertAbility : AbilityScript
{
    public bool IsEnabled() => false;
}
