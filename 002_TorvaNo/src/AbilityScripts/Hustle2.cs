/*
 * Multiplies attack by 3/2 with integer division, so 101 becomes 151.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Hustle2 : AbilityScript {
    public override int OnSourceModifyAtk(AbilityContext context, int value) {
        return value * 3 / 2;
    }
}
}
