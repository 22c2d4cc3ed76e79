namespace BattleEngine.Event
{
    /// <summary>
    /// 素ダメージ計算パラメーター
    /// </summary>
    public struct BaseDamageParams
    {
        /// <summary>技威力</summary>
        public uint WazaPower;

        /// <summary>攻撃側のレベル</summary>
        public uint AtkLevel;

        /// <summary>攻撃側の攻撃or特攻</summary>
        public uint AtkPower;

        /// <summary>防御側の防御or特防</summary>
        public uint DefGuard;
    }
}
