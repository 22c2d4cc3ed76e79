/*
 * Gives double the move's listed power when the defender has the Minimize volatile, and 0
 * otherwise.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: VolatileDoublePowerMove
namespace MoveScripts2
{
	public class VolatileDoublePowerMove : MoveScript
	{
		public override int BasePowerCallback(MoveContext context)
		{
			if (context.Defender.HasVolatile(VolatileId.Minimize))
			{
				return context.Move.Power * 2;
			}
			return 0;
		}
	}
}
