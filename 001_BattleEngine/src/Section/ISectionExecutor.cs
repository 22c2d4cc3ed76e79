namespace BattleEngine.Section;

/// <summary>
/// セクション処理の実行者（SectionContainer）。イベントハンドラへは EventHandlerArgs.SectionContainer として渡る。
/// </summary>
public interface ISectionExecutor
{
}
