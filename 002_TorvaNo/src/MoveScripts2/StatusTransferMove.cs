/*
 * Passes the user's major status to the defender. OnTryMove stops a user that has no status. OnHit
 * then fails if the defender already has a status or its type blocks that status. Otherwise it
 * sets the defender's status, clears the user's, and adds a status event and a message.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

// Move script: StatusTransferMove
namespace MoveScripts2
{
	public class StatusTransferMove : MoveScript
	{
		/// <summary>
		/// Returns true on every call, with no check on the battle state.
		/// </summary>
		public bool CanAlwaysUse()
		{
			return true;
		}

		public override bool OnTryMove(MoveContext context)
		{
			// A user without a status has nothing to pass on, so the move stops with a message and
			// returns false.
			if (context.Attacker.Instance.Status == StatusCondition.None)
			{
				context.Events.Add(new MessageEvent
				{
					IsPlayer = context.Attacker.SideIndex == 0,
					SlotIndex = context.Attacker.SlotIndex,
					Message = StringDecryptor.GetString284()
				});
				return false;
			}
			return true;
		}

		public override void OnHit(MoveContext context)
		{
			// If the defender already has a status, the move fails and the user keeps its own.
			if (context.Defender.Instance.Status != StatusCondition.None)
			{
				context.Events.Add(new MessageEvent
				{
					IsPlayer = context.Attacker.SideIndex == 0,
					Message = StringDecryptor.GetString284()
				});
				context.Failed = true;
				return;
			}

			// Read before the user's status is cleared below, so the defender receives the
			// original value.
			StatusCondition status = context.Attacker.Instance.Status;

			// Type immunities
			bool immune = false;
			// Each rule can only set immune. Burn is blocked by Fire, both poisons by Poison or
			// Steel, Paralysis by Electric and Freeze by Ice. A status with no rule, such as
			// Sleep, is never blocked by type.
			if (status == StatusCondition.Burn && context.Defender.HasType(DaldedorType.Fire)) immune = true;
			if (status == StatusCondition.Poison && context.Defender.HasType(DaldedorType.Poison)) immune = true;
			if (status == StatusCondition.BadPoison && context.Defender.HasType(DaldedorType.Poison)) immune = true;
			if (status == StatusCondition.Poison && context.Defender.HasType(DaldedorType.Steel)) immune = true;
			if (status == StatusCondition.BadPoison && context.Defender.HasType(DaldedorType.Steel)) immune = true;
			if (status == StatusCondition.Paralysis && context.Defender.HasType(DaldedorType.Electric)) immune = true;
			if (status == StatusCondition.Freeze && context.Defender.HasType(DaldedorType.Ice)) immune = true;

			if (immune)
			{
				context.Events.Add(new MessageEvent
				{
					IsPlayer = context.Defender.SideIndex == 0,
					SlotIndex = context.Defender.SlotIndex,
					Message = $"It doesn't affect the opposing {context.Defender.DisplayName}..."
				});
				// On immunity neither battler's status changes.
				context.Failed = true;
				return;
			}

			// Transfer status
			context.Defender.Instance.Status = status;
			context.Events.Add(new StatusEvent
			{
				IsPlayer = context.Defender.SideIndex == 0,
				SlotIndex = context.Defender.SlotIndex,
				Status = status,
				DaldedorName = context.Defender.DisplayName
			});

			// Remove from attacker
			context.Attacker.Instance.Status = StatusCondition.None;
			// The user's status is cleared only after the defender has received it, so a failed or
			// blocked move never loses the status.
			context.Events.Add(new MessageEvent
			{
				IsPlayer = context.Attacker.SideIndex == 0,
				Message = $"{context.Attacker.DisplayName} transferred its status to the opposing {context.Defender.DisplayName}!"
			});
		}
	}
}
