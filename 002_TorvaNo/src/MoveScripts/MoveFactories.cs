using TorvaNo.Battle;
using Data = TorvaNo.Data;

namespace MoveScripts;

/// <summary>
/// Static holder for start-up registration. It keeps no state of its own; every mapping lives in
/// MoveScriptRegistry once RegisterMoveScripts has run.
/// </summary>
public static partial class MoveFactories
{
    private static readonly DelegateSlots Slots = new DelegateSlots();

    /// <summary>
    /// Fills the central registry with one factory per move. Run it once at start-up, before any
    /// battle asks the registry for a script; a move looked up before this runs has no factory yet.
    /// Each entry stores a factory, not a finished object, so every call of a factory builds a fresh
    /// script. State a script keeps during one use of a move is therefore never shared with another
    /// user of the same move, or with another move that uses the same class. The factories are the
    /// entries of ScriptFactories (MoveFactories.2.cs) and then of DelegateSlots (MoveFactories.3.cs),
    /// taken in the same order as the calls below; each call names its own MoveId.
    /// </summary>
    public static void RegisterMoveScripts()
    {
        // Protect and Detect share one class with no arguments, so any behaviour that must differ
        // between them cannot be expressed here and would need its own class or a constructor
        // argument.
        MoveScriptRegistry.Register(Data.MoveId.Protect, ScriptFactories[0]);
        MoveScriptRegistry.Register(Data.MoveId.Detect, ScriptFactories[1]);
        MoveScriptRegistry.Register(Data.MoveId.Endure, ScriptFactories[2]);
        MoveScriptRegistry.Register(Data.MoveId.WideGuard, ScriptFactories[3]);
        MoveScriptRegistry.Register(Data.MoveId.QuickGuard, ScriptFactories[4]);
        MoveScriptRegistry.Register(Data.MoveId.StealthRock, ScriptFactories[5]);
        MoveScriptRegistry.Register(Data.MoveId.Spikes, ScriptFactories[6]);
        MoveScriptRegistry.Register(Data.MoveId.ToxicSpikes, ScriptFactories[7]);
        MoveScriptRegistry.Register(Data.MoveId.Defog, ScriptFactories[8]);
        MoveScriptRegistry.Register(Data.MoveId.RapidSpin, ScriptFactories[9]);
        // U-turn and Volt Switch map to the same class, so changes to PivotMoveScript affect both.
        MoveScriptRegistry.Register(Data.MoveId.UTurn, ScriptFactories[10]);
        MoveScriptRegistry.Register(Data.MoveId.VoltSwitch, ScriptFactories[11]);
        MoveScriptRegistry.Register(Data.MoveId.BatonPass, ScriptFactories[12]);
        // Four moves share ForceSwitchScript. Two of them are status moves and two deal damage,
        // yet none passes an argument, so any split between those cases has to come from the
        // script or from move data.
        MoveScriptRegistry.Register(Data.MoveId.Whirlwind, ScriptFactories[13]);
        MoveScriptRegistry.Register(Data.MoveId.Roar, ScriptFactories[14]);
        MoveScriptRegistry.Register(Data.MoveId.DragonTail, ScriptFactories[15]);
        MoveScriptRegistry.Register(Data.MoveId.CircleThrow, ScriptFactories[16]);
        // The bool is the only thing that varies among the TwoTurnMoveScript entries. Solar Beam,
        // Sky Attack, Skull Bash and Razor Wind pass false; Fly, Dig, Dive, Bounce and Shadow
        // Force pass true. Keep moves in the group whose flag they need when adding new two-turn
        // moves.
        MoveScriptRegistry.Register(Data.MoveId.SolarBeam, ScriptFactories[17]);
        MoveScriptRegistry.Register(Data.MoveId.Fly, ScriptFactories[18]);
        MoveScriptRegistry.Register(Data.MoveId.Dig, ScriptFactories[19]);
        MoveScriptRegistry.Register(Data.MoveId.Dive, ScriptFactories[20]);
        MoveScriptRegistry.Register(Data.MoveId.Bounce, ScriptFactories[21]);
        MoveScriptRegistry.Register(Data.MoveId.SkyAttack, ScriptFactories[22]);
        MoveScriptRegistry.Register(Data.MoveId.SkullBash, ScriptFactories[23]);
        // Razor Wind is the only two-turn entry with a second argument, 4. All other entries rely
        // on the constructor's default for that parameter.
        MoveScriptRegistry.Register(Data.MoveId.RazorWind, ScriptFactories[24]);
        MoveScriptRegistry.Register(Data.MoveId.ShadowForce, ScriptFactories[25]);
        // The number is passed to LockInMoveScript and differs across the group. Outrage, Petal
        // Dance, Thrash and Uproar pass 3; Rollout and Ice Ball pass 4. Changing one entry changes
        // only that move, since each factory builds its own instance.
        MoveScriptRegistry.Register(Data.MoveId.Outrage, ScriptFactories[26]);
        MoveScriptRegistry.Register(Data.MoveId.PetalDance, ScriptFactories[27]);
        MoveScriptRegistry.Register(Data.MoveId.Thrash, ScriptFactories[28]);
        MoveScriptRegistry.Register(Data.MoveId.Rollout, ScriptFactories[29]);
        MoveScriptRegistry.Register(Data.MoveId.IceBall, ScriptFactories[30]);
        MoveScriptRegistry.Register(Data.MoveId.Uproar, ScriptFactories[31]);
        // The four OHKO moves share one class with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.Fissure, ScriptFactories[32]);
        MoveScriptRegistry.Register(Data.MoveId.Guillotine, ScriptFactories[33]);
        MoveScriptRegistry.Register(Data.MoveId.HornDrill, ScriptFactories[34]);
        MoveScriptRegistry.Register(Data.MoveId.SheerCold, ScriptFactories[35]);
        // Thirteen moves map to EdgeCaseMoveScript with no arguments, among them fixed-damage,
        // HP-based and counter-style moves, plus Yawn further down. One instance cannot learn from
        // this call which move it serves, so any move-specific branch inside it depends on
        // information it gets elsewhere.
        MoveScriptRegistry.Register(Data.MoveId.SeismicToss, ScriptFactories[36]);
        MoveScriptRegistry.Register(Data.MoveId.NightShade, ScriptFactories[37]);
        MoveScriptRegistry.Register(Data.MoveId.DragonRage, ScriptFactories[38]);
        MoveScriptRegistry.Register(Data.MoveId.SonicBoom, ScriptFactories[39]);
        MoveScriptRegistry.Register(Data.MoveId.Endeavor, ScriptFactories[40]);
        MoveScriptRegistry.Register(Data.MoveId.FinalGambit, ScriptFactories[41]);
        MoveScriptRegistry.Register(Data.MoveId.Psywave, ScriptFactories[42]);
        MoveScriptRegistry.Register(Data.MoveId.SuperFang, ScriptFactories[43]);
        MoveScriptRegistry.Register(Data.MoveId.Counter, ScriptFactories[44]);
        MoveScriptRegistry.Register(Data.MoveId.MirrorCoat, ScriptFactories[45]);
        MoveScriptRegistry.Register(Data.MoveId.MetalBurst, ScriptFactories[46]);
        MoveScriptRegistry.Register(Data.MoveId.Bide, ScriptFactories[47]);
        // Five heal moves share HealScript with no arguments. The amount healed is not set here.
        MoveScriptRegistry.Register(Data.MoveId.Recover, ScriptFactories[48]);
        MoveScriptRegistry.Register(Data.MoveId.SoftBoiled, ScriptFactories[49]);
        MoveScriptRegistry.Register(Data.MoveId.MilkDrink, ScriptFactories[50]);
        MoveScriptRegistry.Register(Data.MoveId.SlackOff, ScriptFactories[51]);
        MoveScriptRegistry.Register(Data.MoveId.Roost, ScriptFactories[52]);
        // Morning Sun, Synthesis and Moonlight share one class. The weather link is in the class
        // name only; nothing is passed here.
        MoveScriptRegistry.Register(Data.MoveId.MorningSun, ScriptFactories[53]);
        MoveScriptRegistry.Register(Data.MoveId.Synthesis, ScriptFactories[54]);
        MoveScriptRegistry.Register(Data.MoveId.Moonlight, ScriptFactories[55]);
        MoveScriptRegistry.Register(Data.MoveId.Wish, ScriptFactories[56]);
        // Healing Wish and Lunar Dance share one class.
        MoveScriptRegistry.Register(Data.MoveId.HealingWish, ScriptFactories[57]);
        MoveScriptRegistry.Register(Data.MoveId.LunarDance, ScriptFactories[58]);
        MoveScriptRegistry.Register(Data.MoveId.Rest, ScriptFactories[59]);
        MoveScriptRegistry.Register(Data.MoveId.HealPulse, ScriptFactories[60]);
        MoveScriptRegistry.Register(Data.MoveId.PainSplit, ScriptFactories[61]);
        // Each StatusApplyScript entry passes the condition it applies. Toxic and Poison Gas both
        // pass Data.StatusCondition.Poison, so as written they apply the same condition value.
        MoveScriptRegistry.Register(Data.MoveId.ThunderWave, ScriptFactories[62]);
        MoveScriptRegistry.Register(Data.MoveId.WillOWisp, ScriptFactories[63]);
        MoveScriptRegistry.Register(Data.MoveId.Toxic, ScriptFactories[64]);
        MoveScriptRegistry.Register(Data.MoveId.PoisonGas, ScriptFactories[65]);
        // Seven sleep-inducing moves pass Data.StatusCondition.Sleep. To change one of them, edit
        // its own line; the others keep their own factory.
        MoveScriptRegistry.Register(Data.MoveId.Spore, ScriptFactories[66]);
        MoveScriptRegistry.Register(Data.MoveId.SleepPowder, ScriptFactories[67]);
        MoveScriptRegistry.Register(Data.MoveId.Hypnosis, ScriptFactories[68]);
        MoveScriptRegistry.Register(Data.MoveId.Sing, ScriptFactories[69]);
        MoveScriptRegistry.Register(Data.MoveId.GrassWhistle, ScriptFactories[70]);
        MoveScriptRegistry.Register(Data.MoveId.LovelyKiss, ScriptFactories[71]);
        MoveScriptRegistry.Register(Data.MoveId.DarkVoid, ScriptFactories[72]);
        // Yawn is registered with EdgeCaseMoveScript, not StatusApplyScript, so it gets none of
        // the condition passed to the sleep group above.
        MoveScriptRegistry.Register(Data.MoveId.Yawn, ScriptFactories[73]);
        // Confuse Ray, Swagger and Flatter share ConfuseApplyScript with no arguments. Any stat
        // change tied to the latter two is not passed from here.
        MoveScriptRegistry.Register(Data.MoveId.ConfuseRay, ScriptFactories[74]);
        MoveScriptRegistry.Register(Data.MoveId.Swagger, ScriptFactories[75]);
        MoveScriptRegistry.Register(Data.MoveId.Flatter, ScriptFactories[76]);
        MoveScriptRegistry.Register(Data.MoveId.Attract, ScriptFactories[77]);
        MoveScriptRegistry.Register(Data.MoveId.Taunt, ScriptFactories[78]);
        MoveScriptRegistry.Register(Data.MoveId.Encore, ScriptFactories[79]);
        MoveScriptRegistry.Register(Data.MoveId.Disable, ScriptFactories[80]);
        MoveScriptRegistry.Register(Data.MoveId.Torment, ScriptFactories[81]);
        MoveScriptRegistry.Register(Data.MoveId.Curse, ScriptFactories[82]);
        MoveScriptRegistry.Register(Data.MoveId.LeechSeed, ScriptFactories[83]);
        MoveScriptRegistry.Register(Data.MoveId.Nightmare, ScriptFactories[84]);
        MoveScriptRegistry.Register(Data.MoveId.PerishSong, ScriptFactories[85]);
        // Mean Look, Block and Spider Web share TrapTargetScript. Follow Me and Rage Powder
        // further down use the same class, so edits to it reach all five.
        MoveScriptRegistry.Register(Data.MoveId.MeanLook, ScriptFactories[86]);
        MoveScriptRegistry.Register(Data.MoveId.Block, ScriptFactories[87]);
        MoveScriptRegistry.Register(Data.MoveId.SpiderWeb, ScriptFactories[88]);
        // StatusOnlySelfScript takes two parallel lists, stats and stages, matched by index. Both
        // lists must have the same length and order. For example, Dragon Dance pairs Atk with 1
        // and Spe with 1, while Quiver Dance passes three stats and three 1s. A length mismatch
        // would pair a stat with the wrong stage or none at all.
        MoveScriptRegistry.Register(Data.MoveId.SwordsDance, ScriptFactories[89]);
        MoveScriptRegistry.Register(Data.MoveId.NastyPlot, ScriptFactories[90]);
        MoveScriptRegistry.Register(Data.MoveId.DragonDance, ScriptFactories[91]);
        // Shell Smash passes Def and SpD with -1 each. A stage below zero lowers, so this entry
        // only lowers stats through this class.
        MoveScriptRegistry.Register(Data.MoveId.ShellSmash, ScriptFactories[92]);
        MoveScriptRegistry.Register(Data.MoveId.QuiverDance, ScriptFactories[93]);
        MoveScriptRegistry.Register(Data.MoveId.CalmMind, ScriptFactories[94]);
        MoveScriptRegistry.Register(Data.MoveId.BulkUp, ScriptFactories[95]);
        MoveScriptRegistry.Register(Data.MoveId.Agility, ScriptFactories[96]);
        MoveScriptRegistry.Register(Data.MoveId.RockPolish, ScriptFactories[97]);
        // Agility, Rock Polish and Autotomize pass identical lists (Spe, 2), so they are
        // interchangeable from the registry's point of view.
        MoveScriptRegistry.Register(Data.MoveId.Autotomize, ScriptFactories[98]);
        MoveScriptRegistry.Register(Data.MoveId.IronDefense, ScriptFactories[99]);
        MoveScriptRegistry.Register(Data.MoveId.AcidArmor, ScriptFactories[100]);
        MoveScriptRegistry.Register(Data.MoveId.Barrier, ScriptFactories[101]);
        MoveScriptRegistry.Register(Data.MoveId.Amnesia, ScriptFactories[102]);
        MoveScriptRegistry.Register(Data.MoveId.TailGlow, ScriptFactories[103]);
        MoveScriptRegistry.Register(Data.MoveId.Growth, ScriptFactories[104]);
        // Minimize is the only entry in the group that targets Data.Stat.Eva.
        MoveScriptRegistry.Register(Data.MoveId.Minimize, ScriptFactories[105]);
        MoveScriptRegistry.Register(Data.MoveId.DefenseCurl, ScriptFactories[106]);
        // Stockpile passes the same lists as Calm Mind's pattern of two stats at 1, here Def and
        // SpD.
        MoveScriptRegistry.Register(Data.MoveId.Stockpile, ScriptFactories[107]);
        MoveScriptRegistry.Register(Data.MoveId.BellyDrum, ScriptFactories[108]);
        MoveScriptRegistry.Register(Data.MoveId.Haze, ScriptFactories[109]);
        MoveScriptRegistry.Register(Data.MoveId.PsychUp, ScriptFactories[110]);
        // Acupressure calls BoostAllyStatScript with no stats, while Cosmic Power passes Def and
        // SpD. The class must therefore handle an empty argument set.
        MoveScriptRegistry.Register(Data.MoveId.Acupressure, ScriptFactories[111]);
        MoveScriptRegistry.Register(Data.MoveId.CosmicPower, ScriptFactories[112]);
        // MultiStatBoostScript takes stats only, with no stage list. Coil passes three and Work Up
        // two, so the stage each gets is decided inside the class.
        MoveScriptRegistry.Register(Data.MoveId.Coil, ScriptFactories[113]);
        // BoostStatScript takes one stat and a stage count. Cotton Guard passes Def with 3.
        MoveScriptRegistry.Register(Data.MoveId.CottonGuard, ScriptFactories[114]);
        MoveScriptRegistry.Register(Data.MoveId.WorkUp, ScriptFactories[115]);
        // Each weather move passes its own Data.WeatherCondition, so one class serves all four.
        MoveScriptRegistry.Register(Data.MoveId.RainDance, ScriptFactories[116]);
        MoveScriptRegistry.Register(Data.MoveId.SunnyDay, ScriptFactories[117]);
        MoveScriptRegistry.Register(Data.MoveId.Sandstorm, ScriptFactories[118]);
        MoveScriptRegistry.Register(Data.MoveId.Hail, ScriptFactories[119]);
        // FieldStarterScript receives the field condition to start. Trick Room, Tailwind,
        // Safeguard, Mist, Lucky Chant, Wonder Room and Magic Room all go through it. Gravity uses
        // its own class instead.
        MoveScriptRegistry.Register(Data.MoveId.TrickRoom, ScriptFactories[120]);
        MoveScriptRegistry.Register(Data.MoveId.Gravity, ScriptFactories[121]);
        MoveScriptRegistry.Register(Data.MoveId.Tailwind, ScriptFactories[122]);
        // Reflect and Light Screen use ScreenStarterScript, not FieldStarterScript, although both
        // pass a Data.FieldCondition.
        MoveScriptRegistry.Register(Data.MoveId.Reflect, ScriptFactories[123]);
        MoveScriptRegistry.Register(Data.MoveId.LightScreen, ScriptFactories[124]);
        MoveScriptRegistry.Register(Data.MoveId.Safeguard, ScriptFactories[125]);
        MoveScriptRegistry.Register(Data.MoveId.Mist, ScriptFactories[126]);
        MoveScriptRegistry.Register(Data.MoveId.LuckyChant, ScriptFactories[127]);
        MoveScriptRegistry.Register(Data.MoveId.Substitute, ScriptFactories[128]);
        // Six moves share RechargeMoveScript with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.HyperBeam, ScriptFactories[129]);
        MoveScriptRegistry.Register(Data.MoveId.GigaImpact, ScriptFactories[130]);
        MoveScriptRegistry.Register(Data.MoveId.RockWrecker, ScriptFactories[131]);
        MoveScriptRegistry.Register(Data.MoveId.BlastBurn, ScriptFactories[132]);
        MoveScriptRegistry.Register(Data.MoveId.HydroCannon, ScriptFactories[133]);
        MoveScriptRegistry.Register(Data.MoveId.FrenzyPlant, ScriptFactories[134]);
        // Seven binding moves share MultiTurnTrapScript with no arguments. Duration and damage are
        // not set here.
        MoveScriptRegistry.Register(Data.MoveId.Bind, ScriptFactories[135]);
        MoveScriptRegistry.Register(Data.MoveId.Wrap, ScriptFactories[136]);
        MoveScriptRegistry.Register(Data.MoveId.FireSpin, ScriptFactories[137]);
        MoveScriptRegistry.Register(Data.MoveId.Whirlpool, ScriptFactories[138]);
        MoveScriptRegistry.Register(Data.MoveId.SandTomb, ScriptFactories[139]);
        MoveScriptRegistry.Register(Data.MoveId.MagmaStorm, ScriptFactories[140]);
        MoveScriptRegistry.Register(Data.MoveId.Clamp, ScriptFactories[141]);
        // High Jump Kick and Jump Kick share CrashDamageMoveScript.
        MoveScriptRegistry.Register(Data.MoveId.HighJumpKick, ScriptFactories[142]);
        MoveScriptRegistry.Register(Data.MoveId.JumpKick, ScriptFactories[143]);
        MoveScriptRegistry.Register(Data.MoveId.FalseSwipe, ScriptFactories[144]);
        MoveScriptRegistry.Register(Data.MoveId.FakeOut, ScriptFactories[145]);
        MoveScriptRegistry.Register(Data.MoveId.Feint, ScriptFactories[146]);
        MoveScriptRegistry.Register(Data.MoveId.Pursuit, ScriptFactories[147]);
        MoveScriptRegistry.Register(Data.MoveId.Payback, ScriptFactories[148]);
        MoveScriptRegistry.Register(Data.MoveId.Assurance, ScriptFactories[149]);
        // Avalanche and Revenge share one class.
        MoveScriptRegistry.Register(Data.MoveId.Avalanche, ScriptFactories[150]);
        MoveScriptRegistry.Register(Data.MoveId.Revenge, ScriptFactories[151]);
        MoveScriptRegistry.Register(Data.MoveId.SmackDown, ScriptFactories[152]);
        MoveScriptRegistry.Register(Data.MoveId.ClearSmog, ScriptFactories[153]);
        MoveScriptRegistry.Register(Data.MoveId.Ingrain, ScriptFactories[154]);
        MoveScriptRegistry.Register(Data.MoveId.AquaRing, ScriptFactories[155]);
        MoveScriptRegistry.Register(Data.MoveId.FocusPunch, ScriptFactories[156]);
        MoveScriptRegistry.Register(Data.MoveId.Splash, ScriptFactories[157]);
        MoveScriptRegistry.Register(Data.MoveId.EchoedVoice, ScriptFactories[158]);
        // Future Sight and Doom Desire share one class.
        MoveScriptRegistry.Register(Data.MoveId.FutureSight, ScriptFactories[159]);
        MoveScriptRegistry.Register(Data.MoveId.DoomDesire, ScriptFactories[160]);
        MoveScriptRegistry.Register(Data.MoveId.PowerTrick, ScriptFactories[161]);
        MoveScriptRegistry.Register(Data.MoveId.MagnetRise, ScriptFactories[162]);
        // Heal Block and Embargo share HealBlockScript with no arguments, so the script receives
        // nothing here to tell them apart.
        MoveScriptRegistry.Register(Data.MoveId.HealBlock, ScriptFactories[163]);
        MoveScriptRegistry.Register(Data.MoveId.Embargo, ScriptFactories[164]);
        MoveScriptRegistry.Register(Data.MoveId.WonderRoom, ScriptFactories[165]);
        MoveScriptRegistry.Register(Data.MoveId.MagicRoom, ScriptFactories[166]);
        MoveScriptRegistry.Register(Data.MoveId.Synchronoise, ScriptFactories[167]);
        // Psyshock, Psystrike and Secret Sword share one class.
        MoveScriptRegistry.Register(Data.MoveId.Psyshock, ScriptFactories[168]);
        MoveScriptRegistry.Register(Data.MoveId.Psystrike, ScriptFactories[169]);
        MoveScriptRegistry.Register(Data.MoveId.SecretSword, ScriptFactories[170]);
        // Frost Breath and Storm Throw share one class.
        MoveScriptRegistry.Register(Data.MoveId.FrostBreath, ScriptFactories[171]);
        MoveScriptRegistry.Register(Data.MoveId.StormThrow, ScriptFactories[172]);
        MoveScriptRegistry.Register(Data.MoveId.ChipAway, ScriptFactories[173]);
        MoveScriptRegistry.Register(Data.MoveId.TeeterDance, ScriptFactories[174]);
        MoveScriptRegistry.Register(Data.MoveId.Captivate, ScriptFactories[175]);
        MoveScriptRegistry.Register(Data.MoveId.AllySwitch, ScriptFactories[176]);
        MoveScriptRegistry.Register(Data.MoveId.AfterYou, ScriptFactories[177]);
        MoveScriptRegistry.Register(Data.MoveId.Quash, ScriptFactories[178]);
        // Follow Me and Rage Powder reuse TrapTargetScript, the class also used by Mean Look,
        // Block and Spider Web.
        MoveScriptRegistry.Register(Data.MoveId.FollowMe, ScriptFactories[179]);
        MoveScriptRegistry.Register(Data.MoveId.RagePowder, ScriptFactories[180]);
        MoveScriptRegistry.Register(Data.MoveId.HelpingHand, ScriptFactories[181]);
        MoveScriptRegistry.Register(Data.MoveId.LastResort, ScriptFactories[182]);
        MoveScriptRegistry.Register(Data.MoveId.NaturalGift, ScriptFactories[183]);
        MoveScriptRegistry.Register(Data.MoveId.Entrainment, ScriptFactories[184]);
        MoveScriptRegistry.Register(Data.MoveId.ReflectType, ScriptFactories[185]);
        MoveScriptRegistry.Register(Data.MoveId.RelicSong, ScriptFactories[186]);
        MoveScriptRegistry.Register(Data.MoveId.SkyDrop, ScriptFactories[187]);
        // Seven moves share OffensiveDropScript with no arguments. Which stats drop, and by how
        // much, is not set here.
        MoveScriptRegistry.Register(Data.MoveId.Superpower, ScriptFactories[188]);
        MoveScriptRegistry.Register(Data.MoveId.CloseCombat, ScriptFactories[189]);
        MoveScriptRegistry.Register(Data.MoveId.DracoMeteor, ScriptFactories[190]);
        MoveScriptRegistry.Register(Data.MoveId.Overheat, ScriptFactories[191]);
        MoveScriptRegistry.Register(Data.MoveId.LeafStorm, ScriptFactories[192]);
        MoveScriptRegistry.Register(Data.MoveId.VCreate, ScriptFactories[193]);
        MoveScriptRegistry.Register(Data.MoveId.PsychoBoost, ScriptFactories[194]);
        MoveScriptRegistry.Register(Data.MoveId.Brine, ScriptFactories[195]);
        MoveScriptRegistry.Register(Data.MoveId.Incinerate, ScriptFactories[196]);
        MoveScriptRegistry.Register(Data.MoveId.Scald, ScriptFactories[197]);
        MoveScriptRegistry.Register(Data.MoveId.FlameCharge, ScriptFactories[198]);
        MoveScriptRegistry.Register(Data.MoveId.ChargeBeam, ScriptFactories[199]);
        MoveScriptRegistry.Register(Data.MoveId.FieryDance, ScriptFactories[200]);
        MoveScriptRegistry.Register(Data.MoveId.AncientPower, ScriptFactories[201]);
        // Silver Wind and Ominous Wind share one class.
        MoveScriptRegistry.Register(Data.MoveId.SilverWind, ScriptFactories[202]);
        MoveScriptRegistry.Register(Data.MoveId.OminousWind, ScriptFactories[203]);
        MoveScriptRegistry.Register(Data.MoveId.Facade, ScriptFactories[204]);
        MoveScriptRegistry.Register(Data.MoveId.Acrobatics, ScriptFactories[205]);
        MoveScriptRegistry.Register(Data.MoveId.KnockOff, ScriptFactories[206]);
        // Trick and Switcheroo share one class, as do Thief and Covet below.
        MoveScriptRegistry.Register(Data.MoveId.Trick, ScriptFactories[207]);
        MoveScriptRegistry.Register(Data.MoveId.Switcheroo, ScriptFactories[208]);
        MoveScriptRegistry.Register(Data.MoveId.Thief, ScriptFactories[209]);
        MoveScriptRegistry.Register(Data.MoveId.Covet, ScriptFactories[210]);
        MoveScriptRegistry.Register(Data.MoveId.Metronome, ScriptFactories[211]);
        MoveScriptRegistry.Register(Data.MoveId.SleepTalk, ScriptFactories[212]);
        MoveScriptRegistry.Register(Data.MoveId.Snore, ScriptFactories[213]);
        MoveScriptRegistry.Register(Data.MoveId.DestinyBond, ScriptFactories[214]);
        MoveScriptRegistry.Register(Data.MoveId.Grudge, ScriptFactories[215]);
        MoveScriptRegistry.Register(Data.MoveId.Snatch, ScriptFactories[216]);
        MoveScriptRegistry.Register(Data.MoveId.Copycat, ScriptFactories[217]);
        MoveScriptRegistry.Register(Data.MoveId.MirrorMove, ScriptFactories[218]);
        MoveScriptRegistry.Register(Data.MoveId.Mimic, ScriptFactories[219]);
        MoveScriptRegistry.Register(Data.MoveId.Sketch, ScriptFactories[220]);
        MoveScriptRegistry.Register(Data.MoveId.Transform, ScriptFactories[221]);
        MoveScriptRegistry.Register(Data.MoveId.Memento, ScriptFactories[222]);
        // Heal Bell and Aromatherapy share CureStatusScript.
        MoveScriptRegistry.Register(Data.MoveId.HealBell, ScriptFactories[223]);
        MoveScriptRegistry.Register(Data.MoveId.Aromatherapy, ScriptFactories[224]);
        MoveScriptRegistry.Register(Data.MoveId.Refresh, ScriptFactories[225]);
        MoveScriptRegistry.Register(Data.MoveId.NaturePower, ScriptFactories[226]);
        MoveScriptRegistry.Register(Data.MoveId.SecretPower, ScriptFactories[227]);
        MoveScriptRegistry.Register(Data.MoveId.FocusEnergy, ScriptFactories[228]);
        MoveScriptRegistry.Register(Data.MoveId.Charge, ScriptFactories[229]);
        MoveScriptRegistry.Register(Data.MoveId.Spite, ScriptFactories[230]);
        MoveScriptRegistry.Register(Data.MoveId.GyroBall, ScriptFactories[231]);
        // Reversal and Flail share one class; Eruption and Water Spout, and Frustration and
        // Return, are likewise paired below.
        MoveScriptRegistry.Register(Data.MoveId.Reversal, ScriptFactories[232]);
        MoveScriptRegistry.Register(Data.MoveId.Flail, ScriptFactories[233]);
        MoveScriptRegistry.Register(Data.MoveId.Eruption, ScriptFactories[234]);
        MoveScriptRegistry.Register(Data.MoveId.WaterSpout, ScriptFactories[235]);
        MoveScriptRegistry.Register(Data.MoveId.Frustration, ScriptFactories[236]);
        MoveScriptRegistry.Register(Data.MoveId.Return, ScriptFactories[237]);
        MoveScriptRegistry.Register(Data.MoveId.Punishment, ScriptFactories[238]);
        // StoredPowerScript has a parameterless form, used by Stored Power, and a one-int form.
        // Hex passes 2. What the int controls is defined in the class.
        MoveScriptRegistry.Register(Data.MoveId.StoredPower, ScriptFactories[239]);
        MoveScriptRegistry.Register(Data.MoveId.Hex, ScriptFactories[240]);
        MoveScriptRegistry.Register(Data.MoveId.Venoshock, ScriptFactories[241]);
        MoveScriptRegistry.Register(Data.MoveId.Retaliate, ScriptFactories[242]);
        MoveScriptRegistry.Register(Data.MoveId.WakeUpSlap, ScriptFactories[243]);
        MoveScriptRegistry.Register(Data.MoveId.SmellingSalts, ScriptFactories[244]);
        MoveScriptRegistry.Register(Data.MoveId.WeatherBall, ScriptFactories[245]);
        MoveScriptRegistry.Register(Data.MoveId.AcidSpray, ScriptFactories[246]);
        MoveScriptRegistry.Register(Data.MoveId.Imprison, ScriptFactories[247]);
        MoveScriptRegistry.Register(Data.MoveId.FoulPlay, ScriptFactories[248]);
        // Explosion and Self-Destruct share ExplosionSelfKoScript.
        MoveScriptRegistry.Register(Data.MoveId.Explosion, ScriptFactories[249]);
        MoveScriptRegistry.Register(Data.MoveId.SelfDestruct, ScriptFactories[250]);
        MoveScriptRegistry.Register(Data.MoveId.Struggle, ScriptFactories[251]);
        MoveScriptRegistry.Register(Data.MoveId.HiddenPower, ScriptFactories[252]);
        MoveScriptRegistry.Register(Data.MoveId.ElectroBall, ScriptFactories[253]);
        // Heavy Slam and Heat Crash share one class, and Grass Knot and Low Kick share another.
        MoveScriptRegistry.Register(Data.MoveId.HeavySlam, ScriptFactories[254]);
        MoveScriptRegistry.Register(Data.MoveId.HeatCrash, ScriptFactories[255]);
        MoveScriptRegistry.Register(Data.MoveId.GrassKnot, ScriptFactories[256]);
        MoveScriptRegistry.Register(Data.MoveId.LowKick, ScriptFactories[257]);
        MoveScriptRegistry.Register(Data.MoveId.Magnitude, ScriptFactories[258]);
        MoveScriptRegistry.Register(Data.MoveId.Present, ScriptFactories[259]);
        MoveScriptRegistry.Register(Data.MoveId.SpitUp, ScriptFactories[260]);
        MoveScriptRegistry.Register(Data.MoveId.Swallow, ScriptFactories[261]);
        MoveScriptRegistry.Register(Data.MoveId.Fling, ScriptFactories[262]);
        // Pluck and Bug Bite share PluckScript.
        MoveScriptRegistry.Register(Data.MoveId.Pluck, ScriptFactories[263]);
        MoveScriptRegistry.Register(Data.MoveId.BugBite, ScriptFactories[264]);
        MoveScriptRegistry.Register(Data.MoveId.Recycle, ScriptFactories[265]);
        MoveScriptRegistry.Register(Data.MoveId.Bestow, ScriptFactories[266]);
        // Foresight and Odor Sleuth share one class, while Miracle Eye has its own.
        MoveScriptRegistry.Register(Data.MoveId.Foresight, ScriptFactories[267]);
        MoveScriptRegistry.Register(Data.MoveId.OdorSleuth, ScriptFactories[268]);
        MoveScriptRegistry.Register(Data.MoveId.MiracleEye, ScriptFactories[269]);
        MoveScriptRegistry.Register(Data.MoveId.GastroAcid, ScriptFactories[270]);
        MoveScriptRegistry.Register(Data.MoveId.SimpleBeam, ScriptFactories[271]);
        MoveScriptRegistry.Register(Data.MoveId.WorrySeed, ScriptFactories[272]);
        MoveScriptRegistry.Register(Data.MoveId.SkillSwap, ScriptFactories[273]);
        MoveScriptRegistry.Register(Data.MoveId.RolePlay, ScriptFactories[274]);
        // Power Split and Guard Split both use PowerSplitScript. Power Swap and Guard Swap, by
        // contrast, each have their own class.
        MoveScriptRegistry.Register(Data.MoveId.PowerSplit, ScriptFactories[275]);
        MoveScriptRegistry.Register(Data.MoveId.GuardSplit, ScriptFactories[276]);
        MoveScriptRegistry.Register(Data.MoveId.PowerSwap, ScriptFactories[277]);
        MoveScriptRegistry.Register(Data.MoveId.GuardSwap, ScriptFactories[278]);
        MoveScriptRegistry.Register(Data.MoveId.HeartSwap, ScriptFactories[279]);
        MoveScriptRegistry.Register(Data.MoveId.Conversion, ScriptFactories[280]);
        MoveScriptRegistry.Register(Data.MoveId.Conversion2, ScriptFactories[281]);
        MoveScriptRegistry.Register(Data.MoveId.Camouflage, ScriptFactories[282]);
        MoveScriptRegistry.Register(Data.MoveId.Soak, ScriptFactories[283]);
        MoveScriptRegistry.Register(Data.MoveId.Teleport, ScriptFactories[284]);
        // Wring Out and Crush Grip share one class.
        MoveScriptRegistry.Register(Data.MoveId.WringOut, ScriptFactories[285]);
        MoveScriptRegistry.Register(Data.MoveId.CrushGrip, ScriptFactories[286]);
        MoveScriptRegistry.Register(Data.MoveId.TrumpCard, ScriptFactories[287]);
        // MultiHitScript receives the allowed hit counts as an int array. Most entries pass {2, 3,
        // 4, 5}; Triple Kick passes {3}, a single count. Each factory allocates a new array, so a
        // script that changes its array cannot affect another move.
        MoveScriptRegistry.Register(Data.MoveId.FurySwipes, ScriptFactories[288]);
        MoveScriptRegistry.Register(Data.MoveId.FuryCutter, ScriptFactories[289]);
        MoveScriptRegistry.Register(Data.MoveId.TripleKick, ScriptFactories[290]);
        MoveScriptRegistry.Register(Data.MoveId.BeatUp, ScriptFactories[291]);
        // DrainScript has a parameterless form used by six moves, and a float form used by Leech
        // Life with 75.0f below. What the float sets is defined in the class.
        MoveScriptRegistry.Register(Data.MoveId.Absorb, ScriptFactories[292]);
        MoveScriptRegistry.Register(Data.MoveId.MegaDrain, ScriptFactories[293]);
        MoveScriptRegistry.Register(Data.MoveId.GigaDrain, ScriptFactories[294]);
        MoveScriptRegistry.Register(Data.MoveId.DreamEater, ScriptFactories[295]);
        MoveScriptRegistry.Register(Data.MoveId.DrainPunch, ScriptFactories[296]);
        MoveScriptRegistry.Register(Data.MoveId.HornLeech, ScriptFactories[297]);
        MoveScriptRegistry.Register(Data.MoveId.Telekinesis, ScriptFactories[298]);
        // The HighCritMoveScript argument varies per move: 4 for Aeroblast, 3 for Air Cutter,
        // Cross Chop, Leaf Blade, Slash and Stone Edge, and 2 for the rest. Check the class before
        // reading these as a stage or as a ratio.
        MoveScriptRegistry.Register(Data.MoveId.Aeroblast, ScriptFactories[299]);
        MoveScriptRegistry.Register(Data.MoveId.AirCutter, ScriptFactories[300]);
        MoveScriptRegistry.Register(Data.MoveId.AttackOrder, ScriptFactories[301]);
        MoveScriptRegistry.Register(Data.MoveId.BlazeKick, ScriptFactories[302]);
        MoveScriptRegistry.Register(Data.MoveId.Crabhammer, ScriptFactories[303]);
        MoveScriptRegistry.Register(Data.MoveId.CrossChop, ScriptFactories[304]);
        MoveScriptRegistry.Register(Data.MoveId.CrossPoison, ScriptFactories[305]);
        MoveScriptRegistry.Register(Data.MoveId.DrillRun, ScriptFactories[306]);
        MoveScriptRegistry.Register(Data.MoveId.KarateChop, ScriptFactories[307]);
        MoveScriptRegistry.Register(Data.MoveId.LeafBlade, ScriptFactories[308]);
        MoveScriptRegistry.Register(Data.MoveId.NightSlash, ScriptFactories[309]);
        MoveScriptRegistry.Register(Data.MoveId.PsychoCut, ScriptFactories[310]);
        MoveScriptRegistry.Register(Data.MoveId.RazorLeaf, ScriptFactories[311]);
        MoveScriptRegistry.Register(Data.MoveId.ShadowClaw, ScriptFactories[312]);
        MoveScriptRegistry.Register(Data.MoveId.Slash, ScriptFactories[313]);
        MoveScriptRegistry.Register(Data.MoveId.SpacialRend, ScriptFactories[314]);
        MoveScriptRegistry.Register(Data.MoveId.StoneEdge, ScriptFactories[315]);
        // Nine moves share NeverMissMoveScript with no arguments.
        MoveScriptRegistry.Register(Data.MoveId.AerialAce, ScriptFactories[316]);
        MoveScriptRegistry.Register(Data.MoveId.AuraSphere, ScriptFactories[317]);
        MoveScriptRegistry.Register(Data.MoveId.FeintAttack, ScriptFactories[318]);
        MoveScriptRegistry.Register(Data.MoveId.MagicalLeaf, ScriptFactories[319]);
        MoveScriptRegistry.Register(Data.MoveId.MagnetBomb, ScriptFactories[320]);
        MoveScriptRegistry.Register(Data.MoveId.ShadowPunch, ScriptFactories[321]);
        MoveScriptRegistry.Register(Data.MoveId.ShockWave, ScriptFactories[322]);
        MoveScriptRegistry.Register(Data.MoveId.Swift, ScriptFactories[323]);
        MoveScriptRegistry.Register(Data.MoveId.VitalThrow, ScriptFactories[324]);
        // Thunder, Hurricane and Blizzard share one class. Which weather matters for each move is
        // not passed here.
        MoveScriptRegistry.Register(Data.MoveId.Thunder, ScriptFactories[325]);
        MoveScriptRegistry.Register(Data.MoveId.Hurricane, ScriptFactories[326]);
        MoveScriptRegistry.Register(Data.MoveId.Blizzard, ScriptFactories[327]);
        MoveScriptRegistry.Register(Data.MoveId.ArmThrust, ScriptFactories[328]);
        MoveScriptRegistry.Register(Data.MoveId.Barrage, ScriptFactories[329]);
        MoveScriptRegistry.Register(Data.MoveId.BoneRush, ScriptFactories[330]);
        MoveScriptRegistry.Register(Data.MoveId.BulletSeed, ScriptFactories[331]);
        MoveScriptRegistry.Register(Data.MoveId.CometPunch, ScriptFactories[332]);
        MoveScriptRegistry.Register(Data.MoveId.DoubleSlap, ScriptFactories[333]);
        MoveScriptRegistry.Register(Data.MoveId.FuryAttack, ScriptFactories[334]);
        MoveScriptRegistry.Register(Data.MoveId.IcicleSpear, Slots.CreateRandomHitCountMove);
        MoveScriptRegistry.Register(Data.MoveId.PinMissile, Slots.CreateRandomHitCountMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.RockBlast, Slots.CreateRandomHitCountMoveThird);
        MoveScriptRegistry.Register(Data.MoveId.SpikeCannon, Slots.CreateRandomHitCountMoveFourth);
        MoveScriptRegistry.Register(Data.MoveId.TailSlap, Slots.CreateRandomHitCountMoveFifth);
        // Six two-hit moves use DoubleHitScript rather than MultiHitScript with a one-element
        // array.
        MoveScriptRegistry.Register(Data.MoveId.Bonemerang, Slots.CreateTwoHitMoveOne);
        MoveScriptRegistry.Register(Data.MoveId.DoubleHit, Slots.CreateTwoHitMoveOneAlt);
        MoveScriptRegistry.Register(Data.MoveId.DoubleKick, Slots.CreateTwoHitMoveTwo);
        MoveScriptRegistry.Register(Data.MoveId.DualChop, Slots.CreateDoubleHitScript);
        MoveScriptRegistry.Register(Data.MoveId.GearGrind, Slots.CreateDoubleHitMove);
        MoveScriptRegistry.Register(Data.MoveId.Twineedle, Slots.CreateTwineedleMove);
        // The DeferredKoMoveScript argument differs per move: 3, 33, 25 or 50. Head Charge,
        // Submission, Take Down and Wild Charge pass 25; Double-Edge and Wood Hammer pass 33;
        // Brave Bird passes 3; Head Smash passes 50. How the class uses it is defined there.
        MoveScriptRegistry.Register(Data.MoveId.BraveBird, Slots.CreateVoidMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.DoubleEdge, Slots.CreateVoidMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.HeadCharge, Slots.CreateVoidMoveScriptThird);
        MoveScriptRegistry.Register(Data.MoveId.HeadSmash, Slots.CreateVoidMoveScriptFourth);
        MoveScriptRegistry.Register(Data.MoveId.Submission, Slots.CreateVoidMoveScriptFifth);
        MoveScriptRegistry.Register(Data.MoveId.TakeDown, Slots.CreateVoidMoveScriptSixth);
        MoveScriptRegistry.Register(Data.MoveId.WildCharge, Slots.CreateVoidMoveScriptSeventh);
        MoveScriptRegistry.Register(Data.MoveId.WoodHammer, Slots.CreateVoidMoveScriptEighth);
        // Four moves share IronTailStackScript with no arguments, although Iron Tail itself is
        // mapped to LowerDefChanceScript further down.
        MoveScriptRegistry.Register(Data.MoveId.FlareBlitz, Slots.CreateThawSelfAltScript);
        MoveScriptRegistry.Register(Data.MoveId.FlameWheel, Slots.CreateThawSelfScript);
        MoveScriptRegistry.Register(Data.MoveId.VoltTackle, Slots.CreateVoidMoveScriptNinth);
        MoveScriptRegistry.Register(Data.MoveId.SacredFire, Slots.CreateThawOnUseMove);
        MoveScriptRegistry.Register(Data.MoveId.RoarOfTime, Slots.CreateRechargeMove);
        // TwoTurnChargeScript takes the same parallel stat and stage lists as
        // StatusOnlySelfScript. Freeze Shock passes Def with 1; Ice Burn passes SpAtk with 1.
        MoveScriptRegistry.Register(Data.MoveId.FreezeShock, Slots.CreateChargeWithMessageMove);
        MoveScriptRegistry.Register(Data.MoveId.IceBurn, Slots.CreateChargeMessageMove);
        // Leech Life is the only DrainScript entry with an argument, 75.0f. The other drain moves
        // fall back to the class default.
        MoveScriptRegistry.Register(Data.MoveId.LeechLife, Slots.CreateNoEffectScript);
        MoveScriptRegistry.Register(Data.MoveId.BrickBreak, Slots.CreateDefaultMove);
        MoveScriptRegistry.Register(Data.MoveId.SuckerPunch, Slots.CreateSuckerPunchMove);
        MoveScriptRegistry.Register(Data.MoveId.SacredSword, Slots.CreateVolatileToggleMove);
        MoveScriptRegistry.Register(Data.MoveId.HammerArm, Slots.CreateSpeedDropMove);
        // Surf and Earthquake share EarthquakeModifyScript.
        MoveScriptRegistry.Register(Data.MoveId.Surf, Slots.CreateSurfMove);
        MoveScriptRegistry.Register(Data.MoveId.Earthquake, Slots.CreateDigHitScript);
        MoveScriptRegistry.Register(Data.MoveId.Stomp, Slots.CreateHeavySlamMove);
        MoveScriptRegistry.Register(Data.MoveId.Steamroller, Slots.CreateStompMove);
        MoveScriptRegistry.Register(Data.MoveId.Assist, Slots.CreateBasicMove);
        MoveScriptRegistry.Register(Data.MoveId.Chatter, Slots.CreateConfusionSecondaryEffect);
        MoveScriptRegistry.Register(Data.MoveId.FlameBurst, Slots.CreateSeedDamageScript);
        // Fusion Bolt and Fusion Flare share one class.
        MoveScriptRegistry.Register(Data.MoveId.FusionBolt, Slots.CreateFusionFlareBoostMove);
        MoveScriptRegistry.Register(Data.MoveId.FusionFlare, Slots.CreateFusionBoltBoostMove);
        MoveScriptRegistry.Register(Data.MoveId.Judgment, Slots.CreatePlateTypeChangeMove);
        // Lock-On and Mind Reader share LockOnScript.
        MoveScriptRegistry.Register(Data.MoveId.LockOn, Slots.CreateLinkVolatileToDefenderMove);
        MoveScriptRegistry.Register(Data.MoveId.MindReader, Slots.CreateLeechSeedScript);
        MoveScriptRegistry.Register(Data.MoveId.MagicCoat, Slots.CreateVolatileEffectMove);
        MoveScriptRegistry.Register(Data.MoveId.MeFirst, Slots.CreateAlwaysFailMove);
        MoveScriptRegistry.Register(Data.MoveId.PayDay, Slots.CreateAfterHitMessageMove);
        MoveScriptRegistry.Register(Data.MoveId.PsychoShift, Slots.CreateStatusTransferMove);
        MoveScriptRegistry.Register(Data.MoveId.Rage, Slots.CreateVolatileGrantMove);
        MoveScriptRegistry.Register(Data.MoveId.Round, Slots.CreateRevengeMove);
        MoveScriptRegistry.Register(Data.MoveId.TechnoBlast, Slots.CreateJudgmentMove);
        MoveScriptRegistry.Register(Data.MoveId.TriAttack, Slots.CreateTriAttackMove);
        // The lines from here on map many status moves to shared classes with no arguments, such
        // as GrowlScript, CharmScript, ScaryFaceScript and FlashScript. Any stat or status
        // difference between members of a group must come from the class or from move data, not
        // from this call.
        MoveScriptRegistry.Register(Data.MoveId.Harden, Slots.CreateDefenseBoostMove);
        MoveScriptRegistry.Register(Data.MoveId.Withdraw, Slots.CreateDefenseBoostMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.Sharpen, Slots.CreateAttackBoostMove);
        MoveScriptRegistry.Register(Data.MoveId.Howl, Slots.CreateAttackBoostMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.Meditate, Slots.CreateAttackBoostMoveThird);
        MoveScriptRegistry.Register(Data.MoveId.DoubleTeam, Slots.CreateEvasionBoostMove);
        MoveScriptRegistry.Register(Data.MoveId.HoneClaws, Slots.CreateAttackAccuracyRaiseMove);
        MoveScriptRegistry.Register(Data.MoveId.ShiftGear, Slots.CreateDragonDanceMove);
        MoveScriptRegistry.Register(Data.MoveId.DefendOrder, Slots.CreateRaiseDefenseSpDefenseAlt);
        MoveScriptRegistry.Register(Data.MoveId.HealOrder, Slots.CreateHalfHealMove);
        MoveScriptRegistry.Register(Data.MoveId.Growl, Slots.CreateAttackDropMove);
        MoveScriptRegistry.Register(Data.MoveId.Leer, Slots.CreateLowerDefenseMove);
        MoveScriptRegistry.Register(Data.MoveId.TailWhip, Slots.CreateDefenseDropMove);
        MoveScriptRegistry.Register(Data.MoveId.Charm, Slots.CreateLowerAttackTwoStages);
        MoveScriptRegistry.Register(Data.MoveId.FeatherDance, Slots.CreateAttackDropScript);
        MoveScriptRegistry.Register(Data.MoveId.FakeTears, Slots.CreateSpDefenseDropScript);
        MoveScriptRegistry.Register(Data.MoveId.MetalSound, Slots.CreateLowerSpDefenseMove);
        MoveScriptRegistry.Register(Data.MoveId.Screech, Slots.CreateHarshLowerDefenseMove);
        MoveScriptRegistry.Register(Data.MoveId.ScaryFace, Slots.CreateLowerSpeedMove);
        MoveScriptRegistry.Register(Data.MoveId.CottonSpore, Slots.CreateGrassImmuneSpeedDrop);
        MoveScriptRegistry.Register(Data.MoveId.StringShot, Slots.CreateSpeedDropMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.SweetScent, Slots.CreateEvasionDropMove);
        // FlashScript serves nine moves, among them ones that lower accuracy and ones that inflict
        // a status. None pass arguments.
        MoveScriptRegistry.Register(Data.MoveId.Flash, Slots.CreateAccuracyDropScript);
        MoveScriptRegistry.Register(Data.MoveId.Kinesis, Slots.CreateLowerAccuracyMove);
        MoveScriptRegistry.Register(Data.MoveId.SandAttack, Slots.CreateLowerAccuracyMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.Smokescreen, Slots.CreateAccuracyDropMove);
        MoveScriptRegistry.Register(Data.MoveId.Tickle, Slots.CreateAttackDefenseDropMove);
        MoveScriptRegistry.Register(Data.MoveId.PoisonPowder, Slots.CreateGrassImmunityMove);
        MoveScriptRegistry.Register(Data.MoveId.StunSpore, Slots.CreateImmunityCheckMove);
        MoveScriptRegistry.Register(Data.MoveId.Supersonic, Slots.CreatePlainMoveScriptOne);
        MoveScriptRegistry.Register(Data.MoveId.SweetKiss, Slots.CreatePlainMoveScriptTwo);
        MoveScriptRegistry.Register(Data.MoveId.Glare, Slots.CreateIdleMove);
        MoveScriptRegistry.Register(Data.MoveId.MudSport, Slots.CreateVolatileStatusMove);
        MoveScriptRegistry.Register(Data.MoveId.WaterSport, Slots.CreateMagnetRiseMove);
        // MultiplyBpRandomScript takes two floats and two type names as strings. The three pledge
        // moves pass 2.0f and 0.3f each, with different string pairs. The strings must match
        // whatever the class compares them to, since a typo will not be caught by the compiler.
        MoveScriptRegistry.Register(Data.MoveId.FirePledge, Slots.CreateBareMoveScriptC);
        MoveScriptRegistry.Register(Data.MoveId.WaterPledge, Slots.CreatePlainBite);
        MoveScriptRegistry.Register(Data.MoveId.GrassPledge, Slots.CreateVacantMove);
        // The remaining entries attach secondary-effect scripts to damaging moves. Which effect a
        // move gets is chosen only by the class named; no chance value is passed from here.
        MoveScriptRegistry.Register(Data.MoveId.Acid, Slots.CreateNoEffectMove);
        MoveScriptRegistry.Register(Data.MoveId.AirSlash, Slots.CreatePlainMove);
        MoveScriptRegistry.Register(Data.MoveId.AquaJet, Slots.CreateEmptyEffectMove);
        // NoneScript still registers a factory, so these moves resolve to a script object and not
        // to a missing entry.
        MoveScriptRegistry.Register(Data.MoveId.AquaTail, Slots.CreateUnusedEffectMove);
        // Astonish, Dark Pulse, Extrasensory, Gust and Heart Stamp use FlinchNoBpGateScript, while
        // other flinching moves use FlinchChanceScript. Moving a move between the two changes
        // which class handles it.
        MoveScriptRegistry.Register(Data.MoveId.Astonish, Slots.CreatePlainMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.AuroraBeam, Slots.CreateEmptyMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Bite, Slots.CreateEmptyBindMove);
        MoveScriptRegistry.Register(Data.MoveId.BlueFlare, Slots.CreateEmptyMoveTwo);
        MoveScriptRegistry.Register(Data.MoveId.BodySlam, Slots.CreateStompMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.BoltStrike, Slots.CreatePlainDamageMove);
        MoveScriptRegistry.Register(Data.MoveId.BoneClub, Slots.CreateEmptyDamageMove);
        MoveScriptRegistry.Register(Data.MoveId.Bubble, Slots.CreateEmptyMoveFour);
        MoveScriptRegistry.Register(Data.MoveId.BubbleBeam, Slots.CreateEmptyMoveThree);
        MoveScriptRegistry.Register(Data.MoveId.BugBuzz, Slots.CreateEmptyMoveFive);
        MoveScriptRegistry.Register(Data.MoveId.Bulldoze, Slots.CreateEmptyMoveSix);
        MoveScriptRegistry.Register(Data.MoveId.BulletPunch, Slots.CreateEmptyMoveSeven);
        MoveScriptRegistry.Register(Data.MoveId.Confusion, Slots.CreatePassiveMoveScriptTwo);
        MoveScriptRegistry.Register(Data.MoveId.Constrict, Slots.CreatePassiveMoveScriptThree);
        MoveScriptRegistry.Register(Data.MoveId.Crunch, Slots.CreatePassiveMoveScriptFour);
        MoveScriptRegistry.Register(Data.MoveId.CrushClaw, Slots.CreatePassiveMoveScriptFive);
        MoveScriptRegistry.Register(Data.MoveId.Cut, Slots.CreatePassiveMoveScriptSix);
        MoveScriptRegistry.Register(Data.MoveId.DarkPulse, Slots.CreatePassiveMoveScriptSeven);
        MoveScriptRegistry.Register(Data.MoveId.Discharge, Slots.CreatePassiveMoveScriptNine);
        MoveScriptRegistry.Register(Data.MoveId.DizzyPunch, Slots.CreatePassiveMoveScriptTen);
        MoveScriptRegistry.Register(Data.MoveId.DragonBreath, Slots.CreatePassiveMoveScriptTwelve);
        MoveScriptRegistry.Register(Data.MoveId.DragonClaw, Slots.CreatePassiveMoveScriptThirteen);
        MoveScriptRegistry.Register(Data.MoveId.DragonPulse, Slots.CreatePassiveMoveScriptFourteen);
        MoveScriptRegistry.Register(Data.MoveId.DragonRush, Slots.CreateMinimizeDoubleDamage);
        MoveScriptRegistry.Register(Data.MoveId.DrillPeck, Slots.CreateBasicDamageScript);
        MoveScriptRegistry.Register(Data.MoveId.DynamicPunch, Slots.CreatePlainMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.EarthPower, Slots.CreateSimpleMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.EggBomb, Slots.CreateInertMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Electroweb, Slots.CreateNullMoveScript);
        // Ember, Flamethrower and Lava Plume use BurnIgnoreThudScript, while the other burning
        // moves use BurnChanceScript.
        MoveScriptRegistry.Register(Data.MoveId.Ember, Slots.CreateUnusedMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.EnergyBall, Slots.CreateIdleMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Extrasensory, Slots.CreateReservedMoveScript);
        // PriorityScript and PriorityChanceScript are distinct classes. Aqua Jet and Bullet Punch
        // use the latter; Extreme Speed, Ice Shard, Mach Punch, Quick Attack, Shadow Sneak and
        // Vacuum Wave use the former.
        MoveScriptRegistry.Register(Data.MoveId.ExtremeSpeed, Slots.CreateSpareMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.FireBlast, Slots.CreateBareMoveScriptA);
        MoveScriptRegistry.Register(Data.MoveId.FireFang, Slots.CreateBareMoveScriptB);
        MoveScriptRegistry.Register(Data.MoveId.FirePunch, Slots.CreateBareMoveScriptD);
        MoveScriptRegistry.Register(Data.MoveId.Flamethrower, Slots.CreateBareMoveScriptE);
        MoveScriptRegistry.Register(Data.MoveId.FlashCannon, Slots.CreateBareMoveScriptF);
        MoveScriptRegistry.Register(Data.MoveId.FocusBlast, Slots.CreateBareMoveScriptG);
        MoveScriptRegistry.Register(Data.MoveId.ForcePalm, Slots.CreateEmptyMove);
        MoveScriptRegistry.Register(Data.MoveId.Glaciate, Slots.CreatePassiveMove);
        MoveScriptRegistry.Register(Data.MoveId.GunkShot, Slots.CreateUnusedMove);
        MoveScriptRegistry.Register(Data.MoveId.Gust, Slots.CreateSemiInvulnerableHitMove);
        MoveScriptRegistry.Register(Data.MoveId.Headbutt, Slots.CreateQuietMove);
        MoveScriptRegistry.Register(Data.MoveId.HeartStamp, Slots.CreateStillMove);
        MoveScriptRegistry.Register(Data.MoveId.HeatWave, Slots.CreateEmptyMoveTwoAlt);
        MoveScriptRegistry.Register(Data.MoveId.HornAttack, Slots.CreateNullMove);
        MoveScriptRegistry.Register(Data.MoveId.HydroPump, Slots.CreateBareMove);
        MoveScriptRegistry.Register(Data.MoveId.HyperFang, Slots.CreatePlainMoveA);
        MoveScriptRegistry.Register(Data.MoveId.HyperVoice, Slots.CreatePlainMoveB);
        MoveScriptRegistry.Register(Data.MoveId.IceBeam, Slots.CreatePlainMoveD);
        MoveScriptRegistry.Register(Data.MoveId.IceFang, Slots.CreatePlainMoveE);
        MoveScriptRegistry.Register(Data.MoveId.IcePunch, Slots.CreatePlainMoveF);
        MoveScriptRegistry.Register(Data.MoveId.IceShard, Slots.CreatePlainMoveG);
        MoveScriptRegistry.Register(Data.MoveId.IcicleCrash, Slots.CreatePlainMoveH);
        MoveScriptRegistry.Register(Data.MoveId.IcyWind, Slots.CreatePlainMoveI);
        MoveScriptRegistry.Register(Data.MoveId.Inferno, Slots.CreatePlainMoveJ);
        MoveScriptRegistry.Register(Data.MoveId.IronHead, Slots.CreatePlainMoveK);
        MoveScriptRegistry.Register(Data.MoveId.IronTail, Slots.CreatePlainMoveL);
        MoveScriptRegistry.Register(Data.MoveId.LavaPlume, Slots.CreatePlainMoveM);
        MoveScriptRegistry.Register(Data.MoveId.LeafTornado, Slots.CreatePlainMoveN);
        MoveScriptRegistry.Register(Data.MoveId.Lick, Slots.CreatePlainMoveP);
        MoveScriptRegistry.Register(Data.MoveId.LowSweep, Slots.CreatePlainMoveR);
        MoveScriptRegistry.Register(Data.MoveId.LusterPurge, Slots.CreatePlainMoveS);
        MoveScriptRegistry.Register(Data.MoveId.MachPunch, Slots.CreatePlainMoveT);
        MoveScriptRegistry.Register(Data.MoveId.Megahorn, Slots.CreatePlainMoveU);
        MoveScriptRegistry.Register(Data.MoveId.MegaKick, Slots.CreatePlainMoveV);
        MoveScriptRegistry.Register(Data.MoveId.MegaPunch, Slots.CreatePlainMoveW);
        MoveScriptRegistry.Register(Data.MoveId.MetalClaw, Slots.CreatePlainMoveX);
        MoveScriptRegistry.Register(Data.MoveId.MeteorMash, Slots.CreatePlainMoveY);
        MoveScriptRegistry.Register(Data.MoveId.MirrorShot, Slots.CreateNoEffectMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.MistBall, Slots.CreateDefaultMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.MudBomb, Slots.CreateEmptyMoveOne);
        MoveScriptRegistry.Register(Data.MoveId.MudShot, Slots.CreateEmptyMoveThreeAlt);
        MoveScriptRegistry.Register(Data.MoveId.MudSlap, Slots.CreateEmptyMoveFourAlt);
        MoveScriptRegistry.Register(Data.MoveId.MuddyWater, Slots.CreateEmptyMoveTwoThird);
        MoveScriptRegistry.Register(Data.MoveId.NeedleArm, Slots.CreateBlankMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.NightDaze, Slots.CreatePassiveMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Octazooka, Slots.CreateNoOpMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Peck, Slots.CreateInertMoveScriptAlt);
        // Poison Fang and Smog use BadlyPoisonChanceScript; the other poisoning moves use
        // PoisonChanceScript.
        MoveScriptRegistry.Register(Data.MoveId.PoisonFang, Slots.CreateBlankMoveScript2);
        MoveScriptRegistry.Register(Data.MoveId.PoisonJab, Slots.CreateVacantMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.PoisonSting, Slots.CreateStubMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.PoisonTail, Slots.CreateReservedMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.Pound, Slots.CreateInertMoveScript2);
        MoveScriptRegistry.Register(Data.MoveId.PowderSnow, Slots.CreateDormantMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.PowerGem, Slots.CreateNullMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.PowerWhip, Slots.CreateSilentMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Psybeam, Slots.CreateQuietMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.Psychic, Slots.CreateIdleMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.QuickAttack, Slots.CreateUnusedMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.RazorShell, Slots.CreateEmptyMoveScriptAlt);
        MoveScriptRegistry.Register(Data.MoveId.RockClimb, Slots.CreateConstantMove);
        MoveScriptRegistry.Register(Data.MoveId.RockSlide, Slots.CreateFlatMove);
        MoveScriptRegistry.Register(Data.MoveId.RockSmash, Slots.CreateBareMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.RockThrow, Slots.CreateMinimalMove);
        MoveScriptRegistry.Register(Data.MoveId.RockTomb, Slots.CreateUnadornedMove);
        MoveScriptRegistry.Register(Data.MoveId.RollingKick, Slots.CreateInertMove);
        MoveScriptRegistry.Register(Data.MoveId.SearingShot, Slots.CreateQuietMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.SeedBomb, Slots.CreateUnlabeledMove);
        MoveScriptRegistry.Register(Data.MoveId.SeedFlare, Slots.CreateSilentMove);
        MoveScriptRegistry.Register(Data.MoveId.ShadowBall, Slots.CreateDormantMove);
        MoveScriptRegistry.Register(Data.MoveId.ShadowSneak, Slots.CreateInactiveMove);
        MoveScriptRegistry.Register(Data.MoveId.SignalBeam, Slots.CreateIdleMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.SkyUppercut, Slots.CreateSemiInvulnerableStrikeMove);
        MoveScriptRegistry.Register(Data.MoveId.Slam, Slots.CreatePlainMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.Sludge, Slots.CreateStandardMove);
        MoveScriptRegistry.Register(Data.MoveId.SludgeBomb, Slots.CreateBasicMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.SludgeWave, Slots.CreateDefaultMoveAlt);
        MoveScriptRegistry.Register(Data.MoveId.Smog, Slots.CreateWaitMove);
        MoveScriptRegistry.Register(Data.MoveId.Snarl, Slots.CreateShellMove);
        MoveScriptRegistry.Register(Data.MoveId.Spark, Slots.CreateBareMoveThird);
        MoveScriptRegistry.Register(Data.MoveId.SteelWing, Slots.CreateFillerMove);
        MoveScriptRegistry.Register(Data.MoveId.Strength, Slots.CreateExtraMoveScript);
        MoveScriptRegistry.Register(Data.MoveId.StruggleBug, Slots.CreateVanillaMove);
        MoveScriptRegistry.Register(Data.MoveId.Tackle, Slots.CreatePlainMoveScriptThree);
        MoveScriptRegistry.Register(Data.MoveId.Thunderbolt, Slots.CreatePlainMoveScriptFive);
        MoveScriptRegistry.Register(Data.MoveId.ThunderFang, Slots.CreatePlainMoveScriptSix);
        MoveScriptRegistry.Register(Data.MoveId.ThunderPunch, Slots.CreatePlainMoveScriptSeven);
        MoveScriptRegistry.Register(Data.MoveId.ThunderShock, Slots.CreatePlainMoveScriptEight);
        // Twister uses its own DragonFlinchScript, not either of the shared flinch classes.
        MoveScriptRegistry.Register(Data.MoveId.Twister, Slots.CreateSkyAttackMove);
        MoveScriptRegistry.Register(Data.MoveId.VacuumWave, Slots.CreatePlainTackleMove);
        MoveScriptRegistry.Register(Data.MoveId.ViceGrip, Slots.CreatePlainSplashMove);
        MoveScriptRegistry.Register(Data.MoveId.VineWhip, Slots.CreatePlainGrowlMove);
        MoveScriptRegistry.Register(Data.MoveId.WaterGun, Slots.CreatePlainPeckMove);
        MoveScriptRegistry.Register(Data.MoveId.Waterfall, Slots.CreatePlainPoundMove);
        MoveScriptRegistry.Register(Data.MoveId.WaterPulse, Slots.CreatePlainSlashMove);
        MoveScriptRegistry.Register(Data.MoveId.WingAttack, Slots.CreatePlainLeerMove);
        MoveScriptRegistry.Register(Data.MoveId.XScissor, Slots.CreatePlainStompMove);
        MoveScriptRegistry.Register(Data.MoveId.ZapCannon, Slots.CreatePlainSniffMove);
        MoveScriptRegistry.Register(Data.MoveId.ZenHeadbutt, Slots.CreatePlainChargeMove);
        MoveScriptRegistry.Register(Data.MoveId.Scratch, Slots.CreateBlankMove);
    }
}
