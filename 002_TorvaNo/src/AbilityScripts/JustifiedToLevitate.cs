/*
 * More ability scripts on AbilityScript hooks. They raise Attack when hit by Dark moves, block
 * opposing accuracy drops, refuse status in sun unless another active battler suppresses weather,
 * and make the holder immune to Ground moves unless gravity is active. Each one that intervenes
 * adds an AbilityActivateEvent and a follow-up event to a.Events.
 */
using TorvaNo.Data;
using TorvaNo.Battle;
using Localization;
namespace AbilityScripts;

public class DarkHitAttackBoost:AbilityScript{public override void OnDamagingHit(AbilityContext a){var p=a.Daldedor;
// Fires only for Dark-type hits on a holder that has not fainted. The events appear only if the
// Attack stage actually changed.
if(p.IsFainted)return;if(a.MoveType!=DaldedorType.Dark)return;int c=p.ApplyStatChange(StatType.Attack,1);
if(c!=0){a.Events.Add(new AbilityActivateEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,AbilityName=StringDecryptor.GetString698()});
a.Events.Add(new StatChangeEvent{IsPlayer=p.SideIndex==0,SlotIndex=p.SlotIndex,DaldedorName=p.DisplayName,Stat=StringDecryptor.GetString409(),Stages=c});}}}

public class AccuracyDropGuard:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Only accuracy drops (st below 0) are checked. Drops with a null source, or from the holder's own
/// side, return true and are allowed.
/// </summary>
public override bool OnTryStatChange(AbilityContext a,StatType s,int st,BattleDaldedor src){if(s!=StatType.Accuracy||st>=0)return true;
if(src==null||src.SideIndex==a.Daldedor.SideIndex)return true;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString699()});
a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString700()});
return false;}}

public class PassiveAbilityOne:AbilityScript{}

public class SunStatusBlocker:AbilityScript{public bool IsEnabled=>true;
/// <summary>
/// Clearing to None is always allowed. Any other status is refused only while the effective weather
/// is Sun.
/// </summary>
public override bool OnSetStatus(AbilityContext a,StatusCondition stat){if(stat==StatusCondition.None)return true;
if(GetWx(a)!=Weather.Sun)return true;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString701()});
a.Events.Add(new MessageEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,Message=a.Daldedor.DisplayName+StringDecryptor.GetString702()});
return false;}
/// <summary>
/// Returns None whenever any active, unfainted battler on either side has CloudNine or AirLock.
/// This cancels the sun check even when the sun is up.
/// </summary>
private static Weather GetWx(AbilityContext a){var w=a.State.CurrentWeather;if(w==Weather.None)return w;
foreach(var s in a.State.Sides)foreach(var p in s.ActiveSlots)if(p!=null&&!p.IsFainted&&(p.Ability==AbilityId.CloudNine||p.Ability==AbilityId.AirLock))return Weather.None;return w;}}

public class GroundImmunity:AbilityScript{public bool IsEnabled=>true;
public override bool OnTypeImmunity(AbilityContext a,DaldedorType t){if(t!=DaldedorType.Ground)return false;
// While GravityTurns is above 0, the immunity is switched off and false is returned without
// events. The null check lets a missing State fall through to the immunity.
if(a.State!=null&&a.State.GravityTurns>0)return false;
a.Events.Add(new AbilityActivateEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,AbilityName=StringDecryptor.GetString703()});
a.Events.Add(new NoEffectEvent{IsPlayer=a.Daldedor.SideIndex==0,SlotIndex=a.Daldedor.SlotIndex,DaldedorName=a.Daldedor.DisplayName,Reason=StringDecryptor.GetString320()});return true;}}
