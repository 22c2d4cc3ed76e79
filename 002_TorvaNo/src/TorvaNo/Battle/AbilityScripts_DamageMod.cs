/*
 * Registers ability scripts that change damage or decide hit outcomes from a move's type and its
 * type effectiveness. Each AbilityScript fills one hook. OnModifyDamage hooks check the move
 * against ctx.Daldedor's types, while the OnSourceModifyDamage hook for TintedLens checks
 * ctx.Opponent's. OnTryHit decides whether a move lands, and OnNegateImmunity chooses move types
 * that ignore immunity.
 */
namespace TorvaNo.Battle;

public static class AbilityScripts_DamageMod
{
    public static void Register()
    {
        // Super-effective hits (effectiveness above 1, such as 2 or 4) are cut to 75%, so 100
        // becomes 75. A missing move or Daldedor leaves the damage unchanged.
        AbilityScriptRegistry.Register(Data.AbilityId.SolidRock, new AbilityScript
        {
            OnModifyDamage = (damage, ctx) =>
                ctx.Move != null && ctx.Daldedor != null &&
                DamageCalculator.GetTypeEffectiveness(ctx.Move.Type, ctx.Daldedor.Instance.Types) > 1f
                    ? damage * 0.75f : damage,
            IsBreakable = true
        });

        // Filter applies the same rule as SolidRock.
        AbilityScriptRegistry.Register(Data.AbilityId.Filter, new AbilityScript
        {
            OnModifyDamage = (damage, ctx) =>
                ctx.Move != null && ctx.Daldedor != null &&
                DamageCalculator.GetTypeEffectiveness(ctx.Move.Type, ctx.Daldedor.Instance.Types) > 1f
                    ? damage * 0.75f : damage,
            IsBreakable = true
        });

        AbilityScriptRegistry.Register(Data.AbilityId.TintedLens, new AbilityScript
        {
            OnSourceModifyDamage = (damage, ctx) =>
            {
                if (ctx.Move == null || ctx.Opponent == null)
                    return damage;
                float effectiveness = DamageCalculator.GetTypeEffectiveness(
                    ctx.Move.Type, ctx.Opponent.Instance.Types);
                // The lower bound leaves immunities (effectiveness 0) unchanged. Resisted hits
                // such as 0.5 are doubled, so 40 becomes 80.
                if (effectiveness > 0f && effectiveness < 1f)
                    return damage * 2f;
                return damage;
            }
        });

        // Only critical hits from this holder are multiplied by 1.5.
        AbilityScriptRegistry.Register(Data.AbilityId.Sniper, new AbilityScript
        {
            OnSourceModifyDamage = (damage, ctx) => ctx.IsCritical ? damage * 1.5f : damage
        });

        // Returns whether the move lands: status moves always pass, damaging moves only when
        // effectiveness is at most 1. Unlike the damage hooks, ctx.Daldedor is read without a null
        // check.
        AbilityScriptRegistry.Register(Data.AbilityId.WonderGuard, new AbilityScript
        {
            OnTryHit = (ctx, move) =>
                move.Category != Data.MoveCategory.Status &&
                DamageCalculator.GetTypeEffectiveness(move.Type, ctx.Daldedor.Instance.Types) <= 1f,
            IsBreakable = true
        });

        // Returns true only for Normal and Fighting move types, regardless of ctx.
        AbilityScriptRegistry.Register(Data.AbilityId.Scrappy, new AbilityScript
        {
            OnNegateImmunity = (ctx, moveType) =>
                moveType == Data.DaldedorType.Normal || moveType == Data.DaldedorType.Fighting
        });

        // Fire and Ice moves are halved with no effectiveness check, so 90 becomes 45.
        AbilityScriptRegistry.Register(Data.AbilityId.ThickFat, new AbilityScript
        {
            OnModifyDamage = (damage, ctx) =>
                ctx.Move != null && (ctx.Move.Type == Data.DaldedorType.Fire ||
                                     ctx.Move.Type == Data.DaldedorType.Ice)
                    ? damage * 0.5f : damage,
            IsBreakable = true
        });

        AbilityScriptRegistry.Register(Data.AbilityId.Heatproof, new AbilityScript
        {
            OnModifyDamage = (damage, ctx) =>
                ctx.Move?.Type == Data.DaldedorType.Fire ? damage * 0.5f : damage,
            IsBreakable = true
        });
    }
}
