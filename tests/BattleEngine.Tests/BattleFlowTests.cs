/*
 * Builds seeded single battles from the engine data on disk and drives them through the server's
 * request interface, checking the outcomes a client would see. NewBattle creates the context and
 * sets both parties: client 0 is the player and client 1 the enemy. Start then sends the first
 * send-out request. After that, each Turn fills one instruction per client and sends the
 * action-select request, and Cover answers a cover interrupt with a bench member. The shared
 * helpers are internal so the event tests can import them with a using static and build their
 * battles the same way.
 */
using System;
using System.IO;
using System.Linq;
using BattleEngine.Action;
using BattleEngine.Adapter;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Data.Loaders;
using BattleEngine.Director;
using BattleEngine.Director.TurnBattle;
using BattleEngine.MainSystem;
using BattleEngine.Recorder;
using BattleEngine.Section;
using BattleEngine.ServerCommand;
using Xunit;

namespace BattleEngine.Tests;

/// <summary>
/// Battles built by BattleSetup.CreateBattle from the shipped engine data (001_BattleEngine/data)
/// and driven through the server's requests, as the example does.
/// </summary>
[Collection(nameof(BattleFlowTests))]   // shares its data registry with the battles in EventDispatchTests
public class BattleFlowTests
{
    /// <summary>
    /// Moves and a species that both test classes use by name, given as raw numbers cast to the
    /// engine's enums.
    /// </summary>
    internal const WazaNo ThunderShock = (WazaNo)84;
    internal const WazaNo WaterGun = (WazaNo)55;
    internal const WazaNo Growl = (WazaNo)45;
    internal const DevNo Zenigame = (DevNo)7;

    /// <summary>
    /// Loaded once from the data folder next to the test assembly and reused by every battle,
    /// including those the event tests build. The shared xUnit collection keeps the two classes
    /// from running at the same time against it.
    /// </summary>
    private static readonly DataRegistry Registry = new(Path.Combine(AppContext.BaseDirectory, "data"));

    /// <summary>
    /// Thin wrapper over a battle context that turns the server's request protocol into a few test
    /// verbs.
    /// </summary>
    internal sealed class Battle
    {
        /// <summary>
        /// Assigned by NewBattle right after construction; every member below reads through it.
        /// </summary>
        public BattleSetup.BattleContext Ctx = null!;
        public BattleServer Server => Ctx.Server;
        /// <summary>
        /// In this single-rule setup each client has one front slot: client 0 maps to Pos1st0 and
        /// any other value to Pos2nd0.
        /// </summary>
        public BattleUnit Front(byte client) =>
            Ctx.BattleEnv.GetPokeCon().GetFrontUnitData(client == 0 ? PokePosition.Pos1st0 : PokePosition.Pos2nd0);

        /// <summary>
        /// Must follow NewBattle, because the send-out reads the parties set there; the result
        /// carries any interrupt such as PokeCover.
        /// </summary>
        public ServerRequestResult Start() => Server.SendRequest(CommunicationDataID.ServerCommandFirstBattleIn_Request);

        /// <summary>One turn: each side's front member acts as set.</summary>
        public ServerRequestResult Turn(Action<ClientInstruction> player, Action<ClientInstruction> enemy)
        {
            // Slot 0 of each client is refilled on every call. PokeID is set to the current front
            // member before the side's callback runs, so a callback can read ci.PokeID, as the X
            // Attack item does when it targets its own user.
            var inst = Server.GetClientInstructions();
            for (byte client = 0; client < 2; client++)
            {
                var ci = inst.Get(client, 0);
                ci.PokeID = Front(client).GetID();
                (client == 0 ? player : enemy)(ci);
                // A count of one tells the server that each client sent exactly one instruction
                // for its single front member.
                inst.SetCount(client, 1);
            }
            var result = Server.SendRequest(CommunicationDataID.ServerCommandAfterActionSelect_Request);
            // Experience pauses the turn; the same request resumes it (as the director's task does).
            while (result.InterruptCode == InterruptCode.LevelUp)
                result = Server.SendRequest(CommunicationDataID.ServerCommandAfterActionSelect_Request);
            return result;
        }

        /// <summary>
        /// Answers a PokeCover interrupt with a switch at position index 0 to the given party
        /// index. PokeID is not set here, unlike in Turn.
        /// </summary>
        public ServerRequestResult Cover(byte client, byte memberIdx)
        {
            var inst = Server.GetClientInstructions();
            var ci = inst.Get(client, 0);
            ci.Command = BattleAction.Change;
            ci.ChangePosIdx = 0;
            ci.ChangeMemberIdx = memberIdx;
            inst.SetCount(client, 1);
            // Sent as the cover-select request, not the action-select one, so the server resumes
            // the paused turn instead of starting a new one.
            return Server.SendRequest(CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request);
        }

        /// <summary>
        /// Scans the driver's command queue and keeps the records of one type. The tests read it
        /// after a single request: one turn yields two damage records, and a later turn no longer
        /// shows an earlier talk.
        /// </summary>
        public ServerCommandRecord[] Records(ServerCommandType type) =>
            Ctx.Driver.GetServerCommandQueue().GetRecords().Where(r => r.Command == type).ToArray();
    }

    /// <summary>
    /// Returns a callback that makes a client fight with the given move against a field position;
    /// both values are narrowed to the instruction's field widths.
    /// </summary>
    internal static Action<ClientInstruction> Use(WazaNo waza, PokePosition target) => ci =>
    {
        ci.Command = BattleAction.Fight;
        ci.FightWaza = (ushort)waza;
        ci.FightTargetPos = (byte)target;
    };

    private static Action<ClientInstruction> Escape => ci => ci.Command = BattleAction.Escape;

    /// <summary>
    /// Builds one party member from the shared registry with the listed moves; the tests change HP,
    /// ability or held item on the result before it joins a party.
    /// </summary>
    internal static DaldedorSource Mon(DevNo species, byte level, params WazaNo[] moves) =>
        DaldedorSource.Create(Registry, species, level, moves);

    /// <summary>
    /// The debug seed fixes every random roll, which is what lets tests assert exact results such
    /// as a flinch or a critical hit on a given seed.
    /// </summary>
    internal static Battle NewBattle(BattleCompetitor competitor, ulong seed, DaldedorSource[] player, DaldedorSource[] enemy)
    {
        var setup = new BattleEngine.MainSystem.SetupParam { Competitor = competitor, Rule = BattleRule.Single, DebugRandomSeed = seed };
        var battle = new Battle { Ctx = BattleSetup.CreateBattle(setup, Registry) };
        // One cleared descriptor is passed to both SetParty calls, so neither side gets any extra
        // party options.
        var desc = new PartyDesc();
        desc.Clear();
        var p = new UnitParty();
        foreach (var m in player) p.Add(m);
        var e = new UnitParty();
        foreach (var m in enemy) e.Add(m);
        battle.Ctx.BattleEnv.GetPokeCon().SetParty(0, p, in desc);
        battle.Ctx.BattleEnv.GetPokeCon().SetParty(1, e, in desc);
        return battle;
    }

    [Fact]
    public void BattleRunsToItsResultThroughTheServer()
    {
        // Level 30 members against two level 12 ones, so the player should knock out both within
        // the turn cap.
        var b = NewBattle(BattleCompetitor.Trainer, 7,
            new[] { Mon(Zenigame, 30, WaterGun), Mon(DevNo.Pikachu, 30, ThunderShock) },
            new[] { Mon(DevNo.Karakara, 12, WazaNo.Hataku), Mon(DevNo.Karakara, 12, WazaNo.Hataku) });
        var result = b.Start();

        int turns = 0;
        // The post-increment lets the body run at most 30 times before the assertions below report
        // a stall.
        while (result.InterruptCode != InterruptCode.QuitShowdown && turns++ < 30)
        {
            // The player always uses its front member's first move slot, so the water move is used
            // until Zenigame is replaced.
            result = b.Turn(Use(b.Front(0).WAZA_GetID(0), PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            // Only the enemy is expected to need a cover here, and its sole bench member is party
            // index 1.
            if (result.InterruptCode == InterruptCode.PokeCover) result = b.Cover(1, 1);
        }

        Assert.Equal(InterruptCode.QuitShowdown, result.InterruptCode);
        Assert.Equal(0, (int)b.Ctx.BattleEnv.GetPokeCon().GetPartyData(1).GetAliveMemberCount());
        // The judge is asked separately from the interrupt code, so the test checks both the stop
        // and its recorded cause.
        Assert.Equal(BattleResult.Win, BattleResultJudge.CheckBattleResult(b.Ctx.MainModule, b.Ctx.BattleEnv, out var cause));
        Assert.Equal(ResultCause.AllFainted, cause);
    }

    [Fact]
    public void TurnOrderFollowsOperationThenMovePriorityThenSpeed()
    {
        // Builds a default-level priority key for a move with the given move priority and speed;
        // the fourth field is left at 0.
        uint Fight(byte wazaPri, ushort agility) => ActionPriority.Make(DominantPriority.Default, OperationPriority.Fight, wazaPri, 0, agility);
        // A switch goes before any move, escaping before a switch, and an item before a move.
        Assert.True(ActionPriority.Make(DominantPriority.Default, OperationPriority.PokeChange, 0, 0, 1) > Fight(5, 999));
        Assert.True(ActionPriority.Make(DominantPriority.Default, OperationPriority.Escape, 0, 0, 1)
            > ActionPriority.Make(DominantPriority.Default, OperationPriority.PokeChange, 0, 0, 999));
        // Move priority is signed: a -6 move goes after every priority-0 move however fast it is.
        byte minus6 = unchecked((byte)(sbyte)-6);
        // unchecked((byte)(sbyte)-6) is 250 as a byte, so this only holds if Make reads the move
        // priority as signed; read unsigned, 250 would beat 0.
        Assert.True(Fight(0, 1) > Fight(minus6, ushort.MaxValue));
        // The signed byte comes back unchanged, so the key stores the move priority without losing
        // bits.
        Assert.Equal(minus6, ActionPriority.ToWazaOrgPri(Fight(minus6, 5)));
        Assert.True(ActionPriority.Make(DominantPriority.Default, OperationPriority.Item, 0, 0, 1) > Fight(5, 999));
        // A higher move priority beats speed; with equal priority the faster unit goes first.
        Assert.True(Fight(8, 10) > Fight(7, 500));
        Assert.True(Fight(7, 500) > Fight(7, 499));
        // An interrupt goes before everything queued by default; the parts read back intact.
        uint interrupt = ActionPriority.Make(DominantPriority.Interrupt, OperationPriority.Fight, 3, 0, 1);
        // Every lower field is at its maximum, so the dominant level alone must decide the order.
        Assert.True(interrupt > ActionPriority.Make(DominantPriority.Default, OperationPriority.Escape, 5, 7, ushort.MaxValue));
        Assert.Equal(DominantPriority.Interrupt, ActionPriority.GetDominantPri(interrupt));
        Assert.Equal((byte)3, ActionPriority.ToWazaOrgPri(interrupt));

        // In a battle the faster member (Pikachu) hits first whichever side it is on.
        foreach (bool playerFast in new[] { true, false })
        {
            var fast = Mon(DevNo.Pikachu, 20, WazaNo.Hataku);
            var slow = Mon(DevNo.Karakara, 20, WazaNo.Hataku);
            // Both sides are level 20 and use the same move on seed 3, so only their speed should
            // decide who acts first.
            var b = NewBattle(BattleCompetitor.Trainer, 3, new[] { playerFast ? fast : slow }, new[] { playerFast ? slow : fast });
            b.Start();
            b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            var hits = b.Records(ServerCommandType.ActWazaDmg);
            Assert.Equal(2, hits.Length);
            byte slowId = b.Front(playerFast ? (byte)1 : (byte)0).GetID();
            // The first damage record names the unit that was hit, so its first argument is the
            // slow member's ID whenever the fast one struck first.
            Assert.Equal((int)slowId, hits[0].Args[0]);
        }
    }

    [Fact]
    public void FirstSendOutPutsEachSidesFirstHealthyMemberOnTheField()
    {
        var fainted = Mon(DevNo.Pikachu, 20, WazaNo.Hataku);
        // With zero HP the first party member is not healthy, so the send-out must skip to
        // Zenigame.
        fainted.CurrentHp = 0;
        var b = NewBattle(BattleCompetitor.Trainer, 1,
            new[] { fainted, Mon(Zenigame, 20, WazaNo.Hataku) },
            new[] { Mon(DevNo.Karakara, 20, WazaNo.Hataku) });

        var result = b.Start();

        // A clean send-out raises no interrupt, and the flag below records that it finished.
        Assert.Equal(InterruptCode.None, result.InterruptCode);
        Assert.True(b.Ctx.BattleEnv.GetBattleFlags().Get(BattleFlags.Flag.FirstPokeinDone));
        var posPoke = b.Ctx.BattleEnv.GetPosPoke();
        var player = b.Ctx.BattleEnv.GetPokeCon().GetUnitParam(posPoke.GetExistPokeId(PokePosition.Pos1st0));
        var enemy = b.Ctx.BattleEnv.GetPokeCon().GetUnitParam(posPoke.GetExistPokeId(PokePosition.Pos2nd0));
        Assert.Equal(Zenigame, ((DaldedorSource)player.GetSrcData()).Species);
        Assert.False(player.IsDead());
        Assert.Equal(DevNo.Karakara, ((DaldedorSource)enemy.GetSrcData()).Species);
        Assert.Equal(PokePosition.Null, posPoke.GetPokeExistPos(b.Ctx.BattleEnv.GetPokeCon().GetClientUnitData(0, 1).GetID()));
    }

    [Fact]
    public void FaintedMemberIsReplacedUntilThePartyIsGone()
    {
        // A level 40 Earthquake against level 5 members; with seed 5 each hit is expected to knock
        // out its target.
        var b = NewBattle(BattleCompetitor.Trainer, 5,
            new[] { Mon(DevNo.Karakara, 40, WazaNo.Zisin) },
            new[] { Mon(DevNo.Pikachu, 5, WazaNo.Hataku), Mon(DevNo.Pikachu, 5, WazaNo.Hataku) });
        b.Start();
        byte firstEnemy = b.Front(1).GetID();

        var result = b.Turn(Use(WazaNo.Zisin, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));

        // The knockout asks the enemy's client for a cover and leaves its position empty.
        Assert.Equal(InterruptCode.PokeCover, result.InterruptCode);
        // Only the enemy's client owes a replacement; the player's side has nothing pending.
        Assert.True(b.Server.GetBattleDriver().GetPokeChangeRequest().IsExist(1));
        Assert.False(b.Server.GetBattleDriver().GetPokeChangeRequest().IsExist(0));
        Assert.False(b.Ctx.BattleEnv.GetPosPoke().IsExist(firstEnemy));
        Assert.True(b.Ctx.BattleEnv.GetDeadRec().IsDeadNow(firstEnemy));

        // Sends enemy party index 1, the only other member, into the empty slot.
        result = b.Cover(1, 1);
        Assert.Equal(InterruptCode.None, result.InterruptCode);
        var second = b.Front(1);
        Assert.NotEqual(firstEnemy, second.GetID());
        Assert.False(second.IsDead());

        // Knocking out the last member ends the battle instead of asking for a cover.
        result = b.Turn(Use(WazaNo.Zisin, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
        Assert.Equal(InterruptCode.QuitShowdown, result.InterruptCode);
    }

    [Fact]
    public void ForcedSwitchesPutTheBenchMemberInTheFrontSlot()
    {
        var b = NewBattle(BattleCompetitor.Trainer, 5,
            new[] { Mon(Zenigame, 20, WazaNo.Hataku), Mon(DevNo.Pikachu, 20, WazaNo.Hataku) },
            new[] { Mon(DevNo.Pikachu, 20, WazaNo.Hataku), Mon(DevNo.Karakara, 20, WazaNo.Hataku) });
        b.Start();
        byte first = b.Front(1).GetID();

        // A blown-out opponent is replaced by its bench member in the opponent's front slot.
        var section = b.Ctx.Driver.GetSectionContainer();
        // The blow-out is run straight on the section container, outside any turn, with the
        // player's front as attacker.
        Assert.True(section.ExecutePushOut(new PushOutDescription { AttackerID = b.Front(0).GetID(), TargetID = first }).IsSucceeded);
        var second = b.Front(1);
        Assert.NotEqual(first, second.GetID());
        Assert.Equal(PokePosition.Pos2nd0, b.Ctx.BattleEnv.GetPosPoke().GetPokeExistPos(second.GetID()));
        Assert.False(b.Ctx.BattleEnv.GetPosPoke().IsExist(first));

        // A member an event sends out asks for a change at the position it left.
        Assert.True(section.ExecuteFromEventMemberChange(new FromEventMemberChangeDescription { OutPokeID = b.Front(0).GetID() }).IsSucceeded);
        var request = b.Server.GetBattleDriver().GetPokeChangeRequest();
        Assert.Equal(1, request.GetCount());
        Assert.Equal(PokePosition.Pos1st0, request.GetRequest(0));
    }

    [Fact]
    public void AnItemTheAiChoosesIsUsedOnItsTarget()
    {
        var b = NewBattle(BattleCompetitor.Trainer, 4, new[] { Mon(Zenigame, 20, WazaNo.Hataku) }, new[] { Mon(DevNo.Pikachu, 20, Growl) });
        b.Start();
        var enemy = b.Front(1);
        b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), ci =>
        {
            // The enemy's action is built the way the AI builds one: an item use whose user and
            // target are both the enemy's front. The converter then copies it into the
            // instruction.
            var param = new BattleActionParam();
            BattleActionParam.SetItemParam(ref param, enemy.GetID(), (ushort)ItemNo.PURASUPAWAA, enemy.GetID(), 0);
            BattleEngine.AI.AiActionConverter.ApplyToInstruction(in param, ci);
        });
        Assert.Equal(7, enemy.GetValue(ValueID.AttackRank));   // X Attack: attack +1 from the neutral 6
    }

    /// <summary>
    /// Minimal talk table backed by an array; GetTalkData indexes it directly with no bounds
    /// handling of its own.
    /// </summary>
    private sealed class TalkTable : BattleEngine.BattleEnv.IBattleTalkDataTable
    {
        public BattleEngine.BattleEnv.TalkDataEntry[] Rows = Array.Empty<BattleEngine.BattleEnv.TalkDataEntry>();
        public int TalkDataCount => Rows.Length;
        public BattleEngine.BattleEnv.TalkDataEntry GetTalkData(int index) => Rows[index];
    }

    [Fact]
    public void TrainerTalksOnceWhenItsMemberFallsToTheHpLine()
    {
        // The row: client 1's first member (index 0) at or under 99% HP, checked after each hit.
        var b = NewBattle(BattleCompetitor.Trainer, 4,
            new[] { Mon(Zenigame, 20, WazaNo.Hataku), Mon(DevNo.Pikachu, 20, WazaNo.Hataku) }, new[] { Mon(DevNo.Karakara, 20, Growl) });
        // The table is installed before Start, so the HP check can fire on the very first hit of
        // the battle.
        b.Ctx.BattleEnv.GetBattleTalk().SetTalkData(new TalkTable { Rows = new[] { new BattleEngine.BattleEnv.TalkDataEntry
            { EventName = "pinch", CheckType = BattleEngine.BattleEnv.TalkCheckCategory.HpCheck, CheckValA = 1, CheckValB = 99, CheckValC = 0 } } });
        b.Start();
        b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
        // Exactly one talk record appears after the first hit.
        Assert.Equal(0, Assert.Single(b.Records(ServerCommandType.ActBattleTalk)).Args[0]);
        b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
        // The member stays below the line on the second turn, yet no talk is recorded, so the row
        // fires only once.
        Assert.Empty(b.Records(ServerCommandType.ActBattleTalk));
    }

    [Fact]
    public void EscapeFromAWildBattle()
    {
        // A faster member always gets away, and the battle ends as Run.
        var b = NewBattle(BattleCompetitor.Wild, 11,
            new[] { Mon(DevNo.Pikachu, 30, WazaNo.Hataku) }, new[] { Mon(DevNo.Karakara, 5, WazaNo.Hataku) });
        b.Start();
        var result = b.Turn(Escape, Use(WazaNo.Hataku, PokePosition.Pos1st0));
        Assert.Equal(InterruptCode.QuitEscape, result.InterruptCode);
        // Besides the interrupt, the result judge must report the battle as a run.
        Assert.Equal(BattleResult.Run, BattleResultJudge.CheckBattleResult(b.Ctx.MainModule, b.Ctx.BattleEnv, out _));

        // A much slower member can fail; every failure raises the next chance, so it gets away
        // within five tries and each failed try is counted.
        b = NewBattle(BattleCompetitor.Wild, 11,
            new[] { Mon(DevNo.Karakara, 5, WazaNo.Hataku) }, new[] { Mon(DevNo.Pikachu, 60, Growl) });
        b.Start();
        int attempts = 0;
        // The loop stops on escape or after five tries. The counter holds the failed tries only:
        // an escape on the third try leaves it at 2.
        do
        {
            attempts++;
            result = b.Turn(Escape, Use(Growl, PokePosition.Pos1st0));
        } while (result.InterruptCode != InterruptCode.QuitEscape && attempts < 5);
        Assert.Equal(InterruptCode.QuitEscape, result.InterruptCode);
        Assert.Equal((ulong)(attempts - 1), b.Ctx.BattleEnv.GetBattleCounter().Get(BattleCounter.UniqueCounter.EscapeTriedCount));
    }

    [Fact]
    public void TurnLimitEndsAWildBattle()
    {
        // With a limit of two turns the battle is over at the end of the second.
        var b = NewBattle(BattleCompetitor.Wild, 2, new[] { Mon(Zenigame, 20, Growl) }, new[] { Mon(DevNo.Karakara, 20, Growl) });
        // Set on the setup parameters after creation but before Start, so the limit applies from
        // the first turn.
        b.Ctx.MainModule.GetSetupParam().ForceQuitTurnCount = 2;
        b.Start();
        Assert.Equal(InterruptCode.None, b.Turn(Use(Growl, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0)).InterruptCode);
        Assert.Equal(InterruptCode.QuitShowdown, b.Turn(Use(Growl, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0)).InterruptCode);
    }

    [Fact]
    public void TypeEffectivenessAndStatStagesDecideTheDamageDealt()
    {
        // Thunder Shock does nothing to a ground type. Water Gun hits it twice as hard as it hits a
        // neutral target with the same special defence (both are level 30 with base 50).
        int WaterGunDamage(DevNo target)
        {
            // Same seed, level and move for both targets, so the two results differ only by the
            // target's type.
            var b = NewBattle(BattleCompetitor.Trainer, 9,
                new[] { Mon(DevNo.Pikachu, 30, ThunderShock, WaterGun) },
                new[] { Mon(target, 30, Growl) });
            b.Start();
            var enemy = b.Front(1);
            ushort full = enemy.GetHP();
            // The ground target first takes a Thunder Shock turn, which must change neither its HP
            // nor the damage records.
            if (target == DevNo.Karakara)
            {
                b.Turn(Use(ThunderShock, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
                Assert.Equal(full, enemy.GetHP());
                Assert.Empty(b.Records(ServerCommandType.ActWazaDmg));
            }
            b.Turn(Use(WaterGun, PokePosition.Pos2nd0), Use(Growl, PokePosition.Pos1st0));
            // The hit is on record for its target (as Counter and the AI read it), last turn's by now.
            Assert.True(enemy.WAZADMGREC_Get(1, 0, out var rec));
            // The record must name the player's front as attacker, the water move, the attacker's
            // position and the exact HP lost.
            Assert.Equal((b.Front(0).GetID(), WaterGun, PokePosition.Pos1st0, full - enemy.GetHP()),
                (rec.PokeID, rec.WazaID, rec.PokePos, (int)rec.Damage));
            return full - enemy.GetHP();
        }

        int neutral = WaterGunDamage(DevNo.Pikachu);
        int superEffective = WaterGunDamage(DevNo.Karakara);
        Assert.True(neutral > 0);
        // Integer arithmetic: a neutral hit of 20 needs the other to exceed 30. That leaves room
        // for the damage roll, which a strict doubling would not.
        Assert.True(superEffective > neutral * 3 / 2, $"{superEffective} vs {neutral}");

        // After an X Attack (attack +1) Pound hits harder than after a turn at the neutral rank.
        int PoundDamage(bool xAttack)
        {
            var b = NewBattle(BattleCompetitor.Trainer, 9,
                new[] { Mon(DevNo.Pikachu, 50, WazaNo.Hataku) }, new[] { Mon(Zenigame, 50, WazaNo.Hataku) });
            b.Start();
            var enemy = b.Front(1);
            // The X Attack branch uses an item on the instruction's own PokeID, which Turn set
            // beforehand. The plain branch spends the same turn on a Pound, so each run measures
            // the second turn's hit from the same setup.
            b.Turn(xAttack ? ci => { ci.Command = BattleAction.Item; ci.ItemNumber = (ushort)ItemNo.PURASUPAWAA; ci.ItemTargetID = ci.PokeID; }
                : Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            ushort hp = enemy.GetHP();
            b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            return hp - enemy.GetHP();
        }
        int plain = PoundDamage(false);
        int raised = PoundDamage(true);
        // At least 25% more damage is required; for example, 40 from a plain hit needs more than
        // 50 after the boost.
        Assert.True(raised > plain * 5 / 4, $"{raised} vs {plain}");

        // An attacker at the top critical rank always lands a critical hit, except on the player's
        // side when critical hits are disabled.
        int TakenFromCertainCritical(bool critDisable)
        {
            var b = NewBattle(BattleCompetitor.Trainer, 9,
                new[] { Mon(Zenigame, 50, WazaNo.Hataku) }, new[] { Mon(DevNo.Pikachu, 50, WazaNo.Hataku) });
            // The flag is written into the setup parameters before Start, while the critical rank
            // below is added after the send-out to the enemy's front.
            b.Ctx.MainModule.GetSetupParam().StatusFlags[StatusFlag.IsCritDisable] = critDisable;
            b.Start();
            b.Front(1).AddCriticalRank(3);
            ushort full = b.Front(0).GetHP();
            b.Turn(Use(WazaNo.Hataku, PokePosition.Pos2nd0), Use(WazaNo.Hataku, PokePosition.Pos1st0));
            return full - b.Front(0).GetHP();
        }
        int critical = TakenFromCertainCritical(false);
        int spared = TakenFromCertainCritical(true);
        // The disabled run must deal under four fifths of the critical run's damage for the test
        // to pass.
        Assert.True(critical > spared * 5 / 4, $"{critical} vs {spared}");

        // A delayed hit that lands while its target is on the field deals the move's damage.
        var delayed = NewBattle(BattleCompetitor.Trainer, 9,
            new[] { Mon(Zenigame, 30, WaterGun) }, new[] { Mon(DevNo.Karakara, 30, Growl) });
        delayed.Start();
        ushort before = delayed.Front(1).GetHP();
        // The delayed hit is run straight through the section container, with the player's front
        // as attacker from Pos1st0, without any move being used in a turn.
        delayed.Ctx.Driver.GetSectionContainer().ExecuteFromEventDelayWazaDamage(new FromEventDelayWazaDamageDescription
        {
            AttackerPokeID = delayed.Front(0).GetID(), TargetPokeID = delayed.Front(1).GetID(),
            AttackerPos = PokePosition.Pos1st0, WazaID = WaterGun,
        });
        Assert.True(delayed.Front(1).GetHP() < before);
    }
}
