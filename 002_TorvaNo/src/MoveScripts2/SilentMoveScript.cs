using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: SilentMoveScript
namespace MoveScripts2
{
	/// <summary>
	/// Move script with no overrides, so only base MoveScript behaviour applies.
	/// </summary>
	public class SilentMoveScript : MoveScript
	{
	}
}
