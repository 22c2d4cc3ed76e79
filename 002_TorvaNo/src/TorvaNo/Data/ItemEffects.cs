/*
 * Maps item ID strings to item types and applies each item's effect to a DaldedorInstance. Every
 * ID is first resolved to an ItemId through the DataManager.Instance singleton, except in
 * IsPokeball and CheckEvolutionStone. The Is* predicates and GetRepelSteps only classify items.
 * Apply always calls CanUse first, then dispatches to private helpers that change the target and
 * return a success flag and a message. Helpers that change EVs or level call
 * DaldedorFactory.CalculateStats afterwards so derived stats match. ApplySacredAsh skips CanUse
 * and works on a whole party list.
 */
using System;
using System.Collections.Generic;

namespace TorvaNo.Data
{
    /// <summary>
    /// Item effect system. Handles Pokeball checks, status cures, HP restoration, PP restoration,
    /// HP/PP up vitamins, wings, and other item applications.
    /// </summary>
    public static class ItemEffects
    {
        // ===== ID RESOLUTION =====

        /// <summary>
        /// Resolve a string item ID to enum. Accepts both numeric string and SCREAMING_SNAKE_CASE.
        /// </summary>
        private static ItemId Resolve(string itemId)
        {
            // Casts whatever integer DataManager returns, so every caller needs
            // DataManager.Instance to be set. Without the null-conditional used in IsPokeball, a
            // missing instance throws here.
            return (ItemId)DataManager.Instance.ResolveItemId(itemId);
        }

        // ===== EVOLUTION STONES =====

        public static bool IsEvolutionStone(string itemId)
        {
            ItemId id = Resolve(itemId);
            // Scale, coat and upgrade items count here along with the stones, so nine IDs qualify.
            return id == ItemId.Firestone || id == ItemId.WaterStone ||
                   id == ItemId.ThunderStone || id == ItemId.LeafStone ||
                   id == ItemId.Moonstone || id == ItemId.Sunstone ||
                   id == ItemId.DukScale || id == ItemId.MetalCoat ||
                   id == ItemId.UpGrade;
        }

        /// <summary>Check if using an evolution stone on this target triggers evolution.</summary>
        public static int CheckEvolutionStone(string itemId, DaldedorInstance target)
        {
            // A fainted target returns 0 without consulting EvolutionChecker. Otherwise the number
            // comes straight from CheckItemUse.
            if (target.IsFainted) return 0;
            return EvolutionChecker.CheckItemUse(target, itemId);
        }

        // ===== REPELS =====

        public static bool IsRepel(string itemId)
        {
            ItemId id = Resolve(itemId);
            return id == ItemId.Repel || id == ItemId.SuperRepel ||
                   id == ItemId.MaxRepel;
        }

        public static bool IsRod(string itemId)
        {
            ItemId id = Resolve(itemId);
            return id == ItemId.OldRod || id == ItemId.GoodRod || id == ItemId.SuperRod;
        }

        public static int GetRepelSteps(string itemId)
        {
            // Steps per tier are 100, 200 and 250. Any other ID yields 0, so a caller can test the
            // result instead of calling IsRepel first.
            return Resolve(itemId) switch
            {
                ItemId.Repel => 100,
                ItemId.SuperRepel => 200,
                ItemId.MaxRepel => 250,
                _ => 0
            };
        }

        // ===== BALLS =====

        public static bool IsPokeball(string itemId)
        {
            // Checks the catalog category instead of a list of enum values. The null-conditional
            // chain returns false when the manager or the item is missing.
            var item = DataManager.Instance?.GetItem(itemId);
            return item?.Category == ItemCategory.Pokeballs;
        }

        public static bool IsBattleStatItem(string itemId)
        {
            ItemId id = Resolve(itemId);
            // Relies on the ItemId values from XAttack through XAccuracy being contiguous. Dire
            // Hit lies outside that range and is added on its own.
            return (id >= ItemId.XAttack && id <= ItemId.XAccuracy) || id == ItemId.DireHit;
        }

        public static bool IsEscapeItem(string itemId)
        {
            ItemId id = Resolve(itemId);
            return id == ItemId.PokeDoll || id == ItemId.FluffyTail;
        }

        public static bool IsSacredAsh(string itemId)
        {
            return Resolve(itemId) == ItemId.SacredAsh;
        }

        public static bool IsEscapeRope(string itemId)
        {
            return Resolve(itemId) == ItemId.EscapeRope;
        }

        public static bool IsEncounterFlute(string itemId)
        {
            ItemId id = Resolve(itemId);
            return id == ItemId.BlueFlute || id == ItemId.YellowFlute;
        }

        // ===== HEALING =====

        /// <summary>
        /// Check if an item can be used on a Daldedor (has valid effect).
        /// </summary>
        public static bool CanUse(string itemId, DaldedorInstance target)
        {
            // Each case checks the precondition its effect needs, so Apply can assume it. Balls,
            // repels, stones and any other unlisted ID reach default and return false.
            ItemId id = Resolve(itemId);
            switch (id)
            {
                // HP Healing
                case ItemId.Potion: case ItemId.MaxPotion: case ItemId.HyperPotion: case ItemId.SuperPotion:
                case ItemId.FreshWater: case ItemId.SodaPop: case ItemId.Lemonade: case ItemId.MoomooMilk:
                case ItemId.EnergyPowder: case ItemId.EnergyRoot: case ItemId.BerryJuice:
                case ItemId.OranBerry: case ItemId.SitrusBerry:
                    // HP items need a living target below max HP. For example, 45/45 is refused.
                    return !target.IsFainted && target.CurrentHp < target.MaxHp;

                case ItemId.FullRestore:
                    // Full Restore fixes both HP and status, so either missing HP or any status
                    // allows it.
                    return !target.IsFainted && (target.CurrentHp < target.MaxHp || target.Status != StatusCondition.None);

                // Status Cures
                case ItemId.Antidote: case ItemId.PechaBerry:
                    // Both regular and bad poison qualify.
                    return !target.IsFainted && (target.Status == StatusCondition.Poison || target.Status == StatusCondition.BadPoison);
                case ItemId.BurnHeal: case ItemId.RawstBerry:
                    return !target.IsFainted && target.Status == StatusCondition.Burn;
                case ItemId.IceHeal: case ItemId.AspearBerry:
                    return !target.IsFainted && target.Status == StatusCondition.Freeze;
                // Blue Flute is grouped with the sleep cures here and in Apply, and is also
                // matched by IsEncounterFlute.
                case ItemId.Awakening: case ItemId.BlueFlute: case ItemId.ChestoBerry:
                    return !target.IsFainted && target.Status == StatusCondition.Sleep;
                case ItemId.ParalyzeHeal: case ItemId.CheriBerry:
                    return !target.IsFainted && target.Status == StatusCondition.Paralysis;
                case ItemId.FullHeal: case ItemId.HealPowder: case ItemId.LavaCookie:
                case ItemId.OldGateau: case ItemId.LumBerry:
                    return !target.IsFainted && target.Status != StatusCondition.None;

                // Revive
                case ItemId.Revive: case ItemId.MaxRevive: case ItemId.RevivalHerb:
                    // Revives are the only items that require a fainted target.
                    return target.IsFainted;

                // PP Restoration
                case ItemId.Ether: case ItemId.MaxEther: case ItemId.Elixir: case ItemId.MaxElixir:
                case ItemId.LeppaBerry:
                    // Passes if any move is missing PP. Which move gets restored is chosen later
                    // by RestorePpSingle.
                    return !target.IsFainted && HasDepletedMove(target);

                // Rare Candy
                case ItemId.RareCandy:
                    // Refused at GameConstants.MaxLevel, so ApplyRareCandy never runs on a capped
                    // target through Apply.
                    return !target.IsFainted && target.Level < GameConstants.MaxLevel;

                // HP/Stat vitamins
                case ItemId.HpUp:
                    // The lowercase stat key must match one that GetEv and SetEv recognise.
                    return !target.IsFainted && CanApplyVitamin(target, "hp");
                case ItemId.Protein:
                    return !target.IsFainted && CanApplyVitamin(target, "attack");
                case ItemId.Iron:
                    return !target.IsFainted && CanApplyVitamin(target, "defense");
                case ItemId.Calcium:
                    return !target.IsFainted && CanApplyVitamin(target, "spattack");
                case ItemId.Zinc:
                    return !target.IsFainted && CanApplyVitamin(target, "spdefense");
                case ItemId.Carbos:
                    return !target.IsFainted && CanApplyVitamin(target, "speed");

                // Wings
                case ItemId.HealthWing:
                    return !target.IsFainted && CanApplyWing(target, "hp");
                case ItemId.MuscleWing:
                    return !target.IsFainted && CanApplyWing(target, "attack");
                case ItemId.ResistWing:
                    return !target.IsFainted && CanApplyWing(target, "defense");
                case ItemId.GeniusWing:
                    return !target.IsFainted && CanApplyWing(target, "spattack");
                case ItemId.CleverWing:
                    return !target.IsFainted && CanApplyWing(target, "spdefense");
                case ItemId.SwiftWing:
                    return !target.IsFainted && CanApplyWing(target, "speed");

                // PP Up
                case ItemId.PpUp:
                    // Both PP items use the same upgradeable-move test. The flag only changes how
                    // far ApplyPpUp raises the cap.
                    return !target.IsFainted && HasPpUpgradeableMove(target, false);
                case ItemId.PpMax:
                    return !target.IsFainted && HasPpUpgradeableMove(target, true);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Apply an item's effect to a Daldedor. Returns (success, message).
        /// </summary>
        public static (bool success, string message) Apply(string itemId, DaldedorInstance target)
        {
            // Every helper below relies on this gate having passed. An unusable or unknown ID gets
            // this message before reaching the switch.
            if (!CanUse(itemId, target))
                return (false, "It won't have any effect.");

            ItemId id = Resolve(itemId);
            switch (id)
            {
                // === HP HEALING ===
                case ItemId.Potion:       return HealHp(target, 20);
                case ItemId.SuperPotion:  return HealHp(target, 50);
                case ItemId.HyperPotion:  return HealHp(target, 200);
                case ItemId.MaxPotion:    return HealHp(target, target.MaxHp);
                case ItemId.FreshWater:   return HealHp(target, 50);
                case ItemId.SodaPop:      return HealHp(target, 60);
                case ItemId.Lemonade:     return HealHp(target, 80);
                case ItemId.MoomooMilk:   return HealHp(target, 100);
                case ItemId.BerryJuice:   return HealHp(target, 20);
                case ItemId.OranBerry:    return HealHp(target, 10);
                // Heals a quarter of max HP, with a floor of 1. MaxHp 45 heals 11; MaxHp 3
                // computes 0 and is raised to 1.
                case ItemId.SitrusBerry:  return HealHp(target, Math.Max(1, target.MaxHp / 4));
                // Bitter medicines heal like the regular items, then lower happiness by the given
                // delta.
                case ItemId.EnergyPowder: return HealHpBitter(target, 50, -5);
                case ItemId.EnergyRoot:   return HealHpBitter(target, 200, -10);
                case ItemId.FullRestore:  return ApplyFullRestore(target);

                // === STATUS CURES ===
                case ItemId.Antidote: case ItemId.BurnHeal: case ItemId.IceHeal:
                case ItemId.Awakening: case ItemId.ParalyzeHeal: case ItemId.FullHeal:
                case ItemId.LavaCookie: case ItemId.OldGateau: case ItemId.BlueFlute:
                case ItemId.CheriBerry: case ItemId.ChestoBerry: case ItemId.PechaBerry:
                case ItemId.RawstBerry: case ItemId.AspearBerry: case ItemId.LumBerry:
                    // All these cures share CureStatus, which clears whatever status is set. Only
                    // CanUse decides which status each item may target.
                    return CureStatus(target);
                case ItemId.HealPowder: return CureStatusBitter(target, -5);

                // === REVIVE ===
                case ItemId.Revive:       return ApplyRevive(target, Math.Max(1, target.MaxHp / 2));
                case ItemId.MaxRevive:    return ApplyRevive(target, target.MaxHp);
                case ItemId.RevivalHerb:  return ReviveBitter(target, target.MaxHp, -15);

                // === PP RESTORATION ===
                case ItemId.Ether: case ItemId.LeppaBerry: return RestorePpSingle(target, 10);
                // 999 acts as a full restore because the PP helpers clamp to MaxPp.
                case ItemId.MaxEther:     return RestorePpSingle(target, 999);
                case ItemId.Elixir:       return RestorePpAll(target, 10);
                case ItemId.MaxElixir:    return RestorePpAll(target, 999);

                // === RARE CANDY ===
                case ItemId.RareCandy: return ApplyRareCandy(target);

                // === HP/STAT VITAMINS ===
                case ItemId.HpUp:      return ApplyVitamin(target, "hp", "HP");
                case ItemId.Protein:   return ApplyVitamin(target, "attack", "Attack");
                case ItemId.Iron:      return ApplyVitamin(target, "defense", "Defense");
                case ItemId.Calcium:   return ApplyVitamin(target, "spattack", "Sp. Atk");
                case ItemId.Zinc:      return ApplyVitamin(target, "spdefense", "Sp. Def");
                case ItemId.Carbos:    return ApplyVitamin(target, "speed", "Speed");

                // === WINGS ===
                case ItemId.HealthWing:  return ApplyWing(target, "hp", "HP");
                case ItemId.MuscleWing:  return ApplyWing(target, "attack", "Attack");
                case ItemId.ResistWing:  return ApplyWing(target, "defense", "Defense");
                case ItemId.GeniusWing:  return ApplyWing(target, "spattack", "Sp. Atk");
                case ItemId.CleverWing:  return ApplyWing(target, "spdefense", "Sp. Def");
                case ItemId.SwiftWing:   return ApplyWing(target, "speed", "Speed");

                // === PP UP ===
                case ItemId.PpUp:  return ApplyPpUp(target, false);
                case ItemId.PpMax: return ApplyPpUp(target, true);

                default:
                    // Every ID CanUse accepts has a branch above, so this is reached only if the
                    // two switches stop matching.
                    return (false, "It won't have any effect.");
            }
        }

        /// <summary>
        /// Apply Sacred Ash: revive all fainted party Daldedor to full HP.
        /// </summary>
        public static (bool success, string message) ApplySacredAsh(List<DaldedorInstance> party)
        {
            // Fails only when no member was fainted, which includes an empty list. Each fainted
            // member gets full HP and no status.
            int revived = 0;
            foreach (var pkmn in party)
            {
                if (pkmn.IsFainted)
                {
                    pkmn.CurrentHp = pkmn.MaxHp;
                    pkmn.Status = StatusCondition.None;
                    revived++;
                }
            }

            if (revived == 0)
                return (false, "It won't have any effect.");

            return (true, "All fainted Daldedor were revived!");
        }

        // ===== PRIVATE HELPERS =====

        private static (bool, string) HealHp(DaldedorInstance p, int amount)
        {
            // The message reports the HP actually gained. For example, CurrentHp 30, MaxHp 45 and
            // amount 20 give 45 HP, reported as 15 rather than 20.
            int oldHp = p.CurrentHp;
            p.CurrentHp = Math.Min(p.CurrentHp + amount, p.MaxHp);
            int healAmount = p.CurrentHp - oldHp;
            return (true, $"{p.DisplayName} had its HP restored by {healAmount} points!");
        }

        private static (bool, string) HealHpBitter(DaldedorInstance p, int amount, int happinessDelta)
        {
            var result = HealHp(p, amount);
            // HealHp always succeeds, so the happiness change always applies. The clamp keeps it
            // within 0 to 255, e.g. happiness 3 with a delta of -5 becomes 0.
            if (result.Item1)
            {
                p.Happiness = Math.Clamp(p.Happiness + happinessDelta, 0, 255);
            }
            return result;
        }

        private static (bool, string) ApplyFullRestore(DaldedorInstance p)
        {
            // Sets HP to max and clears status without checking either. CanUse already ensured at
            // least one needed fixing.
            p.CurrentHp = p.MaxHp;
            p.Status = StatusCondition.None;
            return (true, $"{p.DisplayName}'s HP was fully restored!");
        }

        private static (bool, string) CureStatus(DaldedorInstance p)
        {
            // The name is read before the status is cleared because the message needs it. Poison
            // and bad poison share the word "poisoning".
            string statusName = p.Status switch
            {
                StatusCondition.Burn => "burn",
                StatusCondition.Freeze => "frozen status",
                StatusCondition.Paralysis => "paralysis",
                StatusCondition.Poison or StatusCondition.BadPoison => "poisoning",
                StatusCondition.Sleep => "sleep",
                _ => "status problem"
            };
            // Clears any status, whichever item was used.
            p.Status = StatusCondition.None;
            return (true, $"{p.DisplayName} was cured of its {statusName}!");
        }

        private static (bool, string) CureStatusBitter(DaldedorInstance p, int happinessDelta)
        {
            var result = CureStatus(p);
            if (result.Item1)
            {
                p.Happiness = Math.Clamp(p.Happiness + happinessDelta, 0, 255);
            }
            return result;
        }

        private static (bool, string) ApplyRevive(DaldedorInstance p, int hp)
        {
            // The Min clamp lets callers pass MaxHp directly or any larger value.
            p.CurrentHp = Math.Min(hp, p.MaxHp);
            p.Status = StatusCondition.None;
            return (true, $"{p.DisplayName} was revived!");
        }

        private static (bool, string) ReviveBitter(DaldedorInstance p, int hp, int happinessDelta)
        {
            var result = ApplyRevive(p, hp);
            if (result.Item1)
            {
                p.Happiness = Math.Clamp(p.Happiness + happinessDelta, 0, 255);
            }
            return result;
        }

        private static (bool, string) RestorePpSingle(DaldedorInstance p, int amount)
        {
            // Restores only the first non-null move, in slot order, that is below its max. With
            // slots at 5/15 and 0/10, an Ether raises slot one to 15 and leaves slot two
            // untouched.
            for (int i = 0; i < p.Moves.Length; i++)
            {
                var move = p.Moves[i];
                if (move != null && move.CurrentPp < move.MaxPp)
                {
                    int oldPp = move.CurrentPp;
                    move.CurrentPp = Math.Min(move.CurrentPp + amount, move.MaxPp);
                    // The message reports PP actually gained, which can be less than the amount
                    // when the clamp applies.
                    return (true, $"{move.MoveName}'s PP was restored by {move.CurrentPp - oldPp}!");
                }
            }
            return (false, "It won't have any effect.");
        }

        private static (bool, string) RestorePpAll(DaldedorInstance p, int amount)
        {
            // Sums the PP gained across every non-null move. A total of 0 means all moves were
            // already full.
            int restored = 0;
            foreach (var move in p.Moves)
            {
                if (move != null)
                {
                    int oldPp = move.CurrentPp;
                    move.CurrentPp = Math.Min(move.CurrentPp + amount, move.MaxPp);
                    restored += move.CurrentPp - oldPp;
                }
            }
            if (restored == 0)
                return (false, "It won't have any effect.");

            return (true, $"{p.DisplayName}'s PP was restored!");
        }

        private static (bool, string) ApplyRareCandy(DaldedorInstance p)
        {
            int oldMaxHp = p.MaxHp;
            // The Min keeps the level at the cap, which CanUse already enforces.
            p.Level = Math.Min(p.Level + 1, GameConstants.MaxLevel);

            // Recalculate stats
            DaldedorFactory.CalculateStats(p);

            // Heal the difference in max HP
            p.CurrentHp += Math.Max(0, p.MaxHp - oldMaxHp);

            // Reset exp for next level
            p.CurrentExp = 0;
            // When the species is not found, ExpToNextLevel keeps its previous value even though
            // CurrentExp was reset.
            var species = DataManager.Instance.GetSpecies(p.SpeciesDexNumber);
            if (species != null)
            {
                p.ExpToNextLevel = DataManager.Instance.GetExpToNextLevel(species.GrowthRate, p.Level);
            }

            // Happiness
            HappinessManager.OnLevelUp(p);

            // Reports the new level after recalculation and happiness update.
            return (true, $"{p.DisplayName} grew to Lv. {p.Level}!");
        }

        private static bool HasDepletedMove(DaldedorInstance p)
        {
            foreach (var move in p.Moves)
            {
                // Any single move below its max is enough. Null slots are skipped.
                if (move != null && move.CurrentPp < move.MaxPp) return true;
            }
            return false;
        }

        // ===== VITAMINS (HP UP, PROTEIN, IRON, CALCIUM, ZINC, CARBOS) =====
        // +10 EV per use into the matching stat, capped at 100 EV per stat and 510 EV total.

        private static bool CanApplyVitamin(DaldedorInstance p, string stat)
        {
            if (p.EVs == null) return true;
            // The total across all six EVs enforces the 510 overall cap before the per-stat 100
            // check. A stat at 95 with a total of 400 still passes.
            int total = p.EVs.Hp + p.EVs.Attack + p.EVs.Defense + p.EVs.SpAttack + p.EVs.SpDefense + p.EVs.Speed;
            if (total >= 510) return false;
            int current = GetEv(p, stat);
            return current < 100;
        }

        private static (bool, string) ApplyVitamin(DaldedorInstance p, string stat, string displayName)
        {
            if (p.EVs == null) return (false, "It won't have any effect.");
            int current = GetEv(p, stat);
            if (current >= 100) return (false, "It won't have any effect.");

            // The gain is the smallest of 10, room under 100 and room under 510. A stat at 95 with
            // a total of 505 gives min(10, 5) = 5, then min(5, 5) = 5.
            int gain = Math.Min(10, 100 - current);
            int total = p.EVs.Hp + p.EVs.Attack + p.EVs.Defense + p.EVs.SpAttack + p.EVs.SpDefense + p.EVs.Speed;
            gain = Math.Min(gain, 510 - total);
            // After the per-stat check, this triggers only when the total is already 510 or more.
            if (gain <= 0) return (false, "It won't have any effect.");

            SetEv(p, stat, current + gain);
            // Stats are recomputed after the EV write so the rise takes effect at once.
            DaldedorFactory.CalculateStats(p);
            return (true, $"{p.DisplayName}'s {displayName} rose!");
        }

        /// <summary>
        /// Unrecognised keys read as 0, and SetEv ignores them, so a mistyped key changes nothing.
        /// </summary>
        private static int GetEv(DaldedorInstance p, string stat) => stat switch
        {
            "hp" => p.EVs.Hp,
            "attack" => p.EVs.Attack,
            "defense" => p.EVs.Defense,
            "spattack" => p.EVs.SpAttack,
            "spdefense" => p.EVs.SpDefense,
            "speed" => p.EVs.Speed,
            _ => 0
        };

        private static void SetEv(DaldedorInstance p, string stat, int value)
        {
            switch (stat)
            {
                case "hp": p.EVs.Hp = value; break;
                case "attack": p.EVs.Attack = value; break;
                case "defense": p.EVs.Defense = value; break;
                case "spattack": p.EVs.SpAttack = value; break;
                case "spdefense": p.EVs.SpDefense = value; break;
                case "speed": p.EVs.Speed = value; break;
            }
        }

        // ===== WINGS (HEALTH WING, MUSCLE WING, ...) =====
        // +1 EV per use into the matching stat, capped at 255 per stat and 510 EV total.
        // Friendship is not modified — wings only affect EVs.

        private static bool CanApplyWing(DaldedorInstance p, string stat)
        {
            if (p.EVs == null) return true;
            int total = p.EVs.Hp + p.EVs.Attack + p.EVs.Defense + p.EVs.SpAttack + p.EVs.SpDefense + p.EVs.Speed;
            if (total >= 510) return false;
            // Wings allow up to 255 per stat instead of 100, but the 510 total still applies.
            return GetEv(p, stat) < 255;
        }

        private static (bool, string) ApplyWing(DaldedorInstance p, string stat, string displayName)
        {
            if (p.EVs == null) return (false, "It won't have any effect.");
            int current = GetEv(p, stat);
            if (current >= 255) return (false, "It won't have any effect.");

            int total = p.EVs.Hp + p.EVs.Attack + p.EVs.Defense + p.EVs.SpAttack + p.EVs.SpDefense + p.EVs.Speed;
            if (total >= 510) return (false, "It won't have any effect.");

            // Exactly one point per use. The 510 check above guarantees the one point fits.
            SetEv(p, stat, current + 1);
            DaldedorFactory.CalculateStats(p);
            return (true, $"{p.DisplayName}'s {displayName} rose!");
        }

        // ===== PP UP (per-move upgrade, max +60%) =====
        // PP_UP adds 20% of the original max; PP_MAX jumps straight to +60%.

        private static bool HasPpUpgradeableMove(DaldedorInstance p, bool isMax)
        {
            foreach (var move in p.Moves)
            {
                if (move == null) continue;
                // The cap is 1.6 times base PP in integer math. Base 15 gives 24, base 5 gives 8,
                // and base 1 gives 1, which is never upgradeable.
                int cap = GetBaseMaxPp(move) * 8 / 5; // base + 3 * 20% (80/50 = 1.6x)
                if (move.MaxPp < cap) return true;
            }
            return false;
        }

        private static (bool, string) ApplyPpUp(DaldedorInstance p, bool isMax)
        {
            // Find the first move that can still be upgraded.
            for (int i = 0; i < p.Moves.Length; i++)
            {
                var move = p.Moves[i];
                if (move == null) continue;
                int baseMax = GetBaseMaxPp(move);
                int cap = baseMax * 8 / 5; // +60%
                // Only the first move still under its cap is raised; later moves wait for further
                // uses.
                if (move.MaxPp >= cap) continue;

                if (isMax)
                {
                    move.MaxPp = cap;
                }
                else
                {
                    // The step is a fifth of base PP, with a floor of 1. Base 15 goes 15, 18, 21,
                    // 24; base 4 has cap 6, and its step of 0 is raised to 1.
                    int step = Math.Max(1, baseMax / 5); // +20% of base
                    move.MaxPp = Math.Min(move.MaxPp + step, cap);
                }
                // This reduces to setting CurrentPp to the new MaxPp, refilling the upgraded move.
                move.CurrentPp = Math.Min(move.CurrentPp + (move.MaxPp - move.CurrentPp), move.MaxPp);
                return (true, $"{move.MoveName}'s PP was raised!");
            }
            return (false, "It won't have any effect.");
        }

        private static int GetBaseMaxPp(MoveSlot move)
        {
            var moveData = DataManager.Instance.GetMove(move.MoveName);
            // If the move is missing from catalog data, the current MaxPp is used as the base, so
            // the cap is derived from that value.
            return moveData?.Pp ?? move.MaxPp;
        }
    }
}
