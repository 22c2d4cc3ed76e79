/*
 * Flips the user's PowerTrick flag on each hit, so a second use turns it back. Each use posts a
 * message that Attack and Defense were switched.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: PowerTrickMove
namespace MoveScripts2
{
	public class PowerTrickMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			var attacker = context.Attacker;
			// Toggle Power Trick state
			attacker.PowerTrick = !attacker.PowerTrick;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = $"{attacker.DisplayName} switched its Attack with its Defense!"
			});
		}
	}
}
