#pragma warning disable CS0114, CS0108, CS7022, CS7031, CS7034

using TorvaNo.Battle;

namespace MoveScripts
{
    public static partial class MoveFactories
    {
        private sealed partial class DelegateSlots
        {
            // Methods
            internal global::TorvaNo.Battle.MoveScript CreateRandomHitCountMove() => new MoveScripts2.RandomHitCountMove();
            /// <summary>
            /// Several factories build the same type, so different table slots can share one
            /// behaviour. Each call still returns a new instance, so no state carries over between
            /// uses of a move.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateRandomHitCountMoveAlt() => new MoveScripts2.RandomHitCountMove();
            /// <summary>
            /// The third of five factories that build RandomHitCountMove. Its roll of two to five
            /// hits sits in GetHitCount at the bottom of this file, so editing that method changes
            /// all five slots at once.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateRandomHitCountMoveThird() => new MoveScripts2.RandomHitCountMove();
            internal global::TorvaNo.Battle.MoveScript CreateRandomHitCountMoveFourth() => new MoveScripts2.RandomHitCountMove();
            internal global::TorvaNo.Battle.MoveScript CreateRandomHitCountMoveFifth() => new MoveScripts2.RandomHitCountMove();
            /// <summary>
            /// Two factories in a row build MoveEffects.TwoHitMoveOne. Because both call new, the
            /// two slots never share an object, and any field the type sets during one use does not
            /// reach the other slot.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateTwoHitMoveOne() => new MoveEffects.TwoHitMoveOne();
            internal global::TorvaNo.Battle.MoveScript CreateTwoHitMoveOneAlt() => new MoveEffects.TwoHitMoveOne();
            /// <summary>
            /// TwoHitMoveTwo is built by this one factory only, so a change to that class affects
            /// just this slot in the listing.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateTwoHitMoveTwo() => new MoveEffects.TwoHitMoveTwo();
            /// <summary>
            /// TwoHitMoveOne, TwoHitMoveTwo, DoubleHitScript and DoubleHitMove are separate types
            /// that live in different namespaces. Changing one does not change the others.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateDoubleHitScript() => new MoveEffects.DoubleHitScript();
            internal global::TorvaNo.Battle.MoveScript CreateDoubleHitMove() => new MoveEffects2.DoubleHitMove();
            /// <summary>
            /// TwineedleMove comes from MoveScripts3 and is not built from any of the two-hit types
            /// above. Whatever it does is set in that class alone.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateTwineedleMove() => new MoveScripts3.TwineedleMove();
            /// <summary>
            /// Ten factories build VoidMoveScript. If that type changes, every slot that uses it
            /// changes too.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScript() => new MoveScripts2.VoidMoveScript();
            /// <summary>
            /// The VoidMoveScript factories run from the one above through Eighth, and the two thaw
            /// factories sit between Eighth and Ninth. All of them return separate objects of one
            /// class.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptAlt() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptThird() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptFourth() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptFifth() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptSixth() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptSeventh() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptEighth() => new MoveScripts2.VoidMoveScript();
            /// <summary>
            /// ThawSelfAltScript and ThawSelfScript are two distinct MoveEffects2 classes, and
            /// ThawOnUseMove below is a third, from MoveEffects4. They share no code through this
            /// file.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateThawSelfAltScript() => new MoveEffects2.ThawSelfAltScript();
            internal global::TorvaNo.Battle.MoveScript CreateThawSelfScript() => new MoveEffects2.ThawSelfScript();
            internal global::TorvaNo.Battle.MoveScript CreateVoidMoveScriptNinth() => new MoveScripts2.VoidMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateThawOnUseMove() => new MoveEffects4.ThawOnUseMove();
            /// <summary>
            /// RechargeMove, like the other MoveScripts2 types not declared in this file, resolves
            /// only because its namespace is written out. Code in namespace MoveScripts does not
            /// look inside MoveScripts2 on its own.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateRechargeMove() => new MoveScripts2.RechargeMove();
            /// <summary>
            /// ChargeWithMessageMove (MoveEffects2) and ChargeMessageMove (MoveEffects3) are
            /// separate classes despite their near-identical names, so check the namespace before
            /// editing the one behind a slot.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateChargeWithMessageMove() => new MoveEffects2.ChargeWithMessageMove();
            internal global::TorvaNo.Battle.MoveScript CreateChargeMessageMove() => new MoveEffects3.ChargeMessageMove();
            internal global::TorvaNo.Battle.MoveScript CreateNoEffectScript() => new MoveEffects.NoEffectScript();
            /// <summary>
            /// BreakScreenMove has no namespace prefix. Lookup searches the enclosing classes, then
            /// MoveScripts, then the global namespace and the TorvaNo.Battle import, so it binds to
            /// a class found there and never to one in MoveEffects or MoveScripts2.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateBreakScreenMove() => new BreakScreenMove();
            internal global::TorvaNo.Battle.MoveScript CreateSuckerPunchMove() => new MoveScripts3.SuckerPunchMove();
            internal global::TorvaNo.Battle.MoveScript CreateVolatileToggleMove() => new MoveEffects4.VolatileToggleMove();
            internal global::TorvaNo.Battle.MoveScript CreateSpeedDropMove() => new MoveEffects2.SpeedDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateSurfMove() => new MoveScripts3.SurfMove();
            internal global::TorvaNo.Battle.MoveScript CreateDigHitScript() => new MoveEffects.DigHitScript();
            internal global::TorvaNo.Battle.MoveScript CreateHeavySlamMove() => new MoveEffects4.HeavySlamMove();
            internal global::TorvaNo.Battle.MoveScript CreateStompMove() => new MoveEffects4.StompMove();
            /// <summary>
            /// RandomMoveCopyMove is another unqualified name and follows the same lookup as
            /// BreakScreenMove above.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateRandomMoveCopyMove() => new RandomMoveCopyMove();
            internal global::TorvaNo.Battle.MoveScript CreateConfusionSecondaryEffect() => new MoveEffects.ConfusionSecondaryEffect();
            internal global::TorvaNo.Battle.MoveScript CreateSeedDamageScript() => new MoveEffects2.SeedDamageScript();
            internal global::TorvaNo.Battle.MoveScript CreateFusionFlareBoostMove() => new MoveEffects2.FusionFlareBoostMove();
            internal global::TorvaNo.Battle.MoveScript CreateFusionBoltBoostMove() => new MoveEffects2.FusionBoltBoostMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlateTypeChangeMove() => new MoveEffects3.PlateTypeChangeMove();
            internal global::TorvaNo.Battle.MoveScript CreateLinkVolatileToDefenderMove() => new MoveEffects3.LinkVolatileToDefenderMove();
            internal global::TorvaNo.Battle.MoveScript CreateLeechSeedScript() => new MoveEffects3.LeechSeedScript();
            internal global::TorvaNo.Battle.MoveScript CreateVolatileEffectMove() => new MoveEffects3.VolatileEffectMove();
            internal global::TorvaNo.Battle.MoveScript CreateAlwaysFailMove() => new MoveEffects3.AlwaysFailMove();
            internal global::TorvaNo.Battle.MoveScript CreateAfterHitMessageMove() => new MoveScripts2.AfterHitMessageMove();
            internal global::TorvaNo.Battle.MoveScript CreateStatusTransferMove() => new MoveScripts2.StatusTransferMove();
            internal global::TorvaNo.Battle.MoveScript CreateVolatileGrantMove() => new MoveScripts2.VolatileGrantMove();
            internal global::TorvaNo.Battle.MoveScript CreateRevengeMove() => new MoveEffects4.RevengeMove();
            internal global::TorvaNo.Battle.MoveScript CreateJudgmentMove() => new MoveScripts3.JudgmentMove();
            /// <summary>
            /// TriAttackMove is the last factory before the StatStageMove group, and that group is
            /// the only place in this listing where a factory passes constructor arguments.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateTriAttackMove() => new MoveScripts3.TriAttackMove();
            /// <summary>
            /// The two arguments are the stat and the stage change. Here Defense changes by 1. The
            /// factories below pass other stats, always with a change of 1.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateDefenseBoostMove() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Defense, 1);
            /// <summary>
            /// Defense +1 for a second slot. It uses the same arguments as the factory above but
            /// makes a new object, so the two slots can only be made to differ by changing the
            /// arguments here.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateDefenseBoostMoveAlt() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Defense, 1);
            /// <summary>
            /// Three factories pass StatType.Attack with 1. These slots differ only in which caller
            /// uses them, not in what they build.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateAttackBoostMove() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Attack, 1);
            internal global::TorvaNo.Battle.MoveScript CreateAttackBoostMoveAlt() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Attack, 1);
            internal global::TorvaNo.Battle.MoveScript CreateAttackBoostMoveThird() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Attack, 1);
            /// <summary>
            /// Evasion with 1 is the last StatStageMove here. The factories that follow take no
            /// arguments, so any stat or stage amount they use is not chosen in this file.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateEvasionBoostMove() => new MoveEffects4.StatStageMove(TorvaNo.Battle.StatType.Evasion, 1);
            internal global::TorvaNo.Battle.MoveScript CreateAttackAccuracyRaiseMove() => new MoveEffects3.AttackAccuracyRaiseMove();
            /// <summary>
            /// DragonDanceMove and RaiseDefenseSpDefenseAlt are their own classes rather than
            /// StatStageMove calls. StatStageMove, as called here, receives a single stat per
            /// object.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateDragonDanceMove() => new MoveEffects4.DragonDanceMove();
            internal global::TorvaNo.Battle.MoveScript CreateRaiseDefenseSpDefenseAlt() => new MoveEffects.RaiseDefenseSpDefenseAlt();
            internal global::TorvaNo.Battle.MoveScript CreateHalfHealMove() => new MoveScripts2.HalfHealMove();
            /// <summary>
            /// From here the stat-lowering types are spread over MoveEffects, MoveEffects2,
            /// MoveEffects3, MoveEffects4 and MoveScripts3, often under similar names, such as
            /// AttackDropMove, AttackDropScript and LowerAttackTwoStages.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateAttackDropMove() => new MoveEffects2.AttackDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateLowerDefenseMove() => new MoveEffects3.LowerDefenseMove();
            internal global::TorvaNo.Battle.MoveScript CreateDefenseDropMove() => new MoveScripts3.DefenseDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateLowerAttackTwoStages() => new MoveEffects.LowerAttackTwoStages();
            internal global::TorvaNo.Battle.MoveScript CreateAttackDropScript() => new MoveEffects2.AttackDropScript();
            internal global::TorvaNo.Battle.MoveScript CreateSpDefenseDropScript() => new MoveEffects2.SpDefenseDropScript();
            internal global::TorvaNo.Battle.MoveScript CreateLowerSpDefenseMove() => new MoveEffects3.LowerSpDefenseMove();
            internal global::TorvaNo.Battle.MoveScript CreateHarshLowerDefenseMove() => new MoveEffects4.HarshLowerDefenseMove();
            internal global::TorvaNo.Battle.MoveScript CreateLowerSpeedMove() => new MoveEffects4.LowerSpeedMove();
            /// <summary>
            /// GrassImmuneSpeedDrop sits in MoveEffects, apart from the two SpeedDropMove classes.
            /// As far as this file shows, the three are unrelated.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateGrassImmuneSpeedDrop() => new MoveEffects.GrassImmuneSpeedDrop();
            /// <summary>
            /// This builds MoveEffects4.SpeedDropMove. It is a different type from the
            /// MoveEffects2.SpeedDropMove built by CreateSpeedDropMove.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateSpeedDropMoveAlt() => new MoveEffects4.SpeedDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateEvasionDropMove() => new MoveScripts3.EvasionDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateAccuracyDropScript() => new MoveEffects2.AccuracyDropScript();
            /// <summary>
            /// LowerAccuracyMove exists in both MoveEffects3 and MoveEffects4. The explicit
            /// prefixes on this factory and the next are what keep the two slots on different
            /// classes.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateLowerAccuracyMove() => new MoveEffects3.LowerAccuracyMove();
            internal global::TorvaNo.Battle.MoveScript CreateLowerAccuracyMoveAlt() => new MoveEffects4.LowerAccuracyMove();
            internal global::TorvaNo.Battle.MoveScript CreateAccuracyDropMove() => new MoveEffects4.AccuracyDropMove();
            internal global::TorvaNo.Battle.MoveScript CreateAttackDefenseDropMove() => new MoveScripts3.AttackDefenseDropMove();
            /// <summary>
            /// GrassImmunityMove (MoveScripts2) and ImmunityCheckMove (MoveScripts3) are separate
            /// classes, and neither is the MoveEffects GrassImmuneSpeedDrop above.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateGrassImmunityMove() => new MoveScripts2.GrassImmunityMove();
            internal global::TorvaNo.Battle.MoveScript CreateImmunityCheckMove() => new MoveScripts3.ImmunityCheckMove();
            /// <summary>
            /// PlainMoveScriptOne and Two are MoveScripts3 classes. The series continues further
            /// down with Three and with Five through Eight, and there is no Four in this listing.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptOne() => new MoveScripts3.PlainMoveScriptOne();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptTwo() => new MoveScripts3.PlainMoveScriptTwo();
            internal global::TorvaNo.Battle.MoveScript CreateIdleMove() => new MoveEffects2.IdleMove();
            internal global::TorvaNo.Battle.MoveScript CreateVolatileStatusMove() => new MoveScripts2.VolatileStatusMove();
            internal global::TorvaNo.Battle.MoveScript CreateMagnetRiseMove() => new MoveScripts3.MagnetRiseMove();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptC() => new MoveEffects2.BareMoveScriptC();
            internal global::TorvaNo.Battle.MoveScript CreatePlainBite() => new MoveScripts3.PlainBite();
            internal global::TorvaNo.Battle.MoveScript CreateVacantMove() => new MoveEffects2.VacantMove();
            /// <summary>
            /// NoEffectMove through EmptyBindMove carry no namespace prefix and use the lookup
            /// described for BreakScreenMove. NoEffectMove is a different name from
            /// MoveEffects.NoEffectScript and MoveEffects3.NoEffectMoveScript.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateNoEffectMove() => new NoEffectMove();
            /// <summary>
            /// Unqualified PlainMove does not reach MoveEffects4.PlainMove, which
            /// CreatePlainMoveAlt builds, because that namespace is neither enclosing nor imported.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainMove() => new PlainMove();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyEffectMove() => new EmptyEffectMove();
            internal global::TorvaNo.Battle.MoveScript CreateUnusedEffectMove() => new UnusedEffectMove();
            /// <summary>
            /// This PlainMoveScript is found by unqualified lookup. MoveEffects.PlainMoveScript,
            /// built by CreatePlainMoveScriptAlt, lies outside the searched namespaces and is a
            /// different class.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScript() => new PlainMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveScript() => new EmptyMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyBindMove() => new EmptyBindMove();
            /// <summary>
            /// Unqualified lookup from MoveScripts does not search MoveScripts2, so this
            /// EmptyMoveTwo is not the class declared at the bottom of this file. That one is built
            /// by CreateEmptyMoveTwoThird, and MoveEffects2.EmptyMoveTwo is built by
            /// CreateEmptyMoveTwoAlt.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveTwo() => new EmptyMoveTwo();
            /// <summary>
            /// An unqualified name resolves against the enclosing and imported namespaces. This may
            /// not be the same type as MoveEffects4.StompMove built by CreateStompMove.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateStompMoveAlt() => new StompMove();
            /// <summary>
            /// PlainDamageMove and EmptyDamageMove are the last unqualified names. Every factory
            /// after them writes its namespace out.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainDamageMove() => new PlainDamageMove();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyDamageMove() => new EmptyDamageMove();
            /// <summary>
            /// EmptyMoveFour and EmptyMoveThree here are MoveEffects classes, not the MoveScripts2
            /// ones of the same names built by CreateEmptyMoveFourAlt and CreateEmptyMoveThreeAlt.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveFour() => new MoveEffects.EmptyMoveFour();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveThree() => new MoveEffects.EmptyMoveThree();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveFive() => new MoveEffects.EmptyMoveFive();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveSix() => new MoveEffects.EmptyMoveSix();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveSeven() => new MoveEffects.EmptyMoveSeven();
            /// <summary>
            /// The MoveEffects PassiveMoveScript series in this listing has no One, Eight or
            /// Eleven. PassiveMoveScript with no number is a MoveScripts2 class, built by
            /// CreatePassiveMoveScript.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptTwo() => new MoveEffects.PassiveMoveScriptTwo();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptThree() => new MoveEffects.PassiveMoveScriptThree();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptFour() => new MoveEffects.PassiveMoveScriptFour();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptFive() => new MoveEffects.PassiveMoveScriptFive();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptSix() => new MoveEffects.PassiveMoveScriptSix();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptSeven() => new MoveEffects.PassiveMoveScriptSeven();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptNine() => new MoveEffects.PassiveMoveScriptNine();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptTen() => new MoveEffects.PassiveMoveScriptTen();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptTwelve() => new MoveEffects.PassiveMoveScriptTwelve();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptThirteen() => new MoveEffects.PassiveMoveScriptThirteen();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScriptFourteen() => new MoveEffects.PassiveMoveScriptFourteen();
            internal global::TorvaNo.Battle.MoveScript CreateMinimizeDoubleDamage() => new MoveEffects.MinimizeDoubleDamage();
            internal global::TorvaNo.Battle.MoveScript CreateBasicDamageScript() => new MoveEffects.BasicDamageScript();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptAlt() => new MoveEffects.PlainMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateSimpleMoveScript() => new MoveEffects.SimpleMoveScript();
            /// <summary>
            /// InertMoveScript, NullMoveScript and UnusedMoveScript from MoveEffects, like
            /// IdleMoveScript and ReservedMoveScript from MoveEffects2 below, each share a name
            /// with a MoveScripts2 class built by a factory ending in Alt. Only the prefix tells
            /// each pair apart.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateInertMoveScript() => new MoveEffects.InertMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateNullMoveScript() => new MoveEffects.NullMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateUnusedMoveScript() => new MoveEffects.UnusedMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateIdleMoveScript() => new MoveEffects2.IdleMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateReservedMoveScript() => new MoveEffects2.ReservedMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateSpareMoveScript() => new MoveEffects2.SpareMoveScript();
            /// <summary>
            /// BareMoveScriptA through G are MoveEffects2 classes. C is built earlier, by
            /// CreateBareMoveScriptC between MagnetRiseMove and PlainBite.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptA() => new MoveEffects2.BareMoveScriptA();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptB() => new MoveEffects2.BareMoveScriptB();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptD() => new MoveEffects2.BareMoveScriptD();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptE() => new MoveEffects2.BareMoveScriptE();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptF() => new MoveEffects2.BareMoveScriptF();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveScriptG() => new MoveEffects2.BareMoveScriptG();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMove() => new MoveEffects2.EmptyMove();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMove() => new MoveEffects2.PassiveMove();
            internal global::TorvaNo.Battle.MoveScript CreateUnusedMove() => new MoveEffects2.UnusedMove();
            /// <summary>
            /// SemiInvulnerableHitMove (MoveEffects2) and SemiInvulnerableStrikeMove (MoveEffects4)
            /// are two classes with no link through this file.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateSemiInvulnerableHitMove() => new MoveEffects2.SemiInvulnerableHitMove();
            internal global::TorvaNo.Battle.MoveScript CreateQuietMove() => new MoveEffects2.QuietMove();
            internal global::TorvaNo.Battle.MoveScript CreateStillMove() => new MoveEffects2.StillMove();
            /// <summary>
            /// MoveEffects2.EmptyMoveTwo is one of three EmptyMoveTwo classes in this listing. The
            /// other two are the unqualified one and the MoveScripts2 one.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveTwoAlt() => new MoveEffects2.EmptyMoveTwo();
            internal global::TorvaNo.Battle.MoveScript CreateNullMove() => new MoveEffects3.NullMove();
            /// <summary>
            /// MoveEffects3.BareMove shares its name with MoveScripts2.BareMove and
            /// MoveEffects4.BareMove, which CreateBareMoveAlt and CreateBareMoveThird build.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateBareMove() => new MoveEffects3.BareMove();
            /// <summary>
            /// The MoveEffects3 PlainMove letter series in this listing has no C, O or Q, and each
            /// remaining letter builds its own class.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveA() => new MoveEffects3.PlainMoveA();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveB() => new MoveEffects3.PlainMoveB();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveD() => new MoveEffects3.PlainMoveD();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveE() => new MoveEffects3.PlainMoveE();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveF() => new MoveEffects3.PlainMoveF();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveG() => new MoveEffects3.PlainMoveG();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveH() => new MoveEffects3.PlainMoveH();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveI() => new MoveEffects3.PlainMoveI();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveJ() => new MoveEffects3.PlainMoveJ();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveK() => new MoveEffects3.PlainMoveK();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveL() => new MoveEffects3.PlainMoveL();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveM() => new MoveEffects3.PlainMoveM();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveN() => new MoveEffects3.PlainMoveN();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveP() => new MoveEffects3.PlainMoveP();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveR() => new MoveEffects3.PlainMoveR();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveS() => new MoveEffects3.PlainMoveS();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveT() => new MoveEffects3.PlainMoveT();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveU() => new MoveEffects3.PlainMoveU();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveV() => new MoveEffects3.PlainMoveV();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveW() => new MoveEffects3.PlainMoveW();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveX() => new MoveEffects3.PlainMoveX();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveY() => new MoveEffects3.PlainMoveY();
            internal global::TorvaNo.Battle.MoveScript CreateNoEffectMoveScript() => new MoveEffects3.NoEffectMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateDefaultMoveScript() => new MoveEffects3.DefaultMoveScript();
            /// <summary>
            /// This factory and the next three build the MoveScripts2 classes declared at the end
            /// of this file. Those classes override nothing, so these four slots run only
            /// MoveScript's base behaviour.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveOne() => new MoveScripts2.EmptyMoveOne();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveThreeAlt() => new MoveScripts2.EmptyMoveThree();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveFourAlt() => new MoveScripts2.EmptyMoveFour();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveTwoThird() => new MoveScripts2.EmptyMoveTwo();
            /// <summary>
            /// From BlankMoveScript on, the MoveScripts2 classes named here are not declared in
            /// this file. Only the prefix ties them to the namespace that also holds
            /// RandomHitCountMove.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateBlankMoveScript() => new MoveScripts2.BlankMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreatePassiveMoveScript() => new MoveScripts2.PassiveMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateNoOpMoveScript() => new MoveScripts2.NoOpMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateInertMoveScriptAlt() => new MoveScripts2.InertMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateBlankMoveScript2() => new MoveScripts2.BlankMoveScript2();
            internal global::TorvaNo.Battle.MoveScript CreateVacantMoveScript() => new MoveScripts2.VacantMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateStubMoveScript() => new MoveScripts2.StubMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateReservedMoveScriptAlt() => new MoveScripts2.ReservedMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateInertMoveScript2() => new MoveScripts2.InertMoveScript2();
            internal global::TorvaNo.Battle.MoveScript CreateDormantMoveScript() => new MoveScripts2.DormantMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateNullMoveScriptAlt() => new MoveScripts2.NullMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateSilentMoveScript() => new MoveScripts2.SilentMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateQuietMoveScript() => new MoveScripts2.QuietMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateIdleMoveScriptAlt() => new MoveScripts2.IdleMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateUnusedMoveScriptAlt() => new MoveScripts2.UnusedMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateEmptyMoveScriptAlt() => new MoveScripts2.EmptyMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateConstantMove() => new MoveScripts2.ConstantMove();
            internal global::TorvaNo.Battle.MoveScript CreateFlatMove() => new MoveScripts2.FlatMove();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveAlt() => new MoveScripts2.BareMove();
            internal global::TorvaNo.Battle.MoveScript CreateMinimalMove() => new MoveScripts2.MinimalMove();
            internal global::TorvaNo.Battle.MoveScript CreateUnadornedMove() => new MoveScripts2.UnadornedMove();
            /// <summary>
            /// The MoveEffects4 series starting here includes QuietMove and IdleMove, which share
            /// names with the MoveEffects2 classes built by CreateQuietMove and CreateIdleMove.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateInertMove() => new MoveEffects4.InertMove();
            internal global::TorvaNo.Battle.MoveScript CreateQuietMoveAlt() => new MoveEffects4.QuietMove();
            internal global::TorvaNo.Battle.MoveScript CreateUnlabeledMove() => new MoveEffects4.UnlabeledMove();
            internal global::TorvaNo.Battle.MoveScript CreateSilentMove() => new MoveEffects4.SilentMove();
            internal global::TorvaNo.Battle.MoveScript CreateDormantMove() => new MoveEffects4.DormantMove();
            internal global::TorvaNo.Battle.MoveScript CreateInactiveMove() => new MoveEffects4.InactiveMove();
            internal global::TorvaNo.Battle.MoveScript CreateIdleMoveAlt() => new MoveEffects4.IdleMove();
            internal global::TorvaNo.Battle.MoveScript CreateSemiInvulnerableStrikeMove() => new MoveEffects4.SemiInvulnerableStrikeMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveAlt() => new MoveEffects4.PlainMove();
            internal global::TorvaNo.Battle.MoveScript CreateStandardMove() => new MoveEffects4.StandardMove();
            internal global::TorvaNo.Battle.MoveScript CreateBasicMove() => new MoveEffects4.BasicMove();
            internal global::TorvaNo.Battle.MoveScript CreateDefaultMove() => new MoveEffects4.DefaultMove();
            internal global::TorvaNo.Battle.MoveScript CreateWaitMove() => new MoveEffects4.WaitMove();
            internal global::TorvaNo.Battle.MoveScript CreateShellMove() => new MoveEffects4.ShellMove();
            internal global::TorvaNo.Battle.MoveScript CreateBareMoveThird() => new MoveEffects4.BareMove();
            internal global::TorvaNo.Battle.MoveScript CreateFillerMove() => new MoveEffects4.FillerMove();
            internal global::TorvaNo.Battle.MoveScript CreateExtraMoveScript() => new MoveEffects4.ExtraMoveScript();
            internal global::TorvaNo.Battle.MoveScript CreateVanillaMove() => new MoveEffects4.VanillaMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptThree() => new MoveScripts3.PlainMoveScriptThree();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptFive() => new MoveScripts3.PlainMoveScriptFive();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptSix() => new MoveScripts3.PlainMoveScriptSix();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptSeven() => new MoveScripts3.PlainMoveScriptSeven();
            internal global::TorvaNo.Battle.MoveScript CreatePlainMoveScriptEight() => new MoveScripts3.PlainMoveScriptEight();
            /// <summary>
            /// SkyAttackMove is the only name in this MoveScripts3 run that does not begin with
            /// Plain. The Plain moves after it are separate classes, each with its own factory.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateSkyAttackMove() => new MoveScripts3.SkyAttackMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainTackleMove() => new MoveScripts3.PlainTackleMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainSplashMove() => new MoveScripts3.PlainSplashMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainGrowlMove() => new MoveScripts3.PlainGrowlMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainPeckMove() => new MoveScripts3.PlainPeckMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainPoundMove() => new MoveScripts3.PlainPoundMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainSlashMove() => new MoveScripts3.PlainSlashMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainLeerMove() => new MoveScripts3.PlainLeerMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainStompMove() => new MoveScripts3.PlainStompMove();
            internal global::TorvaNo.Battle.MoveScript CreatePlainSniffMove() => new MoveScripts3.PlainSniffMove();
            /// <summary>
            /// Unlike the rest of the table, this takes its type from ItemEffects2.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreatePlainChargeMove() => new ItemEffects2.PlainChargeMove();
            /// <summary>
            /// The last factory, like all the others in this class, returns a new object per call,
            /// so no MoveScript instance is shared between two calls to the same factory.
            /// </summary>
            internal global::TorvaNo.Battle.MoveScript CreateBlankMove() => new MoveEffects4.BlankMove();
        }
    }
}

namespace MoveScripts2
{
    /// <summary>
    /// This type overrides nothing, so every hook uses the MoveScript base behaviour.
    /// </summary>
    public class EmptyMoveOne : MoveScript
    {
    }

    /// <summary>
    /// Built by CreateEmptyMoveTwoThird. Despite the shared name, this is neither
    /// MoveEffects2.EmptyMoveTwo nor the unqualified EmptyMoveTwo used by CreateEmptyMoveTwo.
    /// </summary>
    public class EmptyMoveTwo : MoveScript
    {
    }

    /// <summary>
    /// Built by CreateEmptyMoveThreeAlt. CreateEmptyMoveThree builds MoveEffects.EmptyMoveThree,
    /// which is a different class.
    /// </summary>
    public class EmptyMoveThree : MoveScript
    {
    }

    /// <summary>
    /// Built by CreateEmptyMoveFourAlt. CreateEmptyMoveFour builds MoveEffects.EmptyMoveFour
    /// instead.
    /// </summary>
    public class EmptyMoveFour : MoveScript
    {
    }

    /// <summary>
    /// This move gives the attacker a volatile status when it hits, then queues a battle message.
    /// </summary>
    public class VolatileStatusMove : MoveScript
    {
        /// <summary>
        /// Nothing here checks whether the attacker already has the volatile, so a repeat call
        /// passes the same key to AddVolatile again and queues a second message, and the outcome
        /// then depends on AddVolatile. Both the key and the message text come from calls on
        /// Localization.StringDecryptor, so neither text appears in this file. IsPlayer is true
        /// only when the attacker's SideIndex is 0; side 1, for example, gives false.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            // The volatile is added to the attacker, not the defender.
            context.Attacker.AddVolatile(Localization.StringDecryptor.gfb());
            // The message is added after the volatile. Anything reading context.Events in order
            // sees it as part of this hit.
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                Message = Localization.StringDecryptor.gfc()
            });
        }
    }

    /// <summary>
    /// This move only overrides the hit count. All other behaviour comes from MoveScript.
    /// </summary>
    public class RandomHitCountMove : MoveScript
    {
        /// <summary>
        /// The result is always between 2 and 5 inclusive. The attack never lands fewer than two
        /// hits.
        /// </summary>
        public override int GetHitCount(MoveContext context)
        {
            // The roll is split into bands. Rolls 0 and 1 give 2 hits, and rolls 2 and 3 give 3
            // hits. A roll of 4 gives 4 hits, and any higher value gives 5. For example, a roll of
            // 3 gives 3 hits. The chance of each count depends on whether RandomInt includes its
            // upper bound.
            int roll = BattleUtils.RandomInt(0, 5);
            // The checks must stay in ascending order, because each test relies on the earlier
            // ones having failed. Moving roll < 4 above roll < 2 would turn rolls 0 and 1 into 3
            // hits.
            if (roll < 2) return 2;
            // This test is reached only after roll < 2 has failed, so it needs no lower bound of
            // its own.
            if (roll < 4) return 3;
            // With an exclusive upper bound, 4 is the highest value RandomInt(0, 5) can give, and
            // the return of 5 below is reached only when the bound is inclusive.
            if (roll < 5) return 4;
            // Any roll of 5 or more falls through to here. The hit count is capped at 5 however
            // large the roll is.
            return 5;
        }
    }
}
