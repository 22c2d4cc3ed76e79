/*
 * Halves the base power of Fire moves against the holder, using context.MoveType, so 95 becomes
 * 47.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class ThickFat : AbilityScript {
    public bool IsEnabled => true;
    public override int OnDefenderBasePower(AbilityContext context, int basePower) {
        if (context.MoveType == DaldedorType.Fire) {
            return basePower / 2;
        }
        return basePower;
    }
}
}
