/*
 * Implements battle abilities as subclasses of AbilityScript. Each overrides hooks that the battle
 * engine calls with an AbilityContext, such as OnStart, OnDamagingHit, OnAfterDamage, OnResidual,
 * OnTryStatChange, or the power and stat modifiers. The scripts read the holder from ctx.Daldedor
 * and the other battler from ctx.Attacker or from the opposing side in ctx.State. They report what
 * happened by appending events to the shared ctx.Events list in the order they should be shown.
 * State such as HP, status, stat stages, weather and types is changed directly or through the
 * ctx.ApplyStatChange callback, and bool hooks return false to block the action they guard.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace AbilityScripts
{
    /// <summary>
    /// Adds no behaviour of its own; every hook keeps the base AbilityScript behaviour.
    /// </summary>
    public class EmptyAbilityScript : AbilityScript
    {
    }

    public class RecoilOnContactScript : AbilityScript
    {
        public override void OnDamagingHit(AbilityContext ctx)
        {
            // Deal 1/4 of the attacker's max HP when fainted by a contact move
            if (!ctx.Daldedor.IsFainted) return;
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;
            // Attackers with Magic Guard take no damage from this ability.
            if (ctx.Attacker.Ability == AbilityId.MagicGuard) return;

            // Integer division with a floor of 1: an attacker with 150 max HP takes 37, and one
            // with 3 max HP still takes 1.
            int recoilDmg = Math.Max(1, ctx.Attacker.MaxHp / 4);
            // ApplyDamage returns the HP actually removed, which the events use so the shown
            // damage matches the new HP; nothing is queued if it is 0.
            int actual = ctx.Attacker.ApplyDamage(recoilDmg);
            if (actual > 0)
            {
                // The activation is credited to the holder, while the damage and message events
                // point at the attacker, so the events carry different side and slot values.
                ctx.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    DaldedorName = ctx.Daldedor.DisplayName,
                    AbilityName = StringDecryptor.GetString636()
                });
                ctx.Events.Add(new DamageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Damage = actual,
                    NewHp = ctx.Attacker.CurrentHp,
                    MaxHp = ctx.Attacker.MaxHp
                });
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Message = ctx.Attacker.DisplayName + StringDecryptor.GetString618() + ctx.Daldedor.DisplayName + StringDecryptor.GetString637()
                });
            }
        }
    }

    /// <summary>
    /// Raises base power by 30% when every other living active battler has already moved this turn,
    /// checked when the damage is worked out.
    /// </summary>
    public class LastMoverPowerBoostScript : AbilityScript
    {
        public override int OnBasePower(AbilityContext ctx, int power)
        {
            // Analytic: 1.3x power when last to move (checked at damage time)
            var orderedAll = ctx.State.GetAllActiveBySpeed(false);
            // Starts true, so a holder with no other living battler on the field counts as moving
            // last.
            bool isLast = true;
            // The order returned does not matter here; the loop only looks for anyone who still
            // has to move and stops at the first one.
            foreach (var p in orderedAll)
            {
                // The holder itself is skipped; its own MovedThisTurn flag is never consulted.
                if (p == ctx.Daldedor) continue;
                // Fainted battlers cannot act, so they never stop the boost.
                if (p.IsFainted) continue;
                if (!p.MovedThisTurn) { isLast = false; break; }
            }
            // Integer math truncates: power 80 becomes 104, and power 75 becomes 97 (975 / 10).
            return isLast ? power * 13 / 10 : power;
        }
    }

    public class CriticalHitAttackMaxScript : AbilityScript
    {
        public override void OnDamagingHit(AbilityContext ctx)
        {
            // Anger Point: if hit by a critical hit, max Attack stat
            if (ctx.Daldedor.IsFainted) return;
            // Any critical hit qualifies, whatever damage it dealt, as long as the holder survived
            // it.
            if (!ctx.IsCritical) return;

            // The stage is assigned directly rather than through ctx.ApplyStatChange, so the
            // result is the maximum whatever the previous stage was.
            ctx.Daldedor.AtkStage = GameConstants.MaxStatStage;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString638()
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                Message = ctx.Daldedor.DisplayName + StringDecryptor.GetString639()
            });
        }
    }

    /// <summary>
    /// On entry, scans the living foes' move sets and announces the ability once if any move could
    /// hit the holder super-effectively or is one of the listed one-hit moves.
    /// </summary>
    public class AnticipationScript : AbilityScript
    {
        public override void OnStart(AbilityContext ctx)
        {
            // Anticipation: detect super-effective incoming move
            var daldedor = ctx.Daldedor;
            var opponentSide = ctx.State.GetOpposingSide(daldedor.SideIndex);
            bool detected = false;

            // Stops at the first match: the breaks leave the inner loop, and the detected check
            // after it leaves the outer one, so at most one pair of events is queued.
            foreach (var opp in opponentSide.ActiveSlots)
            {
                if (opp == null || opp.IsFainted) continue;
                foreach (var moveSlot in opp.Instance.Moves)
                {
                    // Empty move slots and moves missing from DataManager are skipped rather than
                    // treated as threats.
                    if (moveSlot == null || string.IsNullOrEmpty(moveSlot.MoveName)) continue;
                    var moveData = DataManager.Instance?.GetMove(moveSlot.MoveName);
                    if (moveData == null) continue;

                    // OHKO moves
                    if (moveData.MoveEnum == MoveId.Fissure || moveData.MoveEnum == MoveId.SheerCold ||
                        moveData.MoveEnum == MoveId.HornDrill || moveData.MoveEnum == MoveId.Guillotine)
                    {
                        // The listed one-hit moves count as detected before the Status check,
                        // without any type comparison.
                        detected = true;
                        break;
                    }

                    // Status moves never trigger detection, even if their type would be
                    // super-effective.
                    if (moveData.Category == MoveCategory.Status) continue;

                    var moveType = moveData.Type;
                    // Hidden Power's listed type is replaced by the type derived from that
                    // opponent's IVs, so the check uses the type the move would really have.
                    if (moveData.MoveEnum == MoveId.HiddenPower)
                        moveType = GetHiddenPowerType(opp);

                    // The value must be strictly greater than 1: neutral 1 does not count, and
                    // with no type chart loaded every result is 1, so nothing is detected by type.
                    float eff = GetEffectiveness(moveType, daldedor);
                    if (eff > 1f)
                    {
                        detected = true;
                        break;
                    }
                }
                if (detected) break;
            }

            if (detected)
            {
                ctx.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = daldedor.SideIndex == 0,
                    SlotIndex = daldedor.SlotIndex,
                    DaldedorName = daldedor.DisplayName,
                    AbilityName = StringDecryptor.GetString640()
                });
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = daldedor.SideIndex == 0,
                    SlotIndex = daldedor.SlotIndex,
                    Message = daldedor.DisplayName + StringDecryptor.GetString641()
                });
            }
        }

        /// <summary>
        /// Sixteen types indexed 0 to 15 by GetHiddenPowerType; their order fixes which IV pattern
        /// maps to which type.
        /// </summary>
        private static readonly DaldedorType[] HiddenPowerTypes = {
            DaldedorType.Fighting, DaldedorType.Flying, DaldedorType.Poison, DaldedorType.Ground,
            DaldedorType.Rock, DaldedorType.Bug, DaldedorType.Ghost, DaldedorType.Steel,
            DaldedorType.Fire, DaldedorType.Water, DaldedorType.Grass, DaldedorType.Electric,
            DaldedorType.Psychic, DaldedorType.Ice, DaldedorType.Dragon, DaldedorType.Dark
        };

        /// <summary>
        /// Builds a 6-bit number from the lowest bit of each IV, with HP as bit 0 up to Sp. Defense
        /// as bit 5, giving 0 to 63, then scales it to 0 to 15. With all IVs odd the sum is 63 and
        /// the index is 63*15/63 = 15 (Dark); with only HP and Attack odd the sum is 3 and the
        /// index is 45/63 = 0 (Fighting). A battler with no IVs gets Dark.
        /// </summary>
        private static DaldedorType GetHiddenPowerType(BattleDaldedor attacker)
        {
            var ivs = attacker.Instance?.IVs;
            if (ivs == null) return DaldedorType.Dark;
            int h = ivs.Hp & 1;
            int a = ivs.Attack & 1;
            int d = ivs.Defense & 1;
            int s = ivs.Speed & 1;
            int c = ivs.SpAttack & 1;
            int sd = ivs.SpDefense & 1;
            int idx = (h + 2 * a + 4 * d + 8 * s + 16 * c + 32 * sd) * 15 / 63;
            return HiddenPowerTypes[idx];
        }

        private static float GetEffectiveness(DaldedorType moveType, BattleDaldedor target)
        {
            // Without a loaded type chart every matchup is reported as a neutral 1.
            var tc = DataManager.Instance?.TypeChart;
            if (tc == null) return 1f;
            return tc.GetEffectiveness(moveType, target.Types);
        }
    }

    public class GroundedTrapScript : AbilityScript
    {
        /// <summary>
        /// Traps an opponent exactly when IsGrounded returns true for it; nothing about the holder
        /// is checked.
        /// </summary>
        public override bool OnTrapCheck(AbilityContext ctx, BattleDaldedor opponent)
        {
            // Grounded opponents get trapped
            return opponent.IsGrounded();
        }
    }

    public class BadDreamsScript : AbilityScript
    {
        public override void OnResidual(AbilityContext ctx)
        {
            // Bad Dreams: sleeping opponents take 1/8 max HP damage at end of turn
            var daldedor = ctx.Daldedor;
            // A fainted holder does nothing; a living one damages every sleeping opponent in the
            // active slots.
            if (daldedor.IsFainted) return;

            var opponentSide = ctx.State.GetOpposingSide(daldedor.SideIndex);
            foreach (var opp in opponentSide.ActiveSlots)
            {
                if (opp == null || opp.IsFainted) continue;
                // Only the Sleep status counts; foes with other statuses or no status are passed
                // over.
                if (opp.Instance.Status != StatusCondition.Sleep) continue;

                // Floor of 1 for small HP totals: a foe with 160 max HP takes 20, and one with 7
                // max HP takes 1.
                int dmg = Math.Max(1, opp.MaxHp / 8);
                int actual = opp.ApplyDamage(dmg);
                // No events are queued for a foe that lost no HP.
                if (actual > 0)
                {
                    ctx.Events.Add(new MessageEvent
                    {
                        IsPlayer = opp.SideIndex == 0,
                        SlotIndex = opp.SlotIndex,
                        Message = opp.DisplayName + StringDecryptor.GetString642()
                    });
                    ctx.Events.Add(new DamageEvent
                    {
                        IsPlayer = opp.SideIndex == 0,
                        SlotIndex = opp.SlotIndex,
                        Damage = actual,
                        NewHp = opp.CurrentHp,
                        MaxHp = opp.MaxHp
                    });
                }
            }
        }
    }

    public class AlwaysEnabledScript : AbilityScript
    {
        /// <summary>
        /// IsEnabled is a plain public method here, not an override, and returns true.
        /// </summary>
        public bool IsEnabled() { return true; }
    }

    public class DefenseDropImmunityScript : AbilityScript
    {
        public bool IsEnabled() { return true; }

        /// <summary>
        /// Runs before a stat change lands, and returning false blocks it. Only a Defense drop
        /// caused by a battler on the other side is blocked. Boosts, drops to other stats, drops
        /// with no source and drops from allies or the holder itself go through.
        /// </summary>
        public override bool OnTryStatChange(AbilityContext ctx, StatType stat, int stages, BattleDaldedor source)
        {
            // Big Pecks: prevent Defense lowering from opponents
            if (stat == StatType.Defense && stages < 0
                && source != null && source.SideIndex != ctx.Daldedor.SideIndex)
            {
                ctx.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    DaldedorName = ctx.Daldedor.DisplayName,
                    AbilityName = StringDecryptor.GetString643()
                });
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    Message = ctx.Daldedor.DisplayName + StringDecryptor.GetString644()
                });
                return false; // Prevent stat decrease
            }
            return true;
        }
    }

    public class SunSpeedDoubleScript : AbilityScript
    {
        public int OnModifySpe(AbilityContext ctx, int speed)
        {
            // Chlorophyll: 2x Speed in Sun
            if (ctx.State.CurrentWeather == Weather.Sun)
                return speed * 2;
            return speed;
        }
    }

    public class StatDropImmunityScript : AbilityScript
    {
        public bool IsEnabled() { return true; }

        /// <summary>
        /// Same rules as DefenseDropImmunityScript, but any stat qualifies: every negative change
        /// from a battler on the other side is blocked.
        /// </summary>
        public override bool OnTryStatChange(AbilityContext ctx, StatType stat, int stages, BattleDaldedor source)
        {
            // Clear Body: prevent ALL stat drops from opponents
            if (stages >= 0) return true;
            // Drops with no source, and drops caused by the holder or its allies, are allowed.
            if (source == null || source.SideIndex == ctx.Daldedor.SideIndex) return true;

            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString645()
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                Message = ctx.Daldedor.DisplayName + StringDecryptor.GetString646()
            });
            // Returning false tells the caller to cancel the drop after the two events have been
            // queued.
            return false;
        }
    }
    public class WeatherSuppressScript : AbilityScript
    {
        /// <summary>
        /// SuppressWeather returns true unconditionally; OnStart only queues the announcement and
        /// leaves ctx.State.CurrentWeather as it is.
        /// </summary>
        public override bool SuppressWeather(AbilityContext ctx) { return true; }
        public override void OnStart(AbilityContext ctx)
        {
            // A holder whose ability is AirLock gets one ability name string, and every other
            // holder of this script gets the other.
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = ctx.Daldedor.Ability == AbilityId.AirLock ? StringDecryptor.GetString648() : StringDecryptor.GetString647()
            });
            // This message event sets no side or slot, so those fields keep their default values.
            ctx.Events.Add(new MessageEvent { Message = StringDecryptor.GetString649() });
        }
    }

    public class TypeChangeToMoveScript : AbilityScript
    {
        /// <summary>
        /// Makes the holder single-typed with the type of the move that just hit it, taken from
        /// ctx.MoveType.
        /// </summary>
        public override void OnDamagingHit(AbilityContext ctx)
        {
            if (ctx.Daldedor.IsFainted) return;
            // A Struggle hit never changes the type; a null Move is not excluded here, and the
            // type then comes from ctx.MoveType alone.
            if (ctx.Move != null && ctx.Move.MoveEnum == MoveId.Struggle) return;

            // Already single-typed with the move's type
            if (ctx.Daldedor.Types.Length == 1 && ctx.Daldedor.Types[0] == ctx.MoveType) return;

            // Change to the type of the move that hit
            ctx.Daldedor.OverrideTypes = new[] { ctx.MoveType };
            // The new type is stored in OverrideTypes rather than written into Types, and the
            // events are queued after it is set.
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString650()
            });
            // The type in the message is the text form of the ctx.MoveType enum value, placed
            // between two lookup strings.
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                Message = $"{ctx.Daldedor.DisplayName}{StringDecryptor.GetString651()}{ctx.MoveType}{StringDecryptor.GetString318()}"
            });
        }
    }

    public class NeverEnabledScript : AbilityScript
    {
        /// <summary>
        /// IsEnabled returns false, and the class overrides no hooks.
        /// </summary>
        public bool IsEnabled() { return false; }
    }

    public class FlaggedAbilityScript : AbilityScript
    {
        /// <summary>
        /// Like AlwaysEnabledScript, the only member is a public IsEnabled that returns true.
        /// </summary>
        public bool IsEnabled() { return true; }
    }

    public class DisableMoveOnHitScript : AbilityScript
    {
        public override void OnDamagingHit(AbilityContext ctx)
        {
            // Cursed Body: 30% chance to disable the attacker's last used move for 4 turns.
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;
            // An attacker that already has a disable running is left alone, so its remaining count
            // is not reset.
            if (ctx.Attacker.DisableTurns > 0) return;
            // The 30% roll is made before the move is examined, so it is drawn even for hits that
            // are then excluded below.
            if (!BattleUtils.RandomChance(30)) return;

            string moveName;
            if (ctx.Move != null)
            {
                // When ctx.Move is null the switch is skipped and the disable can still apply.
                switch (ctx.Move.MoveEnum)
                {
                    case MoveId.Struggle:
                    case MoveId.FutureSight:
                    case MoveId.DoomDesire:
                        return; // these moves can't be disabled this way
                }
            }

            // A negative LastMoveIndex means the attacker has no recorded move to disable.
            if (ctx.Attacker.LastMoveIndex < 0) return;

            ctx.Attacker.DisableTurns = 4;
            // The disabled slot is the attacker's last recorded move index; it is not compared
            // with the move that just hit.
            ctx.Attacker.DisableMoveIndex = ctx.Attacker.LastMoveIndex;

            // With no move object, the message uses a fixed lookup string instead of a move name.
            moveName = ctx.Move?.Name ?? StringDecryptor.GetString652();
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString653()
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Message = ctx.Attacker.DisplayName + StringDecryptor.GetString326() + moveName + StringDecryptor.GetString345()
            });
        }
    }

    public class InfatuationOnContactScript : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            // Cute Charm: 30% infatuation on contact when both have opposite genders.
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;
            // An attacker that already carries this volatile is skipped, so the effect is never
            // applied twice.
            if (ctx.Attacker.HasVolatile(StringDecryptor.GetString293())) return;

            int defGender = ctx.Daldedor.Instance.Gender;
            int atkGender = ctx.Attacker.Instance.Gender;
            // Genderless on either side, or same gender: no infatuation
            if (defGender == 2 || atkGender == 2) return;
            if (defGender == atkGender) return;
            // Oblivious attackers are immune, and this is checked before the 30% roll, so no
            // chance is drawn for them.
            if (ctx.Attacker.Ability == AbilityId.Oblivious) return;
            if (!BattleUtils.RandomChance(30)) return;

            // The volatile key added here is the same lookup string tested above, so the two must
            // stay in step.
            ctx.Attacker.AddVolatile(StringDecryptor.GetString293());
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString654()
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Message = ctx.Attacker.DisplayName + StringDecryptor.GetString294()
            });
        }
    }

    public class ExplosionBlockScript : AbilityScript
    {
        /// <summary>
        /// Returning false cancels the move after the activation and message events are queued.
        /// With no move in the context, or with any other move, the hit goes ahead.
        /// </summary>
        public override bool OnTryHit(AbilityContext ctx)
        {
            // Damp: prevent Explosion and Self-Destruct
            if (ctx.Move == null) return true;
            var moveId = ctx.Move.MoveEnum;
            if (moveId == MoveId.Explosion || moveId == MoveId.SelfDestruct)
            {
                ctx.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    DaldedorName = ctx.Daldedor.DisplayName,
                    AbilityName = StringDecryptor.GetString655()
                });
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    Message = ctx.Daldedor.DisplayName + StringDecryptor.GetString656() + ctx.Move.Name + StringDecryptor.GetString290()
                });
                return false;
            }
            return true;
        }
    }

    public class HalfHpOffenseReductionScript : AbilityScript
    {
        // Defeatist: halve Attack and Sp. Attack when below half HP
        public override int OnSourceModifyAtk(AbilityContext ctx, int atk)
        {
            // Triggers at exactly half HP or below: 50 of 100 halves the stat, 51 of 100 does not.
            // Halving truncates, so 101 Attack becomes 50.
            if (ctx.Daldedor.CurrentHp * 2 <= ctx.Daldedor.MaxHp)
                return atk / 2;
            return atk;
        }

        public override int OnSourceModifySpA(AbilityContext ctx, int spAtk)
        {
            // Same threshold as the Attack hook, applied to Sp. Attack.
            if (ctx.Daldedor.CurrentHp * 2 <= ctx.Daldedor.MaxHp)
                return spAtk / 2;
            return spAtk;
        }
    }

    public class StatDropAttackBoostScript : AbilityScript
    {
        public override void OnAfterStatChange(AbilityContext ctx, StatType stat, int stages, BattleDaldedor source)
        {
            // Defiant: when any stat is lowered, raise Attack by 2 stages
            if (stages >= 0) return;
            // Drops the holder caused itself, drops from allies and drops with no source do not
            // trigger it.
            if (source == null || source.SideIndex == ctx.Daldedor.SideIndex) return;

            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString657()
            });

            // The raise goes through ctx.ApplyStatChange with the holder as its own source. If it
            // re-enters this hook, its positive stages return at the first check. If the callback
            // is null, only the activation event is queued.
            ctx.ApplyStatChange?.Invoke(ctx.Daldedor, StatType.Attack, 2, ctx.Events, ctx.Daldedor);
        }
    }

    public class StatComparisonBoostScript : AbilityScript
    {
        public override void OnStart(AbilityContext ctx)
        {
            // Download: compare the foes' total Defense and Sp. Defense and raise the
            // matching offensive stat of the holder by 1.
            var daldedor = ctx.Daldedor;
            // The comparison uses the sum over all living foes, not a single target.
            var opponentSide = ctx.State.GetOpposingSide(daldedor.SideIndex);
            int totalPhysicalDef = 0;
            int totalSpecialDef = 0;
            int aliveCount = 0;

            foreach (var opp in opponentSide.ActiveSlots)
            {
                if (opp == null || opp.IsFainted) continue;
                // Example with two foes: Defense 100 and 80 total 180, Sp. Defense 90 and 90 total
                // 180, and the tie raises Sp. Attack.
                totalPhysicalDef += opp.GetBattleStat(StatType.Defense);
                totalSpecialDef += opp.GetBattleStat(StatType.SpDefense);
                aliveCount++;
            }
            // With no living foe, nothing is announced and no stat is raised.
            if (aliveCount == 0) return;

            // The activation event is queued before the stat change, so it comes first in
            // ctx.Events.
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                DaldedorName = daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString658()
            });

            // Sp. Defense not higher than Defense raises Sp. Attack, otherwise Attack.
            if (totalSpecialDef <= totalPhysicalDef)
                ctx.ApplyStatChange?.Invoke(daldedor, StatType.SpAttack, 1, ctx.Events, daldedor);
            else
                ctx.ApplyStatChange?.Invoke(daldedor, StatType.Attack, 1, ctx.Events, daldedor);
        }
    }

    public class RainStarterScript : AbilityScript
    {
        // Drizzle with DampRock: rain lasts 8 turns instead of 5.
        public override void OnStart(AbilityContext ctx)
        {
            // Read before the assignment below, so a repeat start can be told apart from a new
            // one.
            bool alreadyRain = ctx.State.CurrentWeather == Weather.Rain;
            ctx.State.CurrentWeather = Weather.Rain;
            // The turn count is reset even when it was already raining, so a second start
            // refreshes the duration.
            ctx.State.WeatherTurns = ctx.Daldedor.HeldItem == ItemId.DampRock ? 8 : 5;
            // Only a change of weather produces events; a refresh queues nothing.
            if (alreadyRain) return;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString659()
            });
            ctx.Events.Add(new WeatherEvent { Weather = Weather.Rain, Started = true });
        }
    }

    public class SunStarterScript : AbilityScript
    {
        // Drought with HeatRock: sun lasts 8 turns instead of 5.
        public override void OnStart(AbilityContext ctx)
        {
            // Read before the assignment, as in RainStarterScript, so that a repeat start is
            // recognised.
            bool alreadySun = ctx.State.CurrentWeather == Weather.Sun;
            ctx.State.CurrentWeather = Weather.Sun;
            // Duration is reset on every start; only a new sun queues the activation and weather
            // events.
            ctx.State.WeatherTurns = ctx.Daldedor.HeldItem == ItemId.HeatRock ? 8 : 5;
            if (alreadySun) return;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString660()
            });
            ctx.Events.Add(new WeatherEvent { Weather = Weather.Sun, Started = true });
        }
    }

    public class WaterAbsorbDrySkinScript : AbilityScript
    {
        // Dry Skin: Water immunity + 1/4 heal, 1.25x Fire damage taken,
        // 1/8 heal in rain / 1/8 damage in sun end of turn.
        public bool IsEnabled() { return true; }
        /// <summary>
        /// IsEnabled and IsSecondaryEnabled are plain public methods, not overrides, and both
        /// return true.
        /// </summary>
        public bool IsSecondaryEnabled() { return true; }

        /// <summary>
        /// Returns true to make the holder immune to a Water move and heals a quarter of max HP, at
        /// least 1; any other type returns false with no events.
        /// </summary>
        public override bool OnTypeImmunity(AbilityContext ctx, DaldedorType type)
        {
            if (type != DaldedorType.Water) return false;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString661()
            });
            int healAmt = Math.Max(1, ctx.Daldedor.MaxHp / 4);
            int healed = ctx.Daldedor.Heal(healAmt);
            // The heal event is added only when Heal reports a positive amount, but the activation
            // and immunity message are queued either way.
            if (healed > 0)
            {
                ctx.Events.Add(new HealEvent
                {
                    IsPlayer = ctx.Daldedor.SideIndex == 0,
                    SlotIndex = ctx.Daldedor.SlotIndex,
                    Amount = healed,
                    NewHp = ctx.Daldedor.CurrentHp,
                    MaxHp = ctx.Daldedor.MaxHp
                });
            }
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                Message = ctx.Daldedor.DisplayName + StringDecryptor.GetString662()
            });
            return true;
        }

        public override int OnDefenderBasePower(AbilityContext ctx, int basePower)
        {
            // Truncating integer math: base power 90 becomes 112 against the holder.
            if (ctx.MoveType == DaldedorType.Fire) return basePower * 5 / 4;
            return basePower;
        }

        public override void OnResidual(AbilityContext ctx)
        {
            var daldedor = ctx.Daldedor;
            if (daldedor.IsFainted) return;
            bool isPlayer = daldedor.SideIndex == 0;

            // Rain heals and Sun damages by 1/8 of max HP with a floor of 1 (100 max HP gives 12);
            // any other weather does nothing.
            if (ctx.State.CurrentWeather == Weather.Rain)
            {
                int healAmt = Math.Max(1, daldedor.MaxHp / 8);
                int healed = daldedor.Heal(healAmt);
                if (healed > 0)
                {
                    ctx.Events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer,
                        SlotIndex = daldedor.SlotIndex,
                        Message = daldedor.DisplayName + StringDecryptor.GetString663()
                    });
                    ctx.Events.Add(new HealEvent
                    {
                        IsPlayer = isPlayer,
                        SlotIndex = daldedor.SlotIndex,
                        Amount = healed,
                        NewHp = daldedor.CurrentHp,
                        MaxHp = daldedor.MaxHp
                    });
                }
            }
            else if (ctx.State.CurrentWeather == Weather.Sun)
            {
                int dmgAmt = Math.Max(1, daldedor.MaxHp / 8);
                int actual = daldedor.ApplyDamage(dmgAmt);
                if (actual > 0)
                {
                    ctx.Events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer,
                        SlotIndex = daldedor.SlotIndex,
                        Message = daldedor.DisplayName + StringDecryptor.GetString664()
                    });
                    ctx.Events.Add(new DamageEvent
                    {
                        IsPlayer = isPlayer,
                        SlotIndex = daldedor.SlotIndex,
                        Damage = actual,
                        NewHp = daldedor.CurrentHp,
                        MaxHp = daldedor.MaxHp
                    });
                }
            }
        }
    }
    public class InertAbilityScript : AbilityScript
    {
    }
    public class ContactStatusInflictScript : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;
            // Only an attacker with no status can be affected.
            if (ctx.Attacker.Instance.Status != StatusCondition.None) return;
            // Grass types, Overcoat holders and attackers holding the item named by this lookup
            // string are skipped before any roll is made.
            if (ctx.Attacker.HasType(DaldedorType.Grass)) return;
            if (ctx.Attacker.Ability == AbilityId.Overcoat) return;
            if (ctx.Attacker.HeldItemString == StringDecryptor.GetString665()) return;

            // One roll picks the outcome: values below 11 give sleep, 11 to 20 paralysis, 21 to 29
            // poison, and higher values nothing. A blocked branch ends the hook instead of trying
            // another status.
            int roll = BattleUtils.RandomInt(0, 99);
            StatusCondition inflicted;
            if (roll < 11)
            {
                // Sleep is refused while an uproar is active in the battle state.
                if (BattleUtils.IsUproarActive(ctx.State)) return;
                // A false result from CheckStatusAbility ends the hook; it is given ctx.Events so
                // it can queue its own events.
                if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Sleep, ctx.Events)) return;
                inflicted = StatusCondition.Sleep;
            }
            else if (roll < 21)
            {
                if (ctx.Attacker.HasType(DaldedorType.Electric)) return;
                if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Paralysis, ctx.Events)) return;
                inflicted = StatusCondition.Paralysis;
            }
            else if (roll < 30)
            {
                // Poison and Steel types are skipped for the poison outcome only.
                if (ctx.Attacker.HasType(DaldedorType.Poison) || ctx.Attacker.HasType(DaldedorType.Steel)) return;
                if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Poison, ctx.Events)) return;
                inflicted = StatusCondition.Poison;
            }
            else return;

            // The status is written straight onto the attacker's instance before the events are
            // queued.
            ctx.Attacker.Instance.Status = inflicted;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString666()
            });
            ctx.Events.Add(new StatusEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Status = inflicted,
                DaldedorName = ctx.Attacker.DisplayName
            });
        }
    }

    public class ContactBurnScript : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;
            if (ctx.Attacker.Instance.Status != StatusCondition.None) return;
            // Fire types cannot be burned by this ability.
            if (ctx.Attacker.HasType(DaldedorType.Fire)) return;
            // Unlike ContactStatusInflictScript, the ability check runs before the 30% roll, so
            // CheckStatusAbility is called with ctx.Events even on hits where the roll then fails.
            if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Burn, ctx.Events)) return;
            if (!BattleUtils.RandomChance(30)) return;

            ctx.Attacker.Instance.Status = StatusCondition.Burn;
            ctx.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = ctx.Daldedor.SideIndex == 0,
                SlotIndex = ctx.Daldedor.SlotIndex,
                DaldedorName = ctx.Daldedor.DisplayName,
                AbilityName = StringDecryptor.GetString667()
            });
            ctx.Events.Add(new StatusEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Status = StatusCondition.Burn,
                DaldedorName = ctx.Attacker.DisplayName
            });
        }
    }
}
