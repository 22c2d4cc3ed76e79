/*
 * Move scripts that act through MoveContext hooks. OnHit applies stat-stage changes through
 * StatStageMove.ApplyStatStageChange or rewrites the user's types. OnTryHit can refuse a hit
 * before OnHit effects apply, and OnAfterHit adds a chance-based boost. Each script reports
 * results by appending events to ctx.Events instead of returning them.
 */
namespace MoveEffects;

using TorvaNo.Battle;
using MoveEffects4;

public class SpecialBoostMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpAttack, 1);
		StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpDefense, 1);
	}
}
public class TypeChangeMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor user = ctx.Attacker;
		TorvaNo.Data.DaldedorType newType = TorvaNo.Data.DaldedorType.Normal;
		// Cave takes precedence over water, and when neither flag is set the user becomes Normal.
		if (ctx.State.IsCave)
		{
			newType = TorvaNo.Data.DaldedorType.Rock;
		}
		else if (ctx.State.IsWater)
		{
			newType = TorvaNo.Data.DaldedorType.Water;
		}
		// A one-element array replaces the user's types entirely, so a dual-typed user ends up
		// single-typed.
		user.OverrideTypes = new TorvaNo.Data.DaldedorType[1] { newType };
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = user.SideIndex == 0,
			SlotIndex = user.SlotIndex,
			Message = $"{user.DisplayName}DEBUG_TEXT{newType}DEBUG_TEXT"
		});
	}
}
public class OblivionLureMove : MoveScript 
{
	public override bool OnTryHit(MoveContext ctx)
	{
		int attGender = ctx.Attacker.Instance.Gender;
		int defGender = ctx.Defender.Instance.Gender;
		// Fails when either gender value is 2 or both values are equal, and reports the failure to
		// the caller by returning false.
		if (attGender == 2 || defGender == 2 || attGender == defGender)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = ctx.Attacker.SideIndex == 0,
				SlotIndex = ctx.Attacker.SlotIndex,
				Message = "DEBUG_TEXT" + ctx.Defender.DisplayName + "DEBUG_TEXT"
			});
			return false;
		}
		// An Oblivious defender blocks the move only after the gender check passes, and its
		// ability-activation event comes before its message.
		if (ctx.Defender.Ability == TorvaNo.Data.AbilityId.Oblivious)
		{
			ctx.Events.Add(new AbilityActivateEvent
			{
				IsPlayer = ctx.Defender.SideIndex == 0,
				SlotIndex = ctx.Defender.SlotIndex,
				DaldedorName = ctx.Defender.DisplayName,
				AbilityName = "DEBUG_TEXT"
			});
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = ctx.Defender.SideIndex == 0,
				SlotIndex = ctx.Defender.SlotIndex,
				Message = "DEBUG_TEXT" + ctx.Defender.DisplayName + "DEBUG_TEXT"
			});
			return false;
		}
		return true;
	}

	public override void OnHit(MoveContext ctx)
	{
		// Lowers the defender's Special Attack, not the attacker's, by two stages.
		StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.SpAttack, -2);
	}
}
public class SpecialBoostChanceMove : MoveScript 
{
	public bool ShouldApplyAfterHit()
	{
		return true;
	}

	public override void OnAfterHit(MoveContext ctx)
	{
		// Skipped when the attacker fainted during the hit; otherwise a 70 percent roll grants +1
		// Special Attack.
		if (!ctx.Attacker.IsFainted && BattleUtils.RandomChance(70))
		{
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpAttack, 1);
		}
	}
}
