using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: QuickGuardMove
namespace MoveScripts2
{
	/// <summary>
	/// Always succeeds and raises ProtectSuccessCount, which lowers a later ProtectMove's odds.
	/// </summary>
	public class QuickGuardMove : MoveScript
	{
		public override bool OnTryMove(MoveContext context)
		{
			var daldedor = context.Attacker;

			// Set team-wide Quick Guard protection
			context.State.Sides[daldedor.SideIndex].QuickGuardActive = true;
			daldedor.ProtectSuccessCount++;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = daldedor.SideIndex == 0,
				SlotIndex = daldedor.SlotIndex,
				Message = "Quick Guard protected " + daldedor.DisplayName + "'s team!"
			});

			return false; // Status move, no normal damage/hit processing
		}
	}
}
