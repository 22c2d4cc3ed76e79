using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

// Move script: ProtectMove
namespace MoveScripts2
{
	/// <summary>
	/// Each consecutive success makes the next attempt less likely to work.
	/// </summary>
	public class ProtectMove : MoveScript
	{
		// Protect uses a descending chance: 1, 1/3, 1/9, 1/27, ...
		public static readonly int[] ProtectChances = { 1, 3, 9, 27, 81, 243, 729 };

		public override bool OnTryMove(MoveContext context)
		{
			var daldedor = context.Attacker;

			// Check if Protect can fail based on consecutive uses
			if (daldedor.ProtectSuccessCount > 0)
			{
				// Counts past the table's end stay at the last entry, so the odds never fall below
				// 1 in 729.
				int index = Math.Min(daldedor.ProtectSuccessCount, ProtectChances.Length - 1);
				int denominator = ProtectChances[index];
				// Succeeds only when the roll is 0; with count 2 the denominator is 9, giving a 1
				// in 9 chance.
				if (BattleUtils.RandomInt(0, denominator - 1) != 0)
				{
					context.Events.Add(new MessageEvent
					{
						IsPlayer = daldedor.SideIndex == 0,
						SlotIndex = daldedor.SlotIndex,
						Message = StringDecryptor.GetString284()
					});
					// A failure resets the streak, so the next attempt succeeds for sure.
					daldedor.ProtectSuccessCount = 0;
					return false;
				}
			}

			// Protect succeeds - become protected for this turn
			daldedor.IsProtected = true;
			daldedor.ProtectSuccessCount++;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = daldedor.SideIndex == 0,
				SlotIndex = daldedor.SlotIndex,
				Message = $"{daldedor.DisplayName} protected itself!"
			});

			return false; // Status move, no normal damage/hit processing
		}
	}
}
