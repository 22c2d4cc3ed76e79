namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// 技区分定数
    /// </summary>
    public static class WazaCategoryConstants
    {
        /// <summary>簡易効果(WAZACATEGORY_SIMPLEEFFECT)</summary>
        public const byte SimpleEffect = 4;

        /// <summary>(WAZACATEGORY_SIDEEFFECT)</summary>
        public const byte SideEffect = 8;
    }
}
