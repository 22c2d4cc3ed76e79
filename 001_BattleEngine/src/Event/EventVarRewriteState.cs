namespace BattleEngine.Event
{
    /// <summary>
    /// 操作状態
    /// </summary>
    public enum EventVarRewriteState : byte
    {
        /// <summary>操作フリー</summary>
        Free,

        /// <summary>一回操作したらロックに移行</summary>
        Once,

        /// <summary>操作終了</summary>
        End,

        /// <summary>操作回数無限</summary>
        Mul,

        /// <summary>操作ロック中</summary>
        Lock,
    }
}
