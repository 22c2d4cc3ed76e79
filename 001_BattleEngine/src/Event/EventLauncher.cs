/*
 * Wraps one EventSystem, created in the constructor, together with the battle parts its handlers
 * need, and packs those parts into a new EventHandlerArgs on every call. The section objects
 * arrive later through SetSectionObjects, which has to run before any event fires. An event uses
 * the private shorthands in a fixed order: Push opens a variable frame, the Set calls fill it,
 * CallHandlers runs the handlers, Get reads what they left, and Pop closes the frame. Reads must
 * therefore come before Pop.
 */
using BattleEngine.Core.Math;
using BattleEngine.Section;

namespace BattleEngine.Event
{
    /// <summary>
    /// イベント発行：SectionContainer が呼ぶ Event_* は、それぞれイベント変数を積み、登録された
    /// 全ファクターのハンドラを呼び出し順に呼び、ハンドラが残した値を返す。
    /// </summary>
    public partial class EventLauncher
    {
        private readonly IEventLauncherMainModule _mainModule;
        private readonly BattleEnv.BattleEnv _battleEnv;
        private readonly IWazaDataProvider _wazaData;
        private readonly ISectionUtil _sectionUtil;
        /// <summary>
        /// These stay null until SetSectionObjects runs. CallHandlers suppresses the null check
        /// with !, so an event fired earlier would hand null parts to the handlers.
        /// </summary>
        private object? _sectionContainer;
        private object? _sectionSharedData;
        private object? _pokeActionContainer;
        private object? _pokeChangeRequest;

        /// <summary>イベントシステム本体</summary>
        public EventSystem Sys { get; }

        public EventLauncher(IEventLauncherMainModule mainModule, BattleEnv.BattleEnv battleEnv,
            IEventSystemContext eventSystemContext, IWazaDataProvider wazaData, ISectionUtil sectionUtil)
        {
            _mainModule = mainModule;
            _battleEnv = battleEnv;
            _wazaData = wazaData;
            _sectionUtil = sectionUtil;
            Sys = new EventSystem(eventSystemContext);
        }

        /// <summary>
        /// ハンドラに渡すセクション側の部品を設定する (SectionContainer はこのランチャーを受け取って
        /// 作られるので、作った後で渡す)
        /// </summary>
        public void SetSectionObjects(SectionContainer sectionContainer, SectionSharedData sectionSharedData,
            PokeActionContainer pokeActionContainer, PokeChangeRequest? pokeChangeRequest)
        {
            _sectionContainer = sectionContainer;
            _sectionSharedData = sectionSharedData;
            _pokeActionContainer = pokeActionContainer;
            _pokeChangeRequest = pokeChangeRequest;
        }

        /// <summary>イベントを呼び出す (変数は呼び出し側が積んでおく)</summary>
        private void CallHandlers(EventID eventId)
        {
            // A new args object is built for each call, so fields that EventSystem fills in, such
            // as MyFactor, do not carry over from one event into the next.
            var args = new EventHandlerArgs
            {
                MainModule = _mainModule,
                BattleEnv = _battleEnv,
                PokeActionContainer = _pokeActionContainer!,
                PokeChangeRequest = _pokeChangeRequest!,
                SectionContainer = _sectionContainer!,
                SectionSharedData = _sectionSharedData!,
            };
            Sys.CallHandlers(eventId, args);
        }

        // --- 変数操作の短縮 ---
        private void Push() => Sys.PushVars();
        private void Pop() => Sys.PopVars();
        private void Set(EventVarLabel label, int value) => Sys.SetValue(label, value);
        /// <summary>
        /// Booleans are stored as 1 or 0, and GetBool reads any nonzero value as true.
        /// </summary>
        private void Set(EventVarLabel label, bool value) => Sys.SetValue(label, value ? 1 : 0);
        private void SetConst(EventVarLabel label, int value) => Sys.SetConstValue(label, value);
        private void SetConst(EventVarLabel label, bool value) => Sys.SetConstValue(label, value ? 1 : 0);
        private void SetOnce(EventVarLabel label, int value) => Sys.SetRewriteOnceValue(label, value);
        private void SetOnce(EventVarLabel label, bool value) => Sys.SetRewriteOnceValue(label, value ? 1 : 0);
        /// <summary>
        /// Only the raw fixed-point integer is stored. GetFx wraps that int back into an Fx32
        /// without rescaling.
        /// </summary>
        private void SetMul(EventVarLabel label, Fx32 value, Fx32 min, Fx32 max) => Sys.SetMulValue(label, value.Raw, min, max);
        private int Get(EventVarLabel label) => Sys.GetValue(label);
        private bool GetBool(EventVarLabel label) => Sys.GetValue(label) != 0;
        private Fx32 GetFx(EventVarLabel label) => new(Sys.GetValue(label));
    }
}
