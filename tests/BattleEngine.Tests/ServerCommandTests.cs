/*
 * Tests that a battle driven through a ServerCommandPutter and a second battle replaying its
 * ServerCommandQueue end in the same state. Each ServerCommandPutter applies every command to the
 * server battle through its executor and also records it in a fresh queue. Replay copies that
 * queue into the client's driver queue and runs the client's command processor over it. Both
 * battles come from CreateBattle, so they start from identical parties, and any difference after
 * the replay shows up in the shared assertions. Other tests read the recorded message arguments
 * and the order of reserved slots directly from the queue, and two tests use BattleFlowTests
 * helpers for full turns.
 */
using System.IO;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Data.Loaders;
using BattleEngine.Field;
using BattleEngine.MainSystem;
using BattleEngine.Section;
using BattleEngine.ServerCommand;
using Xunit;

namespace BattleEngine.Tests;

/// <summary>
/// The server applies each command as it puts it; a client that starts from the same battle and
/// replays the queue through BattleSetup's ServerCommandProcessor must end in the same state.
/// </summary>
public class ServerCommandTests
{
    /// <summary>
    /// Reads units from the poke container by client (0 is the player, 1 the enemy) and party
    /// index; index 0 follows whichever member a MemberIn swap has put first.
    /// </summary>
    private sealed class Battle
    {
        public BattleSetup.BattleContext Ctx = null!;
        public BattleUnit Player => Ctx.BattleEnv.GetPokeCon().GetClientUnitData(0, 0);
        public BattleUnit Enemy => Ctx.BattleEnv.GetPokeCon().GetClientUnitData(1, 0);
        public BattleUnit PlayerBench => Ctx.BattleEnv.GetPokeCon().GetClientUnitData(0, 1);
    }

    /// <summary>
    /// Base HP comes from hp and the other five base stats are 80; CalcStats runs before CurrentHp
    /// is set so the unit starts at its computed maximum HP.
    /// </summary>
    private static DaldedorSource MakeMon(ushort hp, PokeType type)
    {
        var mon = new DaldedorSource { Level = 50, Type1 = type, Type2 = type, Name = "mon", NickName = "mon" };
        mon.BaseStats[0] = (byte)hp;
        for (int i = 1; i < 6; i++) mon.BaseStats[i] = 80;
        mon.Moves[0] = WazaNo.Hataku;
        mon.PP[0] = mon.MaxPP[0] = 35;
        mon.CalcStats();
        mon.CurrentHp = mon.MaxHp;
        return mon;
    }

    /// <summary>
    /// Each client gets a Normal member first and a Water member second, so a Water type on Player
    /// after a swap proves the bench member came in; data is loaded from the "data" folder under
    /// the test's base directory.
    /// </summary>
    private static Battle CreateBattle()
    {
        var ctx = BattleSetup.CreateBattle(new MainSystem.SetupParam(),
            new DataRegistry(Path.Combine(System.AppContext.BaseDirectory, "data")));
        for (byte client = 0; client < 2; client++)
        {
            var party = new UnitParty();
            party.Add(MakeMon(100, PokeType.Normal));
            party.Add(MakeMon(60, PokeType.Water));
            var desc = PartyDesc.CreateDefault();
            ctx.BattleEnv.GetPokeCon().SetParty(client, party, in desc);
        }
        return new Battle { Ctx = ctx };
    }

    /// <summary>
    /// The queue is returned alongside the putter so a test can replay it on a client or read its
    /// records directly.
    /// </summary>
    private static (ServerCommandPutter putter, ServerCommandQueue queue) ServerPutter(Battle server)
    {
        var queue = new ServerCommandQueue();
        return (new ServerCommandPutter(queue, server.Ctx.Driver.GetServerCommandExecutor(), server.Ctx.BattleEnv), queue);
    }

    private static void Replay(ServerCommandQueue queue, Battle client)
    {
        client.Ctx.Driver.GetServerCommandQueue().CopyFrom(queue);
        client.Ctx.CommandProcessor.ProcessAllCommands();
    }

    [Fact]
    public void OpCommands_ReplayedOnClient_LeaveTheServerState()
    {
        Battle server = CreateBattle(), client = CreateBattle();
        var (putter, queue) = ServerPutter(server);

        putter.MemberIn(0, 0, 1, 1);   // the bench member comes in
        putter.MemberIn(1, 0, 0, 1);
        // Player and enemy are read after both swaps, so they refer to the two Water members now
        // in front.
        BattleUnit player = server.Player, enemy = server.Enemy;
        // HP falls by 10 here and by 7 on the next line, which the checks below read as max - 10
        // and max - 7.
        putter.DecreaseHP(enemy, 10, true, DamageCause.Move, player.GetID());
        putter.SimpleHp(player, -7, DamageCause.Other, 0, true);
        // Ranks start at 6, so +2 to attack gives 8 and -1 to speed gives 5.
        putter.RankEffect(player.GetID(), player, WazaRankEffect.Attack, 2, 0, false, RankEffectViewType.Enable);
        putter.RankEffect(player.GetID(), enemy, WazaRankEffect.Speed, -1, 0, false, RankEffectViewType.Enable);
        putter.AddSick(enemy, WazaSick.Paralysis, SickCont.MakePermanent(player.GetID()));
        putter.SetContFlag(player, ContFlag.KiaiDame);
        // PP 35 - 1 = 34; the item set to 5 is read back as 5.
        putter.DecrementPP(player, 0, 1);
        putter.SetItem(player, 5);
        Assert.True(putter.SideEffectAdd(BattleSide.Side1st, BtlSideEffect.Reflector, SickCont.MakeTurn(player.GetID(), 5)));

        Replay(queue, client);

        // The same checks run on both battles, so a command the client replays differently fails
        // here.
        foreach (var b in new[] { server, client })
        {
            Assert.Equal(PokeType.Water, b.Player.GetPokeType().Type1);
            Assert.True(b.Ctx.BattleEnv.GetPosPoke().IsExist(b.Player.GetID()));
            Assert.Equal(b.Enemy.GetMaxHP() - 10, b.Enemy.GetHP());
            Assert.Equal(b.Player.GetMaxHP() - 7, b.Player.GetHP());
            Assert.Equal(8, b.Player.GetValue(ValueID.AttackRank));
            Assert.Equal(5, b.Enemy.GetValue(ValueID.AgilityRank));
            Assert.True(b.Enemy.CheckSick(WazaSick.Paralysis));
            Assert.True(b.Player.CONTFLAG_Get(ContFlag.KiaiDame));
            Assert.Equal(34, b.Player.WAZA_GetPP(0));
            Assert.Equal(5, b.Player.GetItem());
            Assert.True(b.Ctx.BattleEnv.GetSideEffectStatus(BattleSide.Side1st, BtlSideEffect.Reflector).IsEffective());
        }

        // The server's parties handed over as bytes (no unit factory) come back member by member.
        var pokecon = server.Ctx.BattleEnv.GetPokeCon();
        // The buffer is sized by GetSerializedDataSize, and Deserialize must report consuming all
        // of it; restored starts from fresh parties, so any changed value it shows came from the
        // bytes.
        var bytes = new byte[pokecon.GetSerializedDataSize()];
        pokecon.Serialize(bytes);
        var restored = CreateBattle();
        Assert.Equal(bytes.Length, restored.Ctx.BattleEnv.GetPokeCon().Deserialize(bytes));
        Assert.Equal(PokeType.Water, restored.Player.GetPokeType().Type1);
        Assert.Equal(server.Player.GetMaxHP() - 7, restored.Player.GetHP());
        Assert.Equal(8, restored.Player.GetValue(ValueID.AttackRank));
        Assert.Equal(34, restored.Player.WAZA_GetPP(0));
        Assert.True(restored.Enemy.CheckSick(WazaSick.Paralysis));
        Assert.Equal(server.Enemy.GetMaxHP() - 10, restored.Enemy.GetHP());
    }

    [Fact]
    public void Unaware_HitCheckIgnoresTheOpponentsAccuracyAndEvasion()
    {
        // The player has the Tennen ability; the foe gets +6 evasion and -6 accuracy, and all four
        // turns in a row must hit both ways, so a single chance hit cannot pass the test.
        var unaware = BattleFlowTests.Mon(BattleFlowTests.Zenigame, 50, WazaNo.Hataku);
        unaware.Ability = TokuseiNo.Tennen;
        var b = BattleFlowTests.NewBattle(BattleCompetitor.Trainer, 5,
            new[] { unaware }, new[] { BattleFlowTests.Mon(BattleFlowTests.Zenigame, 50, WazaNo.Hataku) });
        b.Start();
        BattleUnit player = b.Front(0), enemy = b.Front(1);
        enemy.RankUp(ValueID.AvoidRatio, 6);
        enemy.RankDown(ValueID.HitRatio, 6);
        for (int turn = 0; turn < 4; turn++)
        {
            ushort playerHp = player.GetHP(), enemyHp = enemy.GetHP();
            b.Turn(BattleFlowTests.Use(WazaNo.Hataku, PokePosition.Pos2nd0), BattleFlowTests.Use(WazaNo.Hataku, PokePosition.Pos1st0));
            Assert.True(enemy.GetHP() < enemyHp);    // the foe's raised evasion is ignored
            Assert.True(player.GetHP() < playerHp);  // and so is its lowered accuracy
        }
    }

    [Fact]
    public void DefeatedFoe_GivesTheTrainingPointsOfItsYield()
    {
        var b = BattleFlowTests.NewBattle(BattleCompetitor.Trainer, 3,
            new[] { BattleFlowTests.Mon(BattleFlowTests.Zenigame, 50, BattleFlowTests.WaterGun) },
            new[] { BattleFlowTests.Mon(DevNo.Pikachu, 3, BattleFlowTests.Growl) });
        b.Start();
        b.Turn(BattleFlowTests.Use(BattleFlowTests.WaterGun, PokePosition.Pos2nd0), BattleFlowTests.Use(BattleFlowTests.Growl, PokePosition.Pos1st0));
        // Assert.Single fails on zero or several effort records, so the foe must faint during this
        // one turn and award its yield once; the first argument is the player front unit's ID.
        var effort = Assert.Single(b.Records(ServerCommandType.OpSetDoryoku));
        // hp, attack, defense, sp. attack, sp. defense, speed: Pikachu yields two speed points.
        Assert.Equal(new[] { (int)b.Front(0).GetID(), 0, 0, 0, 0, 0, 2 }, effort.Args);
    }

    [Fact]
    public void FaintingDamage_KeepsCauseOnBothSides_AndRankResetsReportChange()
    {
        Battle server = CreateBattle(), client = CreateBattle();
        var (putter, queue) = ServerPutter(server);
        putter.MemberIn(0, 0, 0, 1);
        putter.MemberIn(1, 0, 0, 1);
        BattleUnit player = server.Player, enemy = server.Enemy;

        Assert.False(putter.RecoverRank(enemy.GetID()));   // nothing lowered yet: no command
        // After this -2 to defense RecoverRank has something to restore and returns true, leaving
        // the rank back at 6.
        putter.RankEffect(player.GetID(), enemy, WazaRankEffect.Defense, -2, 0, false, RankEffectViewType.Disable);
        Assert.True(putter.RecoverRank(enemy.GetID()));
        // The damage is 50 more than the foe's HP, so HP stops at 0, and the cause and attacker's
        // ID must survive the replay.
        putter.DecreaseHP(enemy, (ushort)(enemy.GetHP() + 50), true, DamageCause.Move, player.GetID());

        Replay(queue, client);

        foreach (var b in new[] { server, client })
        {
            Assert.Equal(6, b.Enemy.GetValue(ValueID.DefenceRank));
            Assert.Equal(0u, (uint)b.Enemy.GetHP());
            Assert.True(b.Enemy.IsDead());
            Assert.Equal(DamageCause.Move, b.Enemy.GetDeadCause());
            // The dead-cause ID is cast to byte to compare with GetID.
            Assert.Equal(b.Player.GetID(), (byte)b.Enemy.GetDeadCausePokeID());
        }
    }

    [Fact]
    public void Messages_CarryTypeIdArgumentsAndSound()
    {
        var battle = CreateBattle();
        var (putter, queue) = ServerPutter(battle);

        // Adding a sound effect makes this record a MsgSetSe: its Args hold the client, the string
        // ID and the sound, and MsgArgs hold the two arguments followed by the terminator.
        var set = new StrParam();
        set.Setup(BattleStringType.Set, 290);
        set.AddArg(3);
        set.AddArg(7);
        set.AddSE(12);
        putter.Message(3, set);
        putter.Message(3, new StrParam());                 // not set up: nothing is put
        // A standard message carries no arguments, so its MsgArgs hold only the terminator.
        putter.MessageStd(4, BattleMessageId.EscapeFail);

        var records = queue.GetRecords();
        // Two records, not three, because the StrParam that was never set up puts nothing.
        Assert.Equal(2, records.Count);
        Assert.Equal(ServerCommandType.MsgSetSe, records[0].Command);
        Assert.Equal(new[] { 3, 290, 12 }, records[0].Args);
        Assert.Equal(new uint[] { 3, 7, ServerCommandQueue.MsgArgTerminator }, records[0].MsgArgs);
        Assert.Equal(ServerCommandType.MsgStd, records[1].Command);
        Assert.Equal(new[] { 4, (int)BattleMessageId.EscapeFail }, records[1].Args);
        Assert.Equal(new uint[] { ServerCommandQueue.MsgArgTerminator }, records[1].MsgArgs);

        // A stat that harshly fell: the line of its stat and step, naming the unit and the stat.
        byte pokeID = battle.Player.GetID();
        // A -2 speed drop with the Disable view puts a MsgSet record as the queue's last one,
        // which [^1] reads.
        putter.RankEffect(pokeID, battle.Player, WazaRankEffect.Speed, -2, 0, false, RankEffectViewType.Disable);
        var rank = queue.GetRecords()[^1];
        Assert.Equal(ServerCommandType.MsgSet, rank.Command);
        Assert.Equal(new[] { (int)pokeID, (int)BattleMessageId.RankdownLv2Agi }, rank.Args);
        Assert.Equal(new uint[] { pokeID, (uint)WazaRankEffect.Speed, ServerCommandQueue.MsgArgTerminator }, rank.MsgArgs);
    }

    [Fact]
    public void ReservedWazaMessage_IsFilledInPlace_PutWithTheEffect_OrSkippedWhenHidden()
    {
        // ReserveMessage holds a slot in the queue and PutMessageToReservedPos fills it later, so
        // the first message reads back before ActTurnStart although it is put after it.
        var (putter, queue) = ServerPutter(CreateBattle());
        var shown = new WazaMessageParam { AttackerPokeID = 1, Waza = WazaNo.Hataku, TargetPos = PokePosition.Null, NeedMsgDisplay = true };
        var hidden = new WazaMessageParam { AttackerPokeID = 2, Waza = WazaNo.Hataku, NeedMsgDisplay = false };
        var withEffect = new WazaMessageParam { NeedMsgDisplay = true };

        putter.ReserveMessage(shown);
        putter.ReserveMessage(hidden);
        putter.ActTurnStart();
        putter.PutMessageToReservedPos(shown, null!);
        putter.PutMessageToReservedPos(hidden, null!);

        // withEffect sets no Waza, yet its record carries Denziha, so a message filled with an
        // effect takes the move from that effect; with an effect passed, clearing NeedMsgDisplay
        // does not drop the message.
        putter.ReserveMessage(withEffect);
        var effect = new WazaEffectParams { EffectWazaNo = WazaNo.Denziha };
        putter.PutWazaEffect(new WazaParam { WazaId = WazaNo.Denziha }, effect, WazaEffectReservedPos.Invalid);
        withEffect.NeedMsgDisplay = false;                    // as the section asks once the effect is done
        putter.PutMessageToReservedPos(withEffect, effect);

        Assert.True(shown.IsDone && hidden.IsDone && withEffect.IsDone && effect.IsDone);
        // Read consumes records in order, and the final null shows nothing else was put.
        var first = queue.Read()!;
        Assert.Equal(ServerCommandType.MsgWaza, first.Command);
        Assert.Equal(new[] { 1, (int)WazaNo.Hataku }, first.Args[..2]);
        Assert.Equal(ServerCommandType.ActTurnStart, queue.Read()!.Command);   // the hidden slot is skipped
        var message = queue.Read()!;
        Assert.Equal(ServerCommandType.MsgWaza, message.Command);               // the message comes before its effect
        Assert.Equal((int)WazaNo.Denziha, message.Args[1]);
        Assert.Equal(ServerCommandType.ActWazaEffect, queue.Read()!.Command);
        Assert.Null(queue.Read());
    }
}
