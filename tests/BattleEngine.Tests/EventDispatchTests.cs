using System.Collections.Generic;
using System.Linq;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Field;
using BattleEngine.MainSystem;
using BattleEngine.Section;
using BattleEngine.ServerCommand;
using Xunit;
using static BattleEngine.Tests.BattleFlowTests;

namespace BattleEngine.Tests;

/// <summary>Event dispatch: call order, factors that change during an event, event variables, a handler failing a move.</summary>
[Collection(nameof(BattleFlowTests))]
public class EventDispatchTests
{
    private sealed class Context : IEventSystemContext
    {
        public readonly EventFactorContainer Container = new();
        public EventFactorContainer GetEventFactorContainer() => Container;
        public bool CheckHandlerSkip(EventFactor factor, EventID eventId) => false;
    }

    private static EventHandlerTable[] Table(EventID id, EventHandler handler) => new[] { new EventHandlerTable(id, handler) };

    private static EventFactor Add(EventSystem sys, EventFactorType type, ushort subId, EventPriority pri, uint subPri, uint depend, EventHandlerTable[] table)
        => sys.AddFactor(type, subId, pri, subPri, depend, table, (byte)table.Length)!;

    [Fact]
    public void HandlersRunByPriorityThenSpeedAndSkipSleepingFactors()
    {
        var sys = new EventSystem(new Context());
        var calls = new List<string>();
        EventHandler Log(string name) => (args, id) => calls.Add(name);

        Add(sys, EventFactorType.Item, 1, EventPriority.Item, 50, 1, Table(EventID.TurnStart, Log("item")));
        Add(sys, EventFactorType.Tokusei, 2, EventPriority.Tokusei, 30, 1, Table(EventID.TurnStart, Log("slowAbility")));
        Add(sys, EventFactorType.Tokusei, 3, EventPriority.Tokusei, 90, 2, Table(EventID.TurnStart, Log("fastAbility")));
        Add(sys, EventFactorType.Waza, 4, EventPriority.Waza, 0, 1, Table(EventID.TurnStart, Log("move")));
        Add(sys, EventFactorType.Field, 5, EventPriority.Field, 0, 0, Table(EventID.TurnEnd, Log("otherEvent")));

        sys.CallHandlers(EventID.TurnStart, new EventHandlerArgs());
        Assert.Equal(new[] { "move", "fastAbility", "slowAbility", "item" }, calls);

        calls.Clear();
        sys.SleepFactors(1, EventFactorType.Tokusei);
        sys.CallHandlers(EventID.TurnStart, new EventHandlerArgs());
        Assert.Equal(new[] { "move", "fastAbility", "item" }, calls);

        calls.Clear();
        sys.WakeAllFactors();
        sys.CallHandlers(EventID.TurnStart, new EventHandlerArgs());
        Assert.Equal(4, calls.Count);
    }

    [Fact]
    public void FactorsRemovedOrAddedDuringAnEventAndSkipChecks()
    {
        var sys = new EventSystem(new Context());
        var calls = new List<string>();
        EventFactor? later = null;
        Add(sys, EventFactorType.Waza, 1, EventPriority.Waza, 0, 1, Table(EventID.TurnStart, (args, id) =>
        {
            calls.Add("first");
            args.EventSystem.RemoveFactor(later!);
            Add(args.EventSystem, EventFactorType.Item, 9, EventPriority.Item, 0, 1, Table(EventID.TurnStart, (a, i) => calls.Add("added")));
        }));
        later = Add(sys, EventFactorType.Tokusei, 2, EventPriority.Tokusei, 0, 1, Table(EventID.TurnStart, (args, id) => calls.Add("removed")));

        sys.CallHandlers(EventID.TurnStart, new EventHandlerArgs());
        Assert.Equal(new[] { "first" }, calls);          // neither the removed nor the new factor runs in this event
        Assert.Null(sys.GetFactorContainer().SeekFactor(EventFactorType.Tokusei, 1));

        // A factor converted for isolation leaves its owner's lookups but keeps running until removed.
        var item = sys.GetFactorContainer().SeekFactor(EventFactorType.Item, 1)!;
        item.ConvertForIsolate();
        Assert.Null(sys.GetFactorContainer().SeekFactor(EventFactorType.Item, 1));
        calls.Clear();
        sys.CallHandlers(EventID.TurnStart, new EventHandlerArgs());
        Assert.Equal(new[] { "first", "added" }, calls);
        sys.RemoveIsolateFactors();
        Assert.Null(sys.GetFactorContainer().SeekFactor(EventFactorType.Isolate));

        // Brick Break's skip check silences the screen's side factor (sub ID 0) only while attached.
        calls.Clear();
        var breaker = Add(sys, EventFactorType.Waza, 2, EventPriority.Waza, 0, 3, Table(EventID.TurnEnd, (a, i) => calls.Add("breaker")));
        Add(sys, EventFactorType.Side, 0, EventPriority.Side, 0, 1, Table(EventID.TurnEnd, (a, i) => calls.Add("screen")));
        breaker.AttachSkipCheckHandler(SkipCheckHandlerID.Kawarawari);
        sys.CallHandlers(EventID.TurnEnd, new EventHandlerArgs());
        breaker.DetachSkipCheckHandler();
        sys.CallHandlers(EventID.TurnEnd, new EventHandlerArgs());
        Assert.Equal(new[] { "breaker", "breaker", "screen" }, calls);
    }

    [Fact]
    public void EventVarRewriteFollowsEachVariablesPolicy()
    {
        var sys = new EventSystem(new Context());
        var results = new List<bool>();
        Add(sys, EventFactorType.Tokusei, 1, EventPriority.Tokusei, 0, 1, Table(EventID.WazaPower, (args, id) =>
        {
            results.Add(HandlerCommon.RewriteEventVar(args, EventVarLabel.PokeIdAtk, 9));       // constant
            results.Add(HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, 2));       // once: first wins
            results.Add(HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, 3));
            results.Add(HandlerCommon.RewriteEventVar(args, EventVarLabel.Damage, 1));          // not pushed
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
            results.Add(HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPowerRatio, 1));  // a ratio only multiplies
        }));

        sys.PushVars();
        sys.SetConstValue(EventVarLabel.PokeIdAtk, 4);
        sys.SetRewriteOnceValue(EventVarLabel.FailCause, 0);
        sys.SetMulValue(EventVarLabel.WazaPowerRatio, Fx32.One.Raw, Fx32.FromDouble(0.5), Fx32.FromDouble(4.0));
        sys.PushVars();                                   // a nested event sees only its own frame
        sys.SetValue(EventVarLabel.FailCause, 7);
        Assert.Equal(0, sys.GetValue(EventVarLabel.PokeIdAtk));
        sys.PopVars();
        sys.CallHandlers(EventID.WazaPower, new EventHandlerArgs());

        Assert.Equal(new[] { false, true, false, false, false }, results);
        Assert.Equal(4, sys.GetValue(EventVarLabel.PokeIdAtk));
        Assert.Equal(2, sys.GetValue(EventVarLabel.FailCause));
        Assert.Equal(Fx32.FromDouble(4.0).Raw, sys.GetValue(EventVarLabel.WazaPowerRatio));   // 8x clamped to the 4x cap
        sys.PopVars();
        Assert.True(sys.EventVarCheckStackCleared());
    }

    [Fact]
    public void AHandlerFailsTheMoveThroughTheLauncher()
    {
        var context = new Context();
        var launcher = new EventLauncher(null!, null!, context, null!, null!);
        var attacker = new PokeParam(null);
        var wazaParam = new WazaParam { WazaId = WazaNo.Mamoru };
        Assert.Equal(MoveFailCause.None, launcher.Event_CheckWazaExecute(attacker, WazaNo.Mamoru, EventID.WazaExecuteCheck3rd, wazaParam, null));

        EventHandler failWith(MoveFailCause cause) => (args, pokeID) =>
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)cause);
        };
        Add(launcher.Sys, EventFactorType.Waza, (ushort)WazaNo.Mamoru, EventPriority.Waza, 0, attacker.GetID(), Table(EventID.WazaExecuteCheck3rd, failWith(MoveFailCause.Gravity)));
        Add(launcher.Sys, EventFactorType.Tokusei, 1, EventPriority.Tokusei, 0, attacker.GetID(), Table(EventID.WazaExecuteCheck3rd, failWith(MoveFailCause.Taunt)));
        Add(launcher.Sys, EventFactorType.Item, 1, EventPriority.Item, 0, 99, Table(EventID.WazaExecuteCheck3rd, failWith(MoveFailCause.Disable)));

        // The first handler to fail the move names the cause; other units' handlers ignore it.
        Assert.Equal(MoveFailCause.Gravity, launcher.Event_CheckWazaExecute(attacker, WazaNo.Mamoru, EventID.WazaExecuteCheck3rd, wazaParam, null));
        Assert.Equal(MoveFailCause.None, launcher.Event_CheckWazaExecute(attacker, WazaNo.Mamoru, EventID.WazaExecuteCheck1st, wazaParam, null));
        Assert.True(launcher.Sys.EventVarCheckStackCleared());

        // Metronome calls only a move whose data permits it (ExecFailSet otherwise): the shipped
        // data permits none, so its call fails instead of running whatever number was drawn.
        var b = NewBattle(BattleCompetitor.Trainer, 5, new[] { Mon(DevNo.Pikachu, 30, WazaNo.Hataku) }, new[] { Mon(Zenigame, 30, Growl) });
        b.Start();
        var callLauncher = new EventLauncher(b.Ctx.MainModule, b.Ctx.BattleEnv, new Context(), b.Ctx.WazaData, null!);
        callLauncher.SetSectionObjects(b.Ctx.Driver.GetSectionContainer(), null!, null!, null);
        EventHandlerWaza.Add(callLauncher.Sys, b.Front(0), WazaNo.Yubiwohuru, 0);
        Assert.False(callLauncher.Event_GetReqWazaParam(b.Front(0), WazaNo.Yubiwohuru, PokePosition.Pos2nd0, out _));
    }
    [Fact]
    public void AbilitiesAndMovesAnswerThroughTheLabelsTheirHandlersWrite()
    {
        // One turn (seed 5 unless named): the player's Pikachu uses its move, the enemy (Zenigame unless named) uses Growl.
        Battle Turn(WazaNo move, TokuseiNo playerAbility, TokuseiNo enemyAbility, DevNo foe = Zenigame, ulong seed = 5)
        {
            var player = Mon(DevNo.Pikachu, 10, move);
            var enemy = Mon(foe, 30, Growl);
            player.Ability = playerAbility;
            enemy.Ability = enemyAbility;
            var b = NewBattle(BattleCompetitor.Trainer, seed, new[] { player }, new[] { enemy });
            b.Start();
            b.Turn(Use(move, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
            return b;
        }
        int CriticalEffects(Battle b) => b.Records(ServerCommandType.ActEffectByPos).Count(r => r.Args[0] == (int)PokePosition.Pos2nd0);

        // Thunder Shock's added paralysis happens on this seed, except through Shield Dust (CONTINUE_FLAG).
        Assert.Equal(PokeSick.Paralysis, Turn(ThunderShock, 0, 0).Front(1).GetPokeSick());
        Assert.Equal(PokeSick.None, Turn(ThunderShock, 0, TokuseiNo.Rinpun).Front(1).GetPokeSick());
        // Thunder Wave turns the type check on (AffinityCheckFlag): it paralyses Zenigame, not a ground type.
        Assert.Equal(PokeSick.Paralysis, Turn(WazaNo.Denziha, 0, 0, Zenigame, 3).Front(1).GetPokeSick());
        var ground = Turn(WazaNo.Denziha, 0, 0, DevNo.Karakara, 3);
        Assert.Equal(PokeSick.None, ground.Front(1).GetPokeSick());
        Assert.Contains(ground.Records(ServerCommandType.MsgSet), r => r.Args[1] == BattleMessageId.NoEffect);
        // Pound lands a critical hit, except on Shell Armor (CONTINUE_FLAG).
        Assert.Equal(1, CriticalEffects(Turn(WazaNo.Hataku, 0, 0)));
        Assert.Equal(0, CriticalEffects(Turn(WazaNo.Hataku, 0, TokuseiNo.Kabutoaamaa)));
        // Magic Mirror bounces Growl back and opens its ability window (it reacts once it may write TargetId).
        var mirror = Turn(Growl, 0, TokuseiNo.Mazikkumiraa);
        Assert.Contains(mirror.Records(ServerCommandType.TokWinIn), r => r.Args[0] == (int)mirror.Front(1).GetID());
        // Clear Body (Temp0 in the last rank check) keeps Growl from lowering attack.
        Assert.Equal(5, Turn(WazaNo.Hataku, 0, 0).Front(0).GetValue(ValueID.AttackRank));
        Assert.Equal(6, Turn(WazaNo.Hataku, TokuseiNo.Kuriabodhi, 0).Front(0).GetValue(ValueID.AttackRank));

        // Earthquake from a level 40 Karakara knocks out a level 5 Pikachu, except through Sturdy
        // (CalcKoraeruFlg) or a Focus Sash (EndureFlag); Levitate (Flying) and an Air Balloon
        // (IgnoreFlag) keep it off the ground.
        int HpAfterEarthquake(TokuseiNo ability, ItemNo item)
        {
            var foe = Mon(DevNo.Pikachu, 5, WazaNo.Hataku);
            foe.Ability = ability;
            foe.HeldItem = (ushort)item;
            var q = NewBattle(BattleCompetitor.Trainer, 5, new[] { Mon(DevNo.Karakara, 40, WazaNo.Zisin) }, new[] { foe, Mon(DevNo.Pikachu, 5, WazaNo.Hataku) });
            q.Start();
            var target = q.Front(1);
            q.Turn(Use(WazaNo.Zisin, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            return target.GetHP() == target.GetMaxHP() ? -1 : target.GetHP();
        }
        Assert.Equal(0, HpAfterEarthquake(0, 0));
        Assert.Equal(1, HpAfterEarthquake(TokuseiNo.Ganzyou, 0));
        Assert.Equal(1, HpAfterEarthquake(0, ItemNo.KIAINOTASUKI));
        Assert.Equal(-1, HpAfterEarthquake(TokuseiNo.Huyuu, 0));
        Assert.Equal(-1, HpAfterEarthquake(0, ItemNo.HUUSEN));
        // Emergency Exit finds its holder in the target list (TargetPokeId_00): Earthquake drops it
        // below half and the turn stops for its switch.
        var exit = Mon(Zenigame, 30, Growl);
        exit.Ability = TokuseiNo.Kikikaihi;
        var e = NewBattle(BattleCompetitor.Trainer, 5, new[] { Mon(DevNo.Karakara, 40, WazaNo.Zisin) }, new[] { exit, Mon(DevNo.Pikachu, 12, WazaNo.Hataku) });
        e.Start();
        Assert.Equal(InterruptCode.PokeChange, e.Turn(Use(WazaNo.Zisin, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0)).InterruptCode);

        // Protect (an uncategorised move) shields its user from Pound that turn.
        var b = NewBattle(BattleCompetitor.Trainer, 3, new[] { Mon(DevNo.Pikachu, 30, WazaNo.Mamoru) }, new[] { Mon(DevNo.Karakara, 30, WazaNo.Hataku) });
        b.Start();
        ushort hp = b.Front(0).GetHP();
        b.Turn(Use(WazaNo.Mamoru, PokePosition.Pos1st0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
        Assert.Equal(hp, b.Front(0).GetHP());
        Assert.Empty(b.Records(ServerCommandType.ActWazaDmg));

        // Trick Room (its handler reports success through TurncheckFlag) plays its effect, and from
        // the next turn the slower Karakara moves first (IsLargeAgility).
        b = NewBattle(BattleCompetitor.Trainer, 3, new[] { Mon(DevNo.Pikachu, 30, WazaNo.Torikkuruumu, WazaNo.Hataku) }, new[] { Mon(DevNo.Karakara, 30, WazaNo.Hataku) });
        b.Start();
        b.Turn(Use(WazaNo.Torikkuruumu, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
        Assert.Single(b.Records(ServerCommandType.ActWazaEffect));
        b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
        Assert.Equal((int)b.Front(0).GetID(), b.Records(ServerCommandType.ActWazaDmg)[0].Args[0]);
    }

    [Fact]
    public void HandlersAnsweringUnderTheirOwnLabelsAreHeard()
    {
        // A move handler that sets SkipRemainHandler stops the handlers after it in that event.
        var launcher = new EventLauncher(null!, null!, new Context(), null!, null!);
        var user = new PokeParam(null);
        var calls = new List<string>();
        Add(launcher.Sys, EventFactorType.Waza, 1, EventPriority.Waza, 0, user.GetID(), Table(EventID.FieldEffectCall, (args, id) =>
            { calls.Add("move"); HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true); }));
        Add(launcher.Sys, EventFactorType.Tokusei, 1, EventPriority.Tokusei, 0, user.GetID(), Table(EventID.FieldEffectCall, (args, id) => calls.Add("ability")));
        Assert.True(launcher.Event_FieldEffectCall(user, WazaNo.Hataku));
        Assert.Equal(new[] { "move" }, calls);

        // Propeller Tail refuses lure (RetFlg), Corrosive Gas drops the substitute failure message
        // (WazaExecuteValid), a pledge names the combined type (EnableTypeAff), Present heals (VigorBerryDisplay).
        EventHandler write(EventVarLabel label, int value) => (args, id) => Assert.True(HandlerCommon.RewriteEventVar(args, label, value));
        Add(launcher.Sys, EventFactorType.Tokusei, 2, EventPriority.Tokusei, 0, user.GetID(), new[]
        {
            new EventHandlerTable(EventID.CheckTemptTargetEnable, write(EventVarLabel.RetFlg, 0)),
            new EventHandlerTable(EventID.CheckWazaFailedMsgEnableAfterMigawariTargetRemoved, write(EventVarLabel.WazaExecuteValid, 0)),
            new EventHandlerTable(EventID.CombiwazaCheck, write(EventVarLabel.EnableTypeAff, (int)PokeType.Water)),
            new EventHandlerTable(EventID.DmgToRecoverCheck, write(EventVarLabel.VigorBerryDisplay, 1)),
        });
        Assert.False(launcher.Event_CheckWazaTargetTemptEnable(user, true));
        Assert.False(launcher.Event_CheckMigawariWazaFailedDisplay(user));
        var pledge = new WazaParam { WazaId = WazaNo.Hataku, WazaType = PokeType.Fire };
        launcher.Event_CheckCombiWazaExe(user, ref pledge);
        Assert.Equal(PokeType.Water, pledge.WazaType);
        Assert.True(launcher.Event_CheckDmgToRecover(user, user, pledge));
        Assert.True(launcher.Sys.EventVarCheckStackCleared());

        // A Kee Berry answers its use through DamageDeadEnd: after a physical hit it is used (shown).
        var holder = Mon(Zenigame, 30, Growl);
        holder.HeldItem = (ushort)ItemNo.AKKINOMI;
        var b = NewBattle(BattleCompetitor.Trainer, 5, new[] { Mon(DevNo.Pikachu, 30, WazaNo.Hataku) }, new[] { holder });
        b.Start();
        b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
        Assert.Equal(7, b.Front(1).GetValue(ValueID.DefenceRank));
        Assert.Single(b.Records(ServerCommandType.ActUseItem));

        // Skill Link (WazaMultiHitMaxFixed) makes a 2-5 hit move hit five times.
        int Hits(TokuseiNo ability)
        {
            var user = Mon(DevNo.Pikachu, 30, (WazaNo)3);
            user.Ability = ability;
            var q = NewBattle(BattleCompetitor.Trainer, 5, new[] { user }, new[] { Mon(Zenigame, 50, Growl) });
            q.Start();
            q.Turn(Use((WazaNo)3, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
            return q.Records(ServerCommandType.ActWazaDmg).Length;
        }
        Assert.NotEqual(5, Hits(0));
        Assert.Equal(5, Hits(TokuseiNo.Sukirurinku));

        // Curse aims at its user unless the user is a ghost (TargetType in the move parameters);
        // Curse's own data is not shipped, so the parameters are those of Pound with Curse's handlers.
        var c = NewBattle(BattleCompetitor.Trainer, 5, new[] { Mon(DevNo.Pikachu, 30, WazaNo.Hataku) }, new[] { Mon(Zenigame, 30, Growl) });
        c.Start();
        var curseLauncher = new EventLauncher(c.Ctx.MainModule, c.Ctx.BattleEnv, new Context(), c.Ctx.WazaData, null!);
        EventHandlerWaza.Add(curseLauncher.Sys, c.Front(0), WazaNo.Noroi, 0);
        var curse = new WazaParam();
        curseLauncher.Event_GetWazaParam(WazaNo.Hataku, WazaNo.Hataku, 0, c.Front(0), ref curse);
        Assert.Equal((WazaNo.Hataku, WazaTarget.Self), (curse.WazaId, curse.TargetType));

        // Sacred Sword ignores the target's defence rank (DefRankMinus): a raised defence takes
        // nothing off its damage (the parameters of Pound again, without the random roll).
        var swordLauncher = new EventLauncher(c.Ctx.MainModule, c.Ctx.BattleEnv, new Context(), c.Ctx.WazaData, new BattleSectionUtilAdapter(c.Ctx.MainModule, c.Ctx.BattleEnv));
        EventHandlerWaza.Add(swordLauncher.Sys, c.Front(0), WazaNo.Seinaruturugi, 0);
        var sword = new WazaParam { WazaId = WazaNo.Hataku, WazaPower = 40, WazaType = PokeType.Normal, DamageType = WazaDamageType.Physic };
        ushort SwordDamage()
        {
            swordLauncher.Event_CalcDamage(c.Front(0), c.Front(1), sword, BattleTypeAffinity.Times1, Fx32.One, false, true, false, BattleWeather.None, out var damage);
            return damage;
        }
        ushort neutralRank = SwordDamage();
        c.Front(1).RankUp(ValueID.DefenceRank, 2);
        Assert.Equal(neutralRank, SwordDamage());
    }

    [Fact]
    public void FieldSideAndAbilityEffectsAnswerTheirReaders()
    {
        // One turn (seed 3 unless named): the player's Pikachu uses its move after the setup, the enemy uses Growl.
        Battle Turn(WazaNo move, System.Action<ServerCommandExecutor, uint> setup, DevNo foe = Zenigame, TokuseiNo ability = 0, ulong seed = 3)
        {
            var player = Mon(DevNo.Pikachu, 30, move);
            player.Ability = ability;
            var b = NewBattle(BattleCompetitor.Trainer, seed, new[] { player }, new[] { Mon(foe, 30, Growl) });
            b.Start();
            setup(b.Ctx.Driver.GetServerCommandExecutor(), b.Front(0).GetID());
            b.Turn(Use(move, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
            return b;
        }

        // Misty Terrain keeps Thunder Wave off a grounded target (FailFlag).
        Assert.Equal(PokeSick.None, Turn(WazaNo.Denziha, (x, id) => x.AddFieldHandler(FieldEffectType.Ground, (byte)BattleGround.Misty)).Front(1).GetPokeSick());
        // Plasma Shower makes Pound electric (WazaType), so it does nothing to a ground type.
        Assert.Empty(Turn(WazaNo.Hataku, (x, id) => x.AddFieldHandler(FieldEffectType.PlasmaShower, 0), DevNo.Karakara).Records(ServerCommandType.ActWazaDmg));
        // A rainbow on the user's side doubles Headbutt's flinch chance (SHRINK_DOUBLE_FLAG): on seed 1 Zenigame flinches and cannot Growl.
        Assert.Equal(6, Turn((WazaNo)29, (x, id) => x.AddSideHandler(BattleSide.Side1st, BtlSideEffect.Rainbow, SickCont.MakeTurn(id, 4)), seed: 1).Front(0).GetValue(ValueID.AttackRank));
        // Reflect and Aurora Veil on the foe's side halve Pound once, as Reflect alone does (WallEffectFlagPhysic).
        int HpAfterPound(params BtlSideEffect[] walls) => Turn(WazaNo.Hataku, (x, id) => { foreach (var wall in walls) x.AddSideHandler(BattleSide.Side2nd, wall, SickCont.MakeTurn(id, 5)); }).Front(1).GetHP();
        Assert.Equal(HpAfterPound(BtlSideEffect.Reflector), HpAfterPound(BtlSideEffect.Reflector, BtlSideEffect.AuroraVeil));
        // Sand Veil (Flag, read as the weather reaction Temp0) keeps the sandstorm off Pikachu.
        int SandstormDamage(TokuseiNo ability) { var b = Turn(Growl, (x, id) => x.StartWeather(BattleWeather.Sandstorm, 5, 0, id), ability: ability); return b.Front(0).GetMaxHP() - b.Front(0).GetHP(); }
        Assert.NotEqual(0, SandstormDamage(0));
        Assert.Equal(0, SandstormDamage(TokuseiNo.Sunagakure));
        // Healer cures only allies: on seed 5 the paralysed foe stays paralysed.
        Assert.Equal(PokeSick.Paralysis, Turn(WazaNo.Denziha, (x, id) => { }, ability: TokuseiNo.Iyasinokokoro, seed: 5).Front(1).GetPokeSick());
        // Shield Dust raises its guard in the step before the hit (DamageprocEndHitPrev), where the
        // added effects run on the hit (Spirit Shackle, Eerie Spell ...) read it (RinpunguardFlg).
        var q = Turn(WazaNo.Hataku, (x, id) => { });
        var launcher = new EventLauncher(null!, null!, new Context(), null!, null!);
        EventHandlerTokusei.Add(launcher.Sys, q.Front(1), TokuseiNo.Rinpun);
        int guard = -1;
        Add(launcher.Sys, EventFactorType.Waza, (ushort)WazaNo.Hataku, EventPriority.Waza, 0, q.Front(0).GetID(),
            Table(EventID.DamageprocEndHitReal, (args, id) => guard = HandlerCommon.GetEventVar(args, EventVarLabel.RinpunguardFlg)));
        var targets = new PokeSet();
        targets.Add(q.Front(1));
        launcher.Event_DamageProcEndSub(q.Front(0), targets, new BattleEngine.Action.ActionDesc(), new WazaParam { WazaId = WazaNo.Hataku }, false, true, EventID.DamageprocEndHitReal);
        Assert.Equal(1, guard);
        // Neutralizing Gas ends when its holder's ability is replaced (ChangeTokuseiBeforeForce):
        // the foe's Shield Dust, off under the gas, is on again.
        var shielded = Mon(DevNo.Pikachu, 30, WazaNo.Hataku);
        shielded.Ability = TokuseiNo.Rinpun;
        var holder = Mon(Zenigame, 30, Growl);
        holder.Ability = TokuseiNo.Kagakuhenkagasu;
        var gas = NewBattle(BattleCompetitor.Trainer, 3, new[] { shielded }, new[] { holder });
        gas.Start();
        var change = new FromEventChangeTokuseiDescription { TargetPokeID = gas.Front(1).GetID(), TokuseiID = TokuseiNo.Rinpun };
        Assert.True(gas.Front(0).IsTokuseiDisabledByKagakuHenkaGas());
        Assert.True(gas.Ctx.Driver.GetSectionContainer().ExecuteFromEventChangeTokusei(change).IsChanged);
        Assert.False(gas.Front(0).IsTokuseiDisabledByKagakuHenkaGas());
    }
}
