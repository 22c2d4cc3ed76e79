/*
 * Turns each kind of server request into one root-section call on the SectionContainer and hands
 * back what that call returns. Six requests return an InterruptCode and escape returns a bool. The
 * generator adds no state of its own beyond the references passed to its constructor. Each public
 * method is a thin forwarder, so any change in flow belongs in the section it calls.
 */
using BattleEngine.Director;
using BattleEngine.Section;
using BattleEngine.ServerCommand;

namespace BattleEngine.MainSystem;

/// <summary>
/// サーバーへのリクエストごとに、セクション処理を走らせてサーバーコマンドを生成する。
/// 生成したコマンドはドライバのコマンドキューに積まれる。
/// </summary>
public class BattleFlowGenerator
{
    private readonly Section.IMainModuleQuery _mainModule;
    private readonly BattleEnv.BattleEnv _battleEnv;
    private readonly ServerCommandQueue _serverCommandQueue;
    private readonly SectionContainer _sectionContainer;

    public BattleFlowGenerator(
        Section.IMainModuleQuery mainModule,
        BattleEnv.BattleEnv battleEnv,
        ServerCommandQueue serverCommandQueue,
        SectionContainer sectionContainer)
    {
        _mainModule = mainModule;
        _battleEnv = battleEnv;
        _serverCommandQueue = serverCommandQueue;
        _sectionContainer = sectionContainer;
    }

    /// <summary>最初のポケモンを場に出す</summary>
    public InterruptCode GenerateOperations_FirstPokeIn()
    {
        // Only the first poke-in, escape and intrusion requests call Initialize on the queue
        // before running their section. The other four entry points run on the queue as they find
        // it.
        _serverCommandQueue.Initialize();
        return _sectionContainer.Root_FirstPokeIn_Execute();
    }

    /// <summary>初手が出た直後のポケモン入れ替え</summary>
    public InterruptCode GenerateOperations_PokeChange_AfterFirstPokeIn(ClientInstructions clientInstructions)
    {
        // Passes the client choices straight to its root section without touching the queue,
        // unlike GenerateOperations_FirstPokeIn above.
        return _sectionContainer.Root_PokeChangeAfterFirstPokeIn_Execute(clientInstructions);
    }

    /// <summary>全員の行動を選んだ後の1ターン</summary>
    public InterruptCode GenerateOperations(ClientInstructions clientInstructions)
    {
        return _sectionContainer.Root_ProcessActions_Execute(clientInstructions);
    }

    /// <summary>倒れたポケモンの代わりを出す</summary>
    public InterruptCode GenerateOperations_ForCover(ClientInstructions clientInstructions)
    {
        return _sectionContainer.Root_Cover_Execute(clientInstructions);
    }

    /// <summary>ターンの途中のポケモン入れ替え（とんぼがえり等）</summary>
    public InterruptCode GenerateOperations_ForInterruptPokeChange(ClientInstructions clientInstructions)
    {
        return _sectionContainer.Root_InterruptPokeChange_Execute(clientInstructions);
    }

    /// <summary>カバー選択の代わりに逃げる。逃げられたら true</summary>
    public bool GenerateOperations_ForEscape()
    {
        _serverCommandQueue.Initialize();
        // Returns the section's bool rather than an InterruptCode, so callers branch on success
        // directly.
        return _sectionContainer.Root_Escape_Execute();
    }

    /// <summary>乱入ポケモンを場に出す</summary>
    public InterruptCode GenerateOperations_ForIntrudePokeIn(IntrudePokeInRequest intrudeRequest)
    {
        _serverCommandQueue.Initialize();
        return _sectionContainer.Root_IntrudePokeIn_Execute(intrudeRequest);
    }
}
