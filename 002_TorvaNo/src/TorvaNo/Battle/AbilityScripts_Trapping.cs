using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Trapping abilities: Shadow Tag, Arena Trap, Magnet Pull.
/// </summary>
public static class AbilityScripts_Trapping
{
    public static void Register()
    {
        // Two Shadow Tag holders never trap each other.
        AbilityScriptRegistry.Register(AbilityId.ShadowTag, new AbilityScript
        {
            TrapsOpponent = (ctx, opponent) =>
            {
                // Trapped if opponent doesn't have Shadow Tag
                if (opponent.Ability == AbilityId.ShadowTag) return false;
                return true;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.ArenaTrap, new AbilityScript
        {
            TrapsOpponent = (ctx, opponent) =>
            {
                // Trapped if opponent is grounded (not Flying, not Levitate)
                if (BattleUtils.HasType(opponent, DaldedorType.Flying)) return false;
                // Flying type or Levitate both count as not grounded and escape.
                if (opponent.Ability == AbilityId.Levitate) return false;
                return true;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.MagnetPull, new AbilityScript
        {
            TrapsOpponent = (ctx, opponent) =>
            {
                // Trapped only if opponent is Steel-type
                return BattleUtils.HasType(opponent, DaldedorType.Steel);
            }
        });
    }
}
