/*
 * Swaps Daldedor into a side's active slots during battle and sets up the opening line-up.
 * PerformSwitch runs switch-out effects on a living outgoing Daldedor, builds a fresh
 * BattleDaldedor for the chosen party member, optionally copies Baton Pass state, and emits the
 * switch and intro events. It then applies that side's entry hazards, and only after them the
 * switch-in ability, the item and any pending Healing Wish or Lunar Dance. InitializeActiveSlots
 * fills the opening slots, then runs all ability switch-ins before any item switch-ins. Each
 * public method returns an ordered event list for the caller to present, while writing directly
 * into the shared BattleState and the team instances it references.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Handles Daldedor switching in and out of battle, including entry hazards.
    /// </summary>
    public class BattleSwitchHandler
    {
        /// <summary>
        /// Held by reference, so every switch writes straight into the state's sides, slots and
        /// party index.
        /// </summary>
        private readonly BattleState _state;
        private readonly AbilityProcessor _abilityProcessor;
        private readonly ItemProcessor _itemProcessor;

        public BattleSwitchHandler(BattleState state, AbilityProcessor abilityProcessor, ItemProcessor itemProcessor)
        {
            _state = state;
            _abilityProcessor = abilityProcessor;
            _itemProcessor = itemProcessor;
        }

        /// <summary>
        /// Perform a switch: deactivate current Daldedor in the given slot, bring new one in from the party.
        /// Returns events. Use slotIndex to specify which active slot (0 for singles).
        /// </summary>
        public List<BattleEvent> PerformSwitch(int sideIndex, int slotIndex, int newPartyIndex, bool isBatonPass = false)
        {
            var events = new List<BattleEvent>();
            var side = _state.Sides[sideIndex];
            // Null when the slot is empty or out of range; every later use of outgoing allows for
            // that.
            var outgoing = side.GetSlot(slotIndex);
            bool isPlayer = sideIndex == 0;

            // Deactivate outgoing Daldedor
            if (outgoing != null && !outgoing.IsFainted)
            {
                // Switch-out effects run only for a living outgoing Daldedor; a fainted one goes
                // straight to the replacement with no recall message.
                _abilityProcessor.OnSwitchOut(outgoing, events);

                // The status is cleared on the team instance, not the battle wrapper, so the cure
                // lasts after the Daldedor leaves the field.
                if (outgoing.Ability == AbilityId.NaturalCure && outgoing.Instance.Status != StatusCondition.None)
                    outgoing.Instance.Status = StatusCondition.None;

                if (outgoing.Ability == AbilityId.Regenerator)
                {
                    // One third of max HP by integer division, floored at 1: MaxHp 100 heals 33,
                    // MaxHp 2 heals 1.
                    int heal = System.Math.Max(1, outgoing.MaxHp / 3);
                    outgoing.Heal(heal);
                }

                // On Baton Pass volatiles are kept on the outgoing Daldedor so TransferBatonPass
                // can still read them.
                if (!isBatonPass)
                    outgoing.ResetVolatiles();

                // The player sees "Come back, Name!" and the enemy side only "Name!".
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = slotIndex,
                    Message = (isPlayer ? "Come back" : "") + (isPlayer ? ", " : "") + outgoing.DisplayName + "!"
                });
            }

            // Bring in new Daldedor
            var newInstance = side.Team[newPartyIndex];
            // A new BattleDaldedor is built on every switch, so anything not copied by Baton Pass
            // starts fresh.
            var incoming = new BattleDaldedor(newInstance, sideIndex, slotIndex);
            // PartyIndex is overwritten whatever slotIndex is, so in doubles it holds the party
            // index of the Daldedor most recently switched in.
            side.SetSlot(slotIndex, incoming);
            side.PartyIndex = newPartyIndex;

            // Baton Pass: transfer buffs
            if (isBatonPass && outgoing != null)
            {
                // This runs only when outgoing is non-null, with no IsFainted check. It runs
                // before hazards, so a Sticky Web Speed drop adds onto the passed Speed stage.
                TransferBatonPass(outgoing, incoming);
            }

            // OldDaldedorName is empty when the slot had no Daldedor.
            events.Add(new SwitchEvent
            {
                IsPlayer = isPlayer,
                SlotIndex = slotIndex,
                NewDaldedor = newInstance,
                OldDaldedorName = outgoing?.DisplayName ?? ""
            });

            string introMsg = isPlayer
                ? "Go! " + incoming.DisplayName + "!"
                : "The opponent sent out " + incoming.DisplayName + "!";
            events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = slotIndex, Message = introMsg });

            // Apply entry hazards
            ApplyEntryHazards(incoming, side, events);

            // Hazards can knock out the incoming Daldedor; then its ability, item and wish effects
            // are skipped.
            if (!incoming.IsFainted)
                _abilityProcessor.OnSwitchIn(incoming, events);

            if (!incoming.IsFainted)
                _itemProcessor.OnSwitchIn(incoming, events);

            // Healing Wish
            if (side.HealingWishPending && !incoming.IsFainted)
            {
                // The flag is cleared only when the wish fires. If hazards knock out the incoming
                // Daldedor, the wish stays pending for the next switch-in.
                incoming.Instance.CurrentHp = incoming.MaxHp;
                incoming.Instance.Status = StatusCondition.None;
                side.HealingWishPending = false;
                events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = slotIndex, Message = "The healing wish came true for " + incoming.DisplayName + "!" });
                // Amount reports the full MaxHp, not the HP actually restored: at 60/100 the event
                // still says 100.
                events.Add(new HealEvent { IsPlayer = isPlayer, SlotIndex = slotIndex, Amount = incoming.MaxHp, NewHp = incoming.CurrentHp, MaxHp = incoming.MaxHp });
            }

            // Lunar Dance
            if (side.LunarDancePending && !incoming.IsFainted)
            {
                // Same restore as Healing Wish, plus PP refilled on every non-null move. If both
                // flags are set, both fire in one switch, Healing Wish first.
                incoming.Instance.CurrentHp = incoming.MaxHp;
                incoming.Instance.Status = StatusCondition.None;
                foreach (var ms in incoming.Instance.Moves)
                {
                    if (ms != null) ms.CurrentPp = ms.MaxPp;
                }
                side.LunarDancePending = false;
                events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = slotIndex, Message = incoming.DisplayName + " became cloaked in mystical moonlight!" });
                events.Add(new HealEvent { IsPlayer = isPlayer, SlotIndex = slotIndex, Amount = incoming.MaxHp, NewHp = incoming.CurrentHp, MaxHp = incoming.MaxHp });
            }

            return events;
        }

        /// <summary>
        /// Hazards run in a fixed order: Spikes, Stealth Rock, Toxic Spikes, Sticky Web. The two
        /// damaging hazards do not check IsFainted, so a Daldedor knocked out by Spikes still gets
        /// a Stealth Rock damage event. The status and Speed hazards skip a fainted Daldedor. Magic
        /// Guard blocks only the damaging two.
        /// </summary>
        private void ApplyEntryHazards(BattleDaldedor pkmn, BattleSide side, List<BattleEvent> events)
        {
            bool isPlayer = pkmn.SideIndex == 0;

            // Spikes
            if (side.SpikesLayers > 0 && pkmn.IsGrounded() && pkmn.Ability != AbilityId.MagicGuard)
            {
                // Layers map to a divisor: 1 gives 8, 2 gives 6, and 3 or more give 4. With MaxHp
                // 160 that is 20, 26 or 40 damage, floored at 1.
                int divisor;
                switch (side.SpikesLayers)
                {
                    case 1: divisor = 8; break;
                    case 2: divisor = 6; break;
                    default: divisor = 4; break;
                }
                int damage = System.Math.Max(1, pkmn.MaxHp / divisor);
                int actual = pkmn.ApplyDamage(damage);
                events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + " is hurt by the spikes!" });
                events.Add(new DamageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Damage = actual, NewHp = pkmn.CurrentHp, MaxHp = pkmn.MaxHp });
            }

            // Stealth Rock
            if (side.StealthRock && pkmn.Ability != AbilityId.MagicGuard)
            {
                // Rock effectiveness against the incoming types scales one eighth of max HP,
                // truncated and floored at 1. With MaxHp 160, a multiplier of 2 gives 40, 0.5
                // gives 10, and 0 still gives 1. Unlike the other hazards, this one does not check
                // IsGrounded.
                float multiplier = DamageCalculator.GetTypeEffectiveness(DaldedorType.Rock, pkmn.Types, pkmn);
                int damage = System.Math.Max(1, (int)(pkmn.MaxHp * multiplier / 8.0f));
                int actual = pkmn.ApplyDamage(damage);
                events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Message = "Pointed stones dug into " + pkmn.DisplayName + "!" });
                events.Add(new DamageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Damage = actual, NewHp = pkmn.CurrentHp, MaxHp = pkmn.MaxHp });
            }

            // Toxic Spikes
            if (side.ToxicSpikesLayers > 0 && pkmn.IsGrounded() && !pkmn.IsFainted)
            {
                if (pkmn.HasType(DaldedorType.Poison))
                {
                    // A grounded Poison type removes every layer even when it already has a
                    // status.
                    side.ToxicSpikesLayers = 0;
                    events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + " absorbed the Toxic Spikes!" });
                }
                else if (pkmn.Instance.Status == StatusCondition.None && !pkmn.HasType(DaldedorType.Steel))
                {
                    // Two or more layers inflict bad poison and one inflicts regular poison. Steel
                    // types and already statused Daldedor are left alone, and the layers stay in
                    // place.
                    if (side.ToxicSpikesLayers >= 2)
                    {
                        pkmn.Instance.Status = StatusCondition.BadPoison;
                        events.Add(new StatusEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Status = StatusCondition.BadPoison, DaldedorName = pkmn.DisplayName });
                    }
                    else
                    {
                        pkmn.Instance.Status = StatusCondition.Poison;
                        events.Add(new StatusEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Status = StatusCondition.Poison, DaldedorName = pkmn.DisplayName });
                    }
                }
            }

            // Sticky Web
            if (side.StickyWeb && pkmn.IsGrounded() && !pkmn.IsFainted)
            {
                events.Add(new MessageEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + " was caught in a sticky web!" });
                // The return value is the number of stages actually applied. When it is 0, only
                // the web message is emitted.
                int change = pkmn.ApplyStatChange(StatType.Speed, -1);
                if (change != 0)
                {
                    events.Add(new StatChangeEvent { IsPlayer = isPlayer, SlotIndex = pkmn.SlotIndex, Stat = "spe", Stages = change, DaldedorName = pkmn.DisplayName });
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = BattleUtils.StatChangeMessage(pkmn.DisplayName, "spe", change) });
                }
            }
        }

        /// <summary>
        /// Copies all stat stages and only the listed volatiles and counters; other volatiles on
        /// the new Daldedor stay at their defaults.
        /// </summary>
        private void TransferBatonPass(BattleDaldedor old, BattleDaldedor newPkmn)
        {
            newPkmn.AtkStage = old.AtkStage;
            newPkmn.DefStage = old.DefStage;
            newPkmn.SpAStage = old.SpAStage;
            newPkmn.SpDStage = old.SpDStage;
            newPkmn.SpeStage = old.SpeStage;
            newPkmn.AccuracyStage = old.AccuracyStage;
            newPkmn.EvasionStage = old.EvasionStage;

            // Confusion carries over with its remaining turn count; the other listed volatiles
            // carry over only as presence flags.
            if (old.HasVolatile("confusion")) { newPkmn.AddVolatile("confusion"); newPkmn.ConfusionTurns = old.ConfusionTurns; }
            if (old.HasVolatile("aquaring")) newPkmn.AddVolatile("aquaring");
            if (old.HasVolatile("ingrain")) newPkmn.AddVolatile("ingrain");
            if (old.HasVolatile("curse")) newPkmn.AddVolatile("curse");
            if (old.HasVolatile("lockon")) newPkmn.AddVolatile("lockon");
            if (old.HasVolatile("gastro_acid")) newPkmn.AddVolatile("gastro_acid");
            if (old.FocusEnergyActive) newPkmn.FocusEnergyActive = true;
            if (old.PowerTrick) newPkmn.PowerTrick = true;
            if (old.SubstituteHp > 0) newPkmn.SubstituteHp = old.SubstituteHp;
            if (old.MagnetRiseTurns > 0) newPkmn.MagnetRiseTurns = old.MagnetRiseTurns;
            if (old.TelekineseTurns > 0) newPkmn.TelekineseTurns = old.TelekineseTurns;
            if (old.HealBlockTurns > 0) newPkmn.HealBlockTurns = old.HealBlockTurns;
            if (old.EmbargoTurns > 0) newPkmn.EmbargoTurns = old.EmbargoTurns;
            // The same target reference is kept, so the seed keeps draining into whatever it
            // pointed at.
            if (old.LeechSeedTarget != null) newPkmn.LeechSeedTarget = old.LeechSeedTarget;
            // Any count of 0 or more is copied; a negative PerishCount is treated as no count and
            // left at the new Daldedor's default.
            if (old.PerishCount >= 0) newPkmn.PerishCount = old.PerishCount;
        }

        /// <summary>
        /// Initialize the first Daldedor on each side (considering format's active count).
        /// </summary>
        public List<BattleEvent> InitializeActiveSlots()
        {
            var events = new List<BattleEvent>();

            foreach (var side in _state.Sides)
            {
                // Capped by team size, so a one-member team in doubles leaves slot 1 null.
                int activeCount = System.Math.Min(side.ActiveSlots.Length, side.Team.Count);
                for (int i = 0; i < activeCount; i++)
                {
                    // A fainted member at an opening position leaves its slot empty; no later
                    // party member is pulled in to fill it. PartyIndex ends at the last filled
                    // slot.
                    if (side.Team[i].CurrentHp > 0)
                    {
                        var pkmn = new BattleDaldedor(side.Team[i], side.SideIndex, i);
                        side.SetSlot(i, pkmn);
                        side.PartyIndex = i;
                    }
                }
            }

            // Apply switch-in abilities and items
            foreach (var side in _state.Sides)
            {
                // Every active Daldedor's ability runs, player side first, before any item runs in
                // the next loop.
                foreach (var pkmn in side.ActiveSlots)
                {
                    if (pkmn != null && !pkmn.IsFainted)
                        _abilityProcessor.OnSwitchIn(pkmn, events);
                }
            }

            // Items get their own pass after all abilities, so an item reacts to whatever every
            // switch-in ability has already done.
            foreach (var side in _state.Sides)
            {
                foreach (var pkmn in side.ActiveSlots)
                {
                    if (pkmn != null && !pkmn.IsFainted)
                        _itemProcessor.OnSwitchIn(pkmn, events);
                }
            }

            return events;
        }
    }
}
