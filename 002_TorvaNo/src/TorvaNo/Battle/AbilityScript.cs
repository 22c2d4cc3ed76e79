namespace TorvaNo.Battle;

using System;
using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// Base class for ability scripts. AbilityProcessor builds an AbilityContext and calls these
/// hooks; the defaults leave every value and decision unchanged.
/// </summary>
public class AbilityScript
{
    /// <summary>False for abilities that Mold Breaker, Turboblaze and Teravolt cannot suppress.</summary>
    public virtual bool IsBreakable => true;

    /// <summary>True when the residual runs in the first end-of-turn pass instead of the second.</summary>
    public virtual bool IsBeginPhaseResidual => false;

    public virtual void OnStart(AbilityContext ctx) { }
    public virtual void OnSwitchOut(AbilityContext ctx) { }
    public virtual void OnResidual(AbilityContext ctx) { }

    /// <summary>Return true to block a move of this type entirely.</summary>
    public virtual bool OnTypeImmunity(AbilityContext ctx, DaldedorType moveType) => false;

    /// <summary>Return false to stop the hit (Wonder Guard).</summary>
    public virtual bool OnTryHit(AbilityContext ctx) => true;

    /// <summary>Return false to refuse the status.</summary>
    public virtual bool OnSetStatus(AbilityContext ctx, StatusCondition status) => true;

    /// <summary>Return false to refuse the stat change.</summary>
    public virtual bool OnTryStatChange(AbilityContext ctx, StatType stat, int stages, BattleDaldedor source) => true;
    public virtual void OnAfterStatChange(AbilityContext ctx, StatType stat, int stages, BattleDaldedor source) { }

    public virtual void OnAfterDamage(AbilityContext ctx) { }
    public virtual void OnDamagingHit(AbilityContext ctx) { }
    public virtual void OnDealingHit(AbilityContext ctx) { }

    /// <summary>Return true when the owner traps the target.</summary>
    public virtual bool OnTrapCheck(AbilityContext ctx, BattleDaldedor target) => false;

    /// <summary>Return true while weather effects are suppressed (Cloud Nine, Air Lock).</summary>
    public virtual bool SuppressWeather(AbilityContext ctx) => false;

    // --- Modifier hooks (return the modified value) ---
    public virtual int OnModifyDamage(AbilityContext ctx, int damage) => damage;
    public virtual int OnAttackerModifyDamage(AbilityContext ctx, int damage) => damage;
    public virtual int OnAllyModifyDamage(AbilityContext ctx, int damage) => damage;
    public virtual int OnBasePower(AbilityContext ctx, int basePower) => basePower;
    public virtual int OnDefenderBasePower(AbilityContext ctx, int basePower) => basePower;
    public virtual int OnSourceModifyAtk(AbilityContext ctx, int atk) => atk;
    public virtual int OnSourceModifySpA(AbilityContext ctx, int spa) => spa;
    public virtual int OnModifyAtk(AbilityContext ctx, int atk) => atk;
    public virtual int OnModifyDef(AbilityContext ctx, int def) => def;
    public virtual int OnModifySpA(AbilityContext ctx, int spa) => spa;
    public virtual int OnModifySpD(AbilityContext ctx, int spd) => spd;

    /// <summary>
    /// The battle whose AbilityProcessor built the context of the hook now running (set by
    /// AbilityProcessor); CheckStatusAbility, called from inside such a hook, hands it on.
    /// </summary>
    [ThreadStatic] internal static BattleState DispatchState;

    /// <summary>
    /// True when the target's own ability lets the status through; its script may add events.
    /// </summary>
    public static bool CheckStatusAbility(BattleDaldedor target, StatusCondition status, List<BattleEvent> events)
    {
        if (target == null) return false;
        var script = AbilityScriptRegistry.Get(target.Ability);
        return script == null || script.OnSetStatus(new AbilityContext { Daldedor = target, State = DispatchState, Events = events }, status);
    }
}
