/*
 * Builds one battle from setup parameters and loaded data, and returns the objects callers keep in
 * a BattleContext. CreateBattle creates the main module and fills the static data systems. It then
 * creates the battle environment around a fresh event factor container and the adapters that
 * expose it to event handlers. Next it creates the server, which builds the driver from the
 * assembled parameters, and the command processor built from that driver's executor, queue and
 * intrude request. Last it registers the player's client. Several steps write static state (data
 * systems, a helper delegate, handler dependencies) that the returned context does not own.
 */
using BattleEngine.Adapter;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Director;
using BattleEngine.Event;
using BattleEngine.Section;

namespace BattleEngine.MainSystem;

/// <summary>
/// ゲーム全体への戦闘導入情報を生成する。
/// C++ 版の各種生成処理を束ねる共通層。
/// </summary>
public static class BattleSetup
{
    /// <summary>
    /// Driver is not stored; it is read from Server on every access.
    /// </summary>
    public sealed class BattleContext
    {
        public MainModule MainModule { get; init; } = null!;
        public BattleEnv.BattleEnv BattleEnv { get; init; } = null!;
        public BattleServer Server { get; init; } = null!;
        public BattleDriver Driver { get => Server.GetBattleDriverConcrete(); }
        public ServerCommandProcessor CommandProcessor { get; init; } = null!;
        public IWazaDataProvider WazaData { get; init; } = null!;
    }

    public static BattleContext CreateBattle(SetupParam setupParam, Data.Loaders.DataRegistry dataRegistry, Daldedor.Party.IBattleUnitFactory? battleUnitFactory = null)
    {
        // 1. MainModule
        MainModule mainModule = new(setupParam);

        // WazaDataProvider の生成と WazaDataSystem の初期化
        var wazaData = new WazaDataProvider(dataRegistry);
        // These are static initializers, so the data they load lives outside the returned context.
        WazaDataSystem.Initialize(dataRegistry);
        PersonalDataSystem.Initialize(dataRegistry);
        // Item parameters come from the binary item table beside the JSON data.
        var itemDatPath = System.IO.Path.Combine(dataRegistry.ResourceBasePath, "item", "item.dat");
        // When item.dat is absent under the resource base path, the item table is left
        // uninitialized and setup continues without error.
        if (System.IO.File.Exists(itemDatPath)) ItemDataSystem.Initialize(itemDatPath);

        // 静的データアダプター
        Daldedor.Unit.BattleCalcHelpers.IsNeverChangeTokuseiFunc = TokuseiDataSystem.IsNeverChange;

        // 2. BattleEnv
        var eventFactorContainer = new EventFactorContainer();
        // The constructor and Initialize below receive the same values and the same
        // eventFactorContainer instance, so the container the environment holds is the one later
        // reached through BattleEventSystemContext.
        BattleEnv.BattleEnv battleEnv = new(new BattleEnv.BattleEnv.SetupParam
        {
            Rule = setupParam.Rule,
            MultiMode = BattleMultiMode.None,
            CommMode = setupParam.CommMode,
            Competitor = setupParam.Competitor,
            MainModuleQuery = mainModule,
            BattleUnitFactory = battleUnitFactory,
            EventFactorContainer = eventFactorContainer,
        });
        battleEnv.Initialize(new BattleEnv.BattleEnv.SetupParam
        {
            Rule = setupParam.Rule,
            MultiMode = BattleMultiMode.None,
            CommMode = setupParam.CommMode,
            Competitor = setupParam.Competitor,
            MainModuleQuery = mainModule,
            BattleUnitFactory = battleUnitFactory,
            EventFactorContainer = eventFactorContainer
        });

        // IWazaDataProvider に IBattleCalcProvider を統合した adapter
        // C++: WazaDataSystem が直接計算するメソッド（ダメージ計算等）も
        //       Handler 側で IWazaDataProvider 経由で呼ばれるため、
        //       adapter 内で WazaDataSystem に委譲する。
        var battleCalcProvider = new BattleTableProvider(mainModule.GetBattleCalcInstance(), wazaData);

        // 3. IEventSystemContext, ISectionUtil の生成
        var eventSystemContext = new BattleEventSystemContext(battleEnv);
        // One adapter object is passed twice to InjectDependencies and once to the driver
        // parameters, so handlers and driver query the same main module and environment.
        var sectionUtil = new BattleSectionUtilAdapter(mainModule, battleEnv);

        // Event.Handler.HandlerCommon のインジェクト (InjectDependencies 経由)
        BattleEngine.Event.Handler.HandlerCommon.InjectDependencies(
            battleCalcProvider,
            sectionUtil,
            sectionUtil);

        // 4. BattleDriver.SetupParam の構築
        var driverParam = new BattleDriver.SetupParam
        {
            MainModule = mainModule,
            BattleEnv = battleEnv,
            EventSystemContext = eventSystemContext,
            WazaData = wazaData,
            SectionUtil = sectionUtil,
        };

        // 5. BattleServer の生成
        var localFactory = new LocalCommunicationModuleFactory();
        var adapterFactory = new AdapterFactory();
        adapterFactory.Setup(new AdapterFactory.SetupParam { LocalCommunicationModuleFactory = localFactory });
        // The server builds its driver from driverParam, so every field set above must exist
        // before this call; the random seed comes from the main module.
        var server = new BattleServer(mainModule, mainModule.GetRandomSeed(), battleEnv, driverParam, adapterFactory);

        // 6. ServerCommandProcessor の生成
        var concreteDriver = server.GetBattleDriverConcrete();
        // Takes the executor, queue and intrude request from the server's own driver, so commands
        // processed here act on the same driver the context exposes.
        var serverCommandProcessor = new ServerCommandProcessor(
            mainModule, battleEnv,
            concreteDriver.GetServerCommandExecutor(),
            concreteDriver.GetServerCommandQueue(),
            concreteDriver.GetIntrudePokeInRequest());

        // 7. UIクライアントの登録 (プレイヤーサイド)
        server.RegisterClient(setupParam.PlayerCommPos);

        // WazaData here is the registry-backed provider, not the BattleTableProvider handed to
        // event handlers.
        return new BattleContext
        {
            MainModule = mainModule,
            BattleEnv = battleEnv,
            Server = server,
            CommandProcessor = serverCommandProcessor,
            WazaData = wazaData,
        };
    }
}
