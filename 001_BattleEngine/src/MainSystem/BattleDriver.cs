/*
 * Builds and owns the server-side battle pieces: the event launcher, the command queue, executor
 * and putter, the shared section data, the action container and the section container. Initialize
 * wires them together once, in dependency order. Later calls only empty the queue and the shared
 * requests, so the same objects live on across runs. It also attaches an Imprison checker to the
 * battle's field status, which answers ally and move questions from the battle environment.
 */
using BattleEngine.Director;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Section;
using BattleEngine.ServerCommand;
using BattleEngine.Core.Types;

namespace BattleEngine.MainSystem;

/// <summary>
/// サーバー側でバトルを動かす部品一式（イベント発行、コマンドの生成・実行・キュー、セクション処理と
/// その共有データ）を組み立てて持つ。
/// </summary>
public class BattleDriver : IBattleDriverQuery
{
    public struct SetupParam
    {
        public MainModule MainModule;
        public BattleEnv.BattleEnv BattleEnv;
        public IEventSystemContext EventSystemContext;
        public IWazaDataProvider WazaData;
        public ISectionUtil SectionUtil;
    }

    private readonly SetupParam _param;

    private EventLauncher _eventLauncher;
    private ServerCommandQueue _serverCommandQueue;
    private ServerCommandExecutor _serverCommandExecutor;
    private ServerCommandPutter _serverCommandPutter;
    private SectionSharedData _sectionSharedData;
    private PokeActionContainer _pokeActionContainer;
    private SectionContainer _sectionContainer;
    /// <summary>
    /// Created together with the driver and passed to the executor; Initialize never clears it.
    /// </summary>
    private readonly IntrudePokeInRequest _intrudePokeInRequest = new();

    public BattleDriver(in SetupParam param)
    {
        _param = param;
    }

    /// <summary>
    /// 初めの呼び出しで部品を組み立てる。以後の呼び出しはキューと共有データを空に戻すだけで、
    /// 部品（フロージェネレータが持つキューとセクション処理）は同じものを使い続ける。
    /// </summary>
    public void Initialize()
    {
        if (_sectionContainer == null)
        {
            var env = _param.BattleEnv;
            // The launcher comes first because the executor takes its Sys; the putter needs the
            // queue and the executor, and the section container needs the putter.
            _eventLauncher = new EventLauncher(_param.MainModule, env, _param.EventSystemContext, _param.WazaData, _param.SectionUtil);
            _serverCommandQueue = new ServerCommandQueue();
            _serverCommandExecutor = new ServerCommandExecutor(_param.MainModule, env, _eventLauncher.Sys, _intrudePokeInRequest);
            _serverCommandPutter = new ServerCommandPutter(_serverCommandQueue, _serverCommandExecutor, env);
            _sectionSharedData = new SectionSharedData();
            _pokeActionContainer = new PokeActionContainer();
            _sectionContainer = new SectionContainer(
                _param.MainModule, env,
                _serverCommandPutter, _serverCommandPutter,
                _eventLauncher, _sectionSharedData, _pokeActionContainer,
                _param.WazaData, _serverCommandQueue);
            // The launcher is built before the section container, so it receives the section
            // objects only afterward.
            _eventLauncher.SetSectionObjects(_sectionContainer, _sectionSharedData, _pokeActionContainer, _sectionSharedData.GetPokeChangeRequest());
            // Connects CheckFuin in FieldStatus to this battle's environment.
            env.GetFieldStatus().SetFuinChecker(new FuinChecker(env));
            return;
        }

        // On later calls, only the queue, the actions, the interrupts and the change requests are
        // reset.
        _serverCommandQueue.Initialize();
        _pokeActionContainer.Clear();
        _sectionSharedData.GetInterruptAccessor().Clear();
        _sectionSharedData.GetPokeChangeRequest().Clear();
    }

    /// <summary>
    /// Returns null before the first Initialize; the other getters also return null until then,
    /// except the intrude request.
    /// </summary>
    public PokeChangeRequest GetPokeChangeRequest() => _sectionSharedData?.GetPokeChangeRequest();
    public IntrudePokeInRequest GetIntrudePokeInRequest() => _intrudePokeInRequest;
    public SectionContainer GetSectionContainer() => _sectionContainer;
    public ServerCommandExecutor GetServerCommandExecutor() => _serverCommandExecutor;
    public ServerCommandQueue GetServerCommandQueue() => _serverCommandQueue;

    /// <summary>
    /// ふういんの判定：ポケモンの関係とワザをバトル環境から引く。
    /// </summary>
    private sealed class FuinChecker : IFuinChecker
    {
        private readonly BattleEnv.BattleEnv _battleEnv;

        public FuinChecker(BattleEnv.BattleEnv battleEnv)
        {
            _battleEnv = battleEnv;
        }

        public bool IsFriendPokeID(byte attackerPokeID, byte fuinPokeID)
            => _battleEnv.GetBattleEnvUtil().IsFriendPokeId(attackerPokeID, fuinPokeID);

        public bool CanUnitUseMove(byte pokeID, WazaNo waza)
        {
            var unit = _battleEnv.GetPokeCon().GetUnitParam(pokeID);
            // A missing unit cannot use the move; otherwise, a search index below 4 counts as
            // knowing it.
            return unit != null && unit.WAZA_SearchIdx(waza) < 4;
        }
    }
}
