/*
 * Heals the user by half its max HP, or fails with a message when it is already at full health. On
 * success it adds a heal event with the amount Heal reports, then a flavour message.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: HalfHealMove
namespace MoveScripts2
{
	public class HalfHealMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			var attacker = context.Attacker;
			if (attacker.CurrentHp >= attacker.MaxHp)
			{
				context.Events.Add(new MessageEvent
				{
					IsPlayer = attacker.SideIndex == 0,
					SlotIndex = attacker.SlotIndex,
					Message = $"{attacker.DisplayName} was already at full health!"
				});
				// Failed marks the move as failed for the caller; no heal is attempted.
				context.Failed = true;
				return;
			}

			// MaxHp 1 divides to 0, which is raised to 1; MaxHp 201 gives 100.
			int healAmt = Math.Max(1, attacker.MaxHp / 2);
			int healed = attacker.Heal(healAmt);

			context.Events.Add(new HealEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Amount = healed,
				NewHp = attacker.CurrentHp,
				MaxHp = attacker.MaxHp
			});

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				SlotIndex = attacker.SlotIndex,
				Message = attacker.DisplayName + " restored its HP using its fairy energy!"
			});
		}
	}
}
