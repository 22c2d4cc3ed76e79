/*
 * Move scripts that each override a few MoveScript hooks to change one move's rules: hit counts,
 * power callbacks, pre-move checks, on-hit effects and after-move follow-ups. Each script works
 * from the MoveContext it is handed, using its Attacker, Defender, State and Move, and reports
 * results by appending events to context.Events rather than returning them. Where a move fails,
 * the script adds a message event and sets context.Failed, which the pivot scripts read before
 * asking for a switch. The rampage script keeps state across uses on the attacker itself through
 * its lock counters and a volatile. The Plain classes override nothing and keep the base behavior.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts3
{
    /// <summary>
    /// Swaps held items between attacker and defender. It refuses in wild battles, against Sticky
    /// Hold, when neither side holds anything, and when either side would lose or gain an item tied
    /// to its own dex number.
    /// </summary>
    public class ItemSwapMove : MoveScript
    {
        /// <summary>
        /// True for exactly the seventeen plate items listed; every other item, ItemId.None
        /// included, falls through to false.
        /// </summary>
        public static bool IsPlateItem(ItemId itemId)
        {
            switch (itemId)
            {
                case ItemId.DreadPlate:
                case ItemId.DracoPlate:
                case ItemId.EarthPlate:
                case ItemId.FistPlate:
                case ItemId.FlamePlate:
                case ItemId.IciclePlate:
                case ItemId.InsectPlate:
                case ItemId.IronPlate:
                case ItemId.MeadowPlate:
                case ItemId.MindPlate:
                case ItemId.PixiePlate:
                case ItemId.SkyPlate:
                case ItemId.SpookyPlate:
                case ItemId.SplashPlate:
                case ItemId.StonePlate:
                case ItemId.ToxicPlate:
                case ItemId.ZapPlate:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Checks the daldedor's own held item against its species: dex 493 matches any plate, 487
        /// only GriseousOrb, and 649 one of the four drives. Any other dex number, or no item,
        /// returns false.
        /// </summary>
        private static bool HoldsSignatureItem(BattleDaldedor daldedor)
        {
            if (daldedor.HeldItem == ItemId.None)
                return false;
            switch (daldedor.Instance.SpeciesDexNumber)
            {
                case 493:
                    if (IsPlateItem(daldedor.HeldItem))
                        return true;
                    break;
                case 487:
                    if (daldedor.HeldItem == ItemId.GriseousOrb)
                        return true;
                    break;
                case 649:
                    switch (daldedor.HeldItem)
                    {
                        case ItemId.BurnDrive:
                        case ItemId.ChillDrive:
                        case ItemId.DouseDrive:
                        case ItemId.ShockDrive:
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Uses the same species table as HoldsSignatureItem but tests a given item instead of the
        /// held one, so the caller can ask whether the item about to arrive is tied to the
        /// receiver. Example: a dex-493 attacker facing a defender that holds FlamePlate makes
        /// IsSignatureItem(attacker, FlamePlate) true.
        /// </summary>
        private static bool IsSignatureItem(BattleDaldedor daldedor, ItemId item)
        {
            if (item == ItemId.None)
                return false;
            switch (daldedor.Instance.SpeciesDexNumber)
            {
                case 493:
                    if (IsPlateItem(item))
                        return true;
                    break;
                case 487:
                    if (item == ItemId.GriseousOrb)
                        return true;
                    break;
                case 649:
                    switch (item)
                    {
                        case ItemId.BurnDrive:
                        case ItemId.ChillDrive:
                        case ItemId.DouseDrive:
                        case ItemId.ShockDrive:
                            return true;
                    }
                    break;
            }
            return false;
        }
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            BattleDaldedor defender = context.Defender;

            // Wild battles fail before any other check, with the same failure message and
            // context.Failed flag that every refusal below uses.
            if (context.State.IsWild)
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
            // Only the defender's ability is checked. The ability event is queued before the
            // failure message so that the two appear in that order.
            if (defender.Ability == AbilityId.StickyHold)
            {
                context.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    AbilityName = Localization.StringDecryptor.GetString525(),
                    DaldedorName = defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = Localization.StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }

            // Both items are read as strings before anything changes, so the swap and the messages
            // use the pre-swap items even after SetBattleItem runs.
            var attackerItem = attacker.HeldItemString;
            var defenderItem = defender.HeldItemString;
            // Emptiness is judged on the string forms. The move goes ahead if at least one side
            // has an item, so a one-sided swap just moves that item across.
            if (string.IsNullOrEmpty(attackerItem) && string.IsNullOrEmpty(defenderItem))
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
            // Four checks: either side already holds its own signature item, or either side would
            // receive one tied to its species. Example: a dex-487 defender holding GriseousOrb
            // blocks the swap through HoldsSignatureItem(defender) even when the attacker holds
            // nothing.
            if (HoldsSignatureItem(attacker) || HoldsSignatureItem(defender) || IsSignatureItem(attacker, defender.HeldItem) || IsSignatureItem(defender, attacker.HeldItem))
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

            // Each side receives the other's saved string, so a side that held nothing hands over
            // an empty value and ends up with the other's item.
            attacker.SetBattleItem(defenderItem);
            defender.SetBattleItem(attackerItem);
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + Localization.StringDecryptor.GetString526() + defender.DisplayName + Localization.StringDecryptor.GetString290()
            });
            // A per-item message is added only for an item that actually moved, and each is shown
            // on the side that received it.
            if (!string.IsNullOrEmpty(defenderItem))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = attacker.DisplayName + Localization.StringDecryptor.GetString527() + defenderItem + Localization.StringDecryptor.GetString290()
                });
            }
            if (!string.IsNullOrEmpty(attackerItem))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = defender.DisplayName + Localization.StringDecryptor.GetString527() + attackerItem + Localization.StringDecryptor.GetString290()
                });
            }
        }
        public ItemSwapMove() { }
    }
    /// <summary>
    /// Always hits three times, and power rises with each hit: 10, 20 and 30 if CurrentHit counts
    /// from zero.
    /// </summary>
    public class TripleKickMove : MoveScript
    {
        public override int GetHitCount(MoveContext context)
        {
            return 3;
        }
        public override int BasePowerCallback(MoveContext context)
        {
            return (context.CurrentHit + 1) * 10;
        }
        public TripleKickMove() { }
    }
    /// <summary>
    /// Power comes from the PP left on the user's own TrumpCard slot, which is found by a linear
    /// scan of the instance's move list.
    /// </summary>
    public class TrumpCardMove : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            MoveSlot[] moves = context.Attacker.Instance.Moves;
            // If no Trump Card slot is found, remainingPp stays 0 and the move gets the 200 power case.
            int remainingPp = 0;
            // The scan skips null slots and stops at the first TrumpCard slot.
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i] != null && moves[i].MoveEnum == MoveId.TrumpCard)
                {
                    remainingPp = moves[i].CurrentPp;
                    break;
                }
            }
            // Fewer PP means more power: 3 gives 50, 2 gives 60, 1 gives 80 and 0 gives 200.
            // Anything else, such as 4 or more, falls to 40.
            switch (remainingPp)
            {
                case 3:
                    return 50;
                case 2:
                    return 60;
                case 1:
                    return 80;
                case 0:
                    return 200;
                default:
                    return 40;
            }
        }
        public TrumpCardMove() { }
    }
    /// <summary>
    /// Hits twice and, after a hit, may poison a target that has no status.
    /// </summary>
    public class TwineedleMove : MoveScript
    {
        public bool IgnoresProtection => true;
        public override int GetHitCount(MoveContext context)
        {
            return 2;
        }
        public override void OnAfterHit(MoveContext context)
        {
            BattleDaldedor defender = context.Defender;
            // Checks run in order with the random roll last, so RandomChance is drawn only for a
            // living target with no status, and an existing status is never overwritten.
            if (defender == null || defender.IsFainted)
            {
                return;
            }
            if (defender.Instance.Status != StatusCondition.None)
            {
                return;
            }
            if (!BattleUtils.RandomChance(20))
            {
                return;
            }
            defender.Instance.Status = StatusCondition.Poison;
            context.Events.Add(new StatusEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Status = StatusCondition.Poison,
                DaldedorName = defender.DisplayName
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                Message = defender.DisplayName + Localization.StringDecryptor.GetString528()
            });
        }
        public TwineedleMove() { }
    }
    /// <summary>
    /// Reaches a target that is charging Fly or Bounce, and doubles damage against it when that
    /// target is invulnerable.
    /// </summary>
    public class SkyAttackMove : MoveScript
    {
        public override bool CanHitSemiInvulnerable(MoveContext context)
        {
            return context.Defender.ChargingMove == MoveId.Bounce || context.Defender.ChargingMove == MoveId.Fly;
        }
        public override float DamageModifier(MoveContext context)
        {
            // Both conditions are needed: IsInvulnerable must be true and the charge must be Fly
            // or Bounce. Any other charged move keeps the 1.0 modifier.
            if (context.Defender != null && context.Defender.IsInvulnerable)
            {
                MoveId charging = context.Defender.ChargingMove;
                if (charging == MoveId.Fly || charging == MoveId.Bounce)
                    return 2.0f;
            }
            return 1.0f;
        }
        public SkyAttackMove() { }
    }
    /// <summary>
    /// Locks the user into the move over repeated uses. The lock is tracked by IsLockedIntoMove,
    /// LockedMove and LockMoveTurns, plus a volatile that is added and removed under the same
    /// GetString529 value.
    /// </summary>
    public class RampageMove : MoveScript
    {
        /// <summary>
        /// Never stops the move at this stage.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            return true;
        }
        public override void OnAfterMove(MoveContext context)
        {
            BattleDaldedor battleDaldedor = context.Attacker;
            // The first use starts the lock at 3 turns, adds the volatile and wakes every sleeping
            // daldedor on the field. Later uses while locked only add the continuing message.
            if (!battleDaldedor.IsLockedIntoMove)
            {
                battleDaldedor.IsLockedIntoMove = true;
                battleDaldedor.LockedMove = context.Move.MoveEnum;
                battleDaldedor.LockMoveTurns = 3;
                battleDaldedor.AddVolatile(Localization.StringDecryptor.GetString529());
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = battleDaldedor.SideIndex == 0,
                    SlotIndex = battleDaldedor.SlotIndex,
                    Message = battleDaldedor.DisplayName + Localization.StringDecryptor.GetString530()
                });
                WakeSleepingDaldedor(context);
            }
            else
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = battleDaldedor.SideIndex == 0,
                    SlotIndex = battleDaldedor.SlotIndex,
                    Message = battleDaldedor.DisplayName + Localization.StringDecryptor.GetString531()
                });
            }
            // The counter drops on every use, the first one included. Trace: use one sets 3 and
            // leaves 2, use two leaves 1, and use three reaches 0 and clears the lock, so the lock
            // spans three uses in all.
            battleDaldedor.LockMoveTurns--;
            if (battleDaldedor.LockMoveTurns <= 0)
            {
                battleDaldedor.IsLockedIntoMove = false;
                battleDaldedor.LockedMove = MoveId.None;
                battleDaldedor.LockMoveTurns = 0;
                battleDaldedor.RemoveVolatile(Localization.StringDecryptor.GetString529());
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = battleDaldedor.SideIndex == 0,
                    SlotIndex = battleDaldedor.SlotIndex,
                    Message = battleDaldedor.DisplayName + Localization.StringDecryptor.GetString532()
                });
            }
        }
        /// <summary>
        /// A failed use clears all lock fields and the volatile at once, whatever turns were left.
        /// </summary>
        public override void OnMoveFail(MoveContext context)
        {
            BattleDaldedor battleDaldedor = context.Attacker;
            battleDaldedor.IsLockedIntoMove = false;
            battleDaldedor.LockedMove = MoveId.None;
            battleDaldedor.LockMoveTurns = 0;
            battleDaldedor.RemoveVolatile(Localization.StringDecryptor.GetString529());
        }
        /// <summary>
        /// Walks every active slot of every side, including the user's own side and the user
        /// itself, and skips empty slots and fainted members. Each sleeper is cured with a
        /// cured-status event and a message.
        /// </summary>
        private void WakeSleepingDaldedor(MoveContext context)
        {
            foreach (BattleSide side in context.State.Sides)
            {
                foreach (BattleDaldedor daldedor in side.ActiveSlots)
                {
                    if (daldedor != null && !daldedor.IsFainted && daldedor.Instance.Status == StatusCondition.Sleep)
                    {
                        daldedor.Instance.Status = StatusCondition.None;
                        context.Events.Add(new StatusEvent
                        {
                            IsPlayer = daldedor.SideIndex == 0,
                            SlotIndex = daldedor.SlotIndex,
                            Status = StatusCondition.Sleep,
                            Cured = true,
                            DaldedorName = daldedor.DisplayName
                        });
                        context.Events.Add(new MessageEvent
                        {
                            IsPlayer = daldedor.SideIndex == 0,
                            SlotIndex = daldedor.SlotIndex,
                            Message = daldedor.DisplayName + Localization.StringDecryptor.GetString533()
                        });
                    }
                }
            }
        }
        public RampageMove() { }
    }
    /// <summary>
    /// After a damaging, unblocked hit by a user still standing, requests a pivot switch if another
    /// teammate could come in.
    /// </summary>
    public class UTurnMove : MoveScript
    {
        public override void OnAfterMove(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            if (attacker.IsFainted) return;
            // Any failure, block or zero damage ends here, so a missed or stopped attack never
            // triggers the switch.
            if (context.Failed || context.Blocked || context.Damage <= 0) return;
            BattleSide side = context.State.Sides[attacker.SideIndex];
            bool hasBenchedAlly = false;
            // Any teammate with HP above zero other than the user's own instance counts; members
            // already on the field are not excluded by this loop.
            for (int i = 0; i < side.Team.Count; i++)
            {
                if (side.Team[i].CurrentHp > 0 && side.Team[i] != attacker.Instance)
                {
                    hasBenchedAlly = true;
                    break;
                }
            }
            if (!hasBenchedAlly) return;
            // The event only asks for the switch and sets no party index, unlike ForceSwitchEvent.
            context.Events.Add(new PivotSwitchEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                DaldedorName = attacker.DisplayName,
            });
        }
        public UTurnMove() { }
    }
    public class PlainTackleMove : MoveScript
    {
        public PlainTackleMove() { }
    }
    public class VenoshockMove : MoveScript
    {
        /// <summary>
        /// Returns double Move.Power against a Poison or BadPoison target, so 65 becomes 130. Any
        /// other status, none included, gives 0.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            StatusCondition status = context.Defender.Instance.Status;
            if (status == StatusCondition.Poison || status == StatusCondition.BadPoison)
            {
                return context.Move.Power * 2;
            }
            return 0;
        }
        public VenoshockMove() { }
    }
    public class PlainSplashMove : MoveScript
    {
        public PlainSplashMove() { }
    }
    public class PlainGrowlMove : MoveScript
    {
        public PlainGrowlMove() { }
    }
    public class ZeroAccuracyMove : MoveScript
    {
        /// <summary>
        /// Returns 0 for every context.
        /// </summary>
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
        public ZeroAccuracyMove() { }
    }
    /// <summary>
    /// Uses the same pivot rule as UTurnMove: a standing user, a hit that neither failed nor was
    /// blocked, damage above zero, and another living teammate.
    /// </summary>
    public class VoltSwitchMove : MoveScript
    {
        public override void OnAfterMove(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            if (attacker.IsFainted) return;
            if (context.Failed || context.Blocked) return;
            if (context.Damage <= 0) return;
            BattleSide side = context.State.Sides[attacker.SideIndex];
            bool hasBenchedAlly = false;
            for (int i = 0; i < side.Team.Count; i++)
            {
                if (side.Team[i].CurrentHp > 0 && side.Team[i] != attacker.Instance)
                {
                    hasBenchedAlly = true;
                    break;
                }
            }
            if (!hasBenchedAlly) return;
            context.Events.Add(new PivotSwitchEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                DaldedorName = attacker.DisplayName,
            });
        }
        public VoltSwitchMove() { }
    }
    public class PlainScratchMove : MoveScript
    {
        public PlainScratchMove() { }
    }
    public class WakeUpSlapMove : MoveScript
    {
        /// <summary>
        /// Doubles Move.Power against a sleeping target and returns 0 otherwise.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            if (context.Defender.Instance.Status == StatusCondition.Sleep) { return context.Move.Power * 2; }
            return 0;
        }
        /// <summary>
        /// Sleep is cleared here after the hit, while BasePowerCallback reads the same Status field
        /// to double the power. The cure emits a cured-status event and a message.
        /// </summary>
        public override void OnAfterHit(MoveContext context)
        {
            BattleDaldedor defender = context.Defender;
            if (defender.Instance.Status == StatusCondition.Sleep)
            {
                defender.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Status = StatusCondition.Sleep,
                    Cured = true,
                    DaldedorName = defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = defender.DisplayName + Localization.StringDecryptor.GetString534()
                });
            }
        }
        public WakeUpSlapMove() { }
    }
    public class PlainPoundMove : MoveScript
    {
        public PlainPoundMove() { }
    }
    public class PlainPeckMove : MoveScript
    {
        public PlainPeckMove() { }
    }
    public class PlainBite : MoveScript
    {
        public PlainBite() { }
    }
    public class PlainSlashMove : MoveScript
    {
        public PlainSlashMove() { }
    }
    public class MagnetRiseMove : MoveScript
    {
        /// <summary>
        /// Adds the GetString535 volatile to the user and posts a message for the user's side.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            context.Attacker.AddVolatile(Localization.StringDecryptor.GetString535());
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                Message = Localization.StringDecryptor.GetString536()
            });
        }
        public MagnetRiseMove() { }
    }
    public class WeatherBallMove : MoveScript
    {
        /// <summary>
        /// Power doubles whenever GetActiveWeather reports any weather, so 50 becomes 100. With no
        /// weather, or with weather suppressed, it returns 0.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            if (GetActiveWeather(context) != Weather.None)
            {
                return context.Move.Power * 2;
            }
            return 0;
        }
        /// <summary>
        /// The type follows the same suppression-aware weather: Rain gives Water, Sun gives Fire,
        /// Sandstorm gives Rock and Hail gives Ice. Any other weather value falls back to Normal,
        /// and no weather leaves MoveTypeOverride untouched.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            Weather weather = GetActiveWeather(context);
            if (weather == Weather.None)
            {
                return;
            }
            MoveContext moveContext = context;
            DaldedorType daldedorType;
            switch (weather)
            {
                case Weather.Rain:
                    daldedorType = DaldedorType.Water;
                    break;
                case Weather.Sun:
                    daldedorType = DaldedorType.Fire;
                    break;
                case Weather.Sandstorm:
                    daldedorType = DaldedorType.Rock;
                    break;
                case Weather.Hail:
                    daldedorType = DaldedorType.Ice;
                    break;
                default:
                    daldedorType = DaldedorType.Normal;
                    break;
            }
            moveContext.MoveTypeOverride = daldedorType;
        }
        /// <summary>
        /// Weather counts as none when the state has none, or when any non-fainted active daldedor
        /// on any side has CloudNine or AirLock. Otherwise the state's CurrentWeather is returned.
        /// </summary>
        private static Weather GetActiveWeather(MoveContext context)
        {
            if (context.State.CurrentWeather == Weather.None)
            {
                return Weather.None;
            }
            foreach (BattleSide battleside in context.State.Sides)
            {
                foreach (BattleDaldedor battledaldedor in battleside.ActiveSlots)
                {
                    if (battledaldedor != null && !battledaldedor.IsFainted &&
                        (battledaldedor.Ability == AbilityId.CloudNine || battledaldedor.Ability == AbilityId.AirLock))
                    {
                        return Weather.None;
                    }
                }
            }
            return context.State.CurrentWeather;
        }
        public WeatherBallMove() { }
    }
    public class RecoveryByWeatherMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor attacker = context.Attacker;
            // A user already at full HP fails with its own message and the context.Failed flag.
            if (attacker.CurrentHp >= attacker.MaxHp)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = attacker.DisplayName + Localization.StringDecryptor.GetString382()
                });
                context.Failed = true;
                return;
            }
            // Heal fractions: Sun gives two thirds; Rain, Sandstorm or Hail give one quarter; any
            // other weather gives one half. Example with MaxHp 100: Sun gives 66.67, truncated to
            // 66; Rain gives 25; clear weather gives 50.
            double healAmount;
            Weather effectiveWeather = BattleUtils.GetEffectiveWeather(context.State);
            if (effectiveWeather == Weather.Sun)
            {
                healAmount = attacker.MaxHp * 2 / 3.0;
            }
            else
            {
                switch (effectiveWeather)
                {
                    case Weather.Rain:
                    case Weather.Sandstorm:
                    case Weather.Hail:
                        healAmount = attacker.MaxHp / 4.0;
                        break;
                    default:
                        healAmount = attacker.MaxHp / 2.0;
                        break;
                }
            }
            // A floor of 1 is applied before the cast so that a tiny MaxHp still heals: MaxHp 3 in
            // Rain gives 0.75, which is raised to 1.
            healAmount = Math.Max(1.0, healAmount);
            // The event reports Heal's return value and the HP read after healing, not the
            // requested amount.
            int healed = attacker.Heal((int)healAmount);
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
                Message = attacker.DisplayName + Localization.StringDecryptor.GetString383()
            });
        }
        public RecoveryByWeatherMove() { }
    }
}
