/*
 * Ability behaviours built on AbilityScript: most classes override one or more hooks that take an
 * AbilityContext, and the classes named PassiveAbility* and PassiveAbilityTwo override none. A
 * hook reads the holder from a.Daldedor and, where it needs them, the battle state, the move, the
 * attacker or the target. It changes stats, status, volatiles, items or abilities, then appends
 * events to a.Events: usually an AbilityActivateEvent followed by a stat, status or message event.
 * Bool hooks return their verdict, and int hooks return the adjusted value. LowHpTypeBoost is the
 * only class configured through its constructor.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Battle;
using Localization;
namespace AbilityHandlers;

public class PassiveAbilityTwo:AbilityScript{public bool IsEnabled=>true;}

public class ElectricImmunitySpAttackBoost:AbilityScript{public bool IsEnabled=>true;

/// <summary>
/// Any type other than Electric returns false and emits no events. For Electric, the SpAttack raise
/// is attempted, and true is returned even when the stage is already capped; Failed marks the case
/// where the returned change count is 0.
/// </summary>
public override bool OnTypeImmunity(AbilityContext a,DaldedorType t){if(t!=DaldedorType.Electric)return false;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString704()});
int c=a.Daldedor.ApplyStatChange(StatType.SpAttack,1);
a.Events.Add(new StatChangeEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,Stat=StringDecryptor.GetString410(),Stages=c,Failed=c==0});
return true;}}

public class ParalysisCure:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Clears an existing paralysis when the ability starts, so a holder that enters already paralysed
/// is cured.
/// </summary>
public override void OnStart(AbilityContext a){if(a.Daldedor.Instance.Status==StatusCondition.Paralysis)
{a.Daldedor.Instance.Status=StatusCondition.None;a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString705()});
a.Events.Add(new StatusEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Status=StatusCondition.Paralysis,Cured=true,DaldedorName=a.Daldedor.DisplayName});}}
/// <summary>
/// Only paralysis is refused, with false plus an announcement. Every other status returns true with
/// no events.
/// </summary>
public override bool OnSetStatus(AbilityContext a,StatusCondition s)
{if(s==StatusCondition.Paralysis){a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString705()});
a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString706()});return false;}return true;}}

public class PassiveAbilityThree:AbilityScript{}

public class PassiveAbilityFour:AbilityScript{public bool IsEnabled=>true;}

public class PassiveAbilityFive:AbilityScript{}

public class FreezeCure:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Same pattern as ParalysisCure, applied to Freeze: the holder is thawed on start, and any later
/// attempt to freeze it is refused.
/// </summary>
public override void OnStart(AbilityContext a){if(a.Daldedor.Instance.Status==StatusCondition.Freeze)
{a.Daldedor.Instance.Status=StatusCondition.None;a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString707()});
a.Events.Add(new StatusEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Status=StatusCondition.Freeze,Cured=true,DaldedorName=a.Daldedor.DisplayName});}}
public override bool OnSetStatus(AbilityContext a,StatusCondition s)
{if(s==StatusCondition.Freeze){a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString707()});
a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString708()});return false;}return true;}}

public class SteelTrapImmunity:AbilityScript{public override bool OnTrapCheck(AbilityContext a,BattleDaldedor t)
{return t.HasType(DaldedorType.Steel);}}

/// <summary>
/// Any non-None status gives 1.5x defence, rounded down by integer division. For example, 101
/// becomes 303/2 = 151.
/// </summary>
public class StatusDefenseBoost:AbilityScript{public override int OnModifyDef(AbilityContext a,int d)
{if(a.Daldedor.Instance.Status!=StatusCondition.None)return d*3/2;return d;}}

/// <summary>
/// Scans only the holder's own side for active allies, skipping null slots, fainted allies and the
/// holder itself. The first ally whose Ability is Plus or Minus gives 1.5x (100 becomes 150). The
/// holder's own ability is not checked.
/// </summary>
public class PlusMinusSpAttackBoost:AbilityScript{public override int OnSourceModifySpA(AbilityContext a,int s)
{var atk=a.Daldedor;
foreach(var ally in a.State.Sides[atk.SideIndex].ActiveSlots)
if(ally!=null&&!ally.IsFainted&&ally!=atk)
{if(ally.Ability==AbilityId.Plus||ally.Ability==AbilityId.Minus)
return s*3/2;}return s;}}

public class AnnounceOnStart:AbilityScript{public bool IsEnabled=>false;
public override void OnStart(AbilityContext a)
{a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString709()});
a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString710()});}}

/// <summary>
/// Stages are read against GameConstants.MaxStatStage in both directions. Accuracy and evasion are
/// not part of the pool.
/// </summary>
public class RandomStatShift:AbilityScript{static readonly StatType[]Stats={StatType.Attack,StatType.Defense,StatType.SpAttack,StatType.SpDefense,StatType.Speed};

/// <summary>
/// Each residual turn, one stat is raised by 2 and a different one is lowered by 1, picked at
/// random from all valid ordered pairs. With every stage at 0, up and dn both hold 5 stats, which
/// gives 5*4 = 20 pairs.
/// </summary>
public override void OnResidual(AbilityContext a)
{var atk=a.Daldedor;if(atk.IsFainted)return;
var up=new List<StatType>();var dn=new List<StatType>();
foreach(var s in Stats){if(atk.GetStage(s)<GameConstants.MaxStatStage)up.Add(s);if(atk.GetStage(s)>-GameConstants.MaxStatStage)dn.Add(s);}
var pairs=new List<(StatType,StatType)>();
if(up.Count>0&&dn.Count>0)
foreach(var u in up)foreach(var d in dn)if(u!=d)pairs.Add((u,d));
// When every stat is at the maximum, Attack is used as a placeholder raise target. The raise is
// then skipped further down because up is empty. The next line mirrors this for the case where
// every stat is at the minimum.
if(pairs.Count==0&&up.Count==0&&dn.Count>0)foreach(var d in dn)pairs.Add((StatType.Attack,d));
if(pairs.Count==0&&dn.Count==0&&up.Count>0)foreach(var u in up)pairs.Add((u,StatType.Attack));
if(pairs.Count==0)return;
var (w,l)=pairs[BattleUtils.RandomInt(0,pairs.Count-1)];
a.Events.Add(new AbilityActivateEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,DaldedorName=atk.DisplayName,AbilityName=StringDecryptor.GetString711()});
// The raise and the drop are each guarded by their own list. A change event is emitted only when
// ApplyStatChange reports a non-zero change, so the stat name comes from the enum's ToString.
if(up.Count>0){int uc=atk.ApplyStatChange(w,2);if(uc!=0)a.Events.Add(new StatChangeEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,DaldedorName=atk.DisplayName,Stat=w.ToString(),Stages=uc});}
if(dn.Count>0){int dc2=atk.ApplyStatChange(l,-1);if(dc2!=0)a.Events.Add(new StatChangeEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,DaldedorName=atk.DisplayName,Stat=l.ToString(),Stages=dc2});}}}

public class ElectricImmunitySpeedBoost:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Same shape as ElectricImmunitySpAttackBoost, but the absorbed Electric move raises Speed by 1.
/// </summary>
public override bool OnTypeImmunity(AbilityContext a,DaldedorType t){if(t!=DaldedorType.Electric)return false;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString712()});
int c=a.Daldedor.ApplyStatChange(StatType.Speed,1);
a.Events.Add(new StatChangeEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,Stat=StringDecryptor.GetString713(),Stages=c,Failed=c==0});return true;}}

/// <summary>
/// Runs after the holder deals a hit. It does nothing unless the holder is still standing and
/// a.Target exists and has fainted. Both events are emitted only if the Attack stage actually rose.
/// </summary>
public class KnockoutAttackBoost:AbilityScript{public override void OnDealingHit(AbilityContext a)
{var atk=a.Daldedor;if(atk.IsFainted)return;if(a.Target==null||!a.Target.IsFainted)return;
int c=atk.ApplyStatChange(StatType.Attack,1);
if(c!=0){a.Events.Add(new AbilityActivateEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,DaldedorName=atk.DisplayName,AbilityName=StringDecryptor.GetString714()});
a.Events.Add(new StatChangeEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,DaldedorName=atk.DisplayName,Stat=StringDecryptor.GetString409(),Stages=c});}}}

public class FullHpDamageHalver:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// At full HP or above, incoming damage is halved by integer division, so 25 becomes 12.
/// </summary>
public override int OnModifyDamage(AbilityContext a,int d){if(a.Daldedor.CurrentHp>=a.Daldedor.MaxHp)return d/2;return d;}}

public class PassiveAbilitySix:AbilityScript{public bool IsEnabled=>false;}

/// <summary>
/// On a contact move, the attacker's ability is overwritten through OverrideAbility. Attackers
/// whose ability is already Mummy or Multitype are skipped. The activation event is tagged with the
/// holder, and the message with the attacker.
/// </summary>
public class MummyContact:AbilityScript{public override void OnAfterDamage(AbilityContext a)
{if(a.Move==null||!a.Move.Contact)return;
var atk=a.Attacker;if(atk==null||atk.IsFainted)return;
if(atk.Ability==AbilityId.Mummy||atk.Ability==AbilityId.Multitype)return;
atk.OverrideAbility=AbilityId.Mummy;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString715()});
a.Events.Add(new MessageEvent{IsPlayer=atk.SideIndex==0,SlotIndex=atk.SlotIndex,Message=atk.DisplayName+StringDecryptor.GetString716()});}}

/// <summary>
/// Clears any non-None status when the holder switches out. This shows only a message and no
/// AbilityActivateEvent.
/// </summary>
public class SwitchOutStatusCure:AbilityScript{public override void OnSwitchOut(AbilityContext a)
{if(a.Daldedor.Instance.Status!=StatusCondition.None)
{a.Daldedor.Instance.Status=StatusCondition.None;a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString717()});}}}

public class PassiveAbilitySeven:AbilityScript{}

public class NormalTypeBasePowerBoost:AbilityScript{public DaldedorType? OnModifyMoveType(AbilityContext a)
{return DaldedorType.Normal;}

/// <summary>
/// Multiplies base power by 1.2 with integer truncation: 80 becomes 96 and 75 becomes 90.
/// </summary>
public override int OnBasePower(AbilityContext a,int b){return b*12/10;}}

public class ClearVolatileOnStart:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Removes one named volatile on start, and announces it only if that volatile was present.
/// </summary>
public override void OnStart(AbilityContext a)
{var p=a.Daldedor;
if(p.HasVolatile(StringDecryptor.GetString293()))
{p.RemoveVolatile(StringDecryptor.GetString293());
a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=StringDecryptor.GetString291()});
a.Events.Add(new MessageEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,Message=p.DisplayName+StringDecryptor.GetString718()});}}}

public class FlagMoveImmunity:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// The null-conditional lets moves with no Flags pass. When the move carries the flag, false is
/// returned along with a NoEffectEvent, and true is returned otherwise.
/// </summary>
public override bool OnTryHit(AbilityContext a)
{if(a.Move?.Flags!=null&&a.Move.Flags.Contains(StringDecryptor.GetString719()))
{a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString720()});
a.Events.Add(new NoEffectEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,Reason=StringDecryptor.GetString721()});return false;}
return true;}}

public class ConfusionCure:AbilityScript{public bool IsEnabled=>true;
public override void OnStart(AbilityContext a)
{var p=a.Daldedor;
// Both the turn counter and the confusion volatile are cleared, so the two stay consistent.
if(p.ConfusionTurns>0)
{p.ConfusionTurns=0;p.RemoveVolatile(StringDecryptor.GetString312());
a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=StringDecryptor.GetString722()});
a.Events.Add(new MessageEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,Message=p.DisplayName+StringDecryptor.GetString723()});}}}

public class ContactItemSwap:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// On a contact hit, an empty-handed holder takes the attacker's item. Nothing happens if either
/// side has fainted, if the holder already holds something, or if the attacker holds nothing.
/// </summary>
public override void OnAfterDamage(AbilityContext a)
{var p=a.Daldedor;var atk=a.Attacker;
if(p.IsFainted||atk==null||atk.IsFainted)return;
if(a.Move==null||!a.Move.Contact)return;
if(p.HeldItem!=default)return;
if(atk.HeldItem==default)return;
// The item string is read before the attacker's item is cleared, because SetBattleItem(null) would
// otherwise lose it.
var stolen=atk.HeldItemString;
p.SetBattleItem(stolen);
atk.SetBattleItem(null);
a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=StringDecryptor.GetString724()});
a.Events.Add(new MessageEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,Message=p.DisplayName+StringDecryptor.GetString512()+atk.DisplayName+StringDecryptor.GetString725()});}}

/// <summary>
/// At the end of the turn, an itemless holder picks up an item that another active, unfainted
/// battler on either side consumed this turn.
/// </summary>
public class ConsumedItemSteal:AbilityScript{public override void OnResidual(AbilityContext a)
{var p=a.Daldedor;if(p.IsFainted)return;
if(p.HeldItem!=default)return;
var pool=new List<BattleDaldedor>();
foreach(var side in a.State.Sides)foreach(var o in side.ActiveSlots)
if(o!=null&&!o.IsFainted&&o!=p&&o.ItemConsumedThisTurn&&!string.IsNullOrEmpty(o.LastConsumedItem))pool.Add(o);
if(pool.Count==0)return;
// One donor is chosen at random from the pool. Its LastConsumedItem is then nulled so the same
// item cannot be picked up twice.
var dg=pool[BattleUtils.RandomInt(0,pool.Count-1)];
var item=dg.LastConsumedItem;
p.SetBattleItem(item);dg.LastConsumedItem=null;
// Falls back to the raw item id when DataManager.Instance or the item lookup is null.
string d=DataManager.Instance?.GetItem(item)?.Name??item;
a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=StringDecryptor.GetString726()});
a.Events.Add(new MessageEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,Message=p.DisplayName+StringDecryptor.GetString727()+d+StringDecryptor.GetString290()});}}

/// <summary>
/// One class serves several abilities: the boosted type and the announced name come from the
/// constructor.
/// </summary>
public class LowHpTypeBoost:AbilityScript{private readonly DaldedorType boostedType;private readonly string abilityName;
public LowHpTypeBoost(DaldedorType t,string n){boostedType=t;abilityName=n;}

public override int OnBasePower(AbilityContext a,int b)
{var p=a.Daldedor;if(p.CurrentHp*3>p.MaxHp)return b;
if(a.MoveType!=boostedType)return b;
a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=abilityName});
// 1.5x with truncation, so 60 becomes 90. The activation event is emitted on every boosted call.
return b*3/2;}}

/// <summary>
/// Same ally scan and 1.5x rule as PlusMinusSpAttackBoost.
/// </summary>
public class PlusMinusSpAttackBoostAlt:AbilityScript{
public override int OnSourceModifySpA(AbilityContext a,int s)
{
var fg=a.Daldedor;var si=fg.SideIndex;
foreach(var ally in a.State.Sides[si].ActiveSlots)
if(ally!=null&&!ally.IsFainted&&ally!=fg)
{if(ally.Ability==AbilityId.Plus||ally.Ability==AbilityId.Minus)
return s*3/2;}return s;}}
