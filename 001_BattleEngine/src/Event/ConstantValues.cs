namespace BattleEngine.Event
{
    /// <summary>
    /// バトル全般で使う定数
    /// </summary>
    public static class ConstantValues
    {
        /// <summary>道具なし</summary>
        public const ushort ITEM_DUMMY_DATA = 0;
    }

    /// <summary>
    /// イベントシステムの定数
    /// </summary>
    public static class ConstantValuesEvent
    {
        /// <summary>ファクター1つが持つワーク領域の数</summary>
        public const int EVENT_HANDLER_WORK_ELEMS = 8;
        /// <summary>同時に登録できるファクターの最大数</summary>
        public const int EVENT_FACTOR_MAX = 128;
    }
}
