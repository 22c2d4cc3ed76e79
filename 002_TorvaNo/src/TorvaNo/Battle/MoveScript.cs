namespace TorvaNo.Battle;

using System;
using TorvaNo.Data;

/// <summary>
/// Describes a Daldedor's semi-invulnerable state during a two-turn move.
/// </summary>
public class MoveCondition
{
    /// <summary>If true, the Daldedor is semi-invulnerable and can only be hit by specific moves.</summary>
    public bool IsInvulnerable { get; set; }

    /// <summary>Message shown when the Daldedor charges/disappears. Null = no message.</summary>
    public string ChargeMessage { get; set; }

    /// <summary>
    /// If set, the Daldedor is committed to this move for the rest of the charge.
    /// Example: Hyper Beam recharge, Uproar.
    /// </summary>
    public MoveId LockMove { get; set; }

    /// <summary>
    /// Called when this is the charge-start turn (e.g., lowering Defense, switching volatile).
    /// Scripts use this for side effects described in their charge condition.
    /// </summary>
    public Action<MoveContext> OnChargeStart { get; set; }
}

/// <summary>
/// Base class for move effect scripts. Each move can hook into battle events.
/// Hook signatures: (MoveContext ctx) -> void for event hooks, returns int for modifiers.
/// </summary>
public class MoveScript
{
    /// <summary>Move-level properties declared by the script.</summary>
    public virtual bool BypassesSubstitute => false;

    /// <summary>When true, the script manages its own pre/post secondary effects.</summary>
    public virtual bool HandlesSecondaryEffects => false;

    /// <summary>When true, the script bypasses the Protect-like volatile check.</summary>
    public virtual bool BypassesProtect => false;

    /// <summary>
    /// Returning false stops the move before it executes.
    /// </summary>
    public virtual bool OnTryMove(MoveContext ctx) => true;
    public virtual void OnModifyMove(MoveContext ctx) { }
    /// <summary>
    /// Zero keeps the move's own base power, matching the override check in the damage calculator.
    /// </summary>
    public virtual int BasePowerCallback(MoveContext ctx) => 0;
    /// <summary>
    /// Zero means no fixed damage; normal calculation is used.
    /// </summary>
    public virtual int FixedDamage(MoveContext ctx) => 0;
    public virtual void OnHit(MoveContext ctx) { }
    public virtual void OnAfterHit(MoveContext ctx) { }
    public virtual void OnAfterMove(MoveContext ctx) { }

    /// <summary>Return false to block the move (Fake Out, Mat Block).</summary>
    public virtual bool OnTryHit(MoveContext ctx) => true;

    /// <summary>Return true to ignore semi-invulnerable state (Ice Ball, Gust).</summary>
    public virtual bool CanHitSemiInvulnerable(MoveContext ctx) => false;

    /// <summary>Return a MoveCondition if this move puts the user in a semi-invulnerable state.</summary>
    public virtual MoveCondition GetChargeCondition(MoveContext ctx) => null;

    /// <summary>Return chosen hit count for multi-hit moves (-1 = random 2-5, 0 = single hit).</summary>
    public virtual int GetHitCount(MoveContext ctx) => 0;

    /// <summary>Override accuracy (-1 = use default).</summary>
    public virtual int ModifyAccuracy(MoveContext ctx) => -1;

    /// <summary>Crit rate modifier added to the move's stage (0 = no change).</summary>
    public virtual int ModifyCritRatio(MoveContext ctx) => 0;

    /// <summary>Called when the move fails for any reason.</summary>
    public virtual void OnMoveFail(MoveContext ctx) { }

    /// <summary>Apply a custom damage modifier (e.g., Expanding Force x1.5 in Psychic Terrain).</summary>
    public virtual float DamageModifier(MoveContext ctx) => 1f;

    /// <summary>Override whether the move makes contact (null = use default).</summary>
    public virtual bool? OverrideContact(MoveContext ctx) => null;

    /// <summary>Override the move's target type (null = use default).</summary>
    public virtual MoveTargetType? OverrideTarget(MoveContext ctx) => null;
}
