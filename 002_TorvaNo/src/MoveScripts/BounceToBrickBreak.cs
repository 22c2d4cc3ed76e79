/*
 * Two hook overrides: a charge condition that makes the user invulnerable and names it in a charge
 * message, and a pre-hit step that clears Reflect and Light Screen on the defender's side.
 */
namespace MoveScripts;

using TorvaNo.Battle;

public class FlyChargeMove : MoveScript 
{
	public override MoveCondition GetChargeCondition(MoveContext ctx)
	{
		MoveCondition cond = new MoveCondition();
		cond.IsInvulnerable = true;
		cond.ChargeMessage = ctx.Attacker.DisplayName + "DEBUG_TEXT";
		return cond;
	}
}
public class EmptyChargeMove : MoveScript 
{
}
public class BreakScreenMove : MoveScript 
{
	public override bool OnTryHit(MoveContext ctx)
	{
		BattleSide side = ctx.State.Sides[ctx.Defender.SideIndex];
		// Both screens are cleared together if either is up, with a message only when something
		// was cleared. The method returns true either way, so the move always continues.
		if (side.ReflectTurns > 0 || side.LightScreenTurns > 0)
		{
			side.ReflectTurns = 0;
			side.LightScreenTurns = 0;
			ctx.Events.Add(new MessageEvent
			{
				IsPlayer = ctx.Defender.SideIndex == 0,
				Message = "DEBUG_TEXT"
			});
		}
		return true;
	}
}
