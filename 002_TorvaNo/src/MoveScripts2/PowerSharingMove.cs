/*
 * Sets both battlers' Attack to the average of their two Attack battle stats, and does the same
 * for Sp. Atk. The two averages are computed separately.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: PowerSharingMove
namespace MoveScripts2
{
	public class PowerSharingMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			BattleDaldedor attacker = context.Attacker;
			BattleDaldedor defender = context.Defender;

			// Both averages are taken before any SetBattleStat call, so no write affects a later
			// average. Integer division rounds down: 101 and 150 give 125.
			int avgAttack = (attacker.GetBattleStat(StatType.Attack) + defender.GetBattleStat(StatType.Attack)) / 2;
			int avgSpAttack = (attacker.GetBattleStat(StatType.SpAttack) + defender.GetBattleStat(StatType.SpAttack)) / 2;

			attacker.SetBattleStat(StatType.Attack, avgAttack);
			defender.SetBattleStat(StatType.Attack, avgAttack);
			attacker.SetBattleStat(StatType.SpAttack, avgSpAttack);
			defender.SetBattleStat(StatType.SpAttack, avgSpAttack);

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = attacker.DisplayName + "'s Attack and Sp. Atk were swapped with the opponent's!"
			});
		}
	}
}
