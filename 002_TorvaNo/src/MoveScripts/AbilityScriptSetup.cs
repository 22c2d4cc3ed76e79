/*
 * Binds each listed AbilityId to a factory lambda in AbilityScriptRegistry, so that the registry
 * can build a handler object for that ability whenever it invokes the factory.
 * RegisterAbilityScripts is the only member, and its body is nothing but 164 Register calls in a
 * row. The class keeps no state of its own; everything it sets up is held by the registry. Until
 * the method runs, the registry has received none of these factories, so it should be called
 * before anything looks these ids up. Handlers come from the AbilityHandlers, AbilityScripts and
 * ExtraMoveScripts groups, and one handler class can serve more than one id.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts
{
    /// <summary>
    /// Static, so there is no instance to create and nothing to dispose; the class only hosts the
    /// registration method.
    /// </summary>
    public static class AbilityScriptSetup
    {
        /// <summary>
        /// Each call passes a lambda rather than an instance, so no handler is constructed while
        /// this method runs. Because every lambda uses new, each invocation of a factory yields a
        /// separate object, and two battlers with the same ability never share one through this
        /// code. No AbilityId appears twice in the list, so no line here replaces another line's
        /// registration. Running the method again repeats all 164 calls, and what that does depends
        /// on Register.
        /// </summary>
        public static void RegisterAbilityScripts()
        {
            // The four low-HP type boosts share one class and differ only in the DaldedorType and
            // the text handed to its constructor. The StringDecryptor getter is inside the lambda,
            // so it is called each time the factory runs rather than once at registration. If
            // Blaze's factory is invoked three times, GetBlazeText is called three times.
            AbilityScriptRegistry.Register(AbilityId.Blaze, () => new AbilityHandlers.LowHpTypeBoost(DaldedorType.Fire, Localization.StringDecryptor.GetBlazeText()));
            // Same constructor as Blaze with Grass. Keep the type and the getter paired on one
            // line, because swapping either one would give this ability another ability's type or
            // text.
            AbilityScriptRegistry.Register(AbilityId.Overgrow, () => new AbilityHandlers.LowHpTypeBoost(DaldedorType.Grass, Localization.StringDecryptor.GetOvergrowText()));
            // Water and the Torrent getter follow the same pairing rule as the two lines above.
            AbilityScriptRegistry.Register(AbilityId.Torrent, () => new AbilityHandlers.LowHpTypeBoost(DaldedorType.Water, Localization.StringDecryptor.GetTorrentText()));
            // Bug with the Swarm getter is the last of the constructors that take arguments.
            AbilityScriptRegistry.Register(AbilityId.Swarm, () => new AbilityHandlers.LowHpTypeBoost(DaldedorType.Bug, Localization.StringDecryptor.GetSwarmText()));
            // From here to the end, every constructor takes no arguments, so any per-ability data
            // must live inside the handler class itself.
            AbilityScriptRegistry.Register(AbilityId.Drizzle, () => new AbilityScripts.RainStarterScript());
            AbilityScriptRegistry.Register(AbilityId.Drought, () => new AbilityScripts.SunStarterScript());
            // Drizzle and Drought use AbilityScripts classes, while SandStream and SnowWarning use
            // AbilityHandlers classes. The four weather starters do not share a base type that
            // this file can show.
            AbilityScriptRegistry.Register(AbilityId.SandStream, () => new AbilityHandlers.SandStream());
            AbilityScriptRegistry.Register(AbilityId.SnowWarning, () => new AbilityHandlers.SnowWarning());
            // CloudNine and AirLock both build WeatherSuppressScript. Each factory still creates
            // its own object, but any change to that class affects both abilities.
            AbilityScriptRegistry.Register(AbilityId.CloudNine, () => new AbilityScripts.WeatherSuppressScript());
            AbilityScriptRegistry.Register(AbilityId.AirLock, () => new AbilityScripts.WeatherSuppressScript());
            AbilityScriptRegistry.Register(AbilityId.Levitate, () => new AbilityScripts.GroundImmunity());
            AbilityScriptRegistry.Register(AbilityId.FlashFire, () => new AbilityScripts.FlashFire());
            // VoltAbsorb and WaterAbsorb come from ExtraMoveScripts, while DrySkin further down
            // uses its own AbilityScripts class. A change to WaterAbsorbAbility therefore does not
            // reach DrySkin.
            AbilityScriptRegistry.Register(AbilityId.VoltAbsorb, () => new ExtraMoveScripts.ElectricAbsorbAbility());
            AbilityScriptRegistry.Register(AbilityId.WaterAbsorb, () => new ExtraMoveScripts.WaterAbsorbAbility());
            AbilityScriptRegistry.Register(AbilityId.LightningRod, () => new AbilityHandlers.ElectricImmunitySpAttackBoost());
            AbilityScriptRegistry.Register(AbilityId.StormDrain, () => new AbilityHandlers.StormDrain2());
            AbilityScriptRegistry.Register(AbilityId.MotorDrive, () => new AbilityHandlers.ElectricImmunitySpeedBoost());
            AbilityScriptRegistry.Register(AbilityId.SapSipper, () => new AbilityHandlers.SapSipper());
            AbilityScriptRegistry.Register(AbilityId.DrySkin, () => new AbilityScripts.WaterAbsorbDrySkinScript());
            // HugePower and PurePower construct the same HugePower class, so the two abilities can
            // only differ if that class reads which ability it was built for.
            AbilityScriptRegistry.Register(AbilityId.HugePower, () => new AbilityScripts.HugePower());
            AbilityScriptRegistry.Register(AbilityId.PurePower, () => new AbilityScripts.HugePower());
            AbilityScriptRegistry.Register(AbilityId.SpeedBoost, () => new AbilityHandlers.SpeedBoost());
            AbilityScriptRegistry.Register(AbilityId.Hustle, () => new AbilityScripts.Hustle2());
            AbilityScriptRegistry.Register(AbilityId.Guts, () => new AbilityScripts.Guts2());
            AbilityScriptRegistry.Register(AbilityId.MarvelScale, () => new AbilityHandlers.StatusDefenseBoost());
            AbilityScriptRegistry.Register(AbilityId.QuickFeet, () => new AbilityHandlers.QuickFeet2());
            AbilityScriptRegistry.Register(AbilityId.Defeatist, () => new AbilityScripts.HalfHpOffenseReductionScript());
            AbilityScriptRegistry.Register(AbilityId.SlowStart, () => new AbilityHandlers.SlowStart2());
            AbilityScriptRegistry.Register(AbilityId.Unburden, () => new ExtraMoveScripts.NoItemSpeedAbility());
            // Download is mapped to StatComparisonBoostScript. The id on the left decides which
            // ability receives a handler, and nothing checks the class name against it.
            AbilityScriptRegistry.Register(AbilityId.Download, () => new AbilityScripts.StatComparisonBoostScript());
            AbilityScriptRegistry.Register(AbilityId.Technician, () => new ExtraMoveScripts.LowPowerBoostAbility());
            AbilityScriptRegistry.Register(AbilityId.Adaptability, () => new AbilityScripts.EmptyAbilityScript());
            // IronFist is given AbilityScripts.Technician, while the Technician id two lines up
            // gets ExtraMoveScripts.LowPowerBoostAbility. Before editing an ability, look up the
            // class constructed on its line, not the class that shares its name.
            AbilityScriptRegistry.Register(AbilityId.IronFist, () => new AbilityScripts.Technician());
            AbilityScriptRegistry.Register(AbilityId.Reckless, () => new AbilityHandlers.Reckless());
            AbilityScriptRegistry.Register(AbilityId.SheerForce, () => new AbilityHandlers.SheerForce2());
            AbilityScriptRegistry.Register(AbilityId.Analytic, () => new AbilityScripts.LastMoverPowerBoostScript());
            AbilityScriptRegistry.Register(AbilityId.TintedLens, () => new ExtraMoveScripts.NotVeryEffectiveBoostAbility());
            // Sniper gets PassiveAbility7. That is a separate type from PassiveAbilitySeven, which
            // NoGuard gets below; the suffix spelling is the only thing that tells them apart.
            AbilityScriptRegistry.Register(AbilityId.Sniper, () => new AbilityHandlers.PassiveAbility7());
            AbilityScriptRegistry.Register(AbilityId.Multiscale, () => new AbilityHandlers.FullHpDamageHalver());
            // SolidRock and Filter both construct AbilityHandlers.SolidRock.
            AbilityScriptRegistry.Register(AbilityId.SolidRock, () => new AbilityHandlers.SolidRock());
            AbilityScriptRegistry.Register(AbilityId.Filter, () => new AbilityHandlers.SolidRock());
            // The ThickFat id gets ExtraMoveScripts.FireIceResistAbility, whereas Heatproof
            // further down constructs the class named AbilityScripts.ThickFat.
            AbilityScriptRegistry.Register(AbilityId.ThickFat, () => new ExtraMoveScripts.FireIceResistAbility());
            AbilityScriptRegistry.Register(AbilityId.Static, () => new AbilityHandlers.Static());
            AbilityScriptRegistry.Register(AbilityId.PoisonPoint, () => new AbilityHandlers.PoisonPoint());
            AbilityScriptRegistry.Register(AbilityId.FlameBody, () => new AbilityScripts.ContactBurnScript());
            AbilityScriptRegistry.Register(AbilityId.CuteCharm, () => new AbilityScripts.InfatuationOnContactScript());
            // IronBarbs builds AbilityScripts.RoughSkin, but the RoughSkin id on the next line
            // builds AbilityHandlers.RoughSkin. These are two types with the same simple name, and
            // the namespace prefix alone decides which one an ability gets. Dropping or changing
            // the prefix could switch the class or fail to resolve.
            AbilityScriptRegistry.Register(AbilityId.IronBarbs, () => new AbilityScripts.RoughSkin());
            AbilityScriptRegistry.Register(AbilityId.RoughSkin, () => new AbilityHandlers.RoughSkin());
            AbilityScriptRegistry.Register(AbilityId.EffectSpore, () => new AbilityScripts.ContactStatusInflictScript());
            AbilityScriptRegistry.Register(AbilityId.Mummy, () => new AbilityHandlers.MummyContact());
            AbilityScriptRegistry.Register(AbilityId.Limber, () => new AbilityHandlers.ParalysisCure());
            // Insomnia and VitalSpirit share VitalSpirit2, so editing that class changes both
            // abilities.
            AbilityScriptRegistry.Register(AbilityId.Insomnia, () => new AbilityScripts.VitalSpirit2());
            AbilityScriptRegistry.Register(AbilityId.VitalSpirit, () => new AbilityScripts.VitalSpirit2());
            AbilityScriptRegistry.Register(AbilityId.WaterVeil, () => new ExtraMoveScripts.BurnImmunityAbility());
            AbilityScriptRegistry.Register(AbilityId.MagmaArmor, () => new AbilityHandlers.FreezeCure());
            AbilityScriptRegistry.Register(AbilityId.Immunity, () => new AbilityScripts.Immunity2());
            AbilityScriptRegistry.Register(AbilityId.OwnTempo, () => new AbilityHandlers.ConfusionCure());
            AbilityScriptRegistry.Register(AbilityId.Oblivious, () => new AbilityHandlers.ClearVolatileOnStart());
            AbilityScriptRegistry.Register(AbilityId.InnerFocus, () => new AbilityScripts.NoEffectAbilityG());
            AbilityScriptRegistry.Register(AbilityId.LeafGuard, () => new AbilityScripts.SunStatusBlocker());
            AbilityScriptRegistry.Register(AbilityId.Intimidate, () => new AbilityScripts.Intimidate());
            AbilityScriptRegistry.Register(AbilityId.Trace, () => new ExtraMoveScripts.AbilityCopyAbility());
            AbilityScriptRegistry.Register(AbilityId.Frisk, () => new AbilityScripts.Frisk());
            AbilityScriptRegistry.Register(AbilityId.PoisonHeal, () => new AbilityHandlers.PoisonHeal2());
            AbilityScriptRegistry.Register(AbilityId.IceBody, () => new AbilityScripts.IceBody2());
            AbilityScriptRegistry.Register(AbilityId.RainDish, () => new AbilityHandlers.RainDish());
            AbilityScriptRegistry.Register(AbilityId.SwiftSwim, () => new AbilityHandlers.SwiftSwim2());
            AbilityScriptRegistry.Register(AbilityId.Chlorophyll, () => new AbilityScripts.SunSpeedDoubleScript());
            AbilityScriptRegistry.Register(AbilityId.SandRush, () => new AbilityHandlers.SandRush2());
            // ShadowTag is given AbilityHandlers.ArenaTrap, while the ArenaTrap id on the next
            // line gets AbilityScripts.GroundedTrapScript. Renaming either class will not move the
            // mapping.
            AbilityScriptRegistry.Register(AbilityId.ShadowTag, () => new AbilityHandlers.ArenaTrap());
            AbilityScriptRegistry.Register(AbilityId.ArenaTrap, () => new AbilityScripts.GroundedTrapScript());
            AbilityScriptRegistry.Register(AbilityId.MagnetPull, () => new AbilityHandlers.SteelTrapImmunity());
            AbilityScriptRegistry.Register(AbilityId.Sturdy, () => new AbilityHandlers.Sturdy2());
            AbilityScriptRegistry.Register(AbilityId.WonderGuard, () => new ExtraMoveScripts.ResistHitBlockAbility());
            AbilityScriptRegistry.Register(AbilityId.Synchronize, () => new AbilityHandlers.StatusImmunityAbility());
            AbilityScriptRegistry.Register(AbilityId.NaturalCure, () => new AbilityHandlers.SwitchOutStatusCure());
            AbilityScriptRegistry.Register(AbilityId.Regenerator, () => new AbilityHandlers.Regenerator2());
            AbilityScriptRegistry.Register(AbilityId.SereneGrace, () => new AbilityHandlers.PassiveAbility6());
            // The MarkerAbility classes are distinct types: MarkerAbility2 here, MarkerAbility3
            // for Simple, ExtraMoveScripts.MarkerAbility for Unaware, and
            // AbilityHandlers.MarkerAbility for SandVeil. The namespace and suffix must match
            // exactly.
            AbilityScriptRegistry.Register(AbilityId.ShieldDust, () => new AbilityHandlers.MarkerAbility2());
            AbilityScriptRegistry.Register(AbilityId.MoldBreaker, () => new AbilityHandlers.AnnounceOnStart());
            // ClearBody and WhiteSmoke share StatDropImmunityScript.
            AbilityScriptRegistry.Register(AbilityId.ClearBody, () => new AbilityScripts.StatDropImmunityScript());
            AbilityScriptRegistry.Register(AbilityId.WhiteSmoke, () => new AbilityScripts.StatDropImmunityScript());
            AbilityScriptRegistry.Register(AbilityId.Overcoat, () => new AbilityHandlers.FlagMoveImmunity());
            // MagicBounce, MagicGuard and Prankster each get a different PassiveAbility variant
            // (Four, Five and the unsuffixed one), so none of these three shares a class.
            AbilityScriptRegistry.Register(AbilityId.MagicBounce, () => new AbilityHandlers.PassiveAbilityFour());
            AbilityScriptRegistry.Register(AbilityId.MagicGuard, () => new AbilityHandlers.PassiveAbilityFive());
            AbilityScriptRegistry.Register(AbilityId.Prankster, () => new AbilityHandlers.PassiveAbility());
            AbilityScriptRegistry.Register(AbilityId.Aftermath, () => new AbilityScripts.RecoilOnContactScript());
            AbilityScriptRegistry.Register(AbilityId.ColorChange, () => new AbilityScripts.TypeChangeToMoveScript());
            AbilityScriptRegistry.Register(AbilityId.Anticipation, () => new AbilityScripts.AnticipationScript());
            AbilityScriptRegistry.Register(AbilityId.Forewarn, () => new AbilityScripts.Forewarn());
            // BattleArmor and ShellArmor share AlwaysEnabledScript, so both abilities behave the
            // same unless that class tells them apart.
            AbilityScriptRegistry.Register(AbilityId.BattleArmor, () => new AbilityScripts.AlwaysEnabledScript());
            AbilityScriptRegistry.Register(AbilityId.ShellArmor, () => new AbilityScripts.AlwaysEnabledScript());
            AbilityScriptRegistry.Register(AbilityId.Contrary, () => new AbilityScripts.FlaggedAbilityScript());
            AbilityScriptRegistry.Register(AbilityId.Simple, () => new AbilityHandlers.MarkerAbility3());
            AbilityScriptRegistry.Register(AbilityId.Unaware, () => new ExtraMoveScripts.MarkerAbility());
            AbilityScriptRegistry.Register(AbilityId.Defiant, () => new AbilityScripts.StatDropAttackBoostScript());
            AbilityScriptRegistry.Register(AbilityId.Moody, () => new AbilityHandlers.RandomStatShift());
            AbilityScriptRegistry.Register(AbilityId.SuctionCups, () => new AbilityHandlers.MarkerAbility7());
            AbilityScriptRegistry.Register(AbilityId.StickyHold, () => new AbilityHandlers.MarkerAbility6());
            AbilityScriptRegistry.Register(AbilityId.Damp, () => new AbilityScripts.ExplosionBlockScript());
            AbilityScriptRegistry.Register(AbilityId.Soundproof, () => new AbilityHandlers.Soundproof2());
            // NoGuard gets PassiveAbilitySeven, which is not the PassiveAbility7 type used for
            // Sniper above.
            AbilityScriptRegistry.Register(AbilityId.NoGuard, () => new AbilityHandlers.PassiveAbilitySeven());
            AbilityScriptRegistry.Register(AbilityId.Normalize, () => new AbilityHandlers.NormalTypeBasePowerBoost());
            AbilityScriptRegistry.Register(AbilityId.Scrappy, () => new AbilityHandlers.PassiveAbility5());
            AbilityScriptRegistry.Register(AbilityId.Illuminate, () => new AbilityScripts.NoEffectAbilityE());
            AbilityScriptRegistry.Register(AbilityId.CompoundEyes, () => new AbilityScripts.NeverEnabledScript());
            AbilityScriptRegistry.Register(AbilityId.SkillLink, () => new AbilityHandlers.MarkerAbility4());
            AbilityScriptRegistry.Register(AbilityId.SuperLuck, () => new AbilityHandlers.MarkerAbility8());
            AbilityScriptRegistry.Register(AbilityId.Harvest, () => new AbilityScripts.Harvest());
            AbilityScriptRegistry.Register(AbilityId.Pickpocket, () => new AbilityHandlers.ContactItemSwap());
            AbilityScriptRegistry.Register(AbilityId.Justified, () => new AbilityScripts.DarkHitAttackBoost());
            AbilityScriptRegistry.Register(AbilityId.Rattled, () => new AbilityHandlers.SpeedOnDamageHit());
            AbilityScriptRegistry.Register(AbilityId.WeakArmor, () => new ExtraMoveScripts.ContactStatShiftAbility());
            AbilityScriptRegistry.Register(AbilityId.CursedBody, () => new AbilityScripts.DisableMoveOnHitScript());
            AbilityScriptRegistry.Register(AbilityId.BigPecks, () => new AbilityScripts.DefenseDropImmunityScript());
            // HyperCutter, KeenEye and BigPecks each build their own class, so a shared change to
            // stat-drop guarding has to be made in each one.
            AbilityScriptRegistry.Register(AbilityId.HyperCutter, () => new AbilityScripts.HyperCutter());
            AbilityScriptRegistry.Register(AbilityId.KeenEye, () => new AbilityScripts.AccuracyDropGuard());
            // Heatproof builds AbilityScripts.ThickFat, which is a different class from the one
            // the ThickFat id receives.
            AbilityScriptRegistry.Register(AbilityId.Heatproof, () => new AbilityScripts.ThickFat());
            AbilityScriptRegistry.Register(AbilityId.FriendGuard, () => new AbilityScripts.FriendGuard());
            AbilityScriptRegistry.Register(AbilityId.SandForce, () => new AbilityHandlers.SandForce2());
            AbilityScriptRegistry.Register(AbilityId.Rivalry, () => new AbilityHandlers.PassiveAbility2());
            AbilityScriptRegistry.Register(AbilityId.FlareBoost, () => new AbilityScripts.FlareBoost());
            AbilityScriptRegistry.Register(AbilityId.ToxicBoost, () => new ExtraMoveScripts.PoisonedAttackBoostAbility());
            AbilityScriptRegistry.Register(AbilityId.SolarPower, () => new AbilityHandlers.SolarPower());
            AbilityScriptRegistry.Register(AbilityId.FlowerGift, () => new AbilityScripts.NoEffectAbility());
            // Plus gets the Alt class and Minus the plain one on the next line. They are separate
            // types, so a change to one does not carry over to the other.
            AbilityScriptRegistry.Register(AbilityId.Plus, () => new AbilityHandlers.PlusMinusSpAttackBoostAlt());
            AbilityScriptRegistry.Register(AbilityId.Minus, () => new AbilityHandlers.PlusMinusSpAttackBoost());
            AbilityScriptRegistry.Register(AbilityId.AngerPoint, () => new AbilityScripts.CriticalHitAttackMaxScript());
            AbilityScriptRegistry.Register(AbilityId.Moxie, () => new AbilityHandlers.KnockoutAttackBoost());
            AbilityScriptRegistry.Register(AbilityId.Steadfast, () => new AbilityHandlers.PassiveAbility9());
            AbilityScriptRegistry.Register(AbilityId.PoisonTouch, () => new AbilityHandlers.PoisonTouch());
            AbilityScriptRegistry.Register(AbilityId.BadDreams, () => new AbilityScripts.BadDreamsScript());
            AbilityScriptRegistry.Register(AbilityId.ShedSkin, () => new AbilityHandlers.ShedSkin());
            AbilityScriptRegistry.Register(AbilityId.Hydration, () => new AbilityScripts.Hydration());
            AbilityScriptRegistry.Register(AbilityId.Healer, () => new AbilityScripts.Healer());
            AbilityScriptRegistry.Register(AbilityId.Forecast, () => new AbilityScripts.Forecast2());
            AbilityScriptRegistry.Register(AbilityId.ZenMode, () => new ExtraMoveScripts.LowHpTypeChangeAbility());
            // Pressure, Unnerve, Teravolt and Turboblaze are mapped to four distinct classes.
            // Teravolt uses StartupNoticeAbility and Turboblaze uses StartupAnnounceAbility, so
            // these two must be edited separately.
            AbilityScriptRegistry.Register(AbilityId.Pressure, () => new AbilityHandlers.AnnounceOnEntry());
            AbilityScriptRegistry.Register(AbilityId.Unnerve, () => new ExtraMoveScripts.StartAnnounceAbility());
            AbilityScriptRegistry.Register(AbilityId.Illusion, () => new AbilityScripts.Illusion2());
            AbilityScriptRegistry.Register(AbilityId.Imposter, () => new AbilityScripts.Imposter2());
            AbilityScriptRegistry.Register(AbilityId.Teravolt, () => new ExtraMoveScripts.StartupNoticeAbility());
            AbilityScriptRegistry.Register(AbilityId.Turboblaze, () => new ExtraMoveScripts.StartupAnnounceAbility());
            // EarlyBird and the entries that follow use several similarly named classes, such as
            // InertAbilityScript, the lettered NoEffectAbility variants and the numbered
            // PassiveAbility types. Each line names its own type, and none of them takes
            // constructor input.
            AbilityScriptRegistry.Register(AbilityId.EarlyBird, () => new AbilityScripts.InertAbilityScript());
            AbilityScriptRegistry.Register(AbilityId.Gluttony, () => new AbilityScripts.NoEffectAbilityB());
            AbilityScriptRegistry.Register(AbilityId.HeavyMetal, () => new AbilityScripts.NoEffectAbilityC());
            AbilityScriptRegistry.Register(AbilityId.LightMetal, () => new AbilityHandlers.PassiveAbilityTwo());
            AbilityScriptRegistry.Register(AbilityId.HoneyGather, () => new AbilityScripts.NoEffectAbilityD());
            AbilityScriptRegistry.Register(AbilityId.Pickup, () => new AbilityHandlers.ConsumedItemSteal());
            AbilityScriptRegistry.Register(AbilityId.Infiltrator, () => new AbilityScripts.NoEffectAbilityF());
            // Klutz constructs AbilityScripts.PassiveAbilityOne, from a different namespace than
            // the AbilityHandlers PassiveAbilityTwo through PassiveAbilitySix around it.
            AbilityScriptRegistry.Register(AbilityId.Klutz, () => new AbilityScripts.PassiveAbilityOne());
            AbilityScriptRegistry.Register(AbilityId.LiquidOoze, () => new AbilityHandlers.PassiveAbilityThree());
            AbilityScriptRegistry.Register(AbilityId.Multitype, () => new AbilityHandlers.PassiveAbilitySix());
            AbilityScriptRegistry.Register(AbilityId.RockHead, () => new AbilityHandlers.PassiveAbility3());
            AbilityScriptRegistry.Register(AbilityId.RunAway, () => new AbilityHandlers.PassiveAbility4());
            AbilityScriptRegistry.Register(AbilityId.SandVeil, () => new AbilityHandlers.MarkerAbility());
            AbilityScriptRegistry.Register(AbilityId.SnowCloak, () => new AbilityHandlers.MarkerAbility5());
            AbilityScriptRegistry.Register(AbilityId.Stall, () => new AbilityHandlers.PassiveAbility8());
            AbilityScriptRegistry.Register(AbilityId.Stench, () => new AbilityHandlers.PassiveAbility10());
            AbilityScriptRegistry.Register(AbilityId.TangledFeet, () => new AbilityHandlers.SuppressImmunityAbility());
            AbilityScriptRegistry.Register(AbilityId.Telepathy, () => new ExtraMoveScripts.FriendlyFireBlockAbility());
            // Truant gets ExtraMoveScripts.InertAbility, which is a different type from the
            // AbilityScripts.InertAbilityScript used for EarlyBird.
            AbilityScriptRegistry.Register(AbilityId.Truant, () => new ExtraMoveScripts.InertAbility());
            AbilityScriptRegistry.Register(AbilityId.VictoryStar, () => new ExtraMoveScripts.BasicAbility());
            // This is the last registration. An ability id needs its own Register line with a
            // factory here, because this method registers nothing by default.
            AbilityScriptRegistry.Register(AbilityId.WonderSkin, () => new ExtraMoveScripts.ReservedAbility());
        }
    }
}
