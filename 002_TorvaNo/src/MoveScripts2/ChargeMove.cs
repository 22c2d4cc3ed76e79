/*
 * Supplies a charge condition that leaves the user vulnerable and carries an "acting bizarre"
 * message, and gives a crit ratio modifier of 1.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: ChargeMove
namespace MoveScripts2
{
	public class ChargeMove : MoveScript
	{
		public override MoveCondition GetChargeCondition(MoveContext context)
		{
			return new MoveCondition
			{
				IsInvulnerable = false,
				ChargeMessage = $"{context.Attacker.DisplayName} is acting bizarre!"
			};
		}

		public override int ModifyCritRatio(MoveContext context)
		{
			return 1;
		}
	}
}
