/*
 * Input for a skill swap: attacker unit, target set, cause, and whether a fail message must be
 * shown, default true.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class SkillSwapDescription
{
    public BattleUnit Attacker;
    public PokeSet Targets;
    public bool NeedFailMessageDisplay = true;
    public AbilityChangeCause Cause = AbilityChangeCause.Other;
}
