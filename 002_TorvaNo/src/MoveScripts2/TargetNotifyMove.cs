/*
 * On hit, posts a flavour message on the defender's side and slot and changes no battle state.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: TargetNotifyMove
namespace MoveScripts2
{
	public class TargetNotifyMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			context.Events.Add(new MessageEvent
			{
				IsPlayer = context.Defender.SideIndex == 0,
				SlotIndex = context.Defender.SlotIndex,
				Message = context.Defender.DisplayName + " is smacked around by hundreds of mikes falling on it..."
			});
		}
	}
}
