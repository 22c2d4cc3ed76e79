/*
 * Compile-time battle limits and tuning values kept as const ints, so each use site is compiled
 * with the literal number. Per their comments, the damage and weather ratios use a base of 4096
 * for 100%. Sleep and confusion turns come as min, max and range values. The drain values are
 * divisors of max HP. Some counts repeat here and in BattleDefinitionConstants as separate
 * constants, so changing one does not change the others.
 */
namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Global constants covering battle logic defaults and fixed limits.
    /// </summary>
    public static class BattleConstants
    {
        // ================================================================
        //  Move hit / critical — RNG denominators and defaults
        // ================================================================

        public const int BaseRankDefault = 0;
        /// <summary>
        /// Adding this midpoint to a stage from -6 to +6 gives an index: -6 becomes 0, 0 becomes 6
        /// and +6 becomes 12, which matches HitRatioMin and HitRatioMax.
        /// </summary>
        public const int HitRatioMid = 6;            // normal, -6..+6 → 0..12
        public const int HitRatioMin = 0;
        public const int HitRatioMax = 12;
        /// <summary>
        /// Four critical ranks, 0 through 3 inclusive.
        /// </summary>
        public const int CriticalRankMin = 0;
        public const int CriticalRankMax = 3;

        /// <summary>
        /// On the 4096 base, 3072/4096 is 0.75, so 100 damage becomes 75.
        /// </summary>
        public const int DmgTargetRatioPlural = 3072;   // 75% (double battle)
        public const int DmgTargetRatioNone = 4096;     // 100% (single battle)
        /// <summary>
        /// 1024/4096 is 0.25, so 100 damage becomes 25.
        /// </summary>
        public const int DmgTargetRatioQuarter = 1024;  // 25% (multi-target)

        /// <summary>
        /// 6144/4096 is 1.5, so 100 damage becomes 150; the 2048 below is 0.5 and halves it to 50.
        /// </summary>
        public const int DmgWeatherRatioAdvantage = 6144;  // 150%
        public const int DmgWeatherRatioDisadvantage = 2048; // 50%
        public const int DmgWeatherRatioNone = 4096;

        // ================================================================
        //  Status effect default turn ranges
        // ================================================================

        public const int SleepTurnMin = 2;
        public const int SleepTurnMax = 4;
        /// <summary>
        /// Holds 3, the number of whole turns in the inclusive range 2..4 (2, 3 and 4).
        /// </summary>
        public const int SleepTurnRange = 3;          // SleepTurnMax - SleepTurnMin


        public const int ParalysisExecutePercent = 25;   // fails to move
        /// <summary>
        /// At 50 percent, a speed of 120 becomes 60.
        /// </summary>
        public const int ParalysisAgilityRatio = 50;     // speed halved

        public const int ThawPercent = 20;

        public const int InfatuationExecutePercent = 50;

        /// <summary>
        /// For 160 max HP, poison takes 20, burn (divisor 16) takes 10, and nightmare or curse
        /// (divisor 4) take 40.
        /// </summary>
        public const int PoisonDrainDenominator = 8;      // max HP / 8
        /// <summary>
        /// ToxicMaxTurns and ToxicCountMax both hold 15 but are separate constants, so each has to
        /// be changed on its own.
        /// </summary>
        public const int ToxicMaxTurns = 15;

        public const int BurnDrainDenominator = 16;       // max HP / 16
        public const int BurnDamageRatio = 50;            // 50% damage

        public const int ToxicBaseDenominator = 16;       // max HP / 16
        public const int ToxicCountMax = 15;

        public const int NightmareDrainDenominator = 4;   // max HP / 4
        public const int CurseDrainDenominator = 4;       // max HP / 4
        public const int BindTurnMax = 6;

        public const int ConfusionSelfHitPercent = 33;
        public const int ConfusionTurnMin = 2;
        public const int ConfusionTurnMax = 4;
        /// <summary>
        /// Like SleepTurnRange, 3 counts the turns 2, 3 and 4 inclusive.
        /// </summary>
        public const int ConfusionTurnRange = 3;

        public const int DisableEffectiveTurns = 4;
        public const int TauntEffectiveTurns = 3;

        // ================================================================
        //  Misc effect turn / rank values
        // ================================================================

        public const int StatusTurnPermanent = 255;

        public const int MaxHitCount = 6;                 // multi-hit cap

        public const int WeatherFogHitRatio = 307200;     // 0x4B000
        public const int WeatherTurnDefault = 5;
        /// <summary>
        /// Like StatusTurnPermanent, 255 is the largest value a byte can hold.
        /// </summary>
        public const int WeatherTurnPermanent = 255;

        /// <summary>
        /// Hustle, Sand Veil and Snow Cloak share 3277, and many power ratios share 6144, but each
        /// is its own constant and can be retuned alone.
        /// </summary>
        public const int AbilityTangledFeetHitRatio = 2048;
        public const int AbilityHustleHitRatio = 3277;
        public const int AbilityCompoundEyesHitRatio = 5325;
        public const int AbilitySandVeilHitRatio = 3277;
        public const int AbilitySnowCloakHitRatio = 3277;

        public const int AbilityHustleAttackRatio = 6144;
        public const int AbilityIronFistPowerRatio = 4915;
        public const int AbilityRecklessPowerRatio = 4915;
        public const int AbilityPlusPowerRatio = 6144;
        public const int AbilityMinusPowerRatio = 6144;
        public const int AbilityFlowerGiftAttackRatio = 6144;
        public const int AbilityFlowerGiftSpDefRatio = 6144;
        public const int AbilityFlashFirePowerRatio = 6144;
        public const int AbilityTechnicianPowerRatio = 6144;
        public const int AbilityQuickFeetSpdRatio = 6144;
        public const int AbilitySlowStartTurns = 5;
        public const int AbilitySlowStartSpdRatio = 2048;
        public const int AbilitySlowStartAtkRatio = 2048;
        public const int AbilityMarvelScaleSpDefRatio = 6144;

        /// <summary>
        /// All five percent chances here hold 30.
        /// </summary>
        public const int AbilityPoisonPointPercent = 30;
        public const int AbilityFlameBodyPercent = 30;
        public const int AbilityStaticPercent = 30;
        public const int AbilityEffectSporePercent = 30;
        public const int AbilityCuteCharmPercent = 30;

        // ================================================================
        //  Server protocol / party-level invariants (fixed by design)
        // ================================================================

        public const int AgilityMax = 10000;               // 0x2710
        public const int MaxPokeLevel = 100;
        public const int PokeWeightMin = 1;

        /// <summary>
        /// BattleDefinitionConstants declares this again with the same value 0, and MaxClients
        /// below matches its ClientCount of 5.
        /// </summary>
        public const int StandalonePlayerClientId = 0;

        /// <summary>
        /// Bonus money caps at five digits and regular money at six.
        /// </summary>
        public const int BonusMoneyMax = 99999;            // Bonus money cap
        public const int RegularMoneyMax = 999999;         // Regular money cap

        /// <summary>
        /// Indices 0..5 give six positions, the same count as MaxExistPos and MaxFrontPoke.
        /// </summary>
        public const int MaxPosIndex = 5;                  // 0..5
        public const int MaxPartyMembers = 6;              // per player

        public const int MaxFrontPoke = 6;
        public const int MaxTurnCount = 9999;
        public const int MaxShooterEnergy = 14;

        public const int RotateCount = 3;
        public const int MaxCaptureBallShakes = 3;
        public const int MaxClientActionsPerTurn = 6;
        public const int BgmFadeoutFrames = 30;
        public const int MaxStringArgs = 8;
        public const int MaxCapturePoke = 10;
        public const int MaxPartyAddPoke = 5;

        // Network limits.
        public const int MaxClients = 5;
        public const int MaxIntrudePoke = 25; // total intrusion pokémon cap


        public const int StdStringBufferLength = 1600; // Standard string buffer capacity
        public const int MaxExistPos = 6;      // Maximum simultaneous battle positions
    }
}
