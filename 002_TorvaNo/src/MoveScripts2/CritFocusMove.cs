/*
 * Overrides only the crit ratio hook, which returns a fixed 1.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: CritFocusMove
namespace MoveScripts2
{
	public class CritFocusMove : MoveScript
	{
		public override int ModifyCritRatio(MoveContext context)
		{
			return 1;
		}
	}
}
