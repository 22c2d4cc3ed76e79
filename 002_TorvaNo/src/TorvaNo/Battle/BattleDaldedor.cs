using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Wraps a DaldedorInstance with in-battle state: stat stages, volatile statuses, 
/// this turn's selected move, etc. Only valid during battle.
/// </summary>
public class BattleDaldedor
{
    // --- Core ---
    public DaldedorInstance Instance { get; }
    
    // --- Stat Stages (-6 to +6) ---
    public int AtkStage { get; set; }
    public int DefStage { get; set; }
    public int SpAStage { get; set; }
    public int SpDStage { get; set; }
    public int SpeStage { get; set; }
    public int AccuracyStage { get; set; }
    public int EvasionStage { get; set; }
    public int CritStage { get; set; }

    // --- Volatile Conditions (Daldedor Showdown-based architecture) ---
    private readonly HashSet<string> _volatiles = new();
    private readonly Dictionary<string, object?> _volatileData = new();

    /// <summary>
    /// Volatile presence is tracked apart from its data, so a volatile can be active with no data
    /// stored.
    /// </summary>
    public bool HasVolatile(string id) => _volatiles.Contains(id);
    public void AddVolatile(string id) => _volatiles.Add(id);
    /// <summary>
    /// Removing a volatile also drops its data, so stale data cannot outlive the flag.
    /// </summary>
    public void RemoveVolatile(string id) { _volatiles.Remove(id); _volatileData.Remove(id); }

    // Type-safe data storage to replace int confusionTurns, int substituteHp, etc.
    public void SetVolatileData(string id, object? data) { _volatiles.Add(id); _volatileData[id] = data; }
    /// <summary>
    /// Returns default both when no data is stored and when null was stored; a stored value of
    /// another type throws InvalidCastException.
    /// </summary>
    public T? GetVolatileData<T>(string id) => _volatileData.TryGetValue(id, out var data) ? (T?)data : default;
    public object? GetVolatileData(string id) => _volatileData.TryGetValue(id, out var data) ? data : null;
    public IReadOnlySet<string> Volatiles => _volatiles;

    // Integer countdowns (remain as properties for easy bounds checking and tests)
    public int ConfusionTurns { get; set; }
    public int TauntTurns { get; set; }
    public int EncoreTurns { get; set; }
    public string? EncoreMove { get; set; }
    /// <summary>
    /// -1 means no move slot is encored; the same sentinel is used by DisableMoveIndex.
    /// </summary>
    public int EncoreMoveIndex { get; set; } = -1;
    public int DisableTurns { get; set; }
    public string? DisabledMove { get; set; }
    public int DisableMoveIndex { get; set; } = -1;
    public int YawnTurns { get; set; }
    public int MagnetRiseTurns { get; set; }
    public int HealBlockTurns { get; set; }
    public int EmbargoTurns { get; set; }
    public int TelekineseTurns { get; set; }
    public int SlowStartTurns { get; set; }

    // --- Substitute ---
    public int SubstituteHp { get; set; }
    /// <summary>
    /// Substitute exists only while its HP is positive; setting SubstituteHp to 0 removes it.
    /// </summary>
    public bool HasSubstitute => SubstituteHp > 0;

    // --- Trapping (Bind, Wrap, Fire Spin, etc.) ---
    public int BindTurns { get; set; }
    public BattleDaldedor? BindSource { get; set; }
    public string? BindMoveName { get; set; }
    public bool BindHasBindingBand { get; set; }
    public bool IsTrapped { get; set; }

    // --- Protection ---
    public bool IsProtected { get; set; }
    public int ProtectSuccessCount { get; set; }
    /// <summary>
    /// Starts at -1 (inactive); any non-negative value means the count is running.
    /// </summary>
    public int PerishCount { get; set; } = -1;  // Passive count-up since entry (neg = inactive)
    public int TormentLastMoveIndex { get; set; } = -1; // PP snapshot of last move before Torment lock

    public bool IsCharging { get; set; }       // Solar Beam, Fly, Dig, etc.
    public MoveId ChargingMove { get; set; }
    public int ChargingTarget { get; set; } // Party index the charging move is locked onto
    public bool IsInvulnerable { get; set; }    // During Fly, Dig, Dive, Phantom Force
    public bool IsLockedIntoMove { get; set; }  // Outrage, Petal Dance, Thrash
    public int LockMoveTurns { get; set; }
    public MoveId LockedMove { get; set; }
    public int BideTurns { get; set; }          // Bide damage counter
    public int BideDamage { get; set; }         // Accumulated bide damage
    public int StockpileCount { get; set; }     // 0-3
    public string? ChoiceLockedMove { get; set; }
    public MoveId LastMoveUsed { get; set; }
    /// <summary>
    /// -1 while no move is executing, so PP decrement must check for it before indexing Moves.
    /// </summary>
    public int LastMoveIndex { get; set; } = -1;   // Slot index of the move currently executing (for PP decrement)
    // Set of distinct moves this Pokémon has used since entering battle.
    public HashSet<MoveId> MovesUsedSinceEntry { get; } = new();
    public bool MovedThisTurn { get; set; }
    public bool ChosenMoveDamaging { get; set; }
    public int LastDamageTaken { get; set; }
    public BattleDaldedor? LastAttacker { get; set; }
    public MoveId LastMoveHitBy { get; set; }
    public bool WasHitThisTurn { get; set; }
    public int TurnCount { get; set; }
    public int ConsecutiveMoveUses { get; set; }  // For Echoed Voice
    public int TimesHit { get; set; }  // For Counter (double damage)

    // --- Ability Overrides ---
    public AbilityId OriginalAbility { get; set; }
    public AbilityId OverrideAbility { get; set; }
    public DaldedorType[]? OverrideTypes { get; set; }
    public bool AbilitySuppressed { get; set; }
    public bool GastroAcid { get; set; }
    public string? LastConsumedItem { get; set; }
    public bool ItemConsumedThisTurn { get; set; }
    public bool FlashFireBoosted { get; set; }

    // --- Transform ---
    public bool IsTransformed { get; set; }
    private int[]? _savedStats;  // [atk, def, spa, spd, spe] before transform
    private MoveSlot[]? _savedMoves;

    /// <summary>
    /// Snapshot of stats and moves taken before Transform overwrites them; RestoreFromTransform
    /// reads it back once and clears it.
    /// </summary>
    public void SavePreTransformData()
    {
        // Captures the unswapped backing stats, not GetBattleStat, so Power Trick is not baked
        // into the snapshot.
        _savedStats = new[] { _battleAtk, _battleDef, _battleSpA, _battleSpD, _battleSpe };
        _savedMoves = new MoveSlot[Instance.Moves.Length];
        for (int i = 0; i < Instance.Moves.Length; i++)
        {
            var m = Instance.Moves[i];
            if (m != null)
                _savedMoves[i] = new MoveSlot { MoveId = m.MoveId, MoveName = m.MoveName, NumericMoveId = m.NumericMoveId,
                    Power = m.Power, Type = m.Type, Category = m.Category, Accuracy = m.Accuracy,
                    CurrentPp = m.CurrentPp, MaxPp = m.MaxPp };
        }
    }

    /// <summary>
    /// Restores values into the existing MoveSlot objects rather than replacing them, so references
    /// held elsewhere see the restored move.
    /// </summary>
    public void RestoreFromTransform()
    {
        if (_savedStats != null)
        {
            _battleAtk = _savedStats[0];
            _battleDef = _savedStats[1];
            _battleSpA = _savedStats[2];
            _battleSpD = _savedStats[3];
            _battleSpe = _savedStats[4];
            _savedStats = null;
        }
        if (_savedMoves != null)
        {
            // Only restores indices present in both arrays; a slot that is null on either side is
            // left as it is.
            for (int i = 0; i < Math.Min(Instance.Moves.Length, _savedMoves.Length); i++)
            {
                var saved = _savedMoves[i];
                if (saved == null) continue;
                var current = Instance.Moves[i];
                if (current == null) continue;
                current.MoveId = saved.MoveId;
                current.MoveName = saved.MoveName;
                current.NumericMoveId = saved.NumericMoveId;
                current.Power = saved.Power;
                current.Type = saved.Type;
                current.Category = saved.Category;
                current.Accuracy = saved.Accuracy;
                current.CurrentPp = saved.CurrentPp;
                current.MaxPp = saved.MaxPp;
            }
            // Clearing the snapshot makes a second restore a no-op.
            _savedMoves = null;
        }
    }
    public bool MustRecharge { get; set; }
    public bool FocusEnergyActive { get; set; }
    public bool DestinyBondActive { get; set; }
    public bool GrudgeActive { get; set; }
    public bool Foresight { get; set; }
    public bool MiracleEye { get; set; }
    public bool Minimized { get; set; }
    public bool DefenseCurled { get; set; }
    public bool SmackedDown { get; set; }
    public bool PowerTrick { get; set; }
    public bool SpreadMoveActive { get; set; }
    public DaldedorInstance? IllusionDisguise { get; set; }
    public BattleDaldedor? LeechSeedTarget { get; set; }

    // --- Side/Position ---
    public int SideIndex { get; set; }  // 0, 1, 2...
    public int SlotIndex { get; set; }

    // --- Backing battle stats (mutable copies of Instance.Stats for in-battle changes) ---
    private int _battleAtk;
    private int _battleDef;
    private int _battleSpA;
    private int _battleSpD;
    private int _battleSpe;
    /// <summary>
    /// Battle item is kept apart from Instance.HeldItemId until SyncItemToInstance, so consumed
    /// items do not persist unless synced.
    /// </summary>
    private string? _battleHeldItemId;
    private string? _originalHeldItemId;

    /// <summary>
    /// Returns the in-battle base stat (without stages). Power Trick swaps Attack and Defense.
    /// </summary>
    public int GetBattleStat(StatType stat) => stat switch
    {
        StatType.Attack => PowerTrick ? _battleDef : _battleAtk,
        StatType.Defense => PowerTrick ? _battleAtk : _battleDef,
        StatType.SpAttack => _battleSpA,
        StatType.SpDefense => _battleSpD,
        StatType.Speed => _battleSpe,
        _ => 1
    };

    /// <summary>
    /// Overwrites the in-battle base stat for the given stat.
    /// </summary>
    public void SetBattleStat(StatType stat, int value)
    {
        switch (stat)
        {
            // Writes the raw backing field; with Power Trick active, setting Attack changes what
            // GetBattleStat returns for Defense.
            case StatType.Attack: _battleAtk = value; break;
            case StatType.Defense: _battleDef = value; break;
            case StatType.SpAttack: _battleSpA = value; break;
            case StatType.SpDefense: _battleSpD = value; break;
            case StatType.Speed: _battleSpe = value; break;
        }
    }

    // --- Computed Properties ---
    public string DisplayName => IllusionDisguise?.DisplayName ?? Instance.DisplayName;
    public bool IsFainted => Instance.CurrentHp <= 0;
    public int CurrentHp => Instance.CurrentHp;
    public int MaxHp => Instance.MaxHp;

    /// <summary>
    /// Returns the effective ability, accounting for suppression and overrides.
    /// </summary>
    public AbilityId Ability
    {
        get
        {
            // Suppression wins over any override, so a suppressed Pokémon reads as having no
            // ability even with OverrideAbility set.
            if (AbilitySuppressed || GastroAcid) return AbilityId.None;
            return OverrideAbility != AbilityId.None ? OverrideAbility : OriginalAbility;
        }
    }

    /// <summary>
    /// Returns the effective types, accounting for overrides.
    /// </summary>
    public DaldedorType[] Types => OverrideTypes ?? Instance.Types;

    /// <summary>
    /// The held item as an ItemId enum. Computed from HeldItemString via DataManager.
    /// </summary>
    public ItemId HeldItem =>
        DataManager.Instance is { } dm ? (ItemId)dm.ResolveItemId(_battleHeldItemId) : ItemId.None;

    /// <summary>
    /// The held item as a mutable string ID. This is the primary storage.
    /// Updated by Recycle and setter mutations via SetBattleItem().
    /// </summary>
    public string? HeldItemString => _battleHeldItemId;

    /// <summary>
    /// Set the held item for battle purposes. Tracks consumed items automatically:
    /// when set to null, preserves the previous value in LastConsumedItem.
    /// </summary>
    public void SetBattleItem(string? itemId)
    {
        var old = _battleHeldItemId;
        // Only a change from an item to null counts as consumption; swapping one item for another
        // records nothing.
        _battleHeldItemId = itemId;
        if (itemId == null && old != null)
        {
            LastConsumedItem = old;
            ItemConsumedThisTurn = true;
            SetVolatileData("last_consumed_item", old);
            // Unburden is checked when the item is lost, so a Pokémon that gains Unburden later
            // does not get the boost for an earlier loss.
            if (Ability == AbilityId.Unburden)
                AddVolatile("unburden");
        }
    }

    /// <summary>
    /// Sync the battle item to the persistent DaldedorInstance.
    /// Call after all battles are complete to persist item changes.
    /// </summary>
    public void SyncItemToInstance()
    {
        Instance.HeldItemId = _battleHeldItemId;
    }

    public BattleDaldedor(DaldedorInstance instance, int sideIndex, int slotIndex)
    {
        Instance = instance;
        SideIndex = sideIndex;
        SlotIndex = slotIndex;
        // Depends on DataManager.Instance being set; unlike HeldItem, this does not fall back when
        // it is null.
        OriginalAbility = (AbilityId)DataManager.Instance.ResolveAbilityId(instance.AbilityName);

        _battleAtk = instance.Stats.Attack;
        _battleDef = instance.Stats.Defense;
        _battleSpA = instance.Stats.SpAttack;
        _battleSpD = instance.Stats.SpDefense;
        _battleSpe = instance.Stats.Speed;
        _battleHeldItemId = instance.HeldItemId;
        _originalHeldItemId = instance.HeldItemId;
    }

    // --- Stat Stage Helpers ---

    /// <summary>
    /// Returns the current stage value for a given stat.
    /// </summary>
    public int GetStage(StatType stat) => stat switch
    {
        StatType.Attack => AtkStage,
        StatType.Defense => DefStage,
        StatType.SpAttack => SpAStage,
        StatType.SpDefense => SpDStage,
        StatType.Speed => SpeStage,
        StatType.Accuracy => AccuracyStage,
        StatType.Evasion => EvasionStage,
        _ => 0
    };

    /// <summary>
    /// Applies a stat stage change (±stages), respecting Contrary/Simple abilities.
    /// Returns the actual change in stages (may be 0 if already at limit).
    /// </summary>
    public int ApplyStatChange(StatType stat, int stages)
    {
        // Contrary inverts all stat changes
        if (Ability == AbilityId.Contrary)
            stages = -stages;

        // Simple doubles stat changes
        if (Ability == AbilityId.Simple)
            stages *= 2;

        int currentStage = GetStage(stat);
        // Example: at +5, a +2 change clamps to +6 and returns 1, which lets the caller report a
        // partial change.
        int newStage = Math.Clamp(currentStage + stages, -GameConstants.MaxStatStage, GameConstants.MaxStatStage);
        int actualChange = newStage - currentStage;

        SetStage(stat, newStage);
        return actualChange;
    }

    /// <summary>
    /// Directly sets a stat stage (clamped -6 to +6).
    /// </summary>
    public void SetStage(StatType stat, int value)
    {
        // Accepts out-of-range values and clamps them; CritStage and other stats are not handled
        // here and are ignored.
        value = Math.Clamp(value, -GameConstants.MaxStatStage, GameConstants.MaxStatStage);
        switch (stat)
        {
            case StatType.Attack: AtkStage = value; break;
            case StatType.Defense: DefStage = value; break;
            case StatType.SpAttack: SpAStage = value; break;
            case StatType.SpDefense: SpDStage = value; break;
            case StatType.Speed: SpeStage = value; break;
            case StatType.Accuracy: AccuracyStage = value; break;
            case StatType.Evasion: EvasionStage = value; break;
        }
    }

    /// <summary>
    /// Gets the in-battle stat value (base + stage modifier).
    /// </summary>
    public int GetEffectiveStat(StatType stat)
    {
        // Goes through GetBattleStat, so Power Trick's swap is applied before stages.
        int baseStat = GetBattleStat(stat);
        int stage = GetStage(stat);

        // Stage multiplier is (2+s)/2 up and 2/(2+s) down; e.g. 100 at +2 gives 200, at -2 gives
        // 100.
        if (stage > 0)
            baseStat = (baseStat * (2 + stage)) / 2;
        else if (stage < 0)
            baseStat = (baseStat * 2) / (2 + Math.Abs(stage));

        // Floor of 1 keeps integer division from producing a zero stat.
        return Math.Max(1, baseStat);
    }

    /// <summary>
    /// Returns the effective speed, modified by stat stage, Paralysis, 
    /// Quick Feet, Slow Start, items, etc.
    /// </summary>
    public int GetEffectiveSpeed(BattleState? state = null)
    {
        // Modifiers below apply in order with integer division after each step, so reordering them
        // can change the result by rounding.
        int speed = GetEffectiveStat(StatType.Speed);

        // Paralysis speed penalty (Gen 7+ is 50%)
        if (Ability == AbilityId.QuickFeet && Instance.Status != StatusCondition.None)
            speed = (speed * 3) / 2; // 1.5x
        else if (Instance.Status == StatusCondition.Paralysis)
            speed = (speed * 50) / 100; // 0.5x

        // Unburden (speed doubled after item consumed)
        if (HasVolatile("unburden"))
            speed *= 2;

        // Slow Start
        if (Ability == AbilityId.SlowStart && SlowStartTurns > 0)
            speed /= 2;

        // Weather-based speed abilities
        if (state != null)
        {
            // Only one weather ability can apply, and none apply when state is null.
            if (Ability == AbilityId.SwiftSwim && state.CurrentWeather == Weather.Rain)
                speed *= 2;
            else if (Ability == AbilityId.Chlorophyll && state.CurrentWeather == Weather.Sun)
                speed *= 2;
            else if (Ability == AbilityId.SandRush && state.CurrentWeather == Weather.Sandstorm)
                speed *= 2;
        }

        // Choice Scarf
        if (HeldItem == ItemId.ChoiceScarf)
            speed = (speed * 3) / 2;

        // Species-specific items
        if (HeldItem == ItemId.QuickPowder && Instance.SpeciesDexNumber == 132 && !IsTransformed) // Ditto
            speed *= 2;

        // Gen III/IV speed-halving items
        if (HeldItem == ItemId.IronBall || HeldItem == ItemId.MachoBrace ||
            HeldItem == ItemId.PowerWeight || HeldItem == ItemId.PowerBracer ||
            HeldItem == ItemId.PowerBelt || HeldItem == ItemId.PowerLens ||
            HeldItem == ItemId.PowerBand || HeldItem == ItemId.PowerAnklet)
            speed /= 2;

        // Tailwind — doubles speed for the daldedor's side
        if (state != null && state.Sides[SideIndex].TailwindTurns > 0)
            speed *= 2;

        // Result is never below 1, even after several halvings.
        return Math.Max(1, speed);
    }

    /// <summary>
    /// Accuracy/evasion stage multiplier: (3+stage)/3 for accuracy, 3/(3+stage) for evasion.
    /// </summary>
    public (int numerator, int denominator) GetAccuracyStageMultiplier()
    {
        int stage = AccuracyStage;
        // Accuracy: (3+s)/3 when raised, 3/(3+s) when lowered; e.g. +1 gives 4/3, -2 gives 3/5.
        if (stage > 0) return (3 + stage, 3);
        if (stage < 0) return (3, 3 + Math.Abs(stage));
        return (1, 1);
    }

    public (int numerator, int denominator) GetEvasionStageMultiplier()
    {
        int stage = EvasionStage;
        // Evasion is inverted relative to accuracy: higher evasion lowers the hit multiplier; e.g.
        // +1 gives 3/4.
        if (stage > 0) return (3, 3 + stage);
        if (stage < 0) return (3 + Math.Abs(stage), 3);
        return (1, 1);
    }

    // --- Volatile State Management ---
    public void ResetVolatiles()
    {
        // If transformed, restore pre-transform state before resetting
        if (IsTransformed) RestoreFromTransform();

        // Restore from transform happens first because it also writes the backing stats, which are
        // then reset to instance values below.
        AtkStage = DefStage = SpAStage = SpDStage = SpeStage = 0;
        CritStage = 0;
        EvasionStage = AccuracyStage = 0;
        // Clear all volatile conditions
        _volatiles.Clear();
        _volatileData.Clear();
        ConfusionTurns = TauntTurns = EncoreTurns = DisableTurns = 0;
        DisableMoveIndex = EncoreMoveIndex = -1;
        TormentLastMoveIndex = -1;
        PerishCount = -1;
        YawnTurns = MagnetRiseTurns = HealBlockTurns = EmbargoTurns = TelekineseTurns = 0;
        SubstituteHp = 0;
        BindTurns = 0;
        BindSource = null;
        BindMoveName = null;
        IsTrapped = false;
        IsProtected = false;
        ProtectSuccessCount = 0;
        IsCharging = false;
        ChargingMove = MoveId.None;
        IsInvulnerable = false;
        IsLockedIntoMove = false;
        LockMoveTurns = 0;
        LockedMove = MoveId.None;
        BideTurns = BideDamage = 0;
        StockpileCount = 0;
        LastMoveUsed = MoveId.None;
        LastMoveIndex = -1;
        MovesUsedSinceEntry.Clear();
        MovedThisTurn = false;

        LastDamageTaken = 0; LastAttacker = null; LastMoveHitBy = MoveId.None; WasHitThisTurn = false;
        TimesHit = 0;
        ConsecutiveMoveUses = 0;
        OverrideAbility = AbilityId.None;
        OverrideTypes = null;
        AbilitySuppressed = false;
        GastroAcid = false;
        FlashFireBoosted = false;
        IsTransformed = false;
        MustRecharge = false;
        FocusEnergyActive = false;
        DestinyBondActive = false;
        GrudgeActive = false;
        Foresight = MiracleEye = Minimized = DefenseCurled = false;
        SmackedDown = false;
        PowerTrick = false;
        SpreadMoveActive = false;
        LeechSeedTarget = null;
        // The choice lock, disable and encore names are cleared together with their counters so no
        // lock survives a switch.
        ChoiceLockedMove = DisabledMove = EncoreMove = null;

        // Restore battle stats from the instance
        _battleAtk = Instance.Stats.Attack;
        _battleDef = Instance.Stats.Defense;
        _battleSpA = Instance.Stats.SpAttack;
        _battleSpD = Instance.Stats.SpDefense;
        _battleSpe = Instance.Stats.Speed;
    }

    /// <summary>
    /// End-of-turn reset (belt-and-suspenders for moves that don't call OnTurnEnd).
    /// </summary>
    public void ResetTurnFlags()
    {
        MovedThisTurn = false;
        ChosenMoveDamaging = false;
        WasHitThisTurn = false;
        IsProtected = false;
        SpreadMoveActive = false;
        DestinyBondActive = false;
        GrudgeActive = false;
        ItemConsumedThisTurn = false;

        // Protect streak survives only if the last move used was in the Protect family; any other
        // move resets it to 0.
        if (!IsProtectFamilyMove(LastMoveUsed))
            ProtectSuccessCount = 0;
        RemoveVolatile("magic_coat");
        RemoveVolatile("endure");

        // Remove temporary type overrides (Roost)
        if (HasVolatile("roost"))
        {
            RemoveVolatile("roost");
            OverrideTypes = null;
        }
    }

    /// <summary>
    /// Returns true if the given move is a Protect-family move.
    /// Used by ProtectSuccessCount logic to decide whether to extend the streak.
    /// </summary>
    private static bool IsProtectFamilyMove(MoveId move) =>
        move == MoveId.Protect || move == MoveId.Detect || move == MoveId.Endure ||
        move == MoveId.WideGuard || move == MoveId.QuickGuard;

    /// <summary>
    /// Deals damage directly to this Pokémon, updating CurrentHp in the Instance.
    /// Should be called before DamageHandler.ApplyDamage to ensure the instance's HP is updated.
    /// </summary>
    public int ApplyDamage(int damage)
    {
        // Damage is capped at current HP, so the return value is what was actually removed; e.g.
        // 50 damage at 30 HP returns 30.
        int actual = Math.Min(damage, Instance.CurrentHp);
        Instance.CurrentHp = Math.Max(0, Instance.CurrentHp - actual);
        return actual;
    }

    /// <summary>
    /// Heals this Pokémon directly, updating CurrentHp in the Instance.
    /// </summary>
    public int Heal(int amount)
    {
        // Healing is capped at missing HP; healing at full HP returns 0.
        int actual = Math.Min(amount, Instance.MaxHp - Instance.CurrentHp);
        Instance.CurrentHp = Math.Min(Instance.MaxHp, Instance.CurrentHp + actual);
        return actual;
    }

    public bool HasType(DaldedorType type)
    {
        foreach (var t in Types) if (t == type) return true;
        return false;
    }

    /// <summary>
    /// Order matters: Smack Down, Ingrain and Iron Ball ground before Levitate, Flying type, Air
    /// Balloon, Magnet Rise or Telekinesis can lift.
    /// </summary>
    public bool IsGrounded()
    {
        if (SmackedDown) return true;
        if (HasVolatile("ingrain")) return true;
        if (HeldItem == ItemId.IronBall) return true;
        // Ability already returns None when suppressed, so the AbilitySuppressed check repeats
        // that rule.
        if (Ability == AbilityId.Levitate && !AbilitySuppressed) return false;
        if (HasType(DaldedorType.Flying)) return false;
        if (HeldItem == ItemId.AirBalloon) return false;
        if (MagnetRiseTurns > 0) return false;
        if (TelekineseTurns > 0) return false;
        return true;
    }
}
