namespace BattleEngine.Field
{
    /// <summary>
    /// 位置の効果
    /// </summary>
    public enum BtlPosEffect
    {
        /// <summary>願い事</summary>
        Wish = 0,

        /// <summary>月の踊り</summary>
        LunarDance,

        /// <summary>いやしの願い</summary>
        HealingWish,

        /// <summary>溜め技</summary>
        DelayAttack,

        /// <summary>バトンタッチ</summary>
        BatonPass,

        /// <summary>最大数</summary>
        Max,

        /// <summary>無し</summary>
        Null = Max,
    }
}
