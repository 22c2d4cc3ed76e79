/*
 * Overrides no hooks and only adds an IsEnabled property returning true.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class NoEffectAbilityG : AbilityScript {
    public bool IsEnabled => true;
}
}
