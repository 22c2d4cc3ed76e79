/*
 * Whenever OnAfterMove runs, adds the ElectroSurge volatile to the user, with no check and no
 * message.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: VolatileGrantMove
namespace MoveScripts2
{
	public class VolatileGrantMove : MoveScript
	{
		public override void OnAfterMove(MoveContext context)
		{
			context.Attacker.AddVolatile(VolatileId.ElectroSurge);
		}
	}
}
