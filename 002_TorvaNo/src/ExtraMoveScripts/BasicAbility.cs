/*
 * Ability script with no members of its own beyond the base class.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace ExtraMoveScripts;

public class BasicAbility : AbilityScript
{
}
