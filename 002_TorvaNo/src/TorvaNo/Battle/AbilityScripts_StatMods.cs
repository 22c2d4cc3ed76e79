/*
 * Registers one AbilityScript per ability in AbilityScriptRegistry, each keyed by an AbilityId and
 * carrying only the hooks it needs. The modify hooks take the running stat, accuracy or power
 * value plus a context and return it scaled, or unchanged when their condition fails. Slow Start
 * and Unburden keep their state on the battler itself: one hook sets that state and another reads
 * it, so the start, residual and item hooks must run before the scaling changes.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class AbilityScripts_StatMods
{
	/// <summary>
	/// Each entry builds a fresh AbilityScript, and the entries share no state except what lives on
	/// ctx.Daldedor.
	/// </summary>
	public static void Register()
	{
		// ── FIXED MODIFIERS (DELEGATE HOOKS) ──
		AbilityScriptRegistry.Register(AbilityId.HugePower, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => value * 2
		});

		AbilityScriptRegistry.Register(AbilityId.PurePower, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => value * 2
		});

		// Hustle always scales Attack by 1.5. Its accuracy hook lowers accuracy to 80% only for
		// Physical moves, and a null ctx.Move leaves accuracy unchanged.
		AbilityScriptRegistry.Register(AbilityId.Hustle, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => value * 1.5f,
			OnModifyAccuracy = (value, ctx) => ctx.Move != null && ctx.Move.Category == MoveCategory.Physical ? value * 0.8f : value
		});

		// Any status other than None triggers the 1.5 Attack boost. IgnoresBurn is only a flag on
		// the script and nothing in this file acts on it.
		AbilityScriptRegistry.Register(AbilityId.Guts, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => ctx.Daldedor.Instance.Status != StatusCondition.None ? value * 1.5f : value,
			IgnoresBurn = true
		});

		AbilityScriptRegistry.Register(AbilityId.MarvelScale, new AbilityScript
		{
			OnModifyDef = (value, ctx) => ctx.Daldedor.Instance.Status != StatusCondition.None ? value * 1.5f : value
		});

		AbilityScriptRegistry.Register(AbilityId.QuickFeet, new AbilityScript
		{
			OnModifySpe = (value, ctx) => ctx.Daldedor.Instance.Status != StatusCondition.None ? value * 1.5f : value
		});

		AbilityScriptRegistry.Register(AbilityId.TangledFeet, new AbilityScript
		{
			OnModifyAccuracy = (value, ctx) => ctx.Daldedor.IsConfused ? value * 0.5f : value
		});

		// Both hooks halve their value while SlowStartTurns is below 5. OnStart resets it to 0 and
		// each OnResidual adds one, so the halving lasts through five residual passes.
		AbilityScriptRegistry.Register(AbilityId.SlowStart, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => ctx.Daldedor.SlowStartTurns < 5 ? value * 0.5f : value,
			OnModifySpe = (value, ctx) => ctx.Daldedor.SlowStartTurns < 5 ? value * 0.5f : value,
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				// Initialize turn tracking if needed
				ctx.Daldedor.SlowStartTurns = 0;
				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Slow Start" });
				events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} can't get it going!"));
				return events;
			},
			OnResidual = (ctx) =>
			{
				var events = new List<BattleEvent>();
				if (ctx.Daldedor.SlowStartTurns < 5)
				{
					ctx.Daldedor.SlowStartTurns++;
					// This branch is reached only on the increment that lands on 5, so the message
					// is emitted once. Later residual passes fail the outer check and return an
					// empty list.
					if (ctx.Daldedor.SlowStartTurns >= 5)
					{
						events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} finally got its act together!"));
					}
				}
				return events;
			}
		});

		// HasUnburden is set only by OnAfterUseItem and nothing here clears it, so once the hook
		// fires, Speed stays doubled for that battler.
		AbilityScriptRegistry.Register(AbilityId.Unburden, new AbilityScript
		{
			OnModifySpe = (value, ctx) => ctx.Daldedor.HasUnburden ? value * 2 : value,
			OnAfterUseItem = (ctx) =>
			{
				// When item is consumed/used, set unburden flag
				ctx.Daldedor.HasUnburden = true;
				return new List<BattleEvent>();
			}
		});

		AbilityScriptRegistry.Register(AbilityId.Download, new AbilityScript
		{
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				// Without an opponent, Download returns no events and boosts nothing.
				if (ctx.Opponent == null) return events;

				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Download" });

				int oppDef = ctx.Opponent.GetEffectiveDef();
				int oppSpD = ctx.Opponent.GetEffectiveSpD();

				// Compares the opponent's effective stats. Def 90 against SpD 110 raises Attack,
				// while a tie such as 100 against 100 falls to the else branch and raises Sp. Atk.
				if (oppDef < oppSpD)
				{
					ctx.Daldedor.ApplyStatChange("atk", 1);
					events.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, Stat = "atk", Stages = 1 });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Attack rose!"));
				}
				else
				{
					ctx.Daldedor.ApplyStatChange("spa", 1);
					events.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, Stat = "spa", Stages = 1 });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Sp. Atk rose!"));
				}
				return events;
			}
		});

		AbilityScriptRegistry.Register(AbilityId.Rivalry, new AbilityScript
		{
			OnBasePower = (value, ctx) =>
			{
				// Rivalry scales base power rather than a stat. With the same gender, 80 becomes
				// 100; with different genders, 80 becomes 60.
				if (ctx.Opponent == null) return value;
				int selfGender = ctx.Daldedor.Instance.Gender;
				int oppGender = ctx.Opponent.Instance.Gender;

				// Genderless is unaffected
				if (selfGender == 2 || oppGender == 2) return value;

				if (selfGender == oppGender)
				{
					return value * 1.25f; // Buff if same gender
				}
				else
				{
					return value * 0.75f; // Nerf if opposite gender
				}
			}
		});

		// Plus and Minus multiply Sp. Atk by 1.5 and read nothing from ctx.
		AbilityScriptRegistry.Register(AbilityId.Plus, new AbilityScript
		{
			OnModifySpA = (value, ctx) => value * 1.5f
		});

		AbilityScriptRegistry.Register(AbilityId.Minus, new AbilityScript
		{
			OnModifySpA = (value, ctx) => value * 1.5f
		});
	}
}
