/*
 * Each class below is a plain data holder describing one battle outcome; all inherit IsPlayer and
 * SlotIndex from the abstract base to say which side and slot they concern. There is no behaviour
 * except alias properties that read and write a single backing value, and MoveUsedEvent's id,
 * which is derived from its name on each read. String members default to "" rather than null.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Base class for all battle events. Events are emitted by the battle engine
/// and consumed by the UI/animation layer.
/// </summary>
public abstract class BattleEvent { public bool IsPlayer { get; set; } public int SlotIndex { get; set; } }

/// <summary>
/// Text has no storage of its own and forwards to Message, so setting either one changes what both
/// return.
/// </summary>
public class MessageEvent : BattleEvent { public string Text { get => Message; set => Message = value; } public string Message { get; set; } = ""; }
/// <summary>
/// MoveId is derived from MoveName on every read (the move-data id form the animation tables key
/// on, e.g. "fire_punch") and has no setter; set MoveName to change it.
/// </summary>
public class MoveUsedEvent : BattleEvent { public string UserName { get; set; } = ""; public string MoveName { get; set; } = ""; public string MoveId { get => MoveName.ToLowerInvariant().Replace(' ', '_').Replace('-', '_'); } public MoveId MoveEnum { get; set; } public MoveCategory MoveCategory { get; set; } public DaldedorType MoveType { get; set; } }
/// <summary>
/// NewHp and MaxHp travel with Damage, so the event alone is enough to show the resulting HP;
/// Effectiveness reads 1f unless assigned.
/// </summary>
public class DamageEvent : BattleEvent { public int Damage { get; set; } public int NewHp { get; set; } public int MaxHp { get; set; } public float Effectiveness { get; set; } = 1f; public bool IsCritical { get; set; } }
public class HealEvent : BattleEvent { public int Amount { get; set; } public int NewHp { get; set; } public int MaxHp { get; set; } }
/// <summary>
/// Cured is a separate flag, so the same Status value describes both inflicting and removing a
/// condition.
/// </summary>
public class StatusEvent : BattleEvent { public StatusCondition Status { get; set; } public string DaldedorName { get; set; } = ""; public bool Cured { get; set; } }
/// <summary>
/// Stat is a plain string rather than a StatType; Failed lets the same event report a change that
/// did not apply.
/// </summary>
public class StatChangeEvent : BattleEvent { public string Stat { get; set; } = ""; public int Stages { get; set; } public string DaldedorName { get; set; } = ""; public bool Failed { get; set; } }
public class FaintEvent : BattleEvent { public string DaldedorName { get; set; } = ""; }
/// <summary>
/// NewDaldedor carries the whole instance, not just a name, and may be null.
/// </summary>
public class SwitchEvent : BattleEvent { public string OldDaldedorName { get; set; } = ""; public DaldedorInstance? NewDaldedor { get; set; } }
/// <summary>
/// Started, Ended and Damage are independent flags; nothing here stops more than one from being set
/// on the same event.
/// </summary>
public class WeatherEvent : BattleEvent { public Weather Weather { get; set; } public bool Started { get; set; } public bool Ended { get; set; } public bool Damage { get; set; } }
public class FleeEvent : BattleEvent { public bool Success { get; set; } }
/// <summary>
/// Caught and BallType are aliases for Success and BallId; each pair shares one stored value.
/// </summary>
public class CatchEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public int Shakes { get; set; } public bool Success { get; set; } public string BallId { get; set; } = ""; public bool Caught { get => Success; set => Success = value; } public string BallType { get => BallId; set => BallId = value; } }
/// <summary>
/// LeveledUp is an alias for LevelUp.
/// </summary>
public class ExpGainEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public int Exp { get; set; } public bool LevelUp { get; set; } public bool LeveledUp { get => LevelUp; set => LevelUp = value; } public int OldLevel { get; set; } public int NewLevel { get; set; } }
public class BattleOverEvent : BattleEvent { public BattleResultType Result { get; set; } public string TrainerName { get; set; } = ""; public int Money { get; set; } }
/// <summary>
/// MoveIndex names the move slot whose count is reported in NewPP.
/// </summary>
public class PPDeductEvent : BattleEvent { public int MoveIndex { get; set; } public int NewPP { get; set; } }
/// <summary>
/// AttackerName mirrors DaldedorName; both refer to the same stored string.
/// </summary>
public class MissEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public string AttackerName { get => DaldedorName; set => DaldedorName = value; } }
/// <summary>
/// TargetName mirrors DaldedorName; setting one overwrites the other.
/// </summary>
public class NoEffectEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public string TargetName { get => DaldedorName; set => DaldedorName = value; } public string Reason { get; set; } = ""; }
public class AbilityActivateEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public string AbilityName { get; set; } = ""; }
public class RecoilEvent : BattleEvent { public int Damage { get; set; } public int NewHp { get; set; } public int MaxHp { get; set; } }
public class DrainEvent : BattleEvent { public int Amount { get; set; } public int NewHp { get; set; } public int MaxHp { get; set; } }
/// <summary>
/// This Message belongs to ChargingEvent alone and is not linked to MessageEvent.
/// </summary>
public class ChargingEvent : BattleEvent { public string MoveName { get; set; } = ""; public string Message { get; set; } = ""; public string ChargeEffect { get; set; } = ""; }
/// <summary>
/// PartyIndex starts at -1, so an index that was never assigned can be told apart from slot 0.
/// </summary>
public class ForceSwitchEvent : BattleEvent { public string DaldedorName { get; set; } = ""; public int PartyIndex { get; set; } = -1; }
public class PivotSwitchEvent : BattleEvent { public string DaldedorName { get; set; } = ""; }
public class ShiftSwitchPromptEvent : BattleEvent { public string NextEnemyName { get; set; } = ""; }
public class BatonPassEvent : BattleEvent { public string DaldedorName { get; set; } = ""; }
