namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Tagged origin of a damage event. Covers direct move damage, passive damage
    /// from weather / status / held item, ability damage, and miscellaneous
    /// move-emitted damage (recoil, one-hit KO, Struggle, etc.).
    /// </summary>
    public enum DamageCause : byte
    {
        Other = 0,
        Weather,
        Confusion,
        Move,

        MoveRecoil,
        OneHitKnockout,
        NeedleGuard,
        BurningJealousy,
        SelfDestruct,
        FinalGambit,
        LunarDance,
        HealingWish,
        Perish,
        LifeOrb,
        Substitute,
        Curse,
        PainSplit,
        BellyDrum,
        Struggle,
        HighJumpKickFail,

        // Damage from abilities.
        RoughSkin,
        IronBarbs,
        Aftermath,
        SunPower,
        DrySkin,
        Nightmare,
        LiquidOoze,
        PopBomb,

        // Damage from held items.
        OaksFruitBerry,
        LifeOrbItem,

        // ---- passive damage from held items / entry hazards ----
        BlackSludge,
        StickyBarb,
        RockyHelmet,
        StealthRock,
        Spikes,

        // ---- passive damage from status conditions ----
        Burning,
        LeechSeed,
        Bind,
        Poison,
        Burn,
        BadDream,
        StatusCurse,

        PerishSong,

        PowderMove,
        // Names the item handlers use.
        WazaDmageSpikes = Spikes,
        WazaDmageStoneEdge = StealthRock,
        WazaDmagePayCrash_ByGuard = HighJumpKickFail,
        WazaDmageHpAbsorbBlock = LiquidOoze,
        // ---- damage from the user's own two-turn sun moves ----
        WazaDamageSOLARBEAM,
        WazaDamageSOLARBLADE,
        WazaDamageSOLARBLADEGI,
    }
}
