namespace BattleEngine.Event
{
    /// <summary>
    /// インスタンスの名前を解決できるもの
    /// </summary>
    public interface IEventFactorContainerResolver
    {
        /// <summary>
        /// イベントファクターの取得
        /// </summary>
        EventFactor GetFactor(ushort instanceId);
    }
}
