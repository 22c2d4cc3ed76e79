namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Battle message ids named by their file and number; the value is the number in the name
    /// (the same ids as Section.BattleMessageId).
    /// </summary>
    public enum StringParam_ID : ushort
    {
        CombatWazaMes_003 = 3,
        CombatWazaMes_118 = 118,      ///< こんらんが解けた
        CombatWazaMes_434 = 434,      ///< ふんじんが爆発した
        CombatWazaMes_577 = 577,      ///< こおり状態が解けた
        CombatGenericMes_700 = 700,   ///< 合体技の準備
    }
}
