namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Battle side identifier: player (0), foe (1), or side-agnostic
    /// "all" selectors (3/4/5). The `Null` sentinel aliases
    /// <see cref="SideCount"/>.
    /// </summary>
    public enum BattleSide : byte
    {
        /// <summary>Player side</summary>
        Side1st = 0,
        /// <summary>Foe side</summary>
        Side2nd = 1,
        /// <summary>Number of sides</summary>
        SideCount,
        /// <summary>Invalid side</summary>
        Null = SideCount,
        /// <summary>All sides</summary>
        AllSides,
        /// <summary>All sides except the Side1st</summary>
        AllExcept1st,
        /// <summary>All sides except the Side2nd</summary>
        AllExcept2nd,
    }

}
