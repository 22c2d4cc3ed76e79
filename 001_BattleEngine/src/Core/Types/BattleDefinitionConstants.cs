namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Constants that define the battle system and fixed design invariants.
    /// </summary>
    public static class BattleDefinitionConstants
    {
        // ================================================================
        //  Battle design
        // ================================================================

        public const int MaxMoveSlots = 4;     // moves per Pokémon

        /// <summary>
        /// Sex codes 0..2 are plain ints, not an enum, so out-of-range values are not rejected by
        /// type.
        /// </summary>
        public const int SexMale = 0;
        public const int SexFemale = 1;
        public const int SexUnknown = 2;

        // ================================================================
        //  Client slot assignments
        // ================================================================

        public const int StandalonePlayerClientId = 0; // Controls the player (human)
        public const int StandaloneEnemy1ClientId = 1;
        public const int StandaloneFriendClientId = 2;
        public const int StandaloneEnemy2ClientId = 3;

        /// <summary>
        /// Valid client ids are 0..4.
        /// </summary>
        public const int ClientCount = 5;          // total client slots
        /// <summary>
        /// This equals ClientCount, so any index below it is a real slot.
        /// </summary>
        public const int ClientIdNull = 5;          // invalid / unassigned client sentinel
        /// <summary>
        /// 255 sits outside 0..ClientCount and must not be used to index per-client arrays.
        /// </summary>
        public const int ClientIdSpectator = 255;        // reserved for spectator mode

        // ================================================================
        //  Protocol-intrinsic numeric values (not re-tunable)
        //
        //  These define the network wire format version and the recording
        //  buffer layout.
        // ================================================================

        public const int NetServerVersion = 110;
        public const int RecordingOperationBufferSize = 3072;
    }
}
