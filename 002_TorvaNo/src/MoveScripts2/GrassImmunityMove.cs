/*
 * Stops the move before it hits a Grass-type defender, adding a no-effect event and returning
 * false. Any other defender gets true, so the hit goes ahead.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

// Move script: GrassImmunityMove
namespace MoveScripts2
{
	public class GrassImmunityMove : MoveScript
	{
		public override bool OnTryHit(MoveContext context)
		{
			var defender = context.Defender;

			// Grass types are immune
			if (defender.HasType(DaldedorType.Grass))
			{
				context.Events.Add(new NoEffectEvent
				{
					IsPlayer = defender.SideIndex == 0,
					SlotIndex = defender.SlotIndex,
					DaldedorName = defender.DisplayName,
					Reason = StringDecryptor.GetString320()
				});
				return false;
			}

			return true;
		}
	}
}
