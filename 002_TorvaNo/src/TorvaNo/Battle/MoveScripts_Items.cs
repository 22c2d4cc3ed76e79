/*
 * Attaches item-handling behaviour to eleven moves by building MoveScript objects and registering
 * each under its MoveId with MoveScriptRegistry. The scripts work through hook delegates: OnTry
 * decides whether the move goes ahead, BasePowerCallback supplies power, and OnHit or OnAfterHit
 * change held items and return MessageEvent lists describing the result. Each battler stores its
 * item twice, as the string Instance.HeldItemId and as the cached ItemId enum HeldItem, and every
 * transfer here writes both so they stay matched. Three factory helpers build the scripts shared
 * by paired moves, and IsBerry, IsGem and GetFlingPower classify items by their enum value.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Registers item-related move scripts (Batch 4).
/// 11 moves: Trick, Switcheroo, Thief, Covet, Knock Off, Fling, Recycle,
/// Incinerate, Bestow, Pluck, Bug Bite.
/// </summary>
public static class MoveScripts_Items
{
    public static void Register()
    {
        // =================================================================
        // ITEM SWAP MOVES — Trick & Switcheroo
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Trick, CreateItemSwap());
        // Each factory call returns a new MoveScript, so paired moves get separate instances with
        // identical behaviour.
        MoveScriptRegistry.Register(MoveId.Switcheroo, CreateItemSwap());

        // =================================================================
        // THIEF — steal target's item (user must have empty item)
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Thief, CreateThief());

        // =================================================================
        // COVET — identical mechanically to Thief
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Covet, CreateThief());

        // =================================================================
        // KNOCK OFF — bonus damage vs items + remove target's item
        // =================================================================
        MoveScriptRegistry.Register(MoveId.KnockOff, new MoveScript
        {
            BasePowerCallback = ctx =>
            {
                int power = ctx.MoveData.Power;
                // The item is checked during power calculation, before OnAfterHit removes it, so
                // the boost still applies on the hit that knocks the item off; for example, a base
                // power of 65 becomes (int)(97.5f) = 97.
                if (ctx.Target.HeldItem != ItemId.None)
                    return (int)(power * 1.5f);
                return power;
            },
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                var target = ctx.Target;
                // A fainted target keeps its item; only a target that survived the hit loses it.
                if (target.HeldItem != ItemId.None && !target.IsFainted)
                {
                    // The name is read before ConsumeHeldItem so that the message names the item
                    // that was actually held.
                    string itemName = BattleUtils.FormatItemName(target.Instance.HeldItemId);
                    events.Add(new MessageEvent($"{ctx.User.DisplayName} knocked off {target.DisplayName}'s {itemName}!"));
                    // Removal goes through ConsumeHeldItem instead of clearing both fields
                    // directly, which is what Thief and Bestow do.
                    target.ConsumeHeldItem();
                }
                return events;
            }
        });

        // =================================================================
        // FLING — power depends on held item category; consume item after
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Fling, new MoveScript
        {
            OnTry = ctx => ctx.User.HeldItem != ItemId.None ? true : false,
            BasePowerCallback = ctx =>
            {
                // OnTry has already required a held item, so the power comes from that item; for
                // example, an Iron Ball gives 130 and an unlisted berry gives 10.
                return GetFlingPower(ctx.User.HeldItem);
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The name is captured before the item is consumed two lines below.
                string itemName = BattleUtils.FormatItemName(ctx.User.Instance.HeldItemId);
                events.Add(new MessageEvent($"{ctx.User.DisplayName} flung its {itemName}!"));
                // The item is spent in OnHit, after power has been taken from it by
                // BasePowerCallback.
                ctx.User.ConsumeHeldItem();
                return events;
            }
        });

        // =================================================================
        // RECYCLE — restore the user's most recently consumed item
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Recycle, new MoveScript
        {
            OnTry = ctx => !string.IsNullOrEmpty(ctx.User.ConsumedItem) && ctx.User.HeldItem == ItemId.None ? true : false,
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                // The null-forgiving operator relies on OnTry, which lets the move proceed only
                // when ConsumedItem is non-empty and the held slot is empty.
                string recycledId = user.ConsumedItem!;
                string itemName = BattleUtils.FormatItemName(recycledId);

                user.Instance.HeldItemId = recycledId;
                // The string id is resolved to a database number and cast to ItemId, so the cached
                // enum matches the restored string.
                int recycledDbItem = DataManager.Instance.ResolveItemId(recycledId);
                user.HeldItem = (ItemId)recycledDbItem;
                // Clearing ConsumedItem makes a second Recycle fail in OnTry until another item
                // has been consumed.
                user.ConsumedItem = null;

                events.Add(new MessageEvent($"{user.DisplayName} found one {itemName}!"));
                return events;
            }
        });

        // =================================================================
        // PLUCK & BUG BITE — eat the target's held berry after hit
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Pluck, CreateBerryEater());
        MoveScriptRegistry.Register(MoveId.BugBite, CreateBerryEater());

        // =================================================================
        // BESTOW — transfer the user's held item to the target
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Bestow, new MoveScript
        {
            OnTry = ctx =>
            {
                // Fail if user has no item or target already has one
                if (ctx.User.HeldItem == ItemId.None) return false;
                // The target must have an empty slot, because Bestow only gives an item and never
                // swaps.
                if (ctx.Target.HeldItem != ItemId.None) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // OnTry has guaranteed that the user holds an item, so this string is expected to
                // be present.
                string userItemId = user.Instance.HeldItemId!;
                string itemName = BattleUtils.FormatItemName(userItemId);

                // Both representations are copied to the target first and then cleared on the
                // user, so the item ends up on exactly one battler.
                target.Instance.HeldItemId = userItemId;
                target.HeldItem = user.HeldItem;

                user.Instance.HeldItemId = null;
                user.HeldItem = ItemId.None;

                events.Add(new MessageEvent($"{user.DisplayName} gave {target.DisplayName} its {itemName}!"));
                return events;
            }
        });

        // =================================================================
        // INCINERATE — burn the target's berry or Gem
        // =================================================================
        MoveScriptRegistry.Register(MoveId.Incinerate, new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                var target = ctx.Target;
                // As with Knock Off, nothing is burned if the hit made the target faint.
                if (target.HeldItem != ItemId.None && !target.IsFainted)
                {
                    // Incinerate burns Berries (126-189, 723-725) and Gems (591-605, 668-669)
                    if (IsBerry(target.HeldItem) || IsGem(target.HeldItem))
                    {
                        // Any other kind of held item passes this block untouched and produces no
                        // event.
                        string itemName = BattleUtils.FormatItemName(target.Instance.HeldItemId);
                        events.Add(new MessageEvent($"{target.DisplayName}'s {itemName} was incinerated!"));
                        target.ConsumeHeldItem();
                    }
                }
                return events;
            }
        });
    }

    // =================================================================
    // SWAP HELPER (Trick, Switcheroo)
    // =================================================================

    private static MoveScript CreateItemSwap()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                // Unlike Thief, the swap runs in OnHit and works even when the user already holds
                // an item.
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // Cannot swap if both have no item
                if (user.HeldItem == ItemId.None && target.HeldItem == ItemId.None)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    // Failure is reported as a message event rather than through OnTry, so the
                    // move still counts as hitting.
                    return events;
                }

                // When only one side holds an item, the other string may be null or empty; the
                // swap still carries it across, which moves the empty slot to the other battler.
                string userItemId = user.Instance.HeldItemId!;
                string targetItemId = target.Instance.HeldItemId!;

                // Swap the instance strings
                user.Instance.HeldItemId = targetItemId;
                // After these two writes the strings are exchanged, and the enum swap below does
                // the same for the cached values.
                target.Instance.HeldItemId = userItemId;

                // Swap cached ItemIds
                var tempItem = user.HeldItem;
                // A temporary copy is needed because the first assignment overwrites the user's
                // original value.
                user.HeldItem = target.HeldItem;
                target.HeldItem = tempItem;

                // The names come from the ids captured before the swap, so userName is the item
                // the user started with and now belongs to the target.
                string userName = BattleUtils.FormatItemName(userItemId);
                string targetName = BattleUtils.FormatItemName(targetItemId);

                // The message is chosen from the strings rather than the enums: both present gives
                // three swap lines, only the target's present gives a steal, and otherwise the
                // user gave its item away. For example, a user with nothing against a target
                // holding Leftovers produces a single "stole" line.
                if (!string.IsNullOrEmpty(userItemId) && !string.IsNullOrEmpty(targetItemId))
                {
                    events.Add(new MessageEvent($"{user.DisplayName} switched items with {target.DisplayName}!"));
                    events.Add(new MessageEvent($"{user.DisplayName} obtained one {targetName}!"));
                    events.Add(new MessageEvent($"{target.DisplayName} obtained one {userName}!"));
                }
                else
                {
                    // One side has empty item — effectively a steal one-way
                    if (!string.IsNullOrEmpty(targetItemId))
                    {
                        events.Add(new MessageEvent($"{user.DisplayName} stole {target.DisplayName}'s {targetName}!"));
                    }
                    else
                    {
                        // User gave away their item
                        events.Add(new MessageEvent($"{user.DisplayName} gave {target.DisplayName} its {userName}!"));
                    }
                }

                return events;
            }
        };
    }

    // =================================================================
    // THIEF HELPER (Thief, Covet)
    // =================================================================

    private static MoveScript CreateThief()
    {
        return new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // Can only steal if target has item and user has empty item
                if (target.HeldItem != ItemId.None && user.HeldItem == ItemId.None && !target.IsFainted)
                {
                    // The guard above ensures the target holds an item, which backs the
                    // null-forgiving read.
                    string itemId = target.Instance.HeldItemId!;
                    string itemName = BattleUtils.FormatItemName(itemId);

                    // Give target's item to user
                    user.Instance.HeldItemId = itemId;
                    // The enum is copied together with the string so that both fields on the user
                    // describe the stolen item.
                    user.HeldItem = target.HeldItem;

                    // Remove from target
                    target.Instance.HeldItemId = null;
                    // The target is cleared directly, without ConsumeHeldItem, so the item is
                    // moved rather than consumed.
                    target.HeldItem = ItemId.None;

                    events.Add(new MessageEvent($"{user.DisplayName} stole {target.DisplayName}'s {itemName}!"));
                }
                // If either condition fails, stealing silently fails

                return events;
            }
        };
    }

    // =================================================================
    // BERRY EATER HELPER (Pluck, Bug Bite)
    // =================================================================

    private static MoveScript CreateBerryEater()
    {
        return new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // Only items that fall in IsBerry's ranges qualify, and only on a target that is
                // still standing.
                if (target.HeldItem != ItemId.None && IsBerry(target.HeldItem) && !target.IsFainted)
                {
                    // The script itself only posts this message and consumes the target's item
                    // through ConsumeHeldItem.
                    string itemName = BattleUtils.FormatItemName(target.Instance.HeldItemId);
                    events.Add(new MessageEvent($"{user.DisplayName} stole and ate {target.DisplayName}'s {itemName}!"));
                    target.ConsumeHeldItem();
                }

                return events;
            }
        };
    }

    // =================================================================
    // ITEM CLASSIFICATION HELPERS
    // =================================================================

    /// <summary>
    /// Check if an ItemId is a berry.
    /// Berries: ItemId 126-189, plus 723-725.
    /// </summary>
    private static bool IsBerry(ItemId item)
    {
        int id = (int)item;
        // Both ranges are inclusive, so 126 and 189 count as berries while 190 does not.
        return (id >= 126 && id <= 189) || (id >= 723 && id <= 725);
    }

    /// <summary>
    /// Check if an ItemId is a Gem (Normal-Gem, Fire-Gem, etc.).
    /// Gems: ItemId 591-605, plus 668 and 669.
    /// </summary>
    private static bool IsGem(ItemId item)
    {
        int id = (int)item;
        // One contiguous range plus two single values, checked against the enum's underlying
        // integer.
        return (id >= 591 && id <= 605) || id == 668 || id == 669;
    }

    /// <summary>
    /// Get Fling's base power based on the held item.
    /// Unlisted berries fling with 10, every other unlisted item with 30.
    /// </summary>
    private static int GetFlingPower(ItemId item)
    {
        // The explicit arms are tried first, and only an item matching none of them reaches the
        // default, which asks IsBerry; for example, a berry that is not listed yields 10, while
        // any other unlisted item, including ItemId.None, yields 30.
        return item switch
        {
            // 130: Iron Ball
            ItemId.IronBall => 130,

            // 100
            ItemId.RareCandy or ItemId.HardStone => 100,

            // 90
            ItemId.DeepSeaTooth or ItemId.DragonFang or
            ItemId.ThickClub or ItemId.GripClaw => 90,

            // 80: Evolutionary stones and heavy held items
            ItemId.SunStone or ItemId.MoonStone or ItemId.FireStone or
            ItemId.ThunderStone or ItemId.WaterStone or ItemId.LeafStone or
            ItemId.ShinyStone or ItemId.DuskStone or ItemId.DawnStone or
            ItemId.OvalStone or ItemId.DragonScale or
            ItemId.PoisonBarb or ItemId.StickyBarb or
            ItemId.RockyHelmet or ItemId.WeaknessPolicy or
            ItemId.AssaultVest => 80,

            // 70: Plates and Orbs
            ItemId.AdamantOrb or ItemId.LustrousOrb or ItemId.GriseousOrb or
            ItemId.FlamePlate or ItemId.SplashPlate or ItemId.ZapPlate or
            ItemId.MeadowPlate or ItemId.IciclePlate or ItemId.FistPlate or
            ItemId.ToxicPlate or ItemId.EarthPlate or ItemId.SkyPlate or
            ItemId.MindPlate or ItemId.InsectPlate or ItemId.StonePlate or
            ItemId.SpookyPlate or ItemId.DracoPlate or ItemId.DreadPlate or
            ItemId.IronPlate or ItemId.PixiePlate => 70,

            // 60: Type boosters and incenses
            ItemId.SilverPowder or ItemId.MetalCoat or ItemId.SoftSand or
            ItemId.MiracleSeed or ItemId.BlackGlasses or ItemId.BlackBelt or
            ItemId.Magnet or ItemId.MysticWater or ItemId.SharpBeak or
            ItemId.NeverMeltIce or ItemId.SpellTag or ItemId.TwistedSpoon or
            ItemId.Charcoal or ItemId.SilkScarf or
            ItemId.SeaIncense or ItemId.OddIncense or ItemId.RockIncense or
            ItemId.WaveIncense or ItemId.RoseIncense => 60,

            // 50
            ItemId.DubiousDisc => 50,

            // 40
            ItemId.Eviolite => 40,

            // 30: Common held items
            ItemId.BrightPowder or ItemId.WhiteHerb or ItemId.MentalHerb or
            ItemId.ChoiceBand or ItemId.KingsRock or ItemId.FocusBand or
            ItemId.ScopeLens or ItemId.Leftovers or ItemId.ShellBell or
            ItemId.LaxIncense or ItemId.WideLens or ItemId.ExpertBelt or
            ItemId.LightClay or ItemId.LifeOrb or ItemId.PowerHerb or
            ItemId.FocusSash or ItemId.ZoomLens or ItemId.Metronome or
            ItemId.DestinyKnot or ItemId.ChoiceScarf or ItemId.ChoiceSpecs or
            ItemId.FullIncense or ItemId.LuckIncense or ItemId.PureIncense or
            ItemId.RazorClaw or ItemId.RazorFang or ItemId.FloatStone or
            ItemId.AirBalloon or ItemId.RedCard or ItemId.RingTarget or
            ItemId.BindingBand or ItemId.AbsorbBulb or ItemId.CellBattery or
            ItemId.EjectButton or ItemId.MuscleWing => 30,

            // Default: berries fling with 10, everything else with 30
            _ => IsBerry(item) ? 10 : 30,
        };
    }
}
