/*
 * Registers damage-side ability hooks with AbilityScriptRegistry: each call pairs an AbilityId
 * with an AbilityScript whose callbacks take the running base power and a context, and return that
 * power either unchanged or scaled. Each power hook returns the incoming value when the context
 * has no move, so callers can chain them without a null check of their own. These entries exist in
 * the registry only after Register has run. Normalize also adds a type hook, and Adaptability sets
 * only a STAB multiplier field.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Power-modifying abilities: Technician, Iron Fist, Reckless, pinch abilities, etc.
/// </summary>
public static class AbilityScripts_PowerMod
{
    // Punching moves for Iron Fist
    private static readonly HashSet<MoveId> PunchingMoves = new()
    {
        MoveId.ThunderPunch, MoveId.IcePunch, MoveId.FirePunch, MoveId.MachPunch,
        MoveId.MeteorMash, MoveId.DynamicPunch, MoveId.FocusPunch, MoveId.DrainPunch,
        MoveId.BulletPunch, MoveId.SkyUppercut, MoveId.HammerArm, MoveId.MegaPunch,
        MoveId.CometPunch, MoveId.ShadowPunch, MoveId.DizzyPunch
    };

    public static void Register()
    {
        AbilityScriptRegistry.Register(AbilityId.Technician, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                // The range test reads the move's own listed Power, not the incoming power
                // argument, so earlier boosts cannot push a move out of range. A Power of 60 gives
                // 60 * 1.5 = 90, while 61 or a zero-power move passes through unchanged.
                if (ctx.Move == null || ctx.Move.Power <= 0 || ctx.Move.Power > 60) return power;
                return power * 1.5f;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.IronFist, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                // Membership is checked by MoveEnum against PunchingMoves, so a listed punch with
                // power 75 becomes 75 * 1.2 = 90 and any move outside the set keeps its power.
                if (ctx.Move == null || !PunchingMoves.Contains(ctx.Move.MoveEnum)) return power;
                return power * 1.2f;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Reckless, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                if (ctx.Move == null) return power;
                // Recoil data comes from the move-effect table keyed by move Id. A null result, a
                // Recoil array shorter than two entries, or a zero first entry all leave power
                // unchanged.
                var effect = DataManager.Instance.GetMoveEffect(ctx.Move.Id);
                // Check if move has recoil
                if (effect?.Recoil != null && effect.Recoil.Length >= 2
                    && effect.Recoil[0] != 0)
                {
                    return power * 1.2f;
                }
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Adaptability, new AbilityScript
        {
            StabMultiplier = 2.0f // STAB becomes 2.0 instead of 1.5
        });

        AbilityScriptRegistry.Register(AbilityId.Overgrow, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                if (ctx.Move == null || ctx.Move.Type != DaldedorType.Grass) return power;
                // HpPercent is compared with one third, so the 1.5x boost includes the exact
                // threshold. The same check repeats for Blaze, Torrent and Swarm, with only the
                // type changed.
                if (ctx.Daldedor.Instance.HpPercent <= 1f / 3f) return power * 1.5f;
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Blaze, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                if (ctx.Move == null || ctx.Move.Type != DaldedorType.Fire) return power;
                if (ctx.Daldedor.Instance.HpPercent <= 1f / 3f) return power * 1.5f;
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Torrent, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                if (ctx.Move == null || ctx.Move.Type != DaldedorType.Water) return power;
                if (ctx.Daldedor.Instance.HpPercent <= 1f / 3f) return power * 1.5f;
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Swarm, new AbilityScript
        {
            OnBasePower = (power, ctx) =>
            {
                if (ctx.Move == null || ctx.Move.Type != DaldedorType.Bug) return power;
                if (ctx.Daldedor.Instance.HpPercent <= 1f / 3f) return power * 1.5f;
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Normalize, new AbilityScript
        {
            OnModifyType = (ctx, move) =>
            {
                // Struggle and Hidden Power keep their own type; all other moves become Normal.
                if (move.Name == "Struggle" || move.Name == "Hidden Power") return null;
                return DaldedorType.Normal;
            },
            OnBasePower = (power, ctx) =>
            {
                // Normalize doesn't change power (only type)
                return power;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Stench, new AbilityScript
        {
            OnModifyMove = (ctx, move) =>
            {
                // No-op: base flinch chance is not tracked separately.
            }
        });
    }
}
