/*
 * Raises the user's Sp. Atk, Sp. Def and Speed by one stage each, in that order, with one
 * StatStageMove call per stat.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using MoveEffects4;

// Move script: SpecialStatBoostMove
namespace MoveScripts2
{
	public class SpecialStatBoostMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpAttack, 1);
			StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpDefense, 1);
			StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Speed, 1);
		}
	}
}
