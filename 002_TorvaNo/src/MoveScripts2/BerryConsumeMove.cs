/*
 * Lets the attacker eat the defender's berry after a hit. If the defender is still standing and
 * holds an item that DataManager lists in the Berries category, the item is cleared from the
 * defender and a message says the attacker tapped it. ApplyBerryEffect then applies that berry's
 * effect to the attacker, not the defender. Each effect goes through HealBerry, BoostStat or an
 * inline change to status, volatiles or PP, and reports what it did by adding events to
 * context.Events.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

// Move script: BerryConsumeMove
namespace MoveScripts2
{
	public class BerryConsumeMove : MoveScript
	{
		public override void OnAfterHit(MoveContext context)
		{
			var defender = context.Defender;

			// A fainted defender keeps its berry.
			if (defender.IsFainted)
				return;

			if (string.IsNullOrEmpty(defender.HeldItemString))
				return;

			// If DataManager.Instance is null, itemData is null and the method returns, so the
			// item stays held.
			var itemData = DataManager.Instance?.GetItem(defender.HeldItemString);
			if (itemData == null || itemData.Category != ItemCategory.Berries)
				return;

			string itemName = itemData.Name;
			// The id is captured before the item is cleared below, so the effect still knows which
			// berry was taken.
			var itemId = defender.HeldItem;

			// The berry is removed before any effect is tried, so it is gone even when the effect
			// later does nothing, such as a heal on a full-HP attacker.
			defender.SetBattleItem(null);

			context.Events.Add(new MessageEvent
			{
				IsPlayer = context.Attacker.SideIndex == 0,
				SlotIndex = context.Attacker.SlotIndex,
				Message = $"{context.Attacker.DisplayName} tapped {defender.DisplayName}'s {itemName}!"
			});

			// The attacker receives the effect.
			ApplyBerryEffect(itemId, context.Attacker, context);
		}

		/// <summary>
		/// Maps a berry id to its effect on the given Daldedor; ids with no case here are consumed
		/// with no effect.
		/// </summary>
		private static void ApplyBerryEffect(ItemId berryId, BattleDaldedor daldedor, MoveContext context)
		{
			// Status and message events below use the side and slot of the Daldedor receiving the
			// effect.
			bool isPlayer = daldedor.SideIndex == 0;
			int slotIndex = daldedor.SlotIndex;

			switch (berryId)
			{
				case ItemId.OranBerry:
					HealBerry(daldedor, 10, context);
					break;
				case ItemId.SitrusBerry:
					// A quarter of max HP, at least 1: MaxHp 3 gives 0, raised to 1; MaxHp 100
					// gives 25.
					HealBerry(daldedor, Math.Max(1, daldedor.MaxHp / 4), context);
					break;
				case ItemId.FigyBerry:
				case ItemId.WikiBerry:
				case ItemId.MagoBerry:
				case ItemId.AguavBerry:
				case ItemId.IapapaBerry:
					// An eighth of max HP, at least 1: MaxHp 100 gives 12; MaxHp 7 gives 1.
					HealBerry(daldedor, Math.Max(1, daldedor.MaxHp / 8), context);
					break;

				// Each single-status berry cures only its own status; any other status leaves the
				// berry spent with no event.
				case ItemId.CheriBerry:
					if (daldedor.Instance.Status == StatusCondition.Paralysis)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					break;

				case ItemId.ChestoBerry:
					if (daldedor.Instance.Status == StatusCondition.Sleep)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					break;

				case ItemId.PechaBerry:
					// Both Poison and BadPoison are cured.
					if (daldedor.Instance.Status == StatusCondition.Poison || daldedor.Instance.Status == StatusCondition.BadPoison)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					break;

				case ItemId.RawstBerry:
					if (daldedor.Instance.Status == StatusCondition.Burn)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					break;

				case ItemId.AspearBerry:
					if (daldedor.Instance.Status == StatusCondition.Freeze)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					break;

				case ItemId.LumBerry:
					// Lum clears any status with an event, and also removes the GetString312
					// volatile without a separate message.
					if (daldedor.Instance.Status != StatusCondition.None)
					{
						daldedor.Instance.Status = StatusCondition.None;
						context.Events.Add(new StatusEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Status = StatusCondition.None,
							DaldedorName = daldedor.DisplayName
						});
					}
					if (daldedor.HasVolatile(StringDecryptor.GetString312()))
					{
						daldedor.RemoveVolatile(StringDecryptor.GetString312());
					}
					break;

				case ItemId.PersimBerry:
					// Persim acts only on the GetString312 volatile and posts a message only when
					// it removes it.
					if (daldedor.HasVolatile(StringDecryptor.GetString312()))
					{
						daldedor.RemoveVolatile(StringDecryptor.GetString312());
						context.Events.Add(new MessageEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Message = $"{daldedor.DisplayName}'s confusion was healed!"
						});
					}
					break;

				case ItemId.LiechiBerry:
					BoostStat(daldedor, StatType.Attack, 1, context);
					break;
				case ItemId.GanlonBerry:
					BoostStat(daldedor, StatType.Defense, 1, context);
					break;
				case ItemId.PetayaBerry:
					BoostStat(daldedor, StatType.SpAttack, 1, context);
					break;
				case ItemId.ApicotBerry:
					BoostStat(daldedor, StatType.SpDefense, 1, context);
					break;
				case ItemId.SalacBerry:
					BoostStat(daldedor, StatType.Speed, 1, context);
					break;

				case ItemId.LansatBerry:
					// If FocusEnergy is already present, nothing is added and no message is
					// posted.
					if (!daldedor.HasVolatile(VolatileId.FocusEnergy))
					{
						daldedor.AddVolatile(VolatileId.FocusEnergy);
						context.Events.Add(new MessageEvent
						{
							IsPlayer = isPlayer,
							SlotIndex = slotIndex,
							Message = $"{daldedor.DisplayName} is getting pumped!"
						});
					}
					break;

				case ItemId.StarfBerry:
					{
						// Starf picks from these five stats only; Accuracy and Evasion are never
						// boosted. The chosen stat rises by 2 stages.
						var stats = new[] { StatType.Attack, StatType.Defense, StatType.SpAttack, StatType.SpDefense, StatType.Speed };
						var randomStat = stats[BattleUtils.RandomInt(0, stats.Length - 1)];
						BoostStat(daldedor, randomStat, 2, context);
					}
					break;

				case ItemId.LeppaBerry:
					{
						// Leppa looks for the move with the lowest current PP among named moves
						// that are not full. Because the comparison is strict, the first slot wins
						// a tie: PP 5/10, 3/15 and 3/20 pick slot 1.
						int lowestPp = int.MaxValue;
						int lowestSlot = -1;
						for (int i = 0; i < daldedor.Instance.Moves.Length; i++)
						{
							var move = daldedor.Instance.Moves[i];
							if (move != null && !string.IsNullOrEmpty(move.MoveName) && move.CurrentPp < move.MaxPp)
							{
								if (move.CurrentPp < lowestPp)
								{
									lowestPp = move.CurrentPp;
									lowestSlot = i;
								}
							}
						}
						// If every move is full or empty, nothing changes. No event is posted
						// either way.
						if (lowestSlot >= 0)
						{
							// Restores 10 PP up to MaxPp: 3/15 becomes 13/15, and 8/10 becomes
							// 10/10.
							daldedor.Instance.Moves[lowestSlot].CurrentPp = Math.Min(
								daldedor.Instance.Moves[lowestSlot].MaxPp,
								daldedor.Instance.Moves[lowestSlot].CurrentPp + 10);
						}
					}
					break;
			}
		}

		/// <summary>
		/// The event reports the stages that ApplyStatChange actually applied, which may be fewer
		/// than requested. Failed is set when that count is 0.
		/// </summary>
		private static void BoostStat(BattleDaldedor daldedor, StatType stat, int stages, MoveContext context)
		{
			int changed = daldedor.ApplyStatChange(stat, stages);
			context.Events.Add(new StatChangeEvent
			{
				IsPlayer = daldedor.SideIndex == 0,
				SlotIndex = daldedor.SlotIndex,
				Stat = stat.ToString(),
				Stages = changed,
				Failed = changed == 0,
				DaldedorName = daldedor.DisplayName
			});
		}

		/// <summary>
		/// A full-HP Daldedor is skipped. A heal event is added only when Heal reports a positive
		/// amount, and NewHp is read after healing.
		/// </summary>
		private static void HealBerry(BattleDaldedor daldedor, int amount, MoveContext context)
		{
			if (daldedor.CurrentHp >= daldedor.MaxHp)
				return;
			int healed = daldedor.Heal(amount);
			if (healed > 0)
			{
				context.Events.Add(new HealEvent
				{
					IsPlayer = daldedor.SideIndex == 0,
					SlotIndex = daldedor.SlotIndex,
					Amount = healed,
					NewHp = daldedor.CurrentHp,
					MaxHp = daldedor.MaxHp
				});
			}
		}
	}
}
