using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Represents one side (team) of a Daldedor battle.
    /// Side 0 = player trainer, Side 1 = enemy trainer.
    /// </summary>
    public class BattleSide
    {
        /// <summary>Full team (1-6 Daldedor). Only a subset are on the field.</summary>
        public List<DaldedorInstance> Team { get; }

        /// <summary>ActiveSlots.Length = number of on-field Daldedor. 1 for singles, 2 for doubles.</summary>
        public BattleDaldedor[] ActiveSlots { get; set; }

        /// <summary>Which side: 0 = player, 1 = enemy.</summary>
        public int SideIndex { get; }

        /// <summary>Index of the Daldedor currently in the first active slot (slot 0).</summary>
        public int PartyIndex { get; set; }

        // -- Side-wide conditions --
        public int ReflectTurns { get; set; }
        /// <summary>
        /// Each *Turns counter means active while above zero and is counted down by
        /// TickSideConditions, so a value set to 5 lasts five end-of-turn ticks.
        /// </summary>
        public int LightScreenTurns { get; set; }
        public int SafeguardTurns { get; set; }
        public int MistTurns { get; set; }
        public int TailwindTurns { get; set; }
        public int LuckyChantTurns { get; set; }

        // -- Entry hazards --
        public int SpikesLayers { get; set; }
        /// <summary>
        /// Layer count is read by ApplyEntryHazards: one layer poisons, two or more badly poison.
        /// </summary>
        public int ToxicSpikesLayers { get; set; }
        public bool StealthRock { get; set; }
        public bool StickyWeb { get; set; }

        // -- Timed switch effects (singles uses index 0) --
        public int[] WishTurns { get; private set; }
        public int[] WishHealAmount { get; private set; }
        public int[] FutureSightTurns { get; private set; }
        public int[] FutureSightDamage { get; private set; }
        public string[] FutureSightMoveName { get; private set; }

        // -- Doubles-specific --
        public bool WideGuardActive { get; set; }
        public bool QuickGuardActive { get; set; }

        // -- Healing Wish / Lunar Dance pending flags --
        public bool HealingWishPending { get; set; }
        public bool LunarDancePending { get; set; }

        /// <summary>Whether the ally fainted last turn (for protect chain penalty).</summary>
        public bool AllyFaintedLastTurn { get; set; }

        /// <summary>
        /// activeCount fixes the length of ActiveSlots and of every per-slot array; team is kept by
        /// reference, so HP changes to its members show up in HasAliveDaldedor.
        /// </summary>
        public BattleSide(List<DaldedorInstance> team, int sideIndex, int activeCount)
        {
            Team = team;
            SideIndex = sideIndex;
            ActiveSlots = new BattleDaldedor[activeCount];
            WishTurns = new int[activeCount];
            WishHealAmount = new int[activeCount];
            FutureSightTurns = new int[activeCount];
            FutureSightDamage = new int[activeCount];
            FutureSightMoveName = new string[activeCount];
        }

        /// <summary>Get the active Daldedor at a given slot index.</summary>
        public BattleDaldedor GetSlot(int slotIndex)
        {
            // Out-of-range slots return null rather than throwing, so callers asking for slot 1 in
            // singles get null.
            if (slotIndex >= 0 && slotIndex < ActiveSlots.Length)
                return ActiveSlots[slotIndex];
            return null;
        }

        /// <summary>Set the active Daldedor at a given slot index.</summary>
        public void SetSlot(int slotIndex, BattleDaldedor daldedor)
        {
            // Out-of-range writes are silently ignored.
            if (slotIndex >= 0 && slotIndex < ActiveSlots.Length)
                ActiveSlots[slotIndex] = daldedor;
        }

        /// <summary>Tick side conditions at end of turn. Returns events.</summary>
        public List<BattleEvent> TickSideConditions()
        {
            var events = new List<BattleEvent>();
            // Side 0 is the player, so messages read "Your" for it and "The opposing" for side 1.
            bool isPlayer = SideIndex == 0;

            // A counter is decremented only while positive and announces expiry on the tick that
            // reaches zero; a counter already at zero produces no event.
            if (ReflectTurns > 0)
            {
                ReflectTurns--;
                if (ReflectTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Reflect wore off!" });
            }
            if (LightScreenTurns > 0)
            {
                LightScreenTurns--;
                if (LightScreenTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Light Screen wore off!" });
            }
            if (SafeguardTurns > 0)
            {
                SafeguardTurns--;
                if (SafeguardTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Safeguard wore off!" });
            }
            if (MistTurns > 0)
            {
                MistTurns--;
                if (MistTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Mist wore off!" });
            }
            if (TailwindTurns > 0)
            {
                TailwindTurns--;
                if (TailwindTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Tailwind petered out!" });
            }
            if (LuckyChantTurns > 0)
            {
                LuckyChantTurns--;
                if (LuckyChantTurns == 0)
                    events.Add(new MessageEvent { IsPlayer = isPlayer, Message = (isPlayer ? "Your" : "The opposing") + " team's Lucky Chant wore off!" });
            }

            // Hazards, guards and pending wishes are not ticked here.
            return events;
        }

        /// <summary>Check if any Daldedor in the team is alive.</summary>
        public bool HasAliveDaldedor()
        {
            for (int i = 0; i < Team.Count; i++)
            {
                // Counts the whole team, including benched members, so an empty team returns
                // false.
                if (Team[i].CurrentHp > 0) return true;
            }
            return false;
        }

        /// <summary>Check if this side has a specific condition active.</summary>
        public bool HasCondition(SideCondition condition)
        {
            switch (condition)
            {
                case SideCondition.Reflect: return ReflectTurns > 0;
                case SideCondition.LightScreen: return LightScreenTurns > 0;
                case SideCondition.Safeguard: return SafeguardTurns > 0;
                case SideCondition.Mist: return MistTurns > 0;
                case SideCondition.Tailwind: return TailwindTurns > 0;
                // Hazards report as present from the first layer or flag, and Healing Wish and
                // Lunar Dance report while still pending.
                case SideCondition.Spikes: return SpikesLayers > 0;
                case SideCondition.ToxicSpikes: return ToxicSpikesLayers > 0;
                case SideCondition.StealthRock: return StealthRock;
                case SideCondition.StickyWeb: return StickyWeb;
                case SideCondition.LuckyChant: return LuckyChantTurns > 0;
                case SideCondition.WideGuard: return WideGuardActive;
                case SideCondition.QuickGuard: return QuickGuardActive;
                case SideCondition.HealingWish: return HealingWishPending;
                case SideCondition.LunarDance: return LunarDancePending;
                // Conditions without a field on this side report false.
                default: return false;
            }
        }
    }

    /// <summary>
    /// Represents the full state of a Daldedor battle.
    /// Supports singles and doubles via BattleFormat.
    /// </summary>
    public class BattleState
    {
        /// <summary>Battle format (Singles, Doubles, etc.). Null defaults to Singles.</summary>
        public BattleFormat Format { get; }

        /// <summary>Sides[0] = player, Sides[1] = enemy.</summary>
        public BattleSide[] Sides { get; }

        // -- Compatibility accessors for singles (Slot 0) --
        public BattleDaldedor PlayerActive => Sides[0].ActiveSlots[0];
        /// <summary>
        /// These accessors always read slot 0; in doubles they ignore slot 1, and they return null
        /// before the slot is filled.
        /// </summary>
        public BattleDaldedor EnemyActive => Sides[1].ActiveSlots[0];
        /// <summary>The side facing the given side (two sides: 0 and 1).</summary>
        public BattleSide GetOpposingSide(int sideIndex) => Sides[1 - sideIndex];
        public List<DaldedorInstance> PlayerParty => Sides[0].Team;
        public List<DaldedorInstance> EnemyParty => Sides[1].Team;
        public int EnemyPartyIndex { get => Sides[1].PartyIndex; set => Sides[1].PartyIndex = value; }
        public string TrainerName { get; set; } = "";

        // -- Field conditions --
        public Weather CurrentWeather { get; set; }
        public int WeatherTurns { get; set; }
        public Terrain CurrentTerrain { get; set; }
        public int TerrainTurns { get; set; }
        public int TrickRoomTurns { get; set; }
        public int GravityTurns { get; set; }
        public int MagicRoomTurns { get; set; }
        public int WonderRoomTurns { get; set; }

        // -- Echoed Voice --
        public int EchoedVoiceCounter { get; set; }
        public bool EchoedVoiceUsedThisTurn { get; set; }

        // -- Instruct/Copycat --
        public MoveId LastMoveUsedOnField { get; set; }

        // -- General --
        public int TurnNumber { get; set; }
        public BattleResultType Result { get; set; }
        public bool IsWild { get; set; }
        public int FleeAttempts { get; set; }

        // -- Location flags --
        public bool IsNight { get; set; }
        public bool IsWater { get; set; }
        public bool IsCave { get; set; }

        public int PrizeMoney { get; set; }
        public bool MoneyDoubled { get; set; }

        public BattleState(List<DaldedorInstance> playerTeam, List<DaldedorInstance> enemyTeam, BattleFormat format)
        {
            // A null format falls back to Singles, so ActivePerSide is never read from null.
            Format = format ?? BattleFormat.Singles;
            int activeCount = Format.ActivePerSide;
            // Both sides get the same number of active slots.
            Sides = new BattleSide[2];
            Sides[0] = new BattleSide(playerTeam, 0, activeCount);
            Sides[1] = new BattleSide(enemyTeam, 1, activeCount);
        }

        /// <summary>Check if player has any non-fainted Daldedor at all (not just on field).</summary>
        public bool PlayerHasAliveDaldedor()
        {
            var team = Sides[0].Team;
            for (int i = 0; i < team.Count; i++)
            {
                // Benched members count, so a fainted active Daldedor with a living bench member
                // still returns true.
                if (team[i].CurrentHp > 0) return true;
            }
            return false;
        }

        /// <summary>Check if enemy has any non-fainted Daldedor at all.</summary>
        public bool EnemyHasAliveDaldedor()
        {
            var team = Sides[1].Team;
            for (int i = 0; i < team.Count; i++)
            {
                if (team[i].CurrentHp > 0) return true;
            }
            return false;
        }

        /// <summary>Get all active on-field BattleDaldedor across all sides and slots.</summary>
        public List<BattleDaldedor> GetAllActiveBySpeed(bool trickRoom = false)
        {
            var daldedor = new List<BattleDaldedor>();
            foreach (var side in Sides)
            {
                foreach (var slot in side.ActiveSlots)
                {
                    // Empty and fainted slots are left out, so the list can be shorter than the
                    // total slot count.
                    if (slot != null && !slot.IsFainted)
                        daldedor.Add(slot);
                }
            }

            // Speed is recomputed at each comparison, and equal speeds compare as 0, so their
            // relative order is not fixed by List.Sort, which is not stable.
            daldedor.Sort((a, b) =>
            {
                int speedA = a.GetEffectiveSpeed(this);
                int speedB = b.GetEffectiveSpeed(this);
                // Either the argument or a running Trick Room flips the order to slowest first;
                // the two do not cancel each other.
                if (trickRoom || TrickRoomTurns > 0)
                    return speedA.CompareTo(speedB);
                return speedB.CompareTo(speedA);
            });

            return daldedor;
        }
    }
}
