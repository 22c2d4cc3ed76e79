/*
 * Move scripts for the battle engine, several of which keep state across turns or hits.
 * RandomMoveCopyMove picks a move from teammates and calls back into the processor to run it.
 * MultiHitTeamMove derives both its hit count and each hit's power from the same team filter.
 * BideMove splits its work over OnTryMove, FixedDamage and OnAfterMove, using counters stored on
 * the user. Other scripts read or write per-battler fields such as bind counters, held items,
 * volatiles and stat stages, and report outcomes by appending events to ctx.Events.
 */
namespace MoveScripts;

using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using MoveEffects4;

public class RandomMoveCopyMove : MoveScript 
{
	/// <summary>
	/// Moves that RandomMoveCopyMove never picks, including the copy-style moves themselves and the
	/// charging or semi-invulnerable moves. The static HashSet is shared by every instance and
	/// gives constant-time lookups.
	/// </summary>
	private static readonly System.Collections.Generic.HashSet<MoveId> ExcludedMoves = new System.Collections.Generic.HashSet<MoveId>
	{
		MoveId.Assist,
		MoveId.Metronome,
		MoveId.Copycat,
		MoveId.MirrorMove,
		MoveId.MeFirst,
		MoveId.SleepTalk,
		MoveId.Sketch,
		MoveId.NaturePower,
		MoveId.Struggle,
		MoveId.Chatter,
		MoveId.Transform,
		MoveId.Counter,
		MoveId.MirrorCoat,
		MoveId.Protect,
		MoveId.Detect,
		MoveId.Endure,
		MoveId.DestinyBond,
		MoveId.Snatch,
		MoveId.Feint,
		MoveId.WideGuard,
		MoveId.QuickGuard,
		MoveId.HelpingHand,
		MoveId.FocusPunch,
		MoveId.FollowMe,
		MoveId.Switcheroo,
		MoveId.Trick,
		MoveId.Covet,
		MoveId.Thief,
		MoveId.Fly,
		MoveId.Dig,
		MoveId.Dive,
		MoveId.Bounce,
		MoveId.ShadowForce,
		MoveId.SolarBeam,
		MoveId.RazorWind,
		MoveId.SkyAttack,
		MoveId.SkullBash,
		MoveId.FreezeShock,
		MoveId.IceBurn
	};

	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor attacker = ctx.Attacker;
		BattleSide attackerSide = ctx.State.Sides[attacker.SideIndex];
		List<MoveId> candidates = new List<MoveId>();
		foreach (DaldedorInstance member in attackerSide.Team)
		{
			// The user and fainted teammates contribute nothing, so only other living members are
			// scanned.
			if (member == attacker.Instance || member.CurrentHp <= 0)
			{
				continue;
			}
			foreach (MoveSlot slot in member.Moves)
			{
				// Null or empty slots are skipped, and the list check keeps each move once, so a
				// move known by two teammates is no more likely to be picked than any other.
				if (slot != null && !string.IsNullOrEmpty(slot.MoveId) && !ExcludedMoves.Contains(slot.MoveEnum) && !candidates.Contains(slot.MoveEnum))
				{
					candidates.Add(slot.MoveEnum);
				}
			}
		}
		// With no candidate moves, the whole move is marked failed after its message.
		if (candidates.Count == 0)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = "DEBUG_TEXT"
			});
			ctx.Failed = true;
			return;
		}
		MoveId chosen = candidates[BattleUtils.RandomInt(0, candidates.Count - 1)];
		// DataManager.Instance may be null, and the name then falls back to the enum's own name.
		MoveData moveData = DataManager.Instance?.GetMove((int)chosen);
		string moveName = moveData?.Name ?? chosen.ToString();
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = attacker.SideIndex == 0,
			SlotIndex = attacker.SlotIndex,
			Message = "DEBUG_TEXT" + moveName + "DEBUG_TEXT"
		});
		// Without a processor, only the announcement is produced and the chosen move never runs.
		if (ctx.Processor != null)
		{
			// The chosen move runs as the same attacker against the same targets, with -1 as the
			// second argument. Its events are appended after the announcement so they play in that
			// order.
			List<BattleEvent> events = ctx.Processor.ExecuteMove(ctx.Attacker, -1, ctx.Targets, chosen);
			ctx.Events.AddRange(events);
		}
	}
}
public class RevengeMove : MoveScript 
{
	public override int BasePowerCallback(MoveContext ctx)
	{
		// Checks whether the defender was hit this turn, while AvengeMove checks the attacker.
		// Power 60 becomes 120 when it was hit; otherwise the result is 0.
		if (ctx.Defender.WasHitThisTurn)
		{
			return ctx.Move.Power * 2;
		}
		return 0;
	}
}
public class PlainMoveScript : MoveScript 
{
}
public class CritBoostMove : MoveScript 
{
	public override int ModifyCritRatio(MoveContext ctx)
	{
		return 1;
	}
}
public class AttractMove : MoveScript 
{
	public override bool OnTryHit(MoveContext ctx)
	{
		int attGender = ctx.Attacker.Instance.Gender;
		int defGender = ctx.Defender.Instance.Gender;
		// Same gender rule as OblivionLureMove, but here the Oblivious check is left to OnHit.
		if (attGender == 2 || defGender == 2 || attGender == defGender)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = ctx.Attacker.SideIndex == 0,
				Message = "DEBUG_TEXT"
			});
			return false;
		}
		return true;
	}

	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor target = ctx.Defender;
		// Oblivious is checked inside OnHit, so it blocks only the infatuation, after the hit has
		// already begun.
		if (target.Ability == AbilityId.Oblivious)
		{
			ctx.Events.Add(new AbilityActivateEvent
			{
				IsPlayer = target.SideIndex == 0,
				SlotIndex = target.SlotIndex,
				DaldedorName = target.DisplayName,
				AbilityName = "DEBUG_TEXT"
			});
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = target.SideIndex == 0,
				Message = target.DisplayName + "DEBUG_TEXT"
			});
			return;
		}
		// An existing Attract volatile is not stacked; the move only reports and returns.
		if (target.HasVolatile(VolatileId.Attract))
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = target.SideIndex == 0,
				Message = "DEBUG_TEXT"
			});
			return;
		}
		target.AddVolatile(VolatileId.Attract);
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = target.SideIndex == 0,
			Message = target.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class SureHitMove : MoveScript 
{
	public override int ModifyAccuracy(MoveContext ctx)
	{
		return 0;
	}
}
public class EmptyMoveScript : MoveScript 
{
}
public class RollingCounterMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor user = ctx.Attacker;
		// Speed rises by two stages on every use, independent of the counter below.
		StatStageMove.ApplyStatStageChange(ctx, user, StatType.Speed, 2);
		user.AddVolatile("DEBUG_TEXT");
		object stored = user.GetVolatileData("DEBUG_TEXT");
		// The counter starts at 1 on first use and adds one per use, and any stored value that is
		// not an int restarts it at 1. Example: a stored 2 becomes 3.
		int count = stored is int previous ? previous + 1 : 1;
		user.SetVolatileData("DEBUG_TEXT", count);
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = user.SideIndex == 0,
			SlotIndex = user.SlotIndex,
			Message = user.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class AvengeMove : MoveScript 
{
	public override int BasePowerCallback(MoveContext ctx)
	{
		if (ctx.Attacker.WasHitThisTurn)
		{
			return ctx.Move.Power * 2;
		}
		return 0;
	}
}
public class BatonPassMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor user = ctx.Attacker;
		BattleSide side = ctx.State.Sides[user.SideIndex];
		bool canSwitch = false;
		// Switching needs at least one other living team member, and the loop stops at the first
		// one found.
		for (int i = 0; i < side.Team.Count; i++)
		{
			if (side.Team[i].CurrentHp > 0 && side.Team[i] != user.Instance)
			{
				canSwitch = true;
				break;
			}
		}
		if (!canSwitch)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = user.SideIndex == 0,
				SlotIndex = user.SlotIndex,
				Message = "DEBUG_TEXT"
			});
			ctx.Failed = true;
		}
		else
		{
			// Only a BatonPassEvent is emitted; this method does no switching or stat transfer
			// itself.
			ctx.Events.Add(new BatonPassEvent
			{
				IsPlayer = user.SideIndex == 0,
				SlotIndex = user.SlotIndex,
				DaldedorName = user.DisplayName
			});
		}
	}
}
public class MultiHitTeamMove : MoveScript 
{
	/// <summary>
	/// One hit per living team member that is either the user or has no status, so the user counts
	/// even while statused. Math.Max keeps the count at one or more even when no member qualifies.
	/// </summary>
	public override int GetHitCount(MoveContext ctx)
	{
		BattleSide attackerSide = ctx.State.Sides[ctx.Attacker.SideIndex];
		int validDaldedor = 0;
		foreach (DaldedorInstance member in attackerSide.Team)
		{
			if (member.CurrentHp > 0 && (member == ctx.Attacker.Instance || member.Status == StatusCondition.None))
			{
				validDaldedor++;
			}
		}
		return Math.Max(1, validDaldedor);
	}

	/// <summary>
	/// Walks the team with the inverse of GetHitCount's filter, so CurrentHit 0 selects the first
	/// qualifying member in team order, 1 the second, and so on. The two filters must stay in step
	/// or hits will map to the wrong members.
	/// </summary>
	public override int BasePowerCallback(MoveContext ctx)
	{
		BattleSide attackerSide = ctx.State.Sides[ctx.Attacker.SideIndex];
		int currentHit = ctx.CurrentHit;
		int validIndex = 0;
		foreach (DaldedorInstance member in attackerSide.Team)
		{
			if (member.CurrentHp <= 0 || (member != ctx.Attacker.Instance && member.Status != StatusCondition.None))
			{
				continue;
			}
			if (validIndex == currentHit)
			{
				SpeciesData speciesData = DataManager.Instance?.GetSpecies(member.SpeciesDexNumber);
				// Power is 5 plus a tenth of the member's base Attack, using integer division:
				// base Attack 105 gives 5 + 10 = 15. Missing species data falls back to 50, which
				// gives 10.
				int attack = speciesData?.BaseStats?.Attack ?? 50;
				return 5 + attack / 10;
			}
			validIndex++;
		}
		// Reached when CurrentHit is past the last qualifying member, and returns the same 10 as
		// the fallback Attack of 50.
		return 10;
	}
}
public class BellyDrumMove : MoveScript 
{
	public override bool OnTryMove(MoveContext ctx)
	{
		// Requires strictly more than half of max HP under integer division: with MaxHp 101 the
		// threshold is 50, so 51 HP passes. The move also fails once Attack is already at
		// MaxStatStage.
		if (ctx.Attacker.CurrentHp <= ctx.Attacker.MaxHp / 2 || ctx.Attacker.GetStage(StatType.Attack) >= GameConstants.MaxStatStage)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = ctx.Attacker.SideIndex == 0,
				Message = "DEBUG_TEXT"
			});
			return false;
		}
		return true;
	}

	public override void OnHit(MoveContext ctx)
	{
		int hpCost = ctx.Attacker.MaxHp / 2;
		// Pays the same MaxHp / 2 that OnTryMove compared against, and the event reads NewHp after
		// the damage is applied.
		ctx.Attacker.ApplyDamage(hpCost);
		ctx.Events.Add(new DamageEvent
		{
			IsPlayer = ctx.Attacker.SideIndex == 0,
			SlotIndex = ctx.Attacker.SlotIndex,
			Damage = hpCost,
			NewHp = ctx.Attacker.CurrentHp,
			MaxHp = ctx.Attacker.MaxHp
		});
		// Sets Attack straight to the cap instead of adding stages, and the event reports a
		// constant 12 stages whatever the previous stage was.
		ctx.Attacker.SetStage(StatType.Attack, GameConstants.MaxStatStage);
		ctx.Events.Add(new StatChangeEvent
		{
			IsPlayer = ctx.Attacker.SideIndex == 0,
			SlotIndex = ctx.Attacker.SlotIndex,
			Stat = "DEBUG_TEXT",
			Stages = 12,
			DaldedorName = ctx.Attacker.DisplayName
		});
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = ctx.Attacker.SideIndex == 0,
			Message = ctx.Attacker.DisplayName + "DEBUG_TEXT"
		});
	}
}
public class TrickMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor attacker = ctx.Attacker;
		BattleDaldedor defender = ctx.Defender;
		// Succeeds only when the attacker holds an item and the defender holds none; any other
		// pairing fails the move.
		if (string.IsNullOrEmpty(attacker.HeldItemString) || !string.IsNullOrEmpty(defender.HeldItemString))
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = "DEBUG_TEXT"
			});
			ctx.Failed = true;
			return;
		}
		// The item is saved before the attacker's item is cleared, so the message can still name
		// it.
		string tempItem = attacker.HeldItemString;
		defender.SetBattleItem(tempItem);
		attacker.SetBattleItem(null);
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = attacker.SideIndex == 0,
			SlotIndex = attacker.SlotIndex,
			Message = $"{attacker.DisplayName}DEBUG_TEXT{defender.DisplayName}DEBUG_TEXT{tempItem}DEBUG_TEXT"
		});
	}
}
public class BideMove : MoveScript 
{
	/// <summary>
	/// A three-use cycle driven by BideTurns. The first use sets it to 2 and fails. The second
	/// lowers it to 1, adds LastDamageTaken and fails. The third lowers it to 0, adds damage again
	/// and returns true so the move resolves.
	/// </summary>
	public override bool OnTryMove(MoveContext ctx)
	{
		BattleDaldedor user = ctx.Attacker;
		if (user.BideTurns > 0)
		{
			user.BideTurns--;
			user.BideDamage += user.LastDamageTaken;
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = user.SideIndex == 0,
				SlotIndex = user.SlotIndex,
				Message = user.DisplayName + "DEBUG_TEXT"
			});
			if (user.BideTurns > 0)
			{
				ctx.Failed = true;
				return false;
			}
			return true;
		}
		// Starting a bide resets the stored damage and locks the user into this move until
		// OnAfterMove releases it.
		user.BideTurns = 2;
		user.BideDamage = 0;
		user.IsLockedIntoMove = true;
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = user.SideIndex == 0,
			SlotIndex = user.SlotIndex,
			Message = user.DisplayName + "DEBUG_TEXT"
		});
		ctx.Failed = true;
		return false;
	}

	public override int FixedDamage(MoveContext ctx)
	{
		// Doubles the stored damage, so taking 30 and then 25 gives 110. The floor of 1 means even
		// zero stored damage deals 1.
		int damage = ctx.Attacker.BideDamage * 2;
		return Math.Max(1, damage);
	}

	public override void OnAfterMove(MoveContext ctx)
	{
		BattleDaldedor user = ctx.Attacker;
		// Charging uses set ctx.Failed and leave BideTurns above 0, so cleanup runs only after the
		// releasing use.
		if (user.BideTurns > 0 || ctx.Failed)
		{
			return;
		}
		user.IsLockedIntoMove = false;
		user.BideDamage = 0;
		// A present defender that took no damage gets the first message; a null defender or
		// positive damage gets the second.
		if (ctx.Defender != null && ctx.Damage <= 0)
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = user.SideIndex == 0,
				SlotIndex = user.SlotIndex,
				Message = "DEBUG_TEXT"
			});
		}
		else
		{
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = user.SideIndex == 0,
				SlotIndex = user.SlotIndex,
				Message = user.DisplayName + "DEBUG_TEXT"
			});
		}
	}
}
public class BindingMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		BattleDaldedor defender = ctx.Defender;
		// An existing bind is never refreshed or extended by a second use.
		if (defender.BindTurns > 0)
		{
			return;
		}
		bool gripClaw = ctx.Attacker.HeldItem == ItemId.GripClaw;
		// Grip Claw fixes the duration at 8; otherwise RandomInt(5, 6) supplies it.
		defender.BindTurns = (gripClaw ? 8 : BattleUtils.RandomInt(5, 6));
		// The source, move name and Binding Band flag are recorded on the defender alongside the
		// turn count.
		defender.BindSource = ctx.Attacker;
		defender.BindMoveName = ctx.Move.Name;
		defender.BindHasBindingBand = ctx.Attacker.HeldItem == ItemId.BindingBand;
		ctx.Events.Add(new MessageEvent
		{
			IsPlayer = defender.SideIndex == 0,
			SlotIndex = defender.SlotIndex,
			Message = defender.DisplayName + "DEBUG_TEXT" + ctx.Move.Name + "DEBUG_TEXT"
		});
	}
}
public class EmptyBindMove : MoveScript 
{
}
public class CritRatioBoostMove : MoveScript 
{
	public override int ModifyCritRatio(MoveContext ctx)
	{
		return 1;
	}
}
public class BlizzardMove : MoveScript 
{
	public override int ModifyAccuracy(MoveContext ctx)
	{
		// Weather is read through GetEffectiveWeather. In hail this returns 0, the value
		// PerfectAccuracyMove and SureHitMove always return, and -1 otherwise.
		if (BattleUtils.GetEffectiveWeather(ctx.State) == Weather.Hail)
		{
			return 0;
		}
		return -1;
	}
}
public class EmptyMoveTwo : MoveScript 
{
}
public class StompMove : MoveScript 
{
	public override float DamageModifier(MoveContext ctx)
	{
		// A Minimized defender takes double damage and gets the same 0 accuracy value as Blizzard
		// in hail, and both hooks guard against a null defender.
		if (ctx.Defender != null && ctx.Defender.Minimized)
		{
			return 2f;
		}
		return 1f;
	}

	public override int ModifyAccuracy(MoveContext ctx)
	{
		if (ctx.Defender != null && ctx.Defender.Minimized)
		{
			return 0;
		}
		return -1;
	}
}
public class PlainDamageMove : MoveScript 
{
}
public class EmptyDamageMove : MoveScript 
{
}
public class DoubleHitMove : MoveScript 
{
	public override int GetHitCount(MoveContext ctx)
	{
		// Always two hits, with no random count.
		return 2;
	}
}
