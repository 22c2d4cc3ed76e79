/*
 * Stops the move before it hits a defender with the Poison or Steel type, adding a no-effect event
 * and returning false. Any other defender returns true.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

// Move script: PoisonSteelImmunityMove
namespace MoveScripts2
{
	public class PoisonSteelImmunityMove : MoveScript
	{
		public override bool OnTryHit(MoveContext context)
		{
			var defender = context.Defender;

			// Steel and Poison types are immune
			if (defender.HasType(DaldedorType.Poison) || defender.HasType(DaldedorType.Steel))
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
