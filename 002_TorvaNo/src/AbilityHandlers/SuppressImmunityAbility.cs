/*
 * Ability script that adds only an IsEnabled method returning true.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers;

public class SuppressImmunityAbility : AbilityScript
{
    public bool IsEnabled() => true;
}
