/*
 * Multiplies attack by 3/2 under any non-None status condition, so 100 becomes 150.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Guts2 : AbilityScript {
    public override int OnSourceModifyAtk(AbilityContext context, int value) {
        if (context.Daldedor.Instance.Status != StatusCondition.None) {
            return value * 3 / 2;
        }
        return value;
    }
}
}
