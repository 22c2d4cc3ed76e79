/*
 * Runs one wild single battle on the engine from a data directory and a seed, then prints what
 * happens turn by turn. It builds the battle context, fills both parties and sets up the AI for
 * client 1. It then drives the server with requests. Each turn fills one instruction per client:
 * the player's comes from the turn number, the enemy's from the AI. LevelUp interrupts are
 * answered with the same request, and PokeCover interrupts by switching in the next living member.
 * The local functions share ctx, registry, ai and server, and they read the live parties, so they
 * only work after SetParty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleEngine;
using BattleEngine.Action;
using BattleEngine.Adapter;
using BattleEngine.AI;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Data.Loaders;
using BattleEngine.Director;
using BattleEngine.MainSystem;
using BattleEngine.Section;
using BattleEngine.ServerCommand;

// A single wild battle run by the engine: the player's side follows a short script (a status
// move, an item, an escape attempt, a switch, then attacks), the wild side's actions come from
// the engine's AI. Each turn prints the commands the server generated and both sides' HP.
// Usage: dotnet run --project 001_BattleEngine/Example [dataDir] [seed]

string dataDir = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
// A second argument that is not a number makes ulong.Parse throw. The same seed goes to the battle
// setup and to the AI's BattleRandom.
ulong seed = args.Length > 1 ? ulong.Parse(args[1]) : 20261213UL;

// Species, move and item data used by the parties and by Describe all come from this registry.
var registry = new DataRegistry(dataDir);
var setup = new BattleEngine.MainSystem.SetupParam
{
    Competitor = BattleCompetitor.Wild,
    Rule = BattleRule.Single,
    DebugRandomSeed = seed,
};
// ctx supplies BattleEnv, Server, MainModule, WazaData and Driver to everything below.
var ctx = BattleSetup.CreateBattle(setup, registry);

// These constants give local names to move numbers that are cast, not taken from named enum
// members.
const WazaNo ThunderShock = (WazaNo)84;
const WazaNo WaterGun = (WazaNo)55;
const WazaNo Growl = (WazaNo)45;

var player = new UnitParty();
// Member 0 leads and is Front's fallback. Member 1 is the one NextAlive finds for the turn 4
// switch.
player.Add(DaldedorSource.Create(registry, DevNo.Karakara, 20, new[] { WazaNo.Zisin, Growl, WazaNo.Hataku },
    heldItem: (ushort)ItemNo.TABENOKOSI));
player.Add(DaldedorSource.Create(registry, (DevNo)7, 20, new[] { WaterGun, WazaNo.Hataku }));
var enemy = new UnitParty();
enemy.Add(DaldedorSource.Create(registry, DevNo.Pikachu, 18, new[] { ThunderShock, WazaNo.Hataku, WazaNo.Denziha }));
enemy.Add(DaldedorSource.Create(registry, (DevNo)7, 16, new[] { WaterGun, WazaNo.Hataku }));

// The same cleared description is passed for both clients.
var partyDesc = new PartyDesc();
partyDesc.Clear();
// Client 0 is the player on the 1st side and client 1 the wild side on the 2nd, by the even/odd
// client rule.
ctx.BattleEnv.GetPokeCon().SetParty(0, player, in partyDesc);
ctx.BattleEnv.GetPokeCon().SetParty(1, enemy, in partyDesc);

// The enemy's actions are chosen by the engine's AI for every member of client 1.
var aiRandom = new BattleRandom();
// Seeding the AI's generator with the run's seed makes its choices repeat for the same seed.
aiRandom.Initialize(seed);
var ai = new BattleAiFactory(aiRandom);
var aiParam = new BattleAiFactory.SetupParam { ClientID = 1 };
// Every slot gets the Basic flags, so whichever member is in front is handled alike.
for (int i = 0; i < aiParam.PokeFlags.Length; i++) aiParam.PokeFlags[i] = AiFlag.Basic;
// The simulator gives the AI estimates without changing the battle state.
ai.Setup(new List<BattleAiFactory.SetupParam> { aiParam }, ctx.BattleEnv,
    new BattleSimulator(ctx.MainModule, ctx.BattleEnv, ctx.WazaData), ctx.WazaData);

var server = ctx.Server;
// The first request sends out the leads. Its interrupt code is what the loop checks first.
var result = server.SendRequest(CommunicationDataID.ServerCommandFirstBattleIn_Request);
Console.WriteLine("== Battle start ==");
PrintTurn();

int turn = 0;
// The 50-turn cap ends the loop even when neither side wins or escapes.
while (!IsOver(result.InterruptCode) && turn < 50)
{
    turn++;
    // Fresh instructions are fetched each turn. Only slot 0 of each client is filled, and its
    // count is set to 1 so the server reads it.
    var instructions = server.GetClientInstructions();
    PlayerAction(turn, instructions.Get(0, 0));
    instructions.SetCount(0, 1);
    EnemyAction(instructions.Get(1, 0));
    instructions.SetCount(1, 1);

    // Describe reads the filled instructions before they are sent.
    Console.WriteLine($"== Turn {turn}: {Describe(instructions.Get(0, 0))} / enemy {Describe(instructions.Get(1, 0))} ==");
    result = server.SendRequest(CommunicationDataID.ServerCommandAfterActionSelect_Request);
    PrintTurn();

    // Experience for a knocked-out foe pauses the turn; the same request resumes it.
    while (result.InterruptCode == InterruptCode.LevelUp)
    {
        // The unchanged request is resent until the interrupt is no longer LevelUp.
        Console.WriteLine("-- experience");
        result = server.SendRequest(CommunicationDataID.ServerCommandAfterActionSelect_Request);
        PrintTurn();
    }

    // Fainted members are replaced before the next turn (both sides send their next member).
    while (result.InterruptCode == InterruptCode.PokeCover)
    {
        var cover = server.GetClientInstructions();
        // Each client is checked on its own, so both sides can replace fainted members in the same
        // response.
        for (byte client = 0; client < 2; client++)
        {
            var unit = Front(client);
            var next = NextAlive(client);
            // A client is skipped (count 0) if its front unit is alive or it has no other living
            // member. Example: the player's lead fainted and member 1 is alive, so next is 1 and a
            // Change to member 1 is sent.
            if (unit != null && !unit.IsDead() || next < 0)
            {
                cover.SetCount(client, 0);
                continue;
            }
            var inst = cover.Get(client, 0);
            inst.Command = BattleAction.Change;
            // The change names the fainted unit, or 0 if the client had none in front.
            inst.PokeID = unit?.GetID() ?? 0;
            inst.ChangePosIdx = 0;
            inst.ChangeMemberIdx = (byte)next;
            cover.SetCount(client, 1);
            Console.WriteLine($"-- {(client == 0 ? "Player" : "Enemy")} sends out member {next}");
        }
        // If another PokeCover comes back, the loop builds a new cover response.
        result = server.SendRequest(CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request);
        PrintTurn();
    }
}

// Judge runs however the loop ended, the turn cap included.
var battleResult = Judge();
Console.WriteLine($"== Result: {battleResult} after {turn} turns ==");
// The exit code is 0 whatever the battle result.
return 0;

// ---- the player's script ----
void PlayerAction(int t, ClientInstruction inst)
{
    // The player is assumed always to have a front unit.
    var unit = Front(0)!;
    inst.PokeID = unit.GetID();
    // Turn 1 uses move slot 1, turn 2 uses an item on itself, turn 3 tries to escape, turn 4
    // switches, and later turns use slot 0.
    switch (t)
    {
        case 1:
            Fight(inst, unit.WAZA_GetID(1));
            break;
        case 2:
            inst.Command = BattleAction.Item;
            inst.ItemNumber = (ushort)ItemNo.PURASUPAWAA;
            inst.ItemTargetID = unit.GetID();
            break;
        case 3:
            inst.Command = BattleAction.Escape;
            break;
        // If no other member is alive, turn 4 matches no case and falls to default, an attack with
        // slot 0.
        case 4 when NextAlive(0) >= 0:
            inst.Command = BattleAction.Change;
            inst.ChangePosIdx = 0;
            inst.ChangeMemberIdx = (byte)NextAlive(0);
            break;
        default:
            Fight(inst, unit.WAZA_GetID(0));
            break;
    }
}

void Fight(ClientInstruction inst, WazaNo waza)
{
    inst.Command = BattleAction.Fight;
    inst.FightWaza = (ushort)waza;
    // Pos2nd0 is the 2nd side's only front position in a single battle, so the attack aims at the
    // wild unit.
    inst.FightTargetPos = (byte)PokePosition.Pos2nd0;
}

void EnemyAction(ClientInstruction inst)
{
    // The wild side is likewise assumed to have a front unit.
    var enemyUnit = Front(1)!;
    var playerUnit = Front(0);
    var party = ctx.BattleEnv.GetPokeCon().GetPartyData(1);
    byte slot = 0;
    // The AI is keyed by party slot, so the front unit's slot is found by ID. If none matches,
    // slot 0 is used.
    for (byte i = 0; i < party.GetMemberCount(); i++)
    {
        if (party.GetMemberDataConst(i)?.GetID() == enemyUnit.GetID()) { slot = i; break; }
    }
    var execParam = new AiExecParam { Attacker = enemyUnit.GetID() };
    // A fainted or missing player unit leaves the AI with no target set.
    if (playerUnit != null && !playerUnit.IsDead())
    {
        execParam.Target[0] = playerUnit.GetID();
        execParam.TargetCount = 1;
    }
    // Order matters: register the attacker, run every AI, then read the decision into param.
    ai.SetBattleAi(1, slot, execParam);
    ai.GetDirector().ExecuteAll();
    var param = new BattleActionParam();
    ai.GetDirector().DecideAction(ref param);
    // The decision's PokeID is replaced with the front unit's ID before it becomes an instruction.
    param.PokeID = enemyUnit.GetID();
    AiActionConverter.ApplyToInstruction(in param, inst);
    // The converted target is overridden with Pos1st0, the player's front position.
    if (inst.Command == BattleAction.Fight) inst.FightTargetPos = (byte)PokePosition.Pos1st0;
}

// ---- helpers ----
BattleUnit? Front(byte client) => ctx.BattleEnv.GetPokeCon().GetFrontUnitData(client == 0 ? PokePosition.Pos1st0 : PokePosition.Pos2nd0)
    ?? ctx.BattleEnv.GetPokeCon().GetPartyData(client).GetMemberData(0);

// Returns the first party index whose member is alive and is not the front unit, or -1 if there is
// none. Example: member 0 in front and fainted, member 1 alive, so it returns 1.
int NextAlive(byte client)
{
    var party = ctx.BattleEnv.GetPokeCon().GetPartyData(client);
    var front = Front(client);
    for (byte i = 0; i < party.GetMemberCount(); i++)
    {
        var member = party.GetMemberData(i);
        if (member != null && !member.IsDead() && member != front) return i;
    }
    return -1;
}

// The showdown check ends the battle even when the interrupt code is not a quit code.
bool IsOver(InterruptCode code) =>
    code == InterruptCode.QuitShowdown || code == InterruptCode.QuitEscape || code == InterruptCode.QuitTurnover
    || SectionUtil.CheckShowdown(ctx.BattleEnv);

BattleResult Judge()
{
    // The result is computed and reported to the main module. The value returned is the one the
    // module then holds.
    var r = BattleEngine.Director.TurnBattle.BattleResultJudge.CheckBattleResult(ctx.MainModule, ctx.BattleEnv, out var cause);
    ctx.MainModule.NotifyBattleResult(r, cause);
    return ctx.MainModule.GetBattleResult();
}

// Actions not listed show only their enum name.
string Describe(ClientInstruction inst) => inst.Command switch
{
    BattleAction.Fight => $"fight {registry.GetWaza((WazaNo)inst.FightWaza).Name}",
    BattleAction.Item => $"item {registry.GetItemName(inst.ItemNumber)}",
    BattleAction.Change => $"switch to member {inst.ChangeMemberIdx}",
    BattleAction.Escape => "escape",
    _ => inst.Command.ToString(),
};

void PrintTurn()
{
    // Only message commands (by name prefix) and a few action commands are printed from the queue.
    foreach (var rec in ctx.Driver.GetServerCommandQueue().GetRecords())
    {
        string name = rec.Command.ToString();
        if (name.StartsWith("Msg") || rec.Command == ServerCommandType.OpAddExp || rec.Command == ServerCommandType.ActWazaDmg || rec.Command == ServerCommandType.ActDead
            || rec.Command == ServerCommandType.ActMemberIn || rec.Command == ServerCommandType.ActRankUp || rec.Command == ServerCommandType.ActRankDown)
        {
            // Message arguments are printed only up to the first terminator value.
            string extra = rec.MsgArgs != null ? " (" + string.Join(",", rec.MsgArgs.TakeWhile(a => a != ServerCommandQueue.MsgArgTerminator)) + ")" : "";
            Console.WriteLine($"   {name} {string.Join(",", rec.Args)}{extra}");
        }
    }
    for (byte client = 0; client < 2; client++)
    {
        var party = ctx.BattleEnv.GetPokeCon().GetPartyData(client);
        var line = new List<string>();
        for (byte i = 0; i < party.GetMemberCount(); i++)
        {
            var m = party.GetMemberData(i);
            if (m == null) continue;
            // Members whose source data is not a DaldedorSource are shown as "#" plus their ID.
            var src = m.GetSrcData() as DaldedorSource;
            // A status condition is appended only when it is not None.
            line.Add($"{src?.Name ?? "#" + m.GetID()} {m.GetHP()}/{m.GetMaxHP()}{(m.GetPokeSick() != PokeSick.None ? " " + m.GetPokeSick() : "")}");
        }
        // "Enemy " has a trailing space to line up with "Player".
        Console.WriteLine($"   {(client == 0 ? "Player" : "Enemy ")}: {string.Join(" | ", line)}");
    }
}
