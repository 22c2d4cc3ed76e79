/*
 * Pairs each ItemId with a parameterless factory that builds that item's battle script, and hands
 * every pair to ItemScriptRegistry.Register from one static method. The factories are lambdas, so
 * no script object is built here; a constructor, and any exception it throws, runs only when the
 * registry invokes a factory. Several ids share one script class, and many berry and type-boost
 * entries reuse a single class configured by constructor arguments such as a StatusCondition,
 * StatType, BerryId or DaldedorType. Both ItemEffects2 and AbilityScripts define a NoEffectItem
 * and a TypeBoostItem, so those names are written namespace-qualified below.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using ItemEffects2;
using AbilityScripts;

namespace MoveScripts;

/// <summary>Registers all item scripts with the central factory.</summary>
public static class ItemScriptRegistrar
{
    /// <summary>Call once at startup to wire all item scripts.</summary>
    public static void RegisterItemScripts()
    {
        // ── Held ────────────────────────────────────────────────────────
        ItemScriptRegistry.Register(ItemId.Leftovers,    () => new LeftoversItem());
        // BlackSludge gets ResidualTickItem, not the Leftovers class. Like every factory in this
        // method, the lambda creates a new instance each time it is invoked, so scripts from
        // separate calls never share instance fields.
        ItemScriptRegistry.Register(ItemId.BlackSludge,  () => new ResidualTickItem());
        // LifeOrbItem and ShellBellItem are each registered only for their own id, so editing
        // either class affects just that one item.
        ItemScriptRegistry.Register(ItemId.LifeOrb,      () => new LifeOrbItem());
        ItemScriptRegistry.Register(ItemId.ShellBell,    () => new ShellBellItem());
        ItemScriptRegistry.Register(ItemId.ExpertBelt,   () => new SuperEffectiveBoostItem());
        // The three Choice ids map to three different classes, split by the stat named in each
        // class; none of them shares a class with another id here.
        ItemScriptRegistry.Register(ItemId.ChoiceBand,   () => new AttackBoostItem());
        ItemScriptRegistry.Register(ItemId.ChoiceSpecs,  () => new SpecialAttackBoostItem());
        ItemScriptRegistry.Register(ItemId.ChoiceScarf,  () => new SpeedBoostItem());
        // FocusSash and FocusBand use separate classes, so a change to one survive rule does not
        // carry over to the other item.
        ItemScriptRegistry.Register(ItemId.FocusSash,    () => new FullHpSurviveItem());
        ItemScriptRegistry.Register(ItemId.FocusBand,    () => new RandomSurviveItem());
        ItemScriptRegistry.Register(ItemId.ToxicOrb,     () => new ToxicOrbItem());
        ItemScriptRegistry.Register(ItemId.FlameOrb,     () => new FlameOrbItem());
        ItemScriptRegistry.Register(ItemId.StickyBarb,   () => new StickyBarbItem());
        ItemScriptRegistry.Register(ItemId.PowerHerb,    () => new PowerHerbItem());
        // The class picked for an id need not share its name, as with RoughSkinItem for
        // RockyHelmet and ProtectiveItem for AirBalloon; find an item's script through this table
        // rather than by guessing from class names.
        ItemScriptRegistry.Register(ItemId.RockyHelmet,  () => new RoughSkinItem());
        ItemScriptRegistry.Register(ItemId.AirBalloon,   () => new ProtectiveItem());
        ItemScriptRegistry.Register(ItemId.MuscleBand,   () => new PhysicalPowerItem());
        ItemScriptRegistry.Register(ItemId.WiseGlasses,  () => new SpecialPowerItem());
        ItemScriptRegistry.Register(ItemId.Eviolite,     () => new EvolutionDefenseItem());
        ItemScriptRegistry.Register(ItemId.AssaultVest,  () => new SpecialDefenseBoostItem());
        // IronBall uses SpeedHalveItem, while the class named IronBallItem is built for MachoBrace
        // on the next line, and SpeedHalvingItem below is a third, separate type.
        ItemScriptRegistry.Register(ItemId.IronBall,     () => new SpeedHalveItem());
        ItemScriptRegistry.Register(ItemId.MachoBrace,   () => new IronBallItem());
        // SimpleHoldItem and PlainHoldItem are distinct types, each used by exactly one id here.
        ItemScriptRegistry.Register(ItemId.RingTarget,   () => new SimpleHoldItem());
        ItemScriptRegistry.Register(ItemId.SafetyGoggles,() => new PlainHoldItem());
        // All six Power ids share SpeedHalvingItem, so any edit to that class changes the
        // behaviour of all six items at once.
        ItemScriptRegistry.Register(ItemId.PowerBracer,  () => new SpeedHalvingItem());
        ItemScriptRegistry.Register(ItemId.PowerBelt,    () => new SpeedHalvingItem());
        ItemScriptRegistry.Register(ItemId.PowerLens,    () => new SpeedHalvingItem());
        ItemScriptRegistry.Register(ItemId.PowerBand,    () => new SpeedHalvingItem());
        ItemScriptRegistry.Register(ItemId.PowerAnklet,  () => new SpeedHalvingItem());
        ItemScriptRegistry.Register(ItemId.PowerWeight,  () => new SpeedHalvingItem());
        // ThickClub, LightBall, MetalPowder and QuickPowder each have a dedicated class, unlike
        // the DeepSea pair below, whose class names are written around a stat rather than the
        // item.
        ItemScriptRegistry.Register(ItemId.ThickClub,    () => new ThickClubItem());
        ItemScriptRegistry.Register(ItemId.LightBall,    () => new LightBallItem());
        ItemScriptRegistry.Register(ItemId.MetalPowder,  () => new MetalPowderItem());
        ItemScriptRegistry.Register(ItemId.QuickPowder,  () => new QuickPowderItem());
        ItemScriptRegistry.Register(ItemId.DeepSeaTooth,   () => new SpeciesSpecialAttackItem());
        ItemScriptRegistry.Register(ItemId.DeepSeaScale,   () => new SpeciesSpecialDefenseItem());
        // SoulDew, LuckyPunch and Stick each get their own class; Stick maps to LeekCritItem.
        ItemScriptRegistry.Register(ItemId.SoulDew,    () => new SoulDewItem());
        ItemScriptRegistry.Register(ItemId.LuckyPunch, () => new LuckyPunchItem());
        ItemScriptRegistry.Register(ItemId.Stick,      () => new LeekCritItem());
        // The three orbs map to three different classes, so none of their effects is shared
        // through this registration.
        ItemScriptRegistry.Register(ItemId.AdamantOrb, () => new DragonSteelBoostItem());
        ItemScriptRegistry.Register(ItemId.LustrousOrb,() => new PalkiaPowerItem());
        ItemScriptRegistry.Register(ItemId.GriseousOrb,() => new SpeciesTypeBoostItem());

        // ── Utility ─────────────────────────────────────────────────────
        ItemScriptRegistry.Register(ItemId.WideLens,     () => new WideLensItem());
        // WideLens and ZoomLens have one class apiece, while the next two ids share a class.
        ItemScriptRegistry.Register(ItemId.ZoomLens,     () => new ZoomLensItem());
        // BrightPowder and LaxIncense share AccuracyReduceItem; each still receives its own
        // instance whenever its factory runs.
        ItemScriptRegistry.Register(ItemId.BrightPowder, () => new AccuracyReduceItem());
        ItemScriptRegistry.Register(ItemId.LaxIncense,   () => new AccuracyReduceItem());
        // ScopeLens is wired to RazorClawItem and RazorClaw to ScopeLensItem, so the class
        // carrying an item's name is not the one that runs for it.
        ItemScriptRegistry.Register(ItemId.ScopeLens,    () => new RazorClawItem());
        ItemScriptRegistry.Register(ItemId.RazorClaw,    () => new ScopeLensItem());
        ItemScriptRegistry.Register(ItemId.QuickClaw,    () => new QuickClawItem());
        // KingsRock and RazorFang share KingsRockItem, so both ids pick up any change to that
        // class.
        ItemScriptRegistry.Register(ItemId.KingsRock,    () => new KingsRockItem());
        ItemScriptRegistry.Register(ItemId.RazorFang,    () => new KingsRockItem());
        // LaggingTail and FullIncense share SpeedNeutralItem.
        ItemScriptRegistry.Register(ItemId.LaggingTail,  () => new SpeedNeutralItem());
        ItemScriptRegistry.Register(ItemId.FullIncense,  () => new SpeedNeutralItem());
        ItemScriptRegistry.Register(ItemId.Metronome, () => new RepeatMoveBoostItem());
        // The four ids from here down to EjectButton each map to a class used by no other id.
        ItemScriptRegistry.Register(ItemId.WeaknessPolicy, () => new WeaknessPolicyItem());
        ItemScriptRegistry.Register(ItemId.WhiteHerb, () => new WhiteHerbItem());
        ItemScriptRegistry.Register(ItemId.MentalHerb, () => new MentalHerbItem());
        ItemScriptRegistry.Register(ItemId.RedCard,   () => new RedCardItem());
        ItemScriptRegistry.Register(ItemId.EjectButton,() => new EjectButtonItem());
        // DestinyKnot maps to VolatileReflectItem, and AbsorbBulb on the next line maps to
        // WaterBoostItem.
        ItemScriptRegistry.Register(ItemId.DestinyKnot, () => new VolatileReflectItem());
        ItemScriptRegistry.Register(ItemId.AbsorbBulb,  () => new WaterBoostItem());
        ItemScriptRegistry.Register(ItemId.CellBattery, () => new ElectricAttackBoostItem());
        ItemScriptRegistry.Register(ItemId.LuminousMoss,() => new WaterSpDefenseBoostItem());
        ItemScriptRegistry.Register(ItemId.Snowball,    () => new IceHitAttackBerry());
        // NoEffectItem must be qualified because both ItemEffects2 and AbilityScripts are imported
        // and each defines a type of that name; an unqualified reference would not compile. This
        // entry uses the ItemEffects2 version.
        ItemScriptRegistry.Register(ItemId.BigRoot,     () => new ItemEffects2.NoEffectItem());
        // PassiveItem2, BlankItem, InertItem, UnusedItem and PassiveItem are each used by exactly
        // one id, so their classes can be edited independently.
        ItemScriptRegistry.Register(ItemId.LightClay,   () => new PassiveItem2());
        ItemScriptRegistry.Register(ItemId.FloatStone,  () => new BlankItem());
        ItemScriptRegistry.Register(ItemId.SmokeBall,   () => new InertItem());
        // AmuletCoin and LuckIncense share AmuletCoinItem.
        ItemScriptRegistry.Register(ItemId.AmuletCoin,  () => new AmuletCoinItem());
        ItemScriptRegistry.Register(ItemId.LuckIncense, () => new AmuletCoinItem());
        ItemScriptRegistry.Register(ItemId.BindingBand, () => new UnusedItem());
        ItemScriptRegistry.Register(ItemId.GripClaw,    () => new PassiveItem());
        // The four rock ids share AbilityScripts.NoEffectItem, a different type from the
        // ItemEffects2.NoEffectItem used for BigRoot above.
        ItemScriptRegistry.Register(ItemId.DampRock,    () => new AbilityScripts.NoEffectItem());
        ItemScriptRegistry.Register(ItemId.HeatRock,    () => new AbilityScripts.NoEffectItem());
        ItemScriptRegistry.Register(ItemId.SmoothRock,  () => new AbilityScripts.NoEffectItem());
        ItemScriptRegistry.Register(ItemId.IcyRock,     () => new AbilityScripts.NoEffectItem());

        // ── Berries ──────────────────────────────────────────────────
        ItemScriptRegistry.Register(ItemId.CheriBerry,      () => new StatusCureItem(StatusCondition.Paralysis, BerryId.Cheri,  false));
        // StatusCureItem takes a StatusCondition, a BerryId and a bool; all five single-status
        // berries from Cheri to Aspear pass false as the third argument.
        ItemScriptRegistry.Register(ItemId.ChestoBerry,     () => new StatusCureItem(StatusCondition.Sleep,     BerryId.Chesto, false));
        ItemScriptRegistry.Register(ItemId.PechaBerry,      () => new StatusCureItem(StatusCondition.Poison,    BerryId.Pecha,  false));
        ItemScriptRegistry.Register(ItemId.RawstBerry,      () => new StatusCureItem(StatusCondition.Burn,      BerryId.Rawst,  false));
        ItemScriptRegistry.Register(ItemId.AspearBerry,     () => new StatusCureItem(StatusCondition.Freeze,    BerryId.Aspear, false));
        // Persim and Lum both pass StatusCondition.None, so only the BerryId and the third
        // argument, true for Persim and false for Lum, separate the two.
        ItemScriptRegistry.Register(ItemId.PersimBerry,     () => new StatusCureItem(StatusCondition.None,      BerryId.Persim, true));
        ItemScriptRegistry.Register(ItemId.LumBerry,        () => new StatusCureItem(StatusCondition.None,      BerryId.Lum,    false));
        // Sitrus, Oran and BerryJuice use three separate heal classes, so a change to one heal
        // rule reaches just one item.
        ItemScriptRegistry.Register(ItemId.SitrusBerry,     () => new LowHpQuarterHealBerry());
        ItemScriptRegistry.Register(ItemId.OranBerry,       () => new LowHpHealBerry());
        ItemScriptRegistry.Register(ItemId.BerryJuice,      () => new HalfHpHealItem());
        // LeppaBerry has its own class, PpRestoreBerry.
        ItemScriptRegistry.Register(ItemId.LeppaBerry,      () => new PpRestoreBerry());
        // NatureHealBerryItem takes a BerryId and an integer. Across the five berries the integers
        // 0 through 4 each appear exactly once, in the order Figy 0, Iapapa 1, Mago 2, Wiki 3,
        // Aguav 4, so swapping two integers changes both berries while reordering whole lines
        // changes nothing.
        ItemScriptRegistry.Register(ItemId.FigyBerry,       () => new NatureHealBerryItem(BerryId.Figy,   0));
        ItemScriptRegistry.Register(ItemId.WikiBerry,       () => new NatureHealBerryItem(BerryId.Wiki,   3));
        ItemScriptRegistry.Register(ItemId.MagoBerry,       () => new NatureHealBerryItem(BerryId.Mago,   2));
        ItemScriptRegistry.Register(ItemId.AguavBerry,      () => new NatureHealBerryItem(BerryId.Aguav,  4));
        ItemScriptRegistry.Register(ItemId.IapapaBerry,     () => new NatureHealBerryItem(BerryId.Iapapa, 1));
        // PinchStatBoostItem is built with one StatType and one BerryId; the five berries here
        // cover Attack, Defense, Speed, SpAttack and SpDefense once each.
        ItemScriptRegistry.Register(ItemId.LiechiBerry,     () => new PinchStatBoostItem(StatType.Attack,    BerryId.Liechi));
        ItemScriptRegistry.Register(ItemId.GanlonBerry,     () => new PinchStatBoostItem(StatType.Defense,   BerryId.Ganlon));
        ItemScriptRegistry.Register(ItemId.SalacBerry,      () => new PinchStatBoostItem(StatType.Speed,     BerryId.Salac));
        ItemScriptRegistry.Register(ItemId.PetayaBerry,     () => new PinchStatBoostItem(StatType.SpAttack,  BerryId.Petaya));
        ItemScriptRegistry.Register(ItemId.ApicotBerry,     () => new PinchStatBoostItem(StatType.SpDefense, BerryId.Apicot));
        // Lansat, Starf, Micle and Custap each map to their own parameterless class instead of
        // sharing PinchStatBoostItem.
        ItemScriptRegistry.Register(ItemId.LansatBerry, () => new PinchVolatileBerry());
        ItemScriptRegistry.Register(ItemId.StarfBerry,  () => new PinchRandomStatBoostItem());
        ItemScriptRegistry.Register(ItemId.MicleBerry,  () => new PinchVolatileGainItem());
        ItemScriptRegistry.Register(ItemId.CustapBerry, () => new PinchPriorityItem());
        // Each of the five berries from Enigma to Maranga maps to a class used by no other id.
        ItemScriptRegistry.Register(ItemId.EnigmaBerry, () => new SuperEffectiveBerryItem());
        ItemScriptRegistry.Register(ItemId.JabocaBerry, () => new RecoilOnPhysicalHitItem());
        ItemScriptRegistry.Register(ItemId.RowapBerry,  () => new SpecialHitRecoilItem());
        ItemScriptRegistry.Register(ItemId.KeeBerry,    () => new PhysicalHitDefenseBoostItem());
        ItemScriptRegistry.Register(ItemId.MarangaBerry,() => new SpecialHitSpDefenseBerry());
        // ResistBerryItem takes a DaldedorType, a BerryId and a bool. The seventeen berries from
        // Occa to Roseli each pass a different type from Fire to Fairy, all with false.
        ItemScriptRegistry.Register(ItemId.OccaBerry,   () => new ResistBerryItem(DaldedorType.Fire,     BerryId.Occa,   false));
        ItemScriptRegistry.Register(ItemId.PasshoBerry, () => new ResistBerryItem(DaldedorType.Water,    BerryId.Passho, false));
        ItemScriptRegistry.Register(ItemId.WacanBerry,  () => new ResistBerryItem(DaldedorType.Electric, BerryId.Wacan,  false));
        ItemScriptRegistry.Register(ItemId.RindoBerry,  () => new ResistBerryItem(DaldedorType.Grass,    BerryId.Rindo,  false));
        ItemScriptRegistry.Register(ItemId.YacheBerry,  () => new ResistBerryItem(DaldedorType.Ice,      BerryId.Yache,  false));
        ItemScriptRegistry.Register(ItemId.ChopleBerry, () => new ResistBerryItem(DaldedorType.Fighting, BerryId.Chople, false));
        ItemScriptRegistry.Register(ItemId.KebiaBerry,  () => new ResistBerryItem(DaldedorType.Poison,   BerryId.Kebia,  false));
        ItemScriptRegistry.Register(ItemId.ShucaBerry,  () => new ResistBerryItem(DaldedorType.Ground,   BerryId.Shuca,  false));
        ItemScriptRegistry.Register(ItemId.CobaBerry,   () => new ResistBerryItem(DaldedorType.Flying,   BerryId.Coba,   false));
        ItemScriptRegistry.Register(ItemId.PayapaBerry, () => new ResistBerryItem(DaldedorType.Psychic,  BerryId.Payapa, false));
        ItemScriptRegistry.Register(ItemId.TangaBerry,  () => new ResistBerryItem(DaldedorType.Bug,      BerryId.Tanga,  false));
        ItemScriptRegistry.Register(ItemId.ChartiBerry, () => new ResistBerryItem(DaldedorType.Rock,     BerryId.Charti, false));
        ItemScriptRegistry.Register(ItemId.KasibBerry,  () => new ResistBerryItem(DaldedorType.Ghost,    BerryId.Kasib,  false));
        ItemScriptRegistry.Register(ItemId.HabanBerry,  () => new ResistBerryItem(DaldedorType.Dragon,   BerryId.Haban,  false));
        ItemScriptRegistry.Register(ItemId.ColburBerry, () => new ResistBerryItem(DaldedorType.Dark,     BerryId.Colbur, false));
        ItemScriptRegistry.Register(ItemId.BabiriBerry, () => new ResistBerryItem(DaldedorType.Steel,    BerryId.Babiri, false));
        ItemScriptRegistry.Register(ItemId.RoseliBerry, () => new ResistBerryItem(DaldedorType.Fairy,    BerryId.Roseli, false));
        // Chilan is the only ResistBerryItem entry that passes true, and the only one given
        // DaldedorType.Normal.
        ItemScriptRegistry.Register(ItemId.ChilanBerry, () => new ResistBerryItem(DaldedorType.Normal,   BerryId.Chilan, true));
        // TypeBoostItem here must be qualified with AbilityScripts because ItemEffects2 also
        // defines TypeBoostItem. This group of 22 ids covers Normal and sixteen other types but
        // not Fairy.
        ItemScriptRegistry.Register(ItemId.Charcoal,     () => new AbilityScripts.TypeBoostItem(DaldedorType.Fire    ));
        ItemScriptRegistry.Register(ItemId.MysticWater,  () => new AbilityScripts.TypeBoostItem(DaldedorType.Water   ));
        ItemScriptRegistry.Register(ItemId.Magnet,       () => new AbilityScripts.TypeBoostItem(DaldedorType.Electric));
        ItemScriptRegistry.Register(ItemId.MiracleSeed,  () => new AbilityScripts.TypeBoostItem(DaldedorType.Grass   ));
        ItemScriptRegistry.Register(ItemId.NeverMeltIce, () => new AbilityScripts.TypeBoostItem(DaldedorType.Ice     ));
        ItemScriptRegistry.Register(ItemId.BlackBelt,    () => new AbilityScripts.TypeBoostItem(DaldedorType.Fighting));
        ItemScriptRegistry.Register(ItemId.PoisonBarb,   () => new AbilityScripts.TypeBoostItem(DaldedorType.Poison  ));
        ItemScriptRegistry.Register(ItemId.SoftSand,     () => new AbilityScripts.TypeBoostItem(DaldedorType.Ground  ));
        ItemScriptRegistry.Register(ItemId.SharpBeak,    () => new AbilityScripts.TypeBoostItem(DaldedorType.Flying  ));
        ItemScriptRegistry.Register(ItemId.TwistedSpoon, () => new AbilityScripts.TypeBoostItem(DaldedorType.Psychic ));
        ItemScriptRegistry.Register(ItemId.SilverPowder, () => new AbilityScripts.TypeBoostItem(DaldedorType.Bug     ));
        ItemScriptRegistry.Register(ItemId.HardStone,    () => new AbilityScripts.TypeBoostItem(DaldedorType.Rock    ));
        ItemScriptRegistry.Register(ItemId.SpellTag,     () => new AbilityScripts.TypeBoostItem(DaldedorType.Ghost   ));
        ItemScriptRegistry.Register(ItemId.DragonFang,   () => new AbilityScripts.TypeBoostItem(DaldedorType.Dragon  ));
        ItemScriptRegistry.Register(ItemId.BlackGlasses, () => new AbilityScripts.TypeBoostItem(DaldedorType.Dark    ));
        ItemScriptRegistry.Register(ItemId.MetalCoat,    () => new AbilityScripts.TypeBoostItem(DaldedorType.Steel   ));
        ItemScriptRegistry.Register(ItemId.SilkScarf,    () => new AbilityScripts.TypeBoostItem(DaldedorType.Normal  ));
        // The five incenses repeat types already assigned above: Psychic, Rock, Water twice and
        // Grass. They only add more ids that build the same class with the same argument.
        ItemScriptRegistry.Register(ItemId.OddIncense,   () => new AbilityScripts.TypeBoostItem(DaldedorType.Psychic ));
        ItemScriptRegistry.Register(ItemId.RockIncense,  () => new AbilityScripts.TypeBoostItem(DaldedorType.Rock    ));
        ItemScriptRegistry.Register(ItemId.WaveIncense,  () => new AbilityScripts.TypeBoostItem(DaldedorType.Water   ));
        ItemScriptRegistry.Register(ItemId.SeaIncense,   () => new AbilityScripts.TypeBoostItem(DaldedorType.Water   ));
        ItemScriptRegistry.Register(ItemId.RoseIncense,  () => new AbilityScripts.TypeBoostItem(DaldedorType.Grass   ));
        // TypeBoostItem2 is a separate class from both qualified TypeBoostItem types; its
        // seventeen plates cover Fire through Fairy but not Normal.
        ItemScriptRegistry.Register(ItemId.FlamePlate,   () => new TypeBoostItem2(DaldedorType.Fire    ));
        ItemScriptRegistry.Register(ItemId.SplashPlate,  () => new TypeBoostItem2(DaldedorType.Water   ));
        ItemScriptRegistry.Register(ItemId.ZapPlate,     () => new TypeBoostItem2(DaldedorType.Electric));
        ItemScriptRegistry.Register(ItemId.MeadowPlate,  () => new TypeBoostItem2(DaldedorType.Grass   ));
        ItemScriptRegistry.Register(ItemId.IciclePlate,  () => new TypeBoostItem2(DaldedorType.Ice     ));
        ItemScriptRegistry.Register(ItemId.FistPlate,    () => new TypeBoostItem2(DaldedorType.Fighting));
        ItemScriptRegistry.Register(ItemId.ToxicPlate,   () => new TypeBoostItem2(DaldedorType.Poison  ));
        ItemScriptRegistry.Register(ItemId.EarthPlate,   () => new TypeBoostItem2(DaldedorType.Ground  ));
        ItemScriptRegistry.Register(ItemId.SkyPlate,     () => new TypeBoostItem2(DaldedorType.Flying  ));
        ItemScriptRegistry.Register(ItemId.MindPlate,    () => new TypeBoostItem2(DaldedorType.Psychic ));
        ItemScriptRegistry.Register(ItemId.InsectPlate,  () => new TypeBoostItem2(DaldedorType.Bug     ));
        ItemScriptRegistry.Register(ItemId.StonePlate,   () => new TypeBoostItem2(DaldedorType.Rock    ));
        ItemScriptRegistry.Register(ItemId.SpookyPlate,  () => new TypeBoostItem2(DaldedorType.Ghost   ));
        ItemScriptRegistry.Register(ItemId.DracoPlate,   () => new TypeBoostItem2(DaldedorType.Dragon  ));
        ItemScriptRegistry.Register(ItemId.DreadPlate,   () => new TypeBoostItem2(DaldedorType.Dark    ));
        ItemScriptRegistry.Register(ItemId.IronPlate,    () => new TypeBoostItem2(DaldedorType.Steel   ));
        ItemScriptRegistry.Register(ItemId.PixiePlate,   () => new TypeBoostItem2(DaldedorType.Fairy   ));
        // The gems use ItemEffects2.TypeBoostItem, the other same-named class, across seventeen
        // types from Normal to Steel with no Fairy entry, so a gem and a type item for the same
        // type run different code.
        ItemScriptRegistry.Register(ItemId.NormalGem,    () => new ItemEffects2.TypeBoostItem(DaldedorType.Normal  ));
        ItemScriptRegistry.Register(ItemId.FireGem,      () => new ItemEffects2.TypeBoostItem(DaldedorType.Fire    ));
        ItemScriptRegistry.Register(ItemId.WaterGem,     () => new ItemEffects2.TypeBoostItem(DaldedorType.Water   ));
        ItemScriptRegistry.Register(ItemId.ElectricGem,  () => new ItemEffects2.TypeBoostItem(DaldedorType.Electric));
        ItemScriptRegistry.Register(ItemId.GrassGem,     () => new ItemEffects2.TypeBoostItem(DaldedorType.Grass   ));
        ItemScriptRegistry.Register(ItemId.IceGem,       () => new ItemEffects2.TypeBoostItem(DaldedorType.Ice     ));
        ItemScriptRegistry.Register(ItemId.FightingGem,  () => new ItemEffects2.TypeBoostItem(DaldedorType.Fighting));
        ItemScriptRegistry.Register(ItemId.PoisonGem,    () => new ItemEffects2.TypeBoostItem(DaldedorType.Poison  ));
        ItemScriptRegistry.Register(ItemId.GroundGem,    () => new ItemEffects2.TypeBoostItem(DaldedorType.Ground  ));
        ItemScriptRegistry.Register(ItemId.FlyingGem,    () => new ItemEffects2.TypeBoostItem(DaldedorType.Flying  ));
        ItemScriptRegistry.Register(ItemId.PsychicGem,   () => new ItemEffects2.TypeBoostItem(DaldedorType.Psychic ));
        ItemScriptRegistry.Register(ItemId.BugGem,       () => new ItemEffects2.TypeBoostItem(DaldedorType.Bug     ));
        ItemScriptRegistry.Register(ItemId.RockGem,      () => new ItemEffects2.TypeBoostItem(DaldedorType.Rock    ));
        ItemScriptRegistry.Register(ItemId.GhostGem,     () => new ItemEffects2.TypeBoostItem(DaldedorType.Ghost   ));
        ItemScriptRegistry.Register(ItemId.DragonGem,    () => new ItemEffects2.TypeBoostItem(DaldedorType.Dragon  ));
        ItemScriptRegistry.Register(ItemId.DarkGem,      () => new ItemEffects2.TypeBoostItem(DaldedorType.Dark    ));
        // SteelGem is the last registration; every argument in these factories is an enum
        // constant, so each invocation of a given factory builds a script with identical settings.
        ItemScriptRegistry.Register(ItemId.SteelGem,     () => new ItemEffects2.TypeBoostItem(DaldedorType.Steel   ));
    }
}
