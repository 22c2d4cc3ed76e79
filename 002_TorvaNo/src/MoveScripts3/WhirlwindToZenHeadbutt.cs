/*
 * More move scripts, plus three item scripts in ItemEffects2, built on the same hook pattern: each
 * class overrides only the MoveScript or ItemScript callbacks it needs and acts through the
 * context it receives. Field-wide and side-wide effects live on shared state, such as
 * BattleState.WonderRoomTurns, a side's WideGuardActive flag and its per-slot Wish arrays.
 * Per-daldedor effects go on the battler, for example YawnTurns or OverrideAbility. Stat raises go
 * through MoveEffects4.StatStageMove.ApplyStatStageChange, and results are reported by appending
 * events to context.Events. Classes named Plain override nothing.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts3
{
    public class ForceSwitchMove : MoveScript
    {
        public bool IgnoresAbilityBlocking => true;
        public bool BypassesSubstitute2 => true;
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor defender = context.Defender;
            if (defender == null) return;
            // In a wild battle against side 1, no switch happens. A higher-level target makes the
            // move fail; otherwise a FleeEvent for the wild side is raised, so equal levels count
            // as success.
            if (context.State.IsWild && defender.SideIndex == 1)
            {
                if (defender.Instance.Level > context.Attacker.Instance.Level)
                {
                    context.Events.Add(new MessageEvent
                    {
                        IsPlayer = context.Attacker.SideIndex == 0,
                        SlotIndex = context.Attacker.SlotIndex,
                        Message = Localization.StringDecryptor.GetString284()
                    });
                    context.Failed = true;
                    return;
                }
                context.Events.Add(new FleeEvent
                {
                    IsPlayer = false
                });
                return;
            }
            // Suction Cups or the GetString315 volatile blocks the switch. The message text
            // depends on which of the two applied, and the ability wins if both do.
            if (defender.Ability == AbilityId.SuctionCups || defender.HasVolatile(Localization.StringDecryptor.GetString315()))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = (defender.Ability == AbilityId.SuctionCups) ? defender.DisplayName + Localization.StringDecryptor.GetString538() : defender.DisplayName + Localization.StringDecryptor.GetString537()
                });
                context.Failed = true;
                return;
            }
            // Indexes are collected from the party, so PartyIndex refers to a Team position and
            // not a field slot. Members already on the field (the target among them) are left out.
            BattleSide side = context.State.Sides[defender.SideIndex];
            List<int> benchedAllies = new List<int>();
            // Example: a team of six with positions 0 and 2 on the field and position 4 fainted
            // gives benchedAllies [1, 3, 5].
            for (int i = 0; i < side.Team.Count; i++)
            {
                if (side.Team[i].CurrentHp > 0 && !Array.Exists(side.ActiveSlots, slot => slot != null && slot.Instance == side.Team[i]))
                {
                    benchedAllies.Add(i);
                }
            }
            if (benchedAllies.Count == 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = Localization.StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }
            // A random position in the candidate list is drawn and mapped back to its party index,
            // which the event carries as the switch target.
            int benchIndex = BattleUtils.RandomInt(0, benchedAllies.Count - 1);
            int switchPartyIndex = benchedAllies[benchIndex];
            context.Events.Add(new ForceSwitchEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                DaldedorName = defender.DisplayName,
                PartyIndex = switchPartyIndex
            });
        }
        public ForceSwitchMove() { }
    }
    public class WideGuardMove : MoveScript
    {
        /// <summary>
        /// Does all its work in OnTryMove: sets WideGuardActive for the user's whole side,
        /// increments the user's ProtectSuccessCount and posts a message, then returns false for
        /// every call.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            context.State.Sides[attacker.SideIndex].WideGuardActive = true;
            attacker.ProtectSuccessCount++;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = Localization.StringDecryptor.GetString539() + attacker.DisplayName + Localization.StringDecryptor.GetString443()
            });
            return false;
        }
        public WideGuardMove() { }
    }
    public class PlainHowlMove : MoveScript
    {
        public PlainHowlMove() { }
    }
    public class FireTypeBlockMove : MoveScript
    {
        /// <summary>
        /// A Fire-type target gets a NoEffectEvent and the method returns false; every other target
        /// passes with true.
        /// </summary>
        public override bool OnTryHit(MoveContext context)
        {
            if (context.Defender.HasType(DaldedorType.Fire))
            {
                context.Events.Add(new NoEffectEvent
                {
                    IsPlayer = context.Defender.SideIndex == 0,
                    SlotIndex = context.Defender.SlotIndex,
                    DaldedorName = context.Defender.DisplayName,
                    Reason = Localization.StringDecryptor.GetString320()
                });
                return false;
            }
            return true;
        }
        public FireTypeBlockMove() { }
    }
    public class PlainLeerMove : MoveScript
    {
        public PlainLeerMove() { }
    }
    public class WishMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            BattleSide battleSide = context.State.Sides[attacker.SideIndex];
            // Wish is tracked per side and per slot, so two slots on one side can each hold their
            // own. A pending Wish in the user's slot makes the move fail.
            if (battleSide.WishTurns[attacker.SlotIndex] > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = Localization.StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }
            // Sets two turns and half of MaxHp, fixed now by integer division; for example, MaxHp
            // 101 stores 50.
            battleSide.WishTurns[attacker.SlotIndex] = 2;
            battleSide.WishHealAmount[attacker.SlotIndex] = attacker.MaxHp / 2;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + Localization.StringDecryptor.GetString540()
            });
        }
        public WishMove() { }
    }
    public class RaiseDefenseMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            MoveEffects4.StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Defense, 1);
        }
        public RaiseDefenseMove() { }
    }
    public class WonderRoomMove : MoveScript
    {
        /// <summary>
        /// Toggles the room: using it while active sets the turns to 0 and ends it; otherwise it
        /// starts at 5 turns.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            BattleState state = context.State;
            if (state.WonderRoomTurns > 0)
            {
                state.WonderRoomTurns = 0;
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = Localization.StringDecryptor.GetString541()
                });
                return;
            }
            state.WonderRoomTurns = 5;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = Localization.StringDecryptor.GetString542()
            });
        }
        public WonderRoomMove() { }
    }
    public class PlainGlareMove : MoveScript
    {
        public PlainGlareMove() { }
    }
    public class DualStatBoostMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            // Makes two separate +1 calls, Attack then SpAttack, so each stat goes through the
            // helper on its own.
            MoveEffects4.StatStageMove.ApplyStatStageChange(context, attacker, StatType.Attack, 1);
            MoveEffects4.StatStageMove.ApplyStatStageChange(context, attacker, StatType.SpAttack, 1);
        }
        public DualStatBoostMove() { }
    }
    public class WorrySeedMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor battleDaldedor = context.Defender;
            // A target whose Ability is Truant, Multitype or Insomnia makes the move fail.
            if (battleDaldedor.Ability == AbilityId.Truant || battleDaldedor.Ability == AbilityId.Multitype || battleDaldedor.Ability == AbilityId.Insomnia)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = Localization.StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }
            // The ability change is stored in OverrideAbility. A sleeping target is then woken,
            // with a cured-status event but no separate message.
            battleDaldedor.OverrideAbility = AbilityId.Insomnia;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = battleDaldedor.SideIndex == 0,
                SlotIndex = battleDaldedor.SlotIndex,
                Message = battleDaldedor.DisplayName + Localization.StringDecryptor.GetString543()
            });
            if (battleDaldedor.Instance.Status == StatusCondition.Sleep)
            {
                battleDaldedor.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = battleDaldedor.SideIndex == 0,
                    SlotIndex = battleDaldedor.SlotIndex,
                    Status = StatusCondition.Sleep,
                    Cured = true,
                    DaldedorName = battleDaldedor.DisplayName
                });
            }
        }
        public WorrySeedMove() { }
    }
    public class CrushGripMove : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            BattleDaldedor defender = context.Defender;
            // Multiplies before dividing so that integer math keeps precision: 50 of 200 HP gives
            // 6000 / 200 = 30, and full HP gives 120. 1 of 300 HP gives 0, which is raised to the
            // floor of 1.
            return Math.Max(1, 120 * defender.CurrentHp / defender.MaxHp);
        }
        public CrushGripMove() { }
    }
    public class PlainStompMove : MoveScript
    {
        public PlainStompMove() { }
    }
    public class YawnMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor defender = context.Defender;
            BattleSide side = context.State.Sides[defender.SideIndex];
            // Refused on an existing Yawn, any status, Insomnia or Vital Spirit, the target side's
            // Safeguard unless the user has Infiltrator, or Leaf Guard in effective sun.
            if (defender.YawnTurns > 0 || defender.Instance.Status != StatusCondition.None || defender.Ability == AbilityId.Insomnia || defender.Ability == AbilityId.VitalSpirit || (side.SafeguardTurns > 0 && context.Attacker.Ability != AbilityId.Infiltrator) || (defender.Ability == AbilityId.LeafGuard && BattleUtils.GetEffectiveWeather(context.State) == Weather.Sun))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    Message = Localization.StringDecryptor.GetString284()
                });
                return;
            }
            // Sets a two-turn countdown on the target.
            defender.YawnTurns = 2;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                Message = defender.DisplayName + Localization.StringDecryptor.GetString544()
            });
        }
        public YawnMove() { }
    }
    public class PlainSniffMove : MoveScript
    {
        public PlainSniffMove() { }
    }
}

namespace ItemEffects2
{
    public class PlainChargeMove : MoveScript
    {
        public PlainChargeMove() { }
    }
    public class WaterBoostItem : ItemScript
    {
        /// <summary>
        /// Only a Water-type hit triggers it; the base helper then raises SpAttack by 1 and
        /// consumes the item.
        /// </summary>
        public override void OnAfterDamage(ItemContext context)
        {
            if (context.MoveType != DaldedorType.Water)
            {
                return;
            }
            base.BoostStatAndConsume(context, StatType.SpAttack, 1);
        }
        public WaterBoostItem() { }
    }
    public class DragonSteelBoostItem : ItemScript
    {
        /// <summary>
        /// Only a holder with dex number 483 gains anything: Dragon or Steel moves get 1.2 times,
        /// truncated, so 100 becomes 120. Other holders and other types get the value back
        /// unchanged.
        /// </summary>
        public override int OnBasePower(ItemContext context, int damage)
        {
            if (context.Holder.Instance.SpeciesDexNumber != 483)
            {
                return damage;
            }
            if (context.MoveType == DaldedorType.Dragon || context.MoveType == DaldedorType.Steel)
            {
                return (int)(damage * 1.2f);
            }
            return damage;
        }
        public DragonSteelBoostItem() { }
    }
    public class ProtectiveItem : ItemScript
    {
        /// <summary>
        /// Announces the item with a message naming the holder each time it switches in.
        /// </summary>
        public override void OnSwitchIn(ItemContext context)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Holder.SideIndex == 0,
                SlotIndex = context.Holder.SlotIndex,
                Message = context.Holder.DisplayName + Localization.StringDecryptor.GetString545()
            });
        }
        public override void OnAfterDamage(ItemContext context)
        {
            // Any hit dealing more than 0 damage consumes the item, with a message naming the
            // holder.
            if (context.Damage > 0)
            {
                ConsumeItem(context, context.Holder.DisplayName + Localization.StringDecryptor.GetString546());
            }
        }
        public ProtectiveItem() { }
    }
}
