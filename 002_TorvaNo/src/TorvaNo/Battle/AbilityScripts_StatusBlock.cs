/*
 * Registers abilities whose OnSetStatus or OnTryAddVolatile predicates return true for specific
 * major statuses or volatile ids, and every one is marked IsBreakable. Own Tempo and Oblivious
 * also carry an OnUpdate hook that removes the matching condition if it is already present; it
 * returns activation and message events only when something was cleared. Leaf Guard matches every
 * status except None, but only while State is non-null and the weather is Sun.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class AbilityScripts_StatusBlock
{
	public static void Register()
	{
		// ── STATUS-BLOCKING (delegate hooks) ──
		AbilityScriptRegistry.Register(AbilityId.Insomnia, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Sleep,
			IsBreakable = true
		});

		AbilityScriptRegistry.Register(AbilityId.VitalSpirit, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Sleep,
			IsBreakable = true
		});

		// Predicates compare exact enum values, which is why Poison and BadPoison are both listed;
		// each form must be named to match.
		AbilityScriptRegistry.Register(AbilityId.Immunity, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Poison || status == StatusCondition.BadPoison,
			IsBreakable = true
		});

		AbilityScriptRegistry.Register(AbilityId.Limber, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Paralysis,
			IsBreakable = true
		});

		AbilityScriptRegistry.Register(AbilityId.WaterVeil, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Burn,
			IsBreakable = true
		});

		AbilityScriptRegistry.Register(AbilityId.MagmaArmor, new AbilityScript
		{
			OnSetStatus = (ctx, status) => status == StatusCondition.Freeze,
			IsBreakable = true
		});

		// ── VOLATILE-BLOCKING ──
		AbilityScriptRegistry.Register(AbilityId.OwnTempo, new AbilityScript
		{
			OnTryAddVolatile = (ctx, volatileId) => volatileId == "confusion",
			OnUpdate = (ctx) =>
			{
				var events = new System.Collections.Generic.List<BattleEvent>();
				// Clearing both IsConfused and ConfusionTurns keeps a stale turn count from
				// lingering. When there is no confusion, the list comes back empty.
				if (ctx.Daldedor.IsConfused)
				{
					ctx.Daldedor.IsConfused = false;
					ctx.Daldedor.ConfusionTurns = 0;
					events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Own Tempo" });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} snapped out of confusion!"));
				}
				return events;
			},
			IsBreakable = true
		});

		// Volatile ids are plain string compares, so they must equal the ids used wherever
		// "attract" and "taunt" are added.
		AbilityScriptRegistry.Register(AbilityId.Oblivious, new AbilityScript
		{
			OnTryAddVolatile = (ctx, volatileId) => volatileId == "attract" || volatileId == "taunt",
			OnUpdate = (ctx) =>
			{
				var events = new System.Collections.Generic.List<BattleEvent>();
				// The two checks are independent, so when attract and taunt are both present, one
				// update emits two Oblivious activation events.
				if (ctx.Daldedor.HasVolatile("attract"))
				{
					events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Oblivious" });
					ctx.Daldedor.RemoveVolatile("attract");
				}
				if (ctx.Daldedor.HasVolatile("taunt"))
				{
					events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Oblivious" });
					ctx.Daldedor.RemoveVolatile("taunt");
				}
				return events;
			},
			OnImmunity = (ctx, effectType) =>
			{
				// OnImmunity returns false only for the "attract" effect type and true for every
				// other string.
				if (effectType == "attract")
				{
					return false;
				}
				return true;
			},
			IsBreakable = true
		});

		// ── DROUGHT / WEATHER STATUS BLOCK ──
		AbilityScriptRegistry.Register(AbilityId.LeafGuard, new AbilityScript
		{
			OnSetStatus = (ctx, status) => ctx.State?.CurrentWeather == Weather.Sun && status != StatusCondition.None,
			IsBreakable = true
		});
	}
}
