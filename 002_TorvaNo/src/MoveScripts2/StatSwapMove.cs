/*
 * Swaps the Attack and Sp. Atk stat stages between the user and the defender. All other stages
 * stay as they were.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: StatSwapMove
namespace MoveScripts2
{
	public class StatSwapMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			BattleDaldedor attacker = context.Attacker;
			BattleDaldedor defender = context.Defender;

			// The defender's values are saved first because they are overwritten before the user
			// takes them. A user at +2 Attack and a defender at -1 end at -1 and +2.
			int tempAtk = defender.AtkStage;
			int tempSpA = defender.SpAStage;

			defender.AtkStage = attacker.AtkStage;
			attacker.AtkStage = tempAtk;

			defender.SpAStage = attacker.SpAStage;
			attacker.SpAStage = tempSpA;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = attacker.DisplayName + " swapped its Attack and Sp. Atk stat changes with the opposing Daldedor!"
			});
		}
	}
}
