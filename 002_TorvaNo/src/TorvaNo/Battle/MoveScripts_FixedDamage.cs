/*
 * Registers FixedDamage delegates that return a damage amount worked out from the move context.
 * Some are constants, some use the user's level, and some use current HP. Final Gambit also has an
 * OnAfterHit step that drains the user's own HP once its hit has landed.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;
namespace TorvaNo.Battle
{
    public static class MoveScripts_FixedDamage
    {
        public static void Register()
        {
            // Fixed-damage moves
            MoveScriptRegistry.Register(MoveId.DragonRage, new MoveScript
            {
                FixedDamage = (ctx) => 40
            });
            MoveScriptRegistry.Register(MoveId.SonicBoom, new MoveScript
            {
                FixedDamage = (ctx) => 20
            });
            // Night Shade and Seismic Toss both return the user's level, so a level 50 user deals
            // 50.
            MoveScriptRegistry.Register(MoveId.NightShade, new MoveScript
            {
                FixedDamage = (ctx) => ctx.User.Instance.Level
            });
            MoveScriptRegistry.Register(MoveId.SeismicToss, new MoveScript
            {
                FixedDamage = (ctx) => ctx.User.Instance.Level
            });
            MoveScriptRegistry.Register(MoveId.Psywave, new MoveScript
            {
                FixedDamage = (ctx) =>
                {
                    // Psywave's cap is the user's level times 1.5, with the fraction dropped, and
                    // never less than 1. At level 10 the cap is 15, and Next(1, 16) gives 1 to 15
                    // when its upper bound is exclusive. At level 0 the cap is raised to 1, so the
                    // result is 1.
                    int val = (int)(ctx.User.Instance.Level * 1.5f);
                    if (val < 1) val = 1;
                    return ctx.Rng.Next(1, val + 1);
                }
            });
            MoveScriptRegistry.Register(MoveId.Endeavor, new MoveScript
            {
                FixedDamage = (ctx) =>
                {
                    // Endeavor's damage is the target's HP minus the user's HP: with the target at
                    // 80 and the user at 30 it deals 50. When the target has no more HP than the
                    // user, it returns -1 instead of zero or a negative difference.
                    int diff = ctx.Target.Instance.CurrentHp - ctx.User.Instance.CurrentHp;
                    if (diff <= 0) return -1;
                    return diff;
                }
            });
            MoveScriptRegistry.Register(MoveId.SuperFang, new MoveScript
            {
                FixedDamage = (ctx) => Math.Max(1, ctx.Target.Instance.CurrentHp / 2)
            });
            MoveScriptRegistry.Register(MoveId.FinalGambit, new MoveScript
            {
                FixedDamage = (ctx) => ctx.User.Instance.CurrentHp,
                OnAfterHit = (ctx, totalDamage) =>
                {
                    var events = new List<BattleEvent>();
                    // Reads the user's HP again after the hit and takes all of it through
                    // TakeDamage. The event reports NewHp as 0 directly instead of reading the HP
                    // back.
                    int selfDmg = ctx.User.Instance.CurrentHp;
                    ctx.User.TakeDamage(selfDmg);
                    events.Add(new DamageEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                        NewHp = 0,
                        MaxHp = ctx.User.Instance.MaxHp
                    });
                    return events;
                }
            });
        }
    }
}
