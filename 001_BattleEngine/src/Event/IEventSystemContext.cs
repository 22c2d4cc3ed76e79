namespace BattleEngine.Event
{
    /// <summary>
    /// イベントシステム上に必要なインターフェース
    /// </summary>
    public interface IEventSystemContext
    {
        /// <summary>
        /// ファクターの登場を確認している箱を取得
        /// </summary>
        EventFactorContainer GetEventFactorContainer();

        /// <summary>
        /// ファクターの持つハンドラ呼び出しスキップ情報をチェック
        /// </summary>
        bool CheckHandlerSkip(EventFactor factor, EventID eventId);
    }
}
