namespace BattleEngine.Core.Types;

/// <summary>
/// Species numbers (the dex number the personal data is keyed by:
/// personal_data_NNNN_FF.json). Only the species that the engine names are listed.
/// </summary>
public enum DevNo : ushort
{
    Null = 0,
    Pikachu = 25,
    Kamonegi = 83,
    Karakara = 104,
    Garagara = 105,
    Metamon = 132,
    Powarun = 351,
    Ratiasu = 380,
    Ratiosu = 381,
    Cherimu = 421,
    Dhiaruga = 483,
    Parukia = 484,
    Girathina = 487,
    Daakurai = 491,
    Sheimi = 492,
    Aruseusu = 493,
    Hihidaruma = 555,
    Meroess = 648,
    Floette = 670,
    Girugarudo = 681,
    Zigarude = 718,
    Huupa = 720,
    /// <summary>The species whose ability changes its form by HP (schooling).</summary>
    Ouryuu = 746,
    Siruvhadhi = 773,
    Meteno = 774,
    Negiganto = 865,
    Morupeko = 877,
}
