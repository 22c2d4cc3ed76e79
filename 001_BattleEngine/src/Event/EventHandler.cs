namespace BattleEngine.Event
{
    /// <summary>
    /// イベントハンドラ型
    /// </summary>
    public delegate void EventHandler(EventHandlerArgs args, uint dependId);
}
