namespace TorvaNo.Battle;

using TorvaNo.Data;

/// <summary>
/// Base class for item effect scripts.
/// Hook signatures: instance methods defined in subclasses.
/// All hooks return value (for modifier hooks) or bool (for event hooks).
/// </summary>
public class ItemScript
{
    // --- Event Hooks (no return, fire-and-forget) ---

    /// <summary>Called at end of turn for equipped items.</summary>
    public virtual void OnResidual(ItemContext ctx) { }

    /// <summary>Called after the holder takes damage (Jaboca/Rowap retaliation).</summary>
    public virtual void OnAfterDamage(ItemContext ctx) { }

    /// <summary>Called after ANY Daldedor takes damage (Eject Pack).</summary>
    public virtual void OnAfterAnyDamage(ItemContext ctx) { }

    /// <summary>Return true to prevent fainting (Focus Band, OHKO protection).</summary>
    public virtual bool OnTrySurvive(ItemContext ctx) => false;

    // --- Modifier Hooks (return modified value) ---

    /// <summary>Modifies the Attack stat (Choice Band: 1.5x).</summary>
    public virtual int OnModifyAtk(ItemContext ctx, int value) => value;

    /// <summary>Modifies the Defense stat (Eviolite: 1.5x).</summary>
    public virtual int OnModifyDef(ItemContext ctx, int value) => value;

    /// <summary>Modifies the Special Attack stat.</summary>
    public virtual int OnModifySpA(ItemContext ctx, int value) => value;

    /// <summary>Modifies the Special Defense stat.</summary>
    public virtual int OnModifySpD(ItemContext ctx, int value) => value;

    /// <summary>Modifies Speed stat (Choice Scarf: 1.5x, Iron Ball: 0.5x).</summary>
    public virtual int OnModifySpe(ItemContext ctx, int value) => value;

    /// <summary>Modifies base power (Life Orb: 1.3x).</summary>
    public virtual int OnBasePower(ItemContext ctx, int power) => power;

    /// <summary>Modifies damage output.</summary>
    public virtual int OnModifyDamage(ItemContext ctx, int damage) => damage;

    /// <summary>Modifies move accuracy (Macho Brace: x0.5, Wide Lens: x1.1).</summary>
    public virtual int OnModifyAccuracy(ItemContext ctx, int accuracy) => accuracy;

    /// <summary>Modifies the accuracy of moves aimed at the holder.</summary>
    public virtual int OnSourceModifyAccuracy(ItemContext ctx, int accuracy) => accuracy;

    // --- Status/Stat Event Hooks ---

    /// <summary>Called when status is set on the holder. Berry cures, item removal.</summary>
    public virtual void OnSetStatus(ItemContext ctx, StatusCondition status) { }

    /// <summary>Called after a stat change on the holder. Rowap Berry retaliation.</summary>
    public virtual void OnAfterStatChange(ItemContext ctx, StatType stat, int stages) { }

    /// <summary>Called when a volatile is added to the holder. Mental Herb cure.</summary>
    public virtual void OnVolatileAdded(ItemContext ctx, string volatileId) { }

    /// <summary>Called when the holder switches in. Air Balloon message.</summary>
    public virtual void OnSwitchIn(ItemContext ctx) { }

    /// <summary>Called after holder's attack damages target. Jaboca/Rowap retaliation.</summary>
    public virtual void OnDamagingHit(ItemContext ctx) { }

    /// <summary>Called after ANY Daldedor takes a move hit.</summary>
    public virtual void OnAfterMoveHit(ItemContext ctx) { }

    /// <summary>Returns true to give holder this turn's action (Quick Claw, Lagging Tail).</summary>
    public virtual bool OnSpeedPriority(ItemContext ctx) => false;

    /// <summary>Returns true to force flinch (King's Rock).</summary>
    public virtual bool OnCheckFlinch(ItemContext ctx) => false;

    /// <summary>Called after holder's move completes.</summary>
    public virtual void OnAfterMove(ItemContext ctx) { }

    /// <summary>Returns true to skip charge-up turn (Power Herb).</summary>
    public virtual bool OnCheckChargeSkip(ItemContext ctx) => false;

    /// <summary>Called before a move is executed. Returns false to block (Assault Vest).</summary>
    public virtual bool OnBeforeMove(ItemContext ctx) => true;

    /// <summary>Modifies the critical hit stage.</summary>
    public virtual int OnModifyCritRatio(ItemContext ctx, int stage) => stage;

    // --- Helpers ---

    protected void ConsumeItem(ItemContext ctx, string message = null)
    {
        // A null holder makes this a no-op, and Consumed stays false.
        var holder = ctx.Holder;
        if (holder == null) return;
        // The item string is stored before the item is cleared; reversing the order would record
        // nothing.
        holder.SetVolatileData("last_consumed_item", holder.HeldItemString);
        holder.SetBattleItem(null);
        ctx.Consumed = true;
        // Unburden is activated only for holders that have the ability when the item is lost.
        if (holder.Ability == AbilityId.Unburden)
            holder.AddVolatile("unburden");
        if (message != null)
        {
            // Side 0 is treated as the player's side.
            bool isPlayer = holder.SideIndex == 0;
            ctx.Events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = holder.SlotIndex, Message = message });
        }
    }

    protected bool IsPinch(ItemContext ctx)
    {
        var holder = ctx.Holder;
        // Gluttony raises the pinch line from a quarter to half of MaxHp, with integer division.
        int threshold = holder.Ability == AbilityId.Gluttony ? holder.MaxHp / 2 : holder.MaxHp / 4;
        // A fainted holder never counts as in a pinch.
        return holder.CurrentHp > 0 && holder.CurrentHp <= threshold;
    }

    protected bool IsBerryBlocked(ItemContext ctx)
    {
        // Assumes exactly two sides, indexed 0 and 1.
        int opponentSide = 1 - ctx.Holder.SideIndex;
        foreach (var p in ctx.State.Sides[opponentSide].ActiveSlots)
            if (p != null && !p.IsFainted && p.Ability == AbilityId.Unnerve)
                return true;
        return false;
    }

    protected void BoostStatAndConsume(ItemContext ctx, StatType stat, int stages)
    {
        var holder = ctx.Holder;
        int change = holder.ApplyStatChange(stat, stages);
        // No change, such as a stat already at its limit, leaves the item held and adds no events.
        if (change == 0) return;
        // The lowercased enum name is both the event's stat key and the message text.
        string statName = stat.ToString().ToLower();
        ctx.Events.Add(new StatChangeEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Stat = statName, Stages = change, DaldedorName = holder.DisplayName });
        ctx.Events.Add(new MessageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Message = BattleUtils.StatChangeMessage(holder.DisplayName, statName, change) });
        ConsumeItem(ctx);
    }
}
