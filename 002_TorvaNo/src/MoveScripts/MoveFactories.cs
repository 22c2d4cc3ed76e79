using TorvaNo.Battle;
using Data = TorvaNo.Data;

namespace MoveScripts;

/// <summary>
/// Static holder for start-up registration. It keeps no state of its own; every mapping lives in
/// MoveScriptRegistry once RegisterMoveScripts has run.
/// </summary>
public static class MoveFactories
{
    /// <summary>
    /// Fills the central registry with one factory per move. Run it once at start-up, before any
    /// battle asks the registry for a script; a move looked up before this runs has no factory yet.
    /// Each entry stores a lambda, not a finished object, so every call of a factory builds a fresh
    /// script. State a script keeps during one use of a move is therefore never shared with another
    /// user of the same move, or with another move that uses the same class. The explicit cast to
    /// MoveScript gives every lambda the same return type whatever concrete class it builds. Order
    /// has no meaning here beyond grouping for the reader; each call names its own MoveId.
    /// </summary>
    public static void RegisterMoveScripts()
    {
        // Protect and Detect share one class with no arguments, so any behaviour that must differ
        // between them cannot be expressed here and would need its own class or a constructor
        // argument.
        MoveScriptRegistry.Register(Data.MoveId.Protect, () => (MoveScript)new MoveScripts.ProtectScript());
        MoveScriptRegistry.Register(Data.MoveId.Detect, () => (MoveScript)new MoveScripts.ProtectScript());
        MoveScriptRegistry.Register(Data.MoveId.Endure, () => (MoveScript)new MoveScripts.EndureScript());
        // Wide Guard and Quick Guard share one class with no arguments, so they behave the same
        // unless the script itself checks which move is in use.
        MoveScriptRegistry.Register(Data.MoveId.WideGuard, () => (MoveScript)new MoveScripts.SimpleProtectionScript());
        MoveScriptRegistry.Register(Data.MoveId.QuickGuard, () => (MoveScript)new MoveScripts.SimpleProtectionScript());
        // The three hazard moves share one class and pass nothing. Which hazard is laid cannot
        // come from this call, so the script must tell them apart by other means.
        MoveScriptRegistry.Register(Data.MoveId.StealthRock, () => (MoveScript)new MoveScripts.HazardStarterScript());
        MoveScriptRegistry.Register(Data.MoveId.Spikes, () => (MoveScript)new MoveScripts.HazardStarterScript());
        MoveScriptRegistry.Register(Data.MoveId.ToxicSpikes, () => (MoveScript)new MoveScripts.HazardStarterScript());
        MoveScriptRegistry.Register(Data.MoveId.Defog, () => (MoveScript)new MoveScripts.DefogScript());
        MoveScriptRegistry.Register(Data.MoveId.RapidSpin, () => (MoveScript)new MoveScripts.RapidSpinScript());
        // U-turn and Volt Switch map to the same class, so changes to PivotMoveScript affect both.
        MoveScriptRegistry.Register(Data.MoveId.UTurn, () => (MoveScript)new MoveScripts.PivotMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.VoltSwitch, () => (MoveScript)new MoveScripts.PivotMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.BatonPass, () => (MoveScript)new MoveScripts.BatonPassScript());
        // Four moves share ForceSwitchScript. Two of them are status moves and two deal damage,
        // yet none passes an argument, so any split between those cases has to come from the
        // script or from move data.
        MoveScriptRegistry.Register(Data.MoveId.Whirlwind, () => (MoveScript)new MoveScripts.ForceSwitchScript());
        MoveScriptRegistry.Register(Data.MoveId.Roar, () => (MoveScript)new MoveScripts.ForceSwitchScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonTail, () => (MoveScript)new MoveScripts.ForceSwitchScript());
        MoveScriptRegistry.Register(Data.MoveId.CircleThrow, () => (MoveScript)new MoveScripts.ForceSwitchScript());
        // The bool is the only thing that varies among the TwoTurnMoveScript entries. Solar Beam,
        // Sky Attack, Skull Bash and Razor Wind pass false; Fly, Dig, Dive, Bounce and Shadow
        // Force pass true. Keep moves in the group whose flag they need when adding new two-turn
        // moves.
        MoveScriptRegistry.Register(Data.MoveId.SolarBeam, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(false));
        MoveScriptRegistry.Register(Data.MoveId.Fly, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(true));
        MoveScriptRegistry.Register(Data.MoveId.Dig, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(true));
        MoveScriptRegistry.Register(Data.MoveId.Dive, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(true));
        MoveScriptRegistry.Register(Data.MoveId.Bounce, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(true));
        MoveScriptRegistry.Register(Data.MoveId.SkyAttack, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(false));
        MoveScriptRegistry.Register(Data.MoveId.SkullBash, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(false));
        // Razor Wind is the only two-turn entry with a second argument, 4. All other entries rely
        // on the constructor's default for that parameter.
        MoveScriptRegistry.Register(Data.MoveId.RazorWind, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(false, 4));
        MoveScriptRegistry.Register(Data.MoveId.ShadowForce, () => (MoveScript)new MoveScripts.TwoTurnMoveScript(true));
        // The number is passed to LockInMoveScript and differs across the group. Outrage, Petal
        // Dance, Thrash and Uproar pass 3; Rollout and Ice Ball pass 4. Changing one entry changes
        // only that move, since each factory builds its own instance.
        MoveScriptRegistry.Register(Data.MoveId.Outrage, () => (MoveScript)new MoveScripts.LockInMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.PetalDance, () => (MoveScript)new MoveScripts.LockInMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.Thrash, () => (MoveScript)new MoveScripts.LockInMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.Rollout, () => (MoveScript)new MoveScripts.LockInMoveScript(4));
        MoveScriptRegistry.Register(Data.MoveId.IceBall, () => (MoveScript)new MoveScripts.LockInMoveScript(4));
        MoveScriptRegistry.Register(Data.MoveId.Uproar, () => (MoveScript)new MoveScripts.LockInMoveScript(3));
        // The four OHKO moves share one class with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.Fissure, () => (MoveScript)new MoveScripts.OHKOMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Guillotine, () => (MoveScript)new MoveScripts.OHKOMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.HornDrill, () => (MoveScript)new MoveScripts.OHKOMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.SheerCold, () => (MoveScript)new MoveScripts.OHKOMoveScript());
        // Thirteen moves map to EdgeCaseMoveScript with no arguments, among them fixed-damage,
        // HP-based and counter-style moves, plus Yawn further down. One instance cannot learn from
        // this call which move it serves, so any move-specific branch inside it depends on
        // information it gets elsewhere.
        MoveScriptRegistry.Register(Data.MoveId.SeismicToss, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.NightShade, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonRage, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.SonicBoom, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Endeavor, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.FinalGambit, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Psywave, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.SuperFang, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Counter, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.MirrorCoat, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.MetalBurst, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Bide, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        // Five heal moves share HealScript with no arguments. The amount healed is not set here.
        MoveScriptRegistry.Register(Data.MoveId.Recover, () => (MoveScript)new MoveScripts.HealScript());
        MoveScriptRegistry.Register(Data.MoveId.SoftBoiled, () => (MoveScript)new MoveScripts.HealScript());
        MoveScriptRegistry.Register(Data.MoveId.MilkDrink, () => (MoveScript)new MoveScripts.HealScript());
        MoveScriptRegistry.Register(Data.MoveId.SlackOff, () => (MoveScript)new MoveScripts.HealScript());
        MoveScriptRegistry.Register(Data.MoveId.Roost, () => (MoveScript)new MoveScripts.HealScript());
        // Morning Sun, Synthesis and Moonlight share one class. The weather link is in the class
        // name only; nothing is passed here.
        MoveScriptRegistry.Register(Data.MoveId.MorningSun, () => (MoveScript)new MoveScripts.WeatherDependentHealScript());
        MoveScriptRegistry.Register(Data.MoveId.Synthesis, () => (MoveScript)new MoveScripts.WeatherDependentHealScript());
        MoveScriptRegistry.Register(Data.MoveId.Moonlight, () => (MoveScript)new MoveScripts.WeatherDependentHealScript());
        MoveScriptRegistry.Register(Data.MoveId.Wish, () => (MoveScript)new MoveScripts.WishScript());
        // Healing Wish and Lunar Dance share one class.
        MoveScriptRegistry.Register(Data.MoveId.HealingWish, () => (MoveScript)new MoveScripts.HealingWishScript());
        MoveScriptRegistry.Register(Data.MoveId.LunarDance, () => (MoveScript)new MoveScripts.HealingWishScript());
        MoveScriptRegistry.Register(Data.MoveId.Rest, () => (MoveScript)new MoveScripts.RestScript());
        MoveScriptRegistry.Register(Data.MoveId.HealPulse, () => (MoveScript)new MoveScripts.HealTargetScript());
        MoveScriptRegistry.Register(Data.MoveId.PainSplit, () => (MoveScript)new MoveScripts.PainSplitScript());
        // Each StatusApplyScript entry passes the condition it applies. Toxic and Poison Gas both
        // pass Data.StatusCondition.Poison, so as written they apply the same condition value.
        MoveScriptRegistry.Register(Data.MoveId.ThunderWave, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Paralysis));
        MoveScriptRegistry.Register(Data.MoveId.WillOWisp, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Burn));
        MoveScriptRegistry.Register(Data.MoveId.Toxic, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Poison));
        MoveScriptRegistry.Register(Data.MoveId.PoisonGas, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Poison));
        // Seven sleep-inducing moves pass Data.StatusCondition.Sleep. To change one of them, edit
        // its own line; the others keep their own factory.
        MoveScriptRegistry.Register(Data.MoveId.Spore, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.SleepPowder, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.Hypnosis, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.Sing, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.GrassWhistle, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.LovelyKiss, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        MoveScriptRegistry.Register(Data.MoveId.DarkVoid, () => (MoveScript)new MoveScripts.StatusApplyScript(Data.StatusCondition.Sleep));
        // Yawn is registered with EdgeCaseMoveScript, not StatusApplyScript, so it gets none of
        // the condition passed to the sleep group above.
        MoveScriptRegistry.Register(Data.MoveId.Yawn, () => (MoveScript)new MoveScripts.EdgeCaseMoveScript());
        // Confuse Ray, Swagger and Flatter share ConfuseApplyScript with no arguments. Any stat
        // change tied to the latter two is not passed from here.
        MoveScriptRegistry.Register(Data.MoveId.ConfuseRay, () => (MoveScript)new MoveScripts.ConfuseApplyScript());
        MoveScriptRegistry.Register(Data.MoveId.Swagger, () => (MoveScript)new MoveScripts.ConfuseApplyScript());
        MoveScriptRegistry.Register(Data.MoveId.Flatter, () => (MoveScript)new MoveScripts.ConfuseApplyScript());
        MoveScriptRegistry.Register(Data.MoveId.Attract, () => (MoveScript)new MoveScripts.AttractScript());
        MoveScriptRegistry.Register(Data.MoveId.Taunt, () => (MoveScript)new MoveScripts.TauntScript());
        MoveScriptRegistry.Register(Data.MoveId.Encore, () => (MoveScript)new MoveScripts.EncoreScript());
        MoveScriptRegistry.Register(Data.MoveId.Disable, () => (MoveScript)new MoveScripts.DisableScript());
        MoveScriptRegistry.Register(Data.MoveId.Torment, () => (MoveScript)new MoveScripts.TormentScript());
        MoveScriptRegistry.Register(Data.MoveId.Curse, () => (MoveScript)new MoveScripts.CurseScript());
        MoveScriptRegistry.Register(Data.MoveId.LeechSeed, () => (MoveScript)new MoveScripts.LeechSeedScript());
        MoveScriptRegistry.Register(Data.MoveId.Nightmare, () => (MoveScript)new MoveScripts.NightmareScript());
        MoveScriptRegistry.Register(Data.MoveId.PerishSong, () => (MoveScript)new MoveScripts.PerishSongScript());
        // Mean Look, Block and Spider Web share TrapTargetScript. Follow Me and Rage Powder
        // further down use the same class, so edits to it reach all five.
        MoveScriptRegistry.Register(Data.MoveId.MeanLook, () => (MoveScript)new MoveScripts.TrapTargetScript());
        MoveScriptRegistry.Register(Data.MoveId.Block, () => (MoveScript)new MoveScripts.TrapTargetScript());
        MoveScriptRegistry.Register(Data.MoveId.SpiderWeb, () => (MoveScript)new MoveScripts.TrapTargetScript());
        // StatusOnlySelfScript takes two parallel lists, stats and stages, matched by index. Both
        // lists must have the same length and order. For example, Dragon Dance pairs Atk with 1
        // and Spe with 1, while Quiver Dance passes three stats and three 1s. A length mismatch
        // would pair a stat with the wrong stage or none at all.
        MoveScriptRegistry.Register(Data.MoveId.SwordsDance, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Atk }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.NastyPlot, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.SpAtk }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.DragonDance, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Atk, Data.Stat.Spe }, new() { 1, 1 }));
        // Shell Smash passes Def and SpD with -1 each. A stage below zero lowers, so this entry
        // only lowers stats through this class.
        MoveScriptRegistry.Register(Data.MoveId.ShellSmash, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def, Data.Stat.SpD }, new() { -1, -1 }));
        MoveScriptRegistry.Register(Data.MoveId.QuiverDance, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.SpAtk, Data.Stat.SpD, Data.Stat.Spe }, new() { 1, 1, 1 }));
        MoveScriptRegistry.Register(Data.MoveId.CalmMind, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.SpAtk, Data.Stat.SpD }, new() { 1, 1 }));
        MoveScriptRegistry.Register(Data.MoveId.BulkUp, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Atk, Data.Stat.Def }, new() { 1, 1 }));
        MoveScriptRegistry.Register(Data.MoveId.Agility, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Spe }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.RockPolish, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Spe }, new() { 2 }));
        // Agility, Rock Polish and Autotomize pass identical lists (Spe, 2), so they are
        // interchangeable from the registry's point of view.
        MoveScriptRegistry.Register(Data.MoveId.Autotomize, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Spe }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.IronDefense, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.AcidArmor, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.Barrier, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.Amnesia, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.SpD }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.TailGlow, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.SpAtk }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.Growth, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Atk, Data.Stat.SpAtk }, new() { 1, 1 }));
        // Minimize is the only entry in the group that targets Data.Stat.Eva.
        MoveScriptRegistry.Register(Data.MoveId.Minimize, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Eva }, new() { 2 }));
        MoveScriptRegistry.Register(Data.MoveId.DefenseCurl, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def }, new() { 1 }));
        // Stockpile passes the same lists as Calm Mind's pattern of two stats at 1, here Def and
        // SpD.
        MoveScriptRegistry.Register(Data.MoveId.Stockpile, () => (MoveScript)new MoveScripts.StatusOnlySelfScript(new() { Data.Stat.Def, Data.Stat.SpD }, new() { 1, 1 }));
        MoveScriptRegistry.Register(Data.MoveId.BellyDrum, () => (MoveScript)new MoveScripts.BellyDrumScript());
        MoveScriptRegistry.Register(Data.MoveId.Haze, () => (MoveScript)new MoveScripts.HazeScript());
        MoveScriptRegistry.Register(Data.MoveId.PsychUp, () => (MoveScript)new MoveScripts.PsychUpScript());
        // Acupressure calls BoostAllyStatScript with no stats, while Cosmic Power passes Def and
        // SpD. The class must therefore handle an empty argument set.
        MoveScriptRegistry.Register(Data.MoveId.Acupressure, () => (MoveScript)new MoveScripts.BoostAllyStatScript());
        MoveScriptRegistry.Register(Data.MoveId.CosmicPower, () => (MoveScript)new MoveScripts.BoostAllyStatScript(Data.Stat.Def, Data.Stat.SpD));
        // MultiStatBoostScript takes stats only, with no stage list. Coil passes three and Work Up
        // two, so the stage each gets is decided inside the class.
        MoveScriptRegistry.Register(Data.MoveId.Coil, () => (MoveScript)new MoveScripts.MultiStatBoostScript(Data.Stat.Atk, Data.Stat.Def, Data.Stat.Acc));
        // BoostStatScript takes one stat and a stage count. Cotton Guard passes Def with 3.
        MoveScriptRegistry.Register(Data.MoveId.CottonGuard, () => (MoveScript)new MoveScripts.BoostStatScript(Data.Stat.Def, 3));
        MoveScriptRegistry.Register(Data.MoveId.WorkUp, () => (MoveScript)new MoveScripts.MultiStatBoostScript(Data.Stat.Atk, Data.Stat.SpAtk));
        // Each weather move passes its own Data.WeatherCondition, so one class serves all four.
        MoveScriptRegistry.Register(Data.MoveId.RainDance, () => (MoveScript)new MoveScripts.SetWeatherScript(Data.WeatherCondition.Rain));
        MoveScriptRegistry.Register(Data.MoveId.SunnyDay, () => (MoveScript)new MoveScripts.SetWeatherScript(Data.WeatherCondition.Sun));
        MoveScriptRegistry.Register(Data.MoveId.Sandstorm, () => (MoveScript)new MoveScripts.SetWeatherScript(Data.WeatherCondition.Sand));
        MoveScriptRegistry.Register(Data.MoveId.Hail, () => (MoveScript)new MoveScripts.SetWeatherScript(Data.WeatherCondition.Hail));
        // FieldStarterScript receives the field condition to start. Trick Room, Tailwind,
        // Safeguard, Mist, Lucky Chant, Wonder Room and Magic Room all go through it. Gravity uses
        // its own class instead.
        MoveScriptRegistry.Register(Data.MoveId.TrickRoom, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.TrickRoom));
        MoveScriptRegistry.Register(Data.MoveId.Gravity, () => (MoveScript)new MoveScripts.GravityScript());
        MoveScriptRegistry.Register(Data.MoveId.Tailwind, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.Tailwind));
        // Reflect and Light Screen use ScreenStarterScript, not FieldStarterScript, although both
        // pass a Data.FieldCondition.
        MoveScriptRegistry.Register(Data.MoveId.Reflect, () => (MoveScript)new MoveScripts.ScreenStarterScript(Data.FieldCondition.Reflect));
        MoveScriptRegistry.Register(Data.MoveId.LightScreen, () => (MoveScript)new MoveScripts.ScreenStarterScript(Data.FieldCondition.LightScreen));
        MoveScriptRegistry.Register(Data.MoveId.Safeguard, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.Safeguard));
        MoveScriptRegistry.Register(Data.MoveId.Mist, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.Mist));
        MoveScriptRegistry.Register(Data.MoveId.LuckyChant, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.LuckyChant));
        MoveScriptRegistry.Register(Data.MoveId.Substitute, () => (MoveScript)new MoveScripts.SubstituteScript());
        // Six moves share RechargeMoveScript with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.HyperBeam, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.GigaImpact, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.RockWrecker, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.BlastBurn, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.HydroCannon, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.FrenzyPlant, () => (MoveScript)new MoveScripts.RechargeMoveScript());
        // Seven binding moves share MultiTurnTrapScript with no arguments. Duration and damage are
        // not set here.
        MoveScriptRegistry.Register(Data.MoveId.Bind, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.Wrap, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.FireSpin, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.Whirlpool, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.SandTomb, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.MagmaStorm, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        MoveScriptRegistry.Register(Data.MoveId.Clamp, () => (MoveScript)new MoveScripts.MultiTurnTrapScript());
        // High Jump Kick and Jump Kick share CrashDamageMoveScript.
        MoveScriptRegistry.Register(Data.MoveId.HighJumpKick, () => (MoveScript)new MoveScripts.CrashDamageMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.JumpKick, () => (MoveScript)new MoveScripts.CrashDamageMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.FalseSwipe, () => (MoveScript)new MoveScripts.FalseSwipeScript());
        MoveScriptRegistry.Register(Data.MoveId.FakeOut, () => (MoveScript)new MoveScripts.FakeOutScript());
        MoveScriptRegistry.Register(Data.MoveId.Feint, () => (MoveScript)new MoveScripts.FeintScript());
        MoveScriptRegistry.Register(Data.MoveId.Pursuit, () => (MoveScript)new MoveScripts.PursuitScript());
        MoveScriptRegistry.Register(Data.MoveId.Payback, () => (MoveScript)new MoveScripts.PaybackScript());
        MoveScriptRegistry.Register(Data.MoveId.Assurance, () => (MoveScript)new MoveScripts.AssuranceScript());
        // Avalanche and Revenge share one class.
        MoveScriptRegistry.Register(Data.MoveId.Avalanche, () => (MoveScript)new MoveScripts.AvalancheScript());
        MoveScriptRegistry.Register(Data.MoveId.Revenge, () => (MoveScript)new MoveScripts.AvalancheScript());
        MoveScriptRegistry.Register(Data.MoveId.SmackDown, () => (MoveScript)new MoveScripts.SmackDownScript());
        MoveScriptRegistry.Register(Data.MoveId.ClearSmog, () => (MoveScript)new MoveScripts.ClearSmogScript());
        MoveScriptRegistry.Register(Data.MoveId.Ingrain, () => (MoveScript)new MoveScripts.IngrainScript());
        MoveScriptRegistry.Register(Data.MoveId.AquaRing, () => (MoveScript)new MoveScripts.AquaRingScript());
        MoveScriptRegistry.Register(Data.MoveId.FocusPunch, () => (MoveScript)new MoveScripts.FocusPunchScript());
        MoveScriptRegistry.Register(Data.MoveId.Splash, () => (MoveScript)new MoveScripts.SplashScript());
        MoveScriptRegistry.Register(Data.MoveId.EchoedVoice, () => (MoveScript)new MoveScripts.EchoedVoiceScript());
        // Future Sight and Doom Desire share one class.
        MoveScriptRegistry.Register(Data.MoveId.FutureSight, () => (MoveScript)new MoveScripts.FutureSightScript());
        MoveScriptRegistry.Register(Data.MoveId.DoomDesire, () => (MoveScript)new MoveScripts.FutureSightScript());
        MoveScriptRegistry.Register(Data.MoveId.PowerTrick, () => (MoveScript)new MoveScripts.PowerTrickScript());
        MoveScriptRegistry.Register(Data.MoveId.MagnetRise, () => (MoveScript)new MoveScripts.MagnetRiseScript());
        // Heal Block and Embargo share HealBlockScript with no arguments, so the script receives
        // nothing here to tell them apart.
        MoveScriptRegistry.Register(Data.MoveId.HealBlock, () => (MoveScript)new MoveScripts.HealBlockScript());
        MoveScriptRegistry.Register(Data.MoveId.Embargo, () => (MoveScript)new MoveScripts.HealBlockScript());
        MoveScriptRegistry.Register(Data.MoveId.WonderRoom, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.WonderRoom));
        MoveScriptRegistry.Register(Data.MoveId.MagicRoom, () => (MoveScript)new MoveScripts.FieldStarterScript(Data.FieldCondition.MagicRoom));
        MoveScriptRegistry.Register(Data.MoveId.Synchronoise, () => (MoveScript)new MoveScripts.SynchronoiseScript());
        // Psyshock, Psystrike and Secret Sword share one class.
        MoveScriptRegistry.Register(Data.MoveId.Psyshock, () => (MoveScript)new MoveScripts.SpecialVsPhysicalScript());
        MoveScriptRegistry.Register(Data.MoveId.Psystrike, () => (MoveScript)new MoveScripts.SpecialVsPhysicalScript());
        MoveScriptRegistry.Register(Data.MoveId.SecretSword, () => (MoveScript)new MoveScripts.SpecialVsPhysicalScript());
        // Frost Breath and Storm Throw share one class.
        MoveScriptRegistry.Register(Data.MoveId.FrostBreath, () => (MoveScript)new MoveScripts.FrostBreathScript());
        MoveScriptRegistry.Register(Data.MoveId.StormThrow, () => (MoveScript)new MoveScripts.FrostBreathScript());
        MoveScriptRegistry.Register(Data.MoveId.ChipAway, () => (MoveScript)new MoveScripts.ChipAwayScript());
        MoveScriptRegistry.Register(Data.MoveId.TeeterDance, () => (MoveScript)new MoveScripts.TeeterDanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Captivate, () => (MoveScript)new MoveScripts.CaptivateScript());
        MoveScriptRegistry.Register(Data.MoveId.AllySwitch, () => (MoveScript)new MoveScripts.AllySwitchScript());
        MoveScriptRegistry.Register(Data.MoveId.AfterYou, () => (MoveScript)new MoveScripts.AfterYouScript());
        MoveScriptRegistry.Register(Data.MoveId.Quash, () => (MoveScript)new MoveScripts.QuashScript());
        // Follow Me and Rage Powder reuse TrapTargetScript, the class also used by Mean Look,
        // Block and Spider Web.
        MoveScriptRegistry.Register(Data.MoveId.FollowMe, () => (MoveScript)new MoveScripts.TrapTargetScript());
        MoveScriptRegistry.Register(Data.MoveId.RagePowder, () => (MoveScript)new MoveScripts.TrapTargetScript());
        MoveScriptRegistry.Register(Data.MoveId.HelpingHand, () => (MoveScript)new MoveScripts.HelpingHandScript());
        MoveScriptRegistry.Register(Data.MoveId.LastResort, () => (MoveScript)new MoveScripts.LastResortScript());
        MoveScriptRegistry.Register(Data.MoveId.NaturalGift, () => (MoveScript)new MoveScripts.NaturalGiftScript());
        MoveScriptRegistry.Register(Data.MoveId.Entrainment, () => (MoveScript)new MoveScripts.EntrainmentScript());
        MoveScriptRegistry.Register(Data.MoveId.ReflectType, () => (MoveScript)new MoveScripts.ReflectTypeScript());
        MoveScriptRegistry.Register(Data.MoveId.RelicSong, () => (MoveScript)new MoveScripts.RelicSongScript());
        MoveScriptRegistry.Register(Data.MoveId.SkyDrop, () => (MoveScript)new MoveScripts.SkyDropScript());
        // Seven moves share OffensiveDropScript with no arguments. Which stats drop, and by how
        // much, is not set here.
        MoveScriptRegistry.Register(Data.MoveId.Superpower, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.CloseCombat, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.DracoMeteor, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.Overheat, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.LeafStorm, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.VCreate, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.PsychoBoost, () => (MoveScript)new MoveScripts.OffensiveDropScript());
        MoveScriptRegistry.Register(Data.MoveId.Brine, () => (MoveScript)new MoveScripts.BrineScript());
        MoveScriptRegistry.Register(Data.MoveId.Incinerate, () => (MoveScript)new MoveScripts.IncinerateScript());
        MoveScriptRegistry.Register(Data.MoveId.Scald, () => (MoveScript)new MoveScripts.ScaldScript());
        MoveScriptRegistry.Register(Data.MoveId.FlameCharge, () => (MoveScript)new MoveScripts.FlameChargeScript());
        MoveScriptRegistry.Register(Data.MoveId.ChargeBeam, () => (MoveScript)new MoveScripts.ChargeBeamScript());
        MoveScriptRegistry.Register(Data.MoveId.FieryDance, () => (MoveScript)new MoveScripts.FieryDanceScript());
        MoveScriptRegistry.Register(Data.MoveId.AncientPower, () => (MoveScript)new MoveScripts.AncientPowerScript());
        // Silver Wind and Ominous Wind share one class.
        MoveScriptRegistry.Register(Data.MoveId.SilverWind, () => (MoveScript)new MoveScripts.SilverWindScript());
        MoveScriptRegistry.Register(Data.MoveId.OminousWind, () => (MoveScript)new MoveScripts.SilverWindScript());
        MoveScriptRegistry.Register(Data.MoveId.Facade, () => (MoveScript)new MoveScripts.FacadeScript());
        MoveScriptRegistry.Register(Data.MoveId.Acrobatics, () => (MoveScript)new MoveScripts.AcrobaticsScript());
        MoveScriptRegistry.Register(Data.MoveId.KnockOff, () => (MoveScript)new MoveScripts.KnockOffScript());
        // Trick and Switcheroo share one class, as do Thief and Covet below.
        MoveScriptRegistry.Register(Data.MoveId.Trick, () => (MoveScript)new MoveScripts.TrickScript());
        MoveScriptRegistry.Register(Data.MoveId.Switcheroo, () => (MoveScript)new MoveScripts.TrickScript());
        MoveScriptRegistry.Register(Data.MoveId.Thief, () => (MoveScript)new MoveScripts.ThiefScript());
        MoveScriptRegistry.Register(Data.MoveId.Covet, () => (MoveScript)new MoveScripts.ThiefScript());
        MoveScriptRegistry.Register(Data.MoveId.Metronome, () => (MoveScript)new MoveScripts.MetronomeScript());
        MoveScriptRegistry.Register(Data.MoveId.SleepTalk, () => (MoveScript)new MoveScripts.SleepTalkScript());
        MoveScriptRegistry.Register(Data.MoveId.Snore, () => (MoveScript)new MoveScripts.SnoreScript());
        MoveScriptRegistry.Register(Data.MoveId.DestinyBond, () => (MoveScript)new MoveScripts.DestinyBondScript());
        MoveScriptRegistry.Register(Data.MoveId.Grudge, () => (MoveScript)new MoveScripts.GrudgeScript());
        MoveScriptRegistry.Register(Data.MoveId.Snatch, () => (MoveScript)new MoveScripts.SnatchScript());
        MoveScriptRegistry.Register(Data.MoveId.Copycat, () => (MoveScript)new MoveScripts.CopycatScript());
        MoveScriptRegistry.Register(Data.MoveId.MirrorMove, () => (MoveScript)new MoveScripts.MirrorMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Mimic, () => (MoveScript)new MoveScripts.MimicScript());
        MoveScriptRegistry.Register(Data.MoveId.Sketch, () => (MoveScript)new MoveScripts.SketchScript());
        MoveScriptRegistry.Register(Data.MoveId.Transform, () => (MoveScript)new MoveScripts.TransformScript());
        MoveScriptRegistry.Register(Data.MoveId.Memento, () => (MoveScript)new MoveScripts.MementoScript());
        // Heal Bell and Aromatherapy share CureStatusScript.
        MoveScriptRegistry.Register(Data.MoveId.HealBell, () => (MoveScript)new MoveScripts.CureStatusScript());
        MoveScriptRegistry.Register(Data.MoveId.Aromatherapy, () => (MoveScript)new MoveScripts.CureStatusScript());
        MoveScriptRegistry.Register(Data.MoveId.Refresh, () => (MoveScript)new MoveScripts.RefreshScript());
        MoveScriptRegistry.Register(Data.MoveId.NaturePower, () => (MoveScript)new MoveScripts.NaturePowerScript());
        MoveScriptRegistry.Register(Data.MoveId.SecretPower, () => (MoveScript)new MoveScripts.SecretPowerScript());
        MoveScriptRegistry.Register(Data.MoveId.FocusEnergy, () => (MoveScript)new MoveScripts.FocusEnergyScript());
        MoveScriptRegistry.Register(Data.MoveId.Charge, () => (MoveScript)new MoveScripts.ChargeScript());
        MoveScriptRegistry.Register(Data.MoveId.Spite, () => (MoveScript)new MoveScripts.SpiteScript());
        MoveScriptRegistry.Register(Data.MoveId.GyroBall, () => (MoveScript)new MoveScripts.GyroBallScript());
        // Reversal and Flail share one class; Eruption and Water Spout, and Frustration and
        // Return, are likewise paired below.
        MoveScriptRegistry.Register(Data.MoveId.Reversal, () => (MoveScript)new MoveScripts.ReversalScript());
        MoveScriptRegistry.Register(Data.MoveId.Flail, () => (MoveScript)new MoveScripts.ReversalScript());
        MoveScriptRegistry.Register(Data.MoveId.Eruption, () => (MoveScript)new MoveScripts.EruptionScript());
        MoveScriptRegistry.Register(Data.MoveId.WaterSpout, () => (MoveScript)new MoveScripts.EruptionScript());
        MoveScriptRegistry.Register(Data.MoveId.Frustration, () => (MoveScript)new MoveScripts.FrustrationScript());
        MoveScriptRegistry.Register(Data.MoveId.Return, () => (MoveScript)new MoveScripts.FrustrationScript());
        MoveScriptRegistry.Register(Data.MoveId.Punishment, () => (MoveScript)new MoveScripts.PunishmentScript());
        // StoredPowerScript has a parameterless form, used by Stored Power, and a one-int form.
        // Hex passes 2. What the int controls is defined in the class.
        MoveScriptRegistry.Register(Data.MoveId.StoredPower, () => (MoveScript)new MoveScripts.StoredPowerScript());
        MoveScriptRegistry.Register(Data.MoveId.Hex, () => (MoveScript)new MoveScripts.StoredPowerScript(2));
        MoveScriptRegistry.Register(Data.MoveId.Venoshock, () => (MoveScript)new MoveScripts.VenoshockScript());
        MoveScriptRegistry.Register(Data.MoveId.Retaliate, () => (MoveScript)new MoveScripts.RetaliateScript());
        MoveScriptRegistry.Register(Data.MoveId.WakeUpSlap, () => (MoveScript)new MoveScripts.WakeUpSlapScript());
        MoveScriptRegistry.Register(Data.MoveId.SmellingSalts, () => (MoveScript)new MoveScripts.SmellingSaltsScript());
        MoveScriptRegistry.Register(Data.MoveId.WeatherBall, () => (MoveScript)new MoveScripts.WeatherBallScript());
        MoveScriptRegistry.Register(Data.MoveId.AcidSpray, () => (MoveScript)new MoveScripts.AcidSprayScript());
        MoveScriptRegistry.Register(Data.MoveId.Imprison, () => (MoveScript)new MoveScripts.ImprisonScript());
        MoveScriptRegistry.Register(Data.MoveId.FoulPlay, () => (MoveScript)new MoveScripts.FoulPlayScript());
        // Explosion and Self-Destruct share ExplosionSelfKoScript.
        MoveScriptRegistry.Register(Data.MoveId.Explosion, () => (MoveScript)new MoveScripts.ExplosionSelfKoScript());
        MoveScriptRegistry.Register(Data.MoveId.SelfDestruct, () => (MoveScript)new MoveScripts.ExplosionSelfKoScript());
        MoveScriptRegistry.Register(Data.MoveId.Struggle, () => (MoveScript)new MoveScripts.StruggleScript());
        MoveScriptRegistry.Register(Data.MoveId.HiddenPower, () => (MoveScript)new MoveScripts.HiddenPowerScript());
        MoveScriptRegistry.Register(Data.MoveId.ElectroBall, () => (MoveScript)new MoveScripts.ElectroBallScript());
        // Heavy Slam and Heat Crash share one class, and Grass Knot and Low Kick share another.
        MoveScriptRegistry.Register(Data.MoveId.HeavySlam, () => (MoveScript)new MoveScripts.HeavySlamScript());
        MoveScriptRegistry.Register(Data.MoveId.HeatCrash, () => (MoveScript)new MoveScripts.HeavySlamScript());
        MoveScriptRegistry.Register(Data.MoveId.GrassKnot, () => (MoveScript)new MoveScripts.WeightBasedBpScript());
        MoveScriptRegistry.Register(Data.MoveId.LowKick, () => (MoveScript)new MoveScripts.WeightBasedBpScript());
        MoveScriptRegistry.Register(Data.MoveId.Magnitude, () => (MoveScript)new MoveScripts.MagnitudeScript());
        MoveScriptRegistry.Register(Data.MoveId.Present, () => (MoveScript)new MoveScripts.PresentScript());
        MoveScriptRegistry.Register(Data.MoveId.SpitUp, () => (MoveScript)new MoveScripts.SpitUpScript());
        MoveScriptRegistry.Register(Data.MoveId.Swallow, () => (MoveScript)new MoveScripts.SwallowScript());
        MoveScriptRegistry.Register(Data.MoveId.Fling, () => (MoveScript)new MoveScripts.FlingScript());
        // Pluck and Bug Bite share PluckScript.
        MoveScriptRegistry.Register(Data.MoveId.Pluck, () => (MoveScript)new MoveScripts.PluckScript());
        MoveScriptRegistry.Register(Data.MoveId.BugBite, () => (MoveScript)new MoveScripts.PluckScript());
        MoveScriptRegistry.Register(Data.MoveId.Recycle, () => (MoveScript)new MoveScripts.RecycleScript());
        MoveScriptRegistry.Register(Data.MoveId.Bestow, () => (MoveScript)new MoveScripts.BestowScript());
        // Foresight and Odor Sleuth share one class, while Miracle Eye has its own.
        MoveScriptRegistry.Register(Data.MoveId.Foresight, () => (MoveScript)new MoveScripts.ForesightScript());
        MoveScriptRegistry.Register(Data.MoveId.OdorSleuth, () => (MoveScript)new MoveScripts.ForesightScript());
        MoveScriptRegistry.Register(Data.MoveId.MiracleEye, () => (MoveScript)new MoveScripts.MiracleEyeScript());
        MoveScriptRegistry.Register(Data.MoveId.GastroAcid, () => (MoveScript)new MoveScripts.GastroAcidScript());
        MoveScriptRegistry.Register(Data.MoveId.SimpleBeam, () => (MoveScript)new MoveScripts.SimpleBeamScript());
        MoveScriptRegistry.Register(Data.MoveId.WorrySeed, () => (MoveScript)new MoveScripts.WorrySeedScript());
        MoveScriptRegistry.Register(Data.MoveId.SkillSwap, () => (MoveScript)new MoveScripts.SkillSwapScript());
        MoveScriptRegistry.Register(Data.MoveId.RolePlay, () => (MoveScript)new MoveScripts.RolePlayScript());
        // Power Split and Guard Split both use PowerSplitScript. Power Swap and Guard Swap, by
        // contrast, each have their own class.
        MoveScriptRegistry.Register(Data.MoveId.PowerSplit, () => (MoveScript)new MoveScripts.PowerSplitScript());
        MoveScriptRegistry.Register(Data.MoveId.GuardSplit, () => (MoveScript)new MoveScripts.PowerSplitScript());
        MoveScriptRegistry.Register(Data.MoveId.PowerSwap, () => (MoveScript)new MoveScripts.PowerSwapScript());
        MoveScriptRegistry.Register(Data.MoveId.GuardSwap, () => (MoveScript)new MoveScripts.GuardSwapScript());
        MoveScriptRegistry.Register(Data.MoveId.HeartSwap, () => (MoveScript)new MoveScripts.HeartSwapScript());
        MoveScriptRegistry.Register(Data.MoveId.Conversion, () => (MoveScript)new MoveScripts.ConversionScript());
        MoveScriptRegistry.Register(Data.MoveId.Conversion2, () => (MoveScript)new MoveScripts.Conversion2Script());
        MoveScriptRegistry.Register(Data.MoveId.Camouflage, () => (MoveScript)new MoveScripts.CamouflageScript());
        MoveScriptRegistry.Register(Data.MoveId.Soak, () => (MoveScript)new MoveScripts.SoakScript());
        MoveScriptRegistry.Register(Data.MoveId.Teleport, () => (MoveScript)new MoveScripts.TeleportScript());
        // Wring Out and Crush Grip share one class.
        MoveScriptRegistry.Register(Data.MoveId.WringOut, () => (MoveScript)new MoveScripts.WringOutScript());
        MoveScriptRegistry.Register(Data.MoveId.CrushGrip, () => (MoveScript)new MoveScripts.WringOutScript());
        MoveScriptRegistry.Register(Data.MoveId.TrumpCard, () => (MoveScript)new MoveScripts.TrumpCardScript());
        // MultiHitScript receives the allowed hit counts as an int array. Most entries pass {2, 3,
        // 4, 5}; Triple Kick passes {3}, a single count. Each factory allocates a new array, so a
        // script that changes its array cannot affect another move.
        MoveScriptRegistry.Register(Data.MoveId.FurySwipes, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.FuryCutter, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.TripleKick, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 3 }));
        MoveScriptRegistry.Register(Data.MoveId.BeatUp, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        // DrainScript has a parameterless form used by six moves, and a float form used by Leech
        // Life with 75.0f below. What the float sets is defined in the class.
        MoveScriptRegistry.Register(Data.MoveId.Absorb, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.MegaDrain, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.GigaDrain, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.DreamEater, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.DrainPunch, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.HornLeech, () => (MoveScript)new MoveScripts.DrainScript());
        MoveScriptRegistry.Register(Data.MoveId.Telekinesis, () => (MoveScript)new MoveScripts.TelekinesisScript());
        // The HighCritMoveScript argument varies per move: 4 for Aeroblast, 3 for Air Cutter,
        // Cross Chop, Leaf Blade, Slash and Stone Edge, and 2 for the rest. Check the class before
        // reading these as a stage or as a ratio.
        MoveScriptRegistry.Register(Data.MoveId.Aeroblast, () => (MoveScript)new MoveScripts.HighCritMoveScript(4));
        MoveScriptRegistry.Register(Data.MoveId.AirCutter, () => (MoveScript)new MoveScripts.HighCritMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.AttackOrder, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.BlazeKick, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.Crabhammer, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.CrossChop, () => (MoveScript)new MoveScripts.HighCritMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.CrossPoison, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.DrillRun, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.KarateChop, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.LeafBlade, () => (MoveScript)new MoveScripts.HighCritMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.NightSlash, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.PsychoCut, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.RazorLeaf, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.ShadowClaw, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.Slash, () => (MoveScript)new MoveScripts.HighCritMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.SpacialRend, () => (MoveScript)new MoveScripts.HighCritMoveScript(2));
        MoveScriptRegistry.Register(Data.MoveId.StoneEdge, () => (MoveScript)new MoveScripts.HighCritMoveScript(3));
        // Nine moves share NeverMissMoveScript with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.AerialAce, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.AuraSphere, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.FeintAttack, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.MagicalLeaf, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.MagnetBomb, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.ShadowPunch, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.ShockWave, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.Swift, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        MoveScriptRegistry.Register(Data.MoveId.VitalThrow, () => (MoveScript)new MoveScripts.NeverMissMoveScript());
        // Thunder, Hurricane and Blizzard share one class. Which weather matters for each move is
        // not passed here.
        MoveScriptRegistry.Register(Data.MoveId.Thunder, () => (MoveScript)new MoveScripts.WeatherBasedAccuracyScript());
        MoveScriptRegistry.Register(Data.MoveId.Hurricane, () => (MoveScript)new MoveScripts.WeatherBasedAccuracyScript());
        MoveScriptRegistry.Register(Data.MoveId.Blizzard, () => (MoveScript)new MoveScripts.WeatherBasedAccuracyScript());
        MoveScriptRegistry.Register(Data.MoveId.ArmThrust, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.Barrage, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.BoneRush, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.BulletSeed, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.CometPunch, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.DoubleSlap, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.FuryAttack, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.IcicleSpear, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.PinMissile, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.RockBlast, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.SpikeCannon, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        MoveScriptRegistry.Register(Data.MoveId.TailSlap, () => (MoveScript)new MoveScripts.MultiHitScript(new int[] { 2, 3, 4, 5 }));
        // Six two-hit moves use DoubleHitScript rather than MultiHitScript with a one-element
        // array.
        MoveScriptRegistry.Register(Data.MoveId.Bonemerang, () => (MoveScript)new MoveScripts.DoubleHitScript());
        MoveScriptRegistry.Register(Data.MoveId.DoubleHit, () => (MoveScript)new MoveScripts.DoubleHitScript());
        MoveScriptRegistry.Register(Data.MoveId.DoubleKick, () => (MoveScript)new MoveScripts.DoubleHitScript());
        MoveScriptRegistry.Register(Data.MoveId.DualChop, () => (MoveScript)new MoveScripts.DoubleHitScript());
        MoveScriptRegistry.Register(Data.MoveId.GearGrind, () => (MoveScript)new MoveScripts.DoubleHitScript());
        MoveScriptRegistry.Register(Data.MoveId.Twineedle, () => (MoveScript)new MoveScripts.DoubleHitScript());
        // The DeferredKoMoveScript argument differs per move: 3, 33, 25 or 50. Head Charge,
        // Submission, Take Down and Wild Charge pass 25; Double-Edge and Wood Hammer pass 33;
        // Brave Bird passes 3; Head Smash passes 50. How the class uses it is defined there.
        MoveScriptRegistry.Register(Data.MoveId.BraveBird, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(3));
        MoveScriptRegistry.Register(Data.MoveId.DoubleEdge, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(33));
        MoveScriptRegistry.Register(Data.MoveId.HeadCharge, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(25));
        MoveScriptRegistry.Register(Data.MoveId.HeadSmash, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(50));
        MoveScriptRegistry.Register(Data.MoveId.Submission, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(25));
        MoveScriptRegistry.Register(Data.MoveId.TakeDown, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(25));
        MoveScriptRegistry.Register(Data.MoveId.WildCharge, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(25));
        MoveScriptRegistry.Register(Data.MoveId.WoodHammer, () => (MoveScript)new MoveScripts.DeferredKoMoveScript(33));
        // Four moves share IronTailStackScript with no arguments, although Iron Tail itself is
        // mapped to LowerDefChanceScript further down.
        MoveScriptRegistry.Register(Data.MoveId.FlareBlitz, () => (MoveScript)new MoveScripts.IronTailStackScript());
        MoveScriptRegistry.Register(Data.MoveId.FlameWheel, () => (MoveScript)new MoveScripts.IronTailStackScript());
        MoveScriptRegistry.Register(Data.MoveId.VoltTackle, () => (MoveScript)new MoveScripts.IronTailStackScript());
        MoveScriptRegistry.Register(Data.MoveId.SacredFire, () => (MoveScript)new MoveScripts.IronTailStackScript());
        MoveScriptRegistry.Register(Data.MoveId.RoarOfTime, () => (MoveScript)new MoveScripts.RoarOfTimeScript());
        // TwoTurnChargeScript takes the same parallel stat and stage lists as
        // StatusOnlySelfScript. Freeze Shock passes Def with 1; Ice Burn passes SpAtk with 1.
        MoveScriptRegistry.Register(Data.MoveId.FreezeShock, () => (MoveScript)new MoveScripts.TwoTurnChargeScript(new() { Data.Stat.Def }, new() { 1 }));
        MoveScriptRegistry.Register(Data.MoveId.IceBurn, () => (MoveScript)new MoveScripts.TwoTurnChargeScript(new() { Data.Stat.SpAtk }, new() { 1 }));
        // Leech Life is the only DrainScript entry with an argument, 75.0f. The other drain moves
        // fall back to the class default.
        MoveScriptRegistry.Register(Data.MoveId.LeechLife, () => (MoveScript)new MoveScripts.DrainScript(75.0f));
        MoveScriptRegistry.Register(Data.MoveId.BrickBreak, () => (MoveScript)new MoveScripts.ScreenBreakScript());
        MoveScriptRegistry.Register(Data.MoveId.SuckerPunch, () => (MoveScript)new MoveScripts.SuckerPunchScript());
        MoveScriptRegistry.Register(Data.MoveId.SacredSword, () => (MoveScript)new MoveScripts.IgnoreStatBoostScript());
        MoveScriptRegistry.Register(Data.MoveId.HammerArm, () => (MoveScript)new MoveScripts.HammerArmScript());
        // Surf and Earthquake share EarthquakeModifyScript.
        MoveScriptRegistry.Register(Data.MoveId.Surf, () => (MoveScript)new MoveScripts.EarthquakeModifyScript());
        MoveScriptRegistry.Register(Data.MoveId.Earthquake, () => (MoveScript)new MoveScripts.EarthquakeModifyScript());
        MoveScriptRegistry.Register(Data.MoveId.Stomp, () => (MoveScript)new MoveScripts.StompScript());
        MoveScriptRegistry.Register(Data.MoveId.Steamroller, () => (MoveScript)new MoveScripts.StompScript());
        MoveScriptRegistry.Register(Data.MoveId.Assist, () => (MoveScript)new MoveScripts.AssistScript());
        MoveScriptRegistry.Register(Data.MoveId.Chatter, () => (MoveScript)new MoveScripts.ChatterScript());
        MoveScriptRegistry.Register(Data.MoveId.FlameBurst, () => (MoveScript)new MoveScripts.FlameBurstScript());
        // Fusion Bolt and Fusion Flare share one class.
        MoveScriptRegistry.Register(Data.MoveId.FusionBolt, () => (MoveScript)new MoveScripts.FusionBonusScript());
        MoveScriptRegistry.Register(Data.MoveId.FusionFlare, () => (MoveScript)new MoveScripts.FusionBonusScript());
        MoveScriptRegistry.Register(Data.MoveId.Judgment, () => (MoveScript)new MoveScripts.JudgmentScript());
        // Lock-On and Mind Reader share LockOnScript.
        MoveScriptRegistry.Register(Data.MoveId.LockOn, () => (MoveScript)new MoveScripts.LockOnScript());
        MoveScriptRegistry.Register(Data.MoveId.MindReader, () => (MoveScript)new MoveScripts.LockOnScript());
        MoveScriptRegistry.Register(Data.MoveId.MagicCoat, () => (MoveScript)new MoveScripts.MagicCoatScript());
        MoveScriptRegistry.Register(Data.MoveId.MeFirst, () => (MoveScript)new MoveScripts.MeFirstScript());
        MoveScriptRegistry.Register(Data.MoveId.PayDay, () => (MoveScript)new MoveScripts.PayDayScript());
        MoveScriptRegistry.Register(Data.MoveId.PsychoShift, () => (MoveScript)new MoveScripts.PsychoShiftScript());
        MoveScriptRegistry.Register(Data.MoveId.Rage, () => (MoveScript)new MoveScripts.RageScript());
        MoveScriptRegistry.Register(Data.MoveId.Round, () => (MoveScript)new MoveScripts.RoundScript());
        MoveScriptRegistry.Register(Data.MoveId.TechnoBlast, () => (MoveScript)new MoveScripts.TechnoBlastScript());
        MoveScriptRegistry.Register(Data.MoveId.TriAttack, () => (MoveScript)new MoveScripts.TriAttackScript());
        // The lines from here on map many status moves to shared classes with no arguments, such
        // as GrowlScript, CharmScript, ScaryFaceScript and FlashScript. Any stat or status
        // difference between members of a group must come from the class or from move data, not
        // from this call.
        MoveScriptRegistry.Register(Data.MoveId.Harden, () => (MoveScript)new MoveScripts.DefenseBoostSelfScript());
        MoveScriptRegistry.Register(Data.MoveId.Withdraw, () => (MoveScript)new MoveScripts.DefenseBoostSelfScript());
        MoveScriptRegistry.Register(Data.MoveId.Sharpen, () => (MoveScript)new MoveScripts.SharpenScript());
        MoveScriptRegistry.Register(Data.MoveId.Howl, () => (MoveScript)new MoveScripts.SharpenScript());
        MoveScriptRegistry.Register(Data.MoveId.Meditate, () => (MoveScript)new MoveScripts.MeditateScript());
        MoveScriptRegistry.Register(Data.MoveId.DoubleTeam, () => (MoveScript)new MoveScripts.DoubleTeamScript());
        MoveScriptRegistry.Register(Data.MoveId.HoneClaws, () => (MoveScript)new MoveScripts.HoneClawsScript());
        MoveScriptRegistry.Register(Data.MoveId.ShiftGear, () => (MoveScript)new MoveScripts.ShiftGearScript());
        MoveScriptRegistry.Register(Data.MoveId.DefendOrder, () => (MoveScript)new MoveScripts.DefendOrderScript());
        MoveScriptRegistry.Register(Data.MoveId.HealOrder, () => (MoveScript)new MoveScripts.HealOrderScript());
        MoveScriptRegistry.Register(Data.MoveId.Growl, () => (MoveScript)new MoveScripts.GrowlScript());
        MoveScriptRegistry.Register(Data.MoveId.Leer, () => (MoveScript)new MoveScripts.GrowlScript());
        MoveScriptRegistry.Register(Data.MoveId.TailWhip, () => (MoveScript)new MoveScripts.GrowlScript());
        MoveScriptRegistry.Register(Data.MoveId.Charm, () => (MoveScript)new MoveScripts.CharmScript());
        MoveScriptRegistry.Register(Data.MoveId.FeatherDance, () => (MoveScript)new MoveScripts.CharmScript());
        MoveScriptRegistry.Register(Data.MoveId.FakeTears, () => (MoveScript)new MoveScripts.CharmScript());
        MoveScriptRegistry.Register(Data.MoveId.MetalSound, () => (MoveScript)new MoveScripts.CharmScript());
        MoveScriptRegistry.Register(Data.MoveId.Screech, () => (MoveScript)new MoveScripts.CharmScript());
        MoveScriptRegistry.Register(Data.MoveId.ScaryFace, () => (MoveScript)new MoveScripts.ScaryFaceScript());
        MoveScriptRegistry.Register(Data.MoveId.CottonSpore, () => (MoveScript)new MoveScripts.ScaryFaceScript());
        MoveScriptRegistry.Register(Data.MoveId.StringShot, () => (MoveScript)new MoveScripts.ScaryFaceScript());
        MoveScriptRegistry.Register(Data.MoveId.SweetScent, () => (MoveScript)new MoveScripts.SweetScentScript());
        // FlashScript serves nine moves, among them ones that lower accuracy and ones that inflict
        // a status. None pass arguments.
        MoveScriptRegistry.Register(Data.MoveId.Flash, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.Kinesis, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.SandAttack, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.Smokescreen, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.Tickle, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.PoisonPowder, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.StunSpore, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.Supersonic, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.SweetKiss, () => (MoveScript)new MoveScripts.FlashScript());
        MoveScriptRegistry.Register(Data.MoveId.Glare, () => (MoveScript)new MoveScripts.GlareScript());
        MoveScriptRegistry.Register(Data.MoveId.MudSport, () => (MoveScript)new MoveScripts.MudSportScript());
        MoveScriptRegistry.Register(Data.MoveId.WaterSport, () => (MoveScript)new MoveScripts.MudSportScript());
        // MultiplyBpRandomScript takes two floats and two type names as strings. The three pledge
        // moves pass 2.0f and 0.3f each, with different string pairs. The strings must match
        // whatever the class compares them to, since a typo will not be caught by the compiler.
        MoveScriptRegistry.Register(Data.MoveId.FirePledge, () => (MoveScript)new MoveScripts.MultiplyBpRandomScript(2.0f, 0.3f, "Steel", "Fire"));
        MoveScriptRegistry.Register(Data.MoveId.WaterPledge, () => (MoveScript)new MoveScripts.MultiplyBpRandomScript(2.0f, 0.3f, "Water", "Fire"));
        MoveScriptRegistry.Register(Data.MoveId.GrassPledge, () => (MoveScript)new MoveScripts.MultiplyBpRandomScript(2.0f, 0.3f, "Fire", "Grass"));
        // The remaining entries attach secondary-effect scripts to damaging moves. Which effect a
        // move gets is chosen only by the class named; no chance value is passed from here.
        MoveScriptRegistry.Register(Data.MoveId.Acid, () => (MoveScript)new MoveScripts.AcidVolatileStatScript());
        MoveScriptRegistry.Register(Data.MoveId.AirSlash, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.AquaJet, () => (MoveScript)new MoveScripts.PriorityChanceScript());
        // NoneScript still registers a factory, so these moves resolve to a script object and not
        // to a missing entry.
        MoveScriptRegistry.Register(Data.MoveId.AquaTail, () => (MoveScript)new MoveScripts.NoneScript());
        // Astonish, Dark Pulse, Extrasensory, Gust and Heart Stamp use FlinchNoBpGateScript, while
        // other flinching moves use FlinchChanceScript. Moving a move between the two changes
        // which class handles it.
        MoveScriptRegistry.Register(Data.MoveId.Astonish, () => (MoveScript)new MoveScripts.FlinchNoBpGateScript());
        MoveScriptRegistry.Register(Data.MoveId.AuroraBeam, () => (MoveScript)new MoveScripts.LowerAtkChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Bite, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BlueFlare, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BodySlam, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BoltStrike, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BoneClub, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Bubble, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BubbleBeam, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BugBuzz, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Bulldoze, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.BulletPunch, () => (MoveScript)new MoveScripts.PriorityChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Confusion, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Constrict, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Crunch, () => (MoveScript)new MoveScripts.LowerDefChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.CrushClaw, () => (MoveScript)new MoveScripts.LowerDefChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Cut, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.DarkPulse, () => (MoveScript)new MoveScripts.FlinchNoBpGateScript());
        MoveScriptRegistry.Register(Data.MoveId.Discharge, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.DizzyPunch, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonBreath, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonClaw, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonPulse, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.DragonRush, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.DrillPeck, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.DynamicPunch, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.EarthPower, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.EggBomb, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Electroweb, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        // Ember, Flamethrower and Lava Plume use BurnIgnoreThudScript, while the other burning
        // moves use BurnChanceScript.
        MoveScriptRegistry.Register(Data.MoveId.Ember, () => (MoveScript)new MoveScripts.BurnIgnoreThudScript());
        MoveScriptRegistry.Register(Data.MoveId.EnergyBall, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Extrasensory, () => (MoveScript)new MoveScripts.FlinchNoBpGateScript());
        // PriorityScript and PriorityChanceScript are distinct classes. Aqua Jet and Bullet Punch
        // use the latter; Extreme Speed, Ice Shard, Mach Punch, Quick Attack, Shadow Sneak and
        // Vacuum Wave use the former.
        MoveScriptRegistry.Register(Data.MoveId.ExtremeSpeed, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.FireBlast, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.FireFang, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.FirePunch, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Flamethrower, () => (MoveScript)new MoveScripts.BurnIgnoreThudScript());
        MoveScriptRegistry.Register(Data.MoveId.FlashCannon, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.FocusBlast, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ForcePalm, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Glaciate, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.GunkShot, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Gust, () => (MoveScript)new MoveScripts.FlinchNoBpGateScript());
        MoveScriptRegistry.Register(Data.MoveId.Headbutt, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.HeartStamp, () => (MoveScript)new MoveScripts.FlinchNoBpGateScript());
        MoveScriptRegistry.Register(Data.MoveId.HeatWave, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.HornAttack, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.HydroPump, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.HyperFang, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.HyperVoice, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.IceBeam, () => (MoveScript)new MoveScripts.FreezeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IceFang, () => (MoveScript)new MoveScripts.FreezeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IcePunch, () => (MoveScript)new MoveScripts.FreezeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IceShard, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.IcicleCrash, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IcyWind, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Inferno, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IronHead, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.IronTail, () => (MoveScript)new MoveScripts.LowerDefChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.LavaPlume, () => (MoveScript)new MoveScripts.BurnIgnoreThudScript());
        MoveScriptRegistry.Register(Data.MoveId.LeafTornado, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Lick, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.LowSweep, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.LusterPurge, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MachPunch, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.Megahorn, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.MegaKick, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.MegaPunch, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.MetalClaw, () => (MoveScript)new MoveScripts.BoostOnHitChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MeteorMash, () => (MoveScript)new MoveScripts.BoostOnHitChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MirrorShot, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MistBall, () => (MoveScript)new MoveScripts.LowerSpAChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MudBomb, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MudShot, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MudSlap, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.MuddyWater, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.NeedleArm, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.NightDaze, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Octazooka, () => (MoveScript)new MoveScripts.LowerAccuracyChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Peck, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        // Poison Fang and Smog use BadlyPoisonChanceScript; the other poisoning moves use
        // PoisonChanceScript.
        MoveScriptRegistry.Register(Data.MoveId.PoisonFang, () => (MoveScript)new MoveScripts.BadlyPoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.PoisonJab, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.PoisonSting, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.PoisonTail, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Pound, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.PowderSnow, () => (MoveScript)new MoveScripts.FreezeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.PowerGem, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.PowerWhip, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.Psybeam, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Psychic, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.QuickAttack, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.RazorShell, () => (MoveScript)new MoveScripts.LowerDefChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RockClimb, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RockSlide, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RockSmash, () => (MoveScript)new MoveScripts.LowerDefChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RockThrow, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RockTomb, () => (MoveScript)new MoveScripts.LowerSpeedChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.RollingKick, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SearingShot, () => (MoveScript)new MoveScripts.BurnChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SeedBomb, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.SeedFlare, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ShadowBall, () => (MoveScript)new MoveScripts.LowerSpDChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ShadowSneak, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.SignalBeam, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SkyUppercut, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.Slam, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.Sludge, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SludgeBomb, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SludgeWave, () => (MoveScript)new MoveScripts.PoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Smog, () => (MoveScript)new MoveScripts.BadlyPoisonChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Snarl, () => (MoveScript)new MoveScripts.LowerSpAChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Spark, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.SteelWing, () => (MoveScript)new MoveScripts.BoostOnHitChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Strength, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.StruggleBug, () => (MoveScript)new MoveScripts.LowerSpAChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Tackle, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.Thunderbolt, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ThunderFang, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ThunderPunch, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ThunderShock, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        // Twister uses its own DragonFlinchScript, not either of the shared flinch classes.
        MoveScriptRegistry.Register(Data.MoveId.Twister, () => (MoveScript)new MoveScripts.DragonFlinchScript());
        MoveScriptRegistry.Register(Data.MoveId.VacuumWave, () => (MoveScript)new MoveScripts.PriorityScript());
        MoveScriptRegistry.Register(Data.MoveId.ViceGrip, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.VineWhip, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.WaterGun, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.Waterfall, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.WaterPulse, () => (MoveScript)new MoveScripts.ConfusionChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.WingAttack, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.XScissor, () => (MoveScript)new MoveScripts.NoneScript());
        MoveScriptRegistry.Register(Data.MoveId.ZapCannon, () => (MoveScript)new MoveScripts.ParalyzeChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.ZenHeadbutt, () => (MoveScript)new MoveScripts.FlinchChanceScript());
        MoveScriptRegistry.Register(Data.MoveId.Scratch, () => (MoveScript)new MoveScripts.NoneScript());
    }
}
