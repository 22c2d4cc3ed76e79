/*
 * Ability script whose only added member, IsEnabled, returns true.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

public class ReservedAbility : AbilityScript
{
    public bool IsEnabled() => true;
}
