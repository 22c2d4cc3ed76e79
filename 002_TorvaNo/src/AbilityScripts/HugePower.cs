/*
 * Doubles the attack value, for example from 120 to 240.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class HugePower : AbilityScript {
    public override int OnSourceModifyAtk(AbilityContext context, int value) {
        return value * 2;
    }
}
}
