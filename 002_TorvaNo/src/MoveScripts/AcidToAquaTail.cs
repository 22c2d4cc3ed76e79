/*
 * Move scripts that each override one or two MoveScript hooks: base-power callbacks, accuracy and
 * crit-ratio modifiers, OnHit effects and OnAfterHit secondary effects. Stat changes go through
 * StatStageMove.ApplyStatStageChange, except in SpDefenseDropMove, which calls ApplyStatChange
 * itself and builds its own StatChangeEvent. Several classes declare no members and behave exactly
 * like MoveScript.
 */
namespace MoveScripts;

using System.Collections.Generic;
using TorvaNo.Battle;
using MoveEffects4;

public class NoEffectMove : MoveScript 
{
}
public class SpDefenseDropMove : MoveScript 
{
	public bool ShouldApplyAfterHit()
	{
		return true;
	}

	public override void OnAfterHit(MoveContext ctx)
	{
		BattleDaldedor target = ctx.Defender;
		// A defender knocked out by the hit gets no stat drop and no event.
		if (target.IsFainted)
		{
			return;
		}
		// The returned value is the change actually applied, and 0 means the stage could not move,
		// which the event reports as Failed.
		int rise = target.ApplyStatChange(StatType.SpDefense, -2);
		ctx.Events.Add(new StatChangeEvent
		{
			IsPlayer = target.SideIndex == 0,
			SlotIndex = target.SlotIndex,
			Stat = "DEBUG_TEXT",
			Stages = -2,
			Failed = (rise == 0),
			DaldedorName = target.DisplayName
		});
	}
}
public class AcrobaticsMove : MoveScript 
{
	public override int BasePowerCallback(MoveContext ctx)
	{
		// Any non-empty held item string cancels the doubling; with no item, Power 55 is returned
		// as 110.
		if (!string.IsNullOrEmpty(ctx.Attacker.HeldItemString))
		{
			return 0;
		}
		return ctx.Move.Power * 2;
	}
}
public class AcupressureMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor target = ctx.Defender;
		List<StatType> allowed = new List<StatType>();
		// Only stats below MaxStatStage become candidates, so a stat already at the cap is never
		// picked.
		StatType[] buffable = { StatType.Attack, StatType.Defense, StatType.SpAttack, StatType.SpDefense, StatType.Speed, StatType.Accuracy, StatType.Evasion };
		foreach (StatType stat in buffable)
		{
			if (target.GetStage(stat) < TorvaNo.Data.GameConstants.MaxStatStage)
			{
				allowed.Add(stat);
			}
		}
		// When every listed stat is capped, only a message is emitted and no stage changes.
		if (allowed.Count == 0)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = target.SideIndex == 0,
				Message = "DEBUG_TEXT"
			});
		}
		else
		{
			// The upper bound passed is Count - 1, the last valid index, and the chosen stat rises
			// by two stages on the defender.
			StatType chosen = allowed[BattleUtils.RandomInt(0, allowed.Count - 1)];
			StatStageMove.ApplyStatStageChange(ctx, target, chosen, 2);
		}
	}
}
public class PerfectAccuracyMove : MoveScript 
{
	public override int ModifyAccuracy(MoveContext ctx)
	{
		return 0;
	}
}
public class FocusEnergyMove : MoveScript 
{
	public override int ModifyCritRatio(MoveContext ctx)
	{
		return 1;
	}
}
public class DefenderNameMessageMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = ctx.Defender.SideIndex == 0,
			SlotIndex = ctx.Defender.SlotIndex,
			Message = ctx.Defender.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class SuperLuckMove : MoveScript 
{
	public override int ModifyCritRatio(MoveContext ctx)
	{
		return 1;
	}
}
public class PlainMove : MoveScript 
{
}
public class AttackerNameMessageMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = ctx.Attacker.SideIndex == 0,
			SlotIndex = ctx.Attacker.SlotIndex,
			Message = ctx.Attacker.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class AllStatRaiseChanceMove : MoveScript 
{
	public bool ShouldApplyAfterHit()
	{
		return true;
	}

	public override void OnAfterHit(MoveContext ctx)
	{
		// A fainted attacker gets nothing, and this is checked before the roll so no random number
		// is drawn.
		if (ctx.Attacker.IsFainted)
		{
			return;
		}
		// One 10 percent roll covers all five stats, so they rise together or not at all.
		if (BattleUtils.RandomChance(10))
		{
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpAttack, 1);
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpDefense, 1);
			StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Speed, 1);
		}
	}
}
public class EmptyEffectMove : MoveScript 
{
}
public class VolatileStartMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor poke = ctx.Attacker;
		// The volatile is added at most once; a repeat use only emits a message and leaves state
		// unchanged.
		if (poke.HasVolatile("DEBUG_TEXT"))
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = poke.SideIndex == 0,
				SlotIndex = poke.SlotIndex,
				Message = "DEBUG_TEXT"
			});
			return;
		}
		poke.AddVolatile("DEBUG_TEXT");
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = poke.SideIndex == 0,
			SlotIndex = poke.SlotIndex,
			Message = poke.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class UnusedEffectMove : MoveScript 
{
}
