/*
 * Registers abilities that react to being hit by a move of one type. OnTryHit returns true when
 * the incoming move matches, and OnTryHitBlock builds the events for that hit: a heal, a one-stage
 * stat raise, or a no-effect message when neither applies. The factories CreateHpAbsorb and
 * CreateStatAbsorb produce these hook pairs for several abilities. Flash Fire and Dry Skin are
 * written out separately because they add a flag, damage scaling or weather residuals.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class AbilityScripts_TypeImmunity
{
	public static void Register()
	{
		// ── GROUND-TYPE IMMUNITIES ──
		AbilityScriptRegistry.Register(AbilityId.Levitate, new AbilityScript
		{
			OnTryHit = (ctx, move) =>
			{
				// Levitate matches only Ground moves that are not Status category, so a Ground
				// Status move returns false. Its OnStart emits no events.
				if (move.Type != DaldedorType.Ground) return false;
				if (move.Category == MoveCategory.Status) return false;
				return true;
			},
			OnStart = (ctx) => new List<BattleEvent>(),
			IsBreakable = true
		});

		// Each factory call builds a new AbilityScript whose lambdas capture the type, stat and
		// name passed in.
		AbilityScriptRegistry.Register(AbilityId.VoltAbsorb, CreateHpAbsorb(DaldedorType.Electric, "Volt Absorb"));
		AbilityScriptRegistry.Register(AbilityId.WaterAbsorb, CreateHpAbsorb(DaldedorType.Water, "Water Absorb"));
		AbilityScriptRegistry.Register(AbilityId.LightningRod, CreateStatAbsorb(DaldedorType.Electric, "spa", "Lightning Rod"));
		AbilityScriptRegistry.Register(AbilityId.StormDrain, CreateStatAbsorb(DaldedorType.Water, "spa", "Storm Drain"));

		AbilityScriptRegistry.Register(AbilityId.FlashFire, new AbilityScript
		{
			OnTryHit = (ctx, move) =>
			{
				// FlashFireActive is set inside the check itself, so every call with a Fire move
				// turns the flag on, and nothing in this file turns it off.
				if (move.Type != DaldedorType.Fire) return false;
				// Flash Fire boosts Fire moves when hit
				ctx.Daldedor.FlashFireActive = true;
				return true;
			},
			OnTryHitBlock = (ctx, move) =>
			{
				// The activation event takes its name from Instance.AbilityName rather than from a
				// literal.
				var events = new List<BattleEvent>
				{
					new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = ctx.Daldedor.Instance.AbilityName },
					new MessageEvent($"{ctx.Daldedor.DisplayName}'s Flash Fire raised the power of its Fire-type moves!")
				};
				return events;
			},
			IsBreakable = true
		});

		AbilityScriptRegistry.Register(AbilityId.MotorDrive, CreateStatAbsorb(DaldedorType.Electric, "spe", "Motor Drive"));

		AbilityScriptRegistry.Register(AbilityId.DrySkin, new AbilityScript
		{
			OnTryHit = (ctx, move) =>
			{
				if (move.Type != DaldedorType.Water) return false;
				return true;
			},
			OnTryHitBlock = (ctx, move) =>
			{
				var events = new List<BattleEvent>();
				var defender = ctx.Daldedor;
				events.Add(new AbilityActivateEvent { IsPlayer = defender.IsPlayer, DaldedorName = defender.DisplayName, AbilityName = defender.Instance.AbilityName });
				// At full HP nothing is healed and the hit is reported as having no effect.
				if (defender.Instance.CurrentHp < defender.Instance.MaxHp)
				{
					// Heals a quarter of MaxHp with a floor of 1. MaxHp 200 heals 50, while MaxHp
					// 3 gives 0 and is raised to 1.
					int heal = Math.Max(1, defender.Instance.MaxHp / 4);
					defender.Heal(heal);
					events.Add(new HealEvent { IsPlayer = defender.IsPlayer, NewHp = defender.Instance.CurrentHp, MaxHp = defender.Instance.MaxHp });
					events.Add(new MessageEvent($"{defender.DisplayName} restored HP using its Dry Skin!"));
				}
				else
				{
					events.Add(new MessageEvent($"It doesn't affect {defender.DisplayName}..."));
				}
				return events;
			},
			IsBreakable = true,
			OnModifyDamage = (value, ctx) =>
			{
				// Dry Skin boosts Fire-type moves
				if (ctx.Move != null && ctx.Move.Type == DaldedorType.Fire)
					return value * 1.25f;
				// Non-Fire moves and a null Move pass damage through unchanged, while Fire damage
				// of 80 becomes 100.
				return value;
			},
			OnResidual = (ctx) =>
			{
				var events = new List<BattleEvent>();
				// A fainted battler gets no weather heal or damage.
				if (ctx.Daldedor.IsFainted) return events;

				// Rain heals and Sun hurts by an eighth of MaxHp with a floor of 1 (MaxHp 160
				// gives 20). Any other weather emits nothing.
				if (ctx.State.CurrentWeather == Weather.Rain)
				{
					int heal = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 8);
					ctx.Daldedor.Heal(heal);
					events.Add(new HealEvent { IsPlayer = ctx.Daldedor.IsPlayer, NewHp = ctx.Daldedor.Instance.CurrentHp, MaxHp = ctx.Daldedor.Instance.MaxHp });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Dry Skin restored some HP!"));
				}
				else if (ctx.State.CurrentWeather == Weather.Sun)
				{
					int dmg = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 8);
					ctx.Daldedor.TakeDamage(dmg);
					events.Add(new DamageEvent { IsPlayer = ctx.Daldedor.IsPlayer, NewHp = ctx.Daldedor.Instance.CurrentHp, MaxHp = ctx.Daldedor.Instance.MaxHp });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} was hurt by its Dry Skin!"));
				}
				return events;
			}
		});

		AbilityScriptRegistry.Register(AbilityId.SapSipper, CreateStatAbsorb(DaldedorType.Grass, "atk", "Sap Sipper"));
	}

	/// <summary>
	/// The stat key goes straight to ApplyStatChange and into StatChangeEvent, so it must be a key
	/// both accept, such as "atk", "spa" or "spe".
	/// </summary>
	private static AbilityScript CreateStatAbsorb(DaldedorType immuneType, string stat, string abilityName)
	{
		return new AbilityScript
		{
			OnTryHit = (ctx, move) =>
			{
				if (move.Type != immuneType) return false;
				return true;
			},
			OnTryHitBlock = (ctx, move) =>
			{
				var events = new List<BattleEvent>();
				var def = ctx.Daldedor;
				// The returned stage count becomes the event's Stages. When it is 0, the hit is
				// reported as having no effect instead of as a raise.
				int boosted = def.ApplyStatChange(stat, 1);
				events.Add(new AbilityActivateEvent { IsPlayer = def.IsPlayer, DaldedorName = def.DisplayName, AbilityName = def.Instance.AbilityName });
				if (boosted != 0)
				{
					string sName = BattleUtils.StatDisplayName(stat);
					events.Add(new StatChangeEvent { IsPlayer = def.IsPlayer, Stat = stat, Stages = boosted, DaldedorName = def.DisplayName });
				}
				else
				{
					events.Add(new MessageEvent($"It doesn't affect {def.DisplayName}..."));
				}
				return events;
			},
			IsBreakable = true
		};
	}

	/// <summary>
	/// Has the same shape as CreateStatAbsorb but heals a quarter of MaxHp (at least 1) instead of
	/// raising a stat, and uses abilityName in the heal message.
	/// </summary>
	private static AbilityScript CreateHpAbsorb(DaldedorType immuneType, string abilityName)
	{
		return new AbilityScript
		{
			OnTryHit = (ctx, move) =>
			{
				if (move.Type != immuneType) return false;
				return true;
			},
			OnTryHitBlock = (ctx, move) =>
			{
				var events = new List<BattleEvent>();
				var def = ctx.Daldedor;
				events.Add(new AbilityActivateEvent { IsPlayer = def.IsPlayer, DaldedorName = def.DisplayName, AbilityName = def.Instance.AbilityName });
				if (def.Instance.CurrentHp < def.Instance.MaxHp)
				{
					int heal = Math.Max(1, def.Instance.MaxHp / 4);
					def.Heal(heal);
					events.Add(new HealEvent { IsPlayer = def.IsPlayer, NewHp = def.Instance.CurrentHp, MaxHp = def.Instance.MaxHp });
					events.Add(new MessageEvent($"{def.DisplayName} restored HP using its {abilityName}!"));
				}
				else
				{
					events.Add(new MessageEvent($"It doesn't affect {def.DisplayName}..."));
				}
				return events;
			},
			IsBreakable = true
		};
	}
}
