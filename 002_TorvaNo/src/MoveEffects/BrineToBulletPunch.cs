/*
 * Move scripts that each override at most one hook: power doubles against a weakened defender, the
 * user's Attack and Defense rise, and the rest keep plain MoveScript behavior.
 */
namespace MoveEffects;

using TorvaNo.Battle;
using MoveEffects4;

public class ReversalMove : MoveScript 
{
	public override int BasePowerCallback(MoveContext ctx)
	{
		// Example: with MaxHp 100 and HP 50, 100 <= 100 holds, so Power 60 becomes 120.
		if (ctx.Defender.CurrentHp * 2 <= ctx.Defender.MaxHp)
		{
			return ctx.Move.Power * 2;
		}
		return 0;
	}
}
public class EmptyMoveThree : MoveScript 
{
}
public class EmptyMoveFour : MoveScript 
{
}
public class EmptyMoveFive : MoveScript 
{
}
public class AttackDefenseBoostMove : MoveScript 
{
	public override void OnHit(MoveContext ctx)
	{
		StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
		StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
	}
}
public class EmptyMoveSix : MoveScript 
{
}
public class EmptyMoveSeven : MoveScript 
{
}
