/*
 * Overrides only the crit ratio hook, returning a fixed modifier of 1.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: HighCritRatioMove
namespace MoveScripts2
{
	public class HighCritRatioMove : MoveScript
	{
		public override int ModifyCritRatio(MoveContext context)
		{
			return 1;
		}
	}
}
