/*
 * Overwrites all seven of the user's stat stages with the defender's, then copies the defender's
 * crit stage and Focus Energy flag, and announces the copy. The user's old values are replaced
 * outright rather than added to. The defender is left unchanged.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: StatBorrowMove
namespace MoveScripts2
{
	public class StatBorrowMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			var attacker = context.Attacker;
			var defender = context.Defender;

			// Copy all stat stages
			attacker.SetStage(StatType.Attack, defender.GetStage(StatType.Attack));
			attacker.SetStage(StatType.Defense, defender.GetStage(StatType.Defense));
			attacker.SetStage(StatType.SpAttack, defender.GetStage(StatType.SpAttack));
			attacker.SetStage(StatType.SpDefense, defender.GetStage(StatType.SpDefense));
			attacker.SetStage(StatType.Speed, defender.GetStage(StatType.Speed));
			attacker.SetStage(StatType.Accuracy, defender.GetStage(StatType.Accuracy));
			attacker.SetStage(StatType.Evasion, defender.GetStage(StatType.Evasion));

			// Copy crit boost volatiles (Focus Energy)
			attacker.CritStage = defender.CritStage;
			// Only the flag is copied here; this method does not touch the volatile set that
			// AddVolatile manages.
			attacker.FocusEnergyActive = defender.FocusEnergyActive;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				Message = $"{attacker.DisplayName} copied the {defender.DisplayName}'s stat changes!"
			});
		}
	}
}
