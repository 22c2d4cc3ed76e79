namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Battlefield terrain/status presence.
    /// </summary>
    public enum BattleGround : byte
    {
        /// <summary>
        /// Zero means no terrain is active. Max counts the terrains and is not one itself.
        /// </summary>
        None = 0,
        Grassy,
        Misty,
        Electric,
        Psychic,

        Max,
    }
}
