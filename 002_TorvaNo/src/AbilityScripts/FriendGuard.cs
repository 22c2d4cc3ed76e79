/*
 * Cuts damage to an ally to three quarters, for example 10 to 7.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class FriendGuard : AbilityScript {
    public bool IsEnabled => true;
    public override int OnAllyModifyDamage(AbilityContext context, int damage) {
        return damage * 3 / 4;
    }
}
}
