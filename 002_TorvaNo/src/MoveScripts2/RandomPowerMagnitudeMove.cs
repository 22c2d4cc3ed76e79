/*
 * Rolls a random base power for each use; on the highest band of rolls it gives 0 power and heals
 * the target by a quarter of its max HP in OnHit instead. BasePowerCallback sets _heal and OnHit
 * reads it, so both must run in that order for the same use.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: RandomPowerMagnitudeMove
namespace MoveScripts2
{
	public class RandomPowerMagnitudeMove : MoveScript
	{
		/// <summary>
		/// Instance state passed from BasePowerCallback to OnHit; it holds whatever the last roll
		/// set.
		/// </summary>
		private bool _heal;

		public override int BasePowerCallback(MoveContext context)
		{
			// Rolls 1-40 give 40, 41-70 give 80, and 71-80 give 120; anything above 80 heals.
			int roll = BattleUtils.RandomInt(1, 100);
			if (roll <= 40)
			{
				_heal = false;
				return 40;
			}
			if (roll <= 70)
			{
				_heal = false;
				return 80;
			}
			if (roll <= 80)
			{
				_heal = false;
				return 120;
			}

			// 20% chance: heal 25% of the target's max HP instead of dealing damage
			_heal = true;
			return 0;
		}

		public override void OnHit(MoveContext context)
		{
			if (!_heal)
				return;

			var defender = context.Defender;
			if (defender.IsFainted)
				return;

			int healAmt = Math.Max(1, defender.MaxHp / 4);
			int healed = defender.Heal(healAmt);
			if (healed > 0)
			{
				context.Events.Add(new HealEvent
				{
					IsPlayer = defender.SideIndex == 0,
					SlotIndex = defender.SlotIndex,
					Amount = healed,
					NewHp = defender.CurrentHp,
					MaxHp = defender.MaxHp
				});
			}

			// This message is posted even when Heal restored nothing.
			context.Events.Add(new MessageEvent
			{
				IsPlayer = context.Attacker.SideIndex == 0,
				SlotIndex = context.Attacker.SlotIndex,
				Message = defender.DisplayName + " had leftover energy restored!"
			});
		}
	}
}
