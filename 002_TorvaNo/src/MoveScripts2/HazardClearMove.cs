/*
 * After the hit, clears the hazards on the user's own side and frees the user from Leech Seed and
 * binding. Each clearing posts its own message. The checks are independent, so any mix can be
 * cleared in one use, and nothing is announced when there is nothing to clear. The opposing side
 * is not touched.
 */
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: HazardClearMove
namespace MoveScripts2
{
	public class HazardClearMove : MoveScript
	{
		public override void OnAfterHit(MoveContext context)
		{
			var attacker = context.Attacker;
			var side = context.State.Sides[attacker.SideIndex];
			bool isPlayer = attacker.SideIndex == 0;

			if (side.StealthRock)
			{
				side.StealthRock = false;
				// Hazard messages carry no SlotIndex because they concern the whole side.
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					Message = "The stealth rocks were blown away!"
				});
			}

			// Any number of layers is reset to zero at once.
			if (side.SpikesLayers > 0)
			{
				side.SpikesLayers = 0;
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					Message = "The spikes were cleared!"
				});
			}

			if (side.ToxicSpikesLayers > 0)
			{
				side.ToxicSpikesLayers = 0;
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					Message = "The toxic spikes were cleared!"
				});
			}

			if (side.StickyWeb)
			{
				side.StickyWeb = false;
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					Message = "The sticky webs were cleared!"
				});
			}

			// Both the target reference and the LeechSeed volatile are cleared, so neither is left
			// behind without the other.
			if (attacker.LeechSeedTarget != null)
			{
				attacker.LeechSeedTarget = null;
				attacker.RemoveVolatile(VolatileId.LeechSeed);
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					SlotIndex = attacker.SlotIndex,
					Message = attacker.DisplayName + " was freed from Leech Seed!"
				});
			}

			if (attacker.BindTurns > 0)
			{
				// The name is read before it is nulled below so the message can still use it. A
				// null name falls back to generic wording.
				string moveName = attacker.BindMoveName ?? "the binding move";
				attacker.BindTurns = 0;
				attacker.BindSource = null;
				attacker.BindMoveName = null;
				context.Events.Add(new MessageEvent
				{
					IsPlayer = isPlayer,
					SlotIndex = attacker.SlotIndex,
					Message = attacker.DisplayName + " was freed from " + moveName + "!"
				});
			}
		}
	}
}
