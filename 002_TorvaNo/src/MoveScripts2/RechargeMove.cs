/*
 * After the move, marks a user that is still standing as needing to recharge and announces it. A
 * fainted user gets neither the flag nor the message.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: RechargeMove
namespace MoveScripts2
{
	public class RechargeMove : MoveScript
	{
		public override void OnAfterMove(MoveContext context)
		{
			if (context.Attacker.IsFainted)
				return;

			context.Attacker.MustRecharge = true;
			context.Events.Add(new MessageEvent
			{
				IsPlayer = context.Attacker.SideIndex == 0,
				SlotIndex = context.Attacker.SlotIndex,
				Message = context.Attacker.DisplayName + " must recharge!"
			});
		}
	}
}
