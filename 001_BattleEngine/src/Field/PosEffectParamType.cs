namespace BattleEngine.Field
{
    /// <summary>
    /// 位置効果で使用できるデータ型の管理定数
    /// </summary>
    public enum PosEffectParamType
    {
        /// <summary>使っていない</summary>
        None,

        /// <summary>溜め攻撃</summary>
        DelayAttack,

        /// <summary>遅延回復</summary>
        DelayRecover,
    }
}
