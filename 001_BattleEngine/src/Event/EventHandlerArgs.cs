namespace BattleEngine.Event;

/// <summary>
/// 特性実装で使用するイベントハンドラの引数
/// </summary>
public class EventHandlerArgs
{
	/// <summary>
	/// The first six fields are typed object, so a handler must cast each to its concrete type
	/// before use.
	/// </summary>
	public object MainModule;  // 公式 BATTLE_MAIN_WORK*
	public object BattleEnv;   // 公式 BTL_ENVSTATIC*
	public object PokeActionContainer;  // 公式 BTL_POKESELECT_RESULT*
	public object PokeChangeRequest;  // 公式 POKECHANGE_REQUEST_PARAM*
	public object SectionContainer;  // 公式 SCENE_CONTAINER*
	public object SectionSharedData;  // 公式 SCENE_COMMON_WORK*
	public EventSystem EventSystem;   // 公式 EVENT_FACTOR*
	public EventVarSet EventVarSet;     // 公式 int*
	public EventFactor MyFactor;      // このイベントに対応するファクタ
	public EventVar EventWork;        // 現在のイベント変数 (GetVar で参照)
}
