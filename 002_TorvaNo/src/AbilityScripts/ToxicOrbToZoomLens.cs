/*
 * Battle held-item behaviours, each an ItemScript subclass that overrides the hooks the engine
 * calls with an ItemContext. Hooks that adjust a number (base power, damage, accuracy) return the
 * new value. The other hooks change the holder and append MessageEvent, StatusEvent or
 * StatChangeEvent entries to ctx.Events. Several items end by calling ConsumeItem. TypeBoostItem
 * and ResistBerryItem keep per-instance settings from their constructors, so one class serves many
 * type-specific items.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
namespace AbilityScripts{public class ToxicOrbItem:ItemScript{public override void OnResidual(ItemContext ctx){BattleDaldedor holder=ctx.Holder;if(holder.Instance.Status!=StatusCondition.None){return;}
// Reached only when the holder has no status, so an existing condition is never overwritten.
if(holder.HasType(DaldedorType.Poison)||holder.HasType(DaldedorType.Steel)) return; // Poison/Steel types can't be badly poisoned
// The status is set before any event is queued, and the message event precedes the status event.
holder.Instance.Status = TorvaNo.Data.StatusCondition.BadPoison;ctx.Events.Add(new MessageEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Message=holder.DisplayName+StringDecryptor.gng()});ctx.Events.Add(new StatusEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Status=TorvaNo.Data.StatusCondition.BadPoison,DaldedorName=holder.DisplayName});}}
/// <summary>
/// Generic type-boosting item (+20% damage for matching type).
/// </summary>
public class TypeBoostItem:ItemScript{private readonly DaldedorType boostType;public TypeBoostItem(DaldedorType type){boostType=type;}
/// <summary>
/// The result is truncated to int. For example, power 90 gives 108, while power 33 gives 39.6,
/// which becomes 39.
/// </summary>
public override int OnBasePower(ItemContext ctx,int power){if(ctx.MoveType==boostType){return(int)(power*1.2f);}return power;}}
/// <summary>
/// Resist berries: halve super-effective hit of matching type, consume.
/// </summary>
public class ResistBerryItem:ItemScript{
/// <summary>
/// When ignoreEffectiveness is true, the berry also triggers on neutral or resisted hits of its
/// type.
/// </summary>
private readonly DaldedorType resistType;private readonly string berryName;private readonly bool ignoreEffectiveness;
public ResistBerryItem(DaldedorType type,string name,bool anyEffectiveness=false){resistType=type;berryName=name;ignoreEffectiveness=anyEffectiveness;}
/// <summary>
/// The blocked check comes first, so a blocked berry neither halves the damage nor reaches
/// ConsumeItem.
/// </summary>
public override int OnModifyDamage(ItemContext ctx,int damage){if(IsBerryBlocked(ctx)){return damage;}
// An effectiveness of 2.0 passes this check, while 1.0 or 0.5 returns the damage unchanged unless
// ignoreEffectiveness is set.
if(ctx.MoveType!=resistType){return damage;}if(!ignoreEffectiveness&&ctx.Effectiveness<=1f){return damage;}
// Integer division rounds down, so 75 damage becomes 37. The berry name is placed inside the
// message text.
ConsumeItem(ctx,ctx.Holder.DisplayName+StringDecryptor.GetString326()+berryName+StringDecryptor.gnh());return damage/2;}}
/// <summary>
/// Weakness Policy: +2 Attack and +2 SpAtk when hit super-effectively, then consumed.
/// </summary>
public class WeaknessPolicyItem:ItemScript{public override void OnAfterDamage(ItemContext ctx){if(ctx.Effectiveness<=1f){return;}BattleDaldedor holder=ctx.Holder;int atkChange=holder.ApplyStatChange(StatType.Attack,2);int spAtkChange=holder.ApplyStatChange(StatType.SpAttack,2);if(atkChange==0&&spAtkChange==0){return;}if(atkChange!=0){ctx.Events.Add(new StatChangeEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Stat=StringDecryptor.gni(),Stages=atkChange,DaldedorName=holder.DisplayName});ctx.Events.Add(new MessageEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Message=BattleUtils.StatChangeMessage(holder.DisplayName,StringDecryptor.gni(),atkChange)});}if(spAtkChange!=0){ctx.Events.Add(new StatChangeEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Stat=StringDecryptor.gnj(),Stages=spAtkChange,DaldedorName=holder.DisplayName});ctx.Events.Add(new MessageEvent(){IsPlayer=holder.SideIndex==0,SlotIndex=holder.SlotIndex,Message=BattleUtils.StatChangeMessage(holder.DisplayName,StringDecryptor.gnj(),spAtkChange)});}ConsumeItem(ctx,null);}}
/// <summary>
/// Overrides no hook, so only the base ItemScript behaviour applies.
/// </summary>
public class NoEffectItem:ItemScript{}
/// <summary>
/// White Herb: restores any stat that was lowered (including evasion/accuracy).
/// </summary>
public class WhiteHerbItem:ItemScript{public override void OnAfterStatChange(ItemContext ctx,StatType stat,int stages){if(stages>=0){return;}BattleDaldedor holder=ctx.Holder;bool restored=false;
// The stat argument is not consulted: any lowered stat triggers a reset of every negative stage to
// zero, while raised stages are left alone. The item is consumed only if at least one stage was
// actually reset.
if(holder.AtkStage<0){holder.AtkStage=0;restored=true;}if(holder.DefStage<0){holder.DefStage=0;restored=true;}if(holder.SpAStage<0){holder.SpAStage=0;restored=true;}if(holder.SpDStage<0){holder.SpDStage=0;restored=true;}if(holder.SpeStage<0){holder.SpeStage=0;restored=true;}if(holder.AccuracyStage<0){holder.AccuracyStage=0;restored=true;}if(holder.EvasionStage<0){holder.EvasionStage=0;restored=true;}if(restored){ConsumeItem(ctx,holder.DisplayName+StringDecryptor.gnk());}}}
/// <summary>
/// Wide Lens: accuracy boost.
/// </summary>
public class WideLensItem:ItemScript{public override int OnModifyAccuracy(ItemContext ctx,int accuracy){return(int)(accuracy*1.1f);}}
/// <summary>
/// Boosts special moves by 10%.
/// </summary>
public class SpecialPowerItem:ItemScript{public override int OnBasePower(ItemContext ctx,int power){if(ctx.MoveCategory==MoveCategory.Special){return(int)(power*1.1f);}return power;}}
/// <summary>
/// A null target, or one that has not moved yet, leaves accuracy unchanged. Otherwise accuracy 90
/// becomes 108.
/// </summary>
public class ZoomLensItem:ItemScript{public override int OnModifyAccuracy(ItemContext ctx,int accuracy){BattleDaldedor target=ctx.Target;if(target!=null&&target.MovedThisTurn){return(int)(accuracy*1.2f);}return accuracy;}}
}
