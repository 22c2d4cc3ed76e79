/*
 * Multiplies the holder's special attack by 3/2 while it is burned; integer division turns 101
 * into 151.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class FlareBoost : AbilityScript {
    public override int OnSourceModifySpA(AbilityContext context, int value) {
        if (context.Daldedor.Instance.Status == StatusCondition.Burn) {
            return value * 3 / 2;
        }
        return value;
    }
}
}
