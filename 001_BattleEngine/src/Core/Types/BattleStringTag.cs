namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Set-message ids of move handlers, kept by tag. They follow the numbered ids of
    /// Section.BattleMessageId, which end below 1100.
    /// </summary>
    public enum BattleStringTag : ushort
    {
        WAZA_MSG_KUTIBASISANON1 = 1100,
        WAZA_MSG_KINOMITRAP1,
        WAZA_MSG_SAIHAI1,
        WAZA_MSG_SHADOWSTEAL1,
        WAZA_MSG_OTYAKAI1,
        WAZA_MSG_OTYAKAI2,
        WAZA_SICK_SPEEDDOWN1,
    }
}
