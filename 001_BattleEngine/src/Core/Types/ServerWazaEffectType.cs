namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Effect numbers the server plays by position when a status stops a move. They share their
    /// values with the status effects of Section.BattleEffectNo.
    /// </summary>
    public enum ServerWazaEffectType : ushort
    {
        CureNemuri = 42,  ///< ねむり
        Koori = 45,       ///< こおり
        Shibire = 46,     ///< まひ
        Funjin = 49,      ///< ふんじん
    }
}
