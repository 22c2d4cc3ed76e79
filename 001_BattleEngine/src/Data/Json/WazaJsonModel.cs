/*
 * Holds one waza file's fields exactly as stored, filled by DataRegistry.GetWaza from
 * waza{id:D4}.json and cached per WazaNo. Nothing is converted here: text-valued keys such as
 * type, category, damageType, sickID and target stay raw strings, and ints and bools are copied as
 * written. The registry uses default serializer options, so every attribute string has to match
 * its key with exact case and spelling. Any key the file has but no property names is ignored.
 */
using System;
using System.Text.Json.Serialization;

namespace BattleEngine.Data.Json;

/// <summary>
/// Raw JSON model for waza_XXXX.json.
/// </summary>
public sealed class WazaJsonModel
{
    [JsonPropertyName("wazaNo")]
    public int WazaNo { get; set; }

    /// <summary>
    /// Read as a string, so a numeric version in the file would fail with default options.
    /// </summary>
    [JsonPropertyName("version")]
    public string Version { get; set; } = "";

    [JsonPropertyName("isValid")]
    public bool IsValid { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// Kept as raw text. Any mapping to a type value happens outside this class.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "";

    [JsonPropertyName("category")]
    public string Category { get; set; } = "";

    [JsonPropertyName("power")]
    public int Power { get; set; }

    [JsonPropertyName("hitPer")]
    public int HitPer { get; set; }

    [JsonPropertyName("basePP")]
    public int BasePP { get; set; }

    [JsonPropertyName("priority")]
    public int Priority { get; set; }

    [JsonPropertyName("damageType")]
    public string DamageType { get; set; } = "";

    /// <summary>
    /// The minimum and maximum are read separately, and nothing here checks that HitCountMin is at
    /// most HitCountMax.
    /// </summary>
    [JsonPropertyName("hitCountMax")]
    public int HitCountMax { get; set; }

    [JsonPropertyName("hitCountMin")]
    public int HitCountMin { get; set; }

    [JsonPropertyName("sickID")]
    public string SickID { get; set; } = "";

    [JsonPropertyName("sickPer")]
    public int SickPer { get; set; }

    /// <summary>
    /// The turn bounds are read separately, with no ordering check between them.
    /// </summary>
    [JsonPropertyName("sickTurnMin")]
    public int SickTurnMin { get; set; }

    [JsonPropertyName("sickTurnMax")]
    public int SickTurnMax { get; set; }

    [JsonPropertyName("sickCont")]
    public string SickCont { get; set; } = "";

    [JsonPropertyName("criticalRank")]
    public int CriticalRank { get; set; }

    [JsonPropertyName("shrinkPer")]
    public int ShrinkPer { get; set; }

    [JsonPropertyName("target")]
    public string Target { get; set; } = "";

    /// <summary>
    /// Three numbered slots for each rankEff family. A slot missing in the file leaves "" for the
    /// type and 0 for the value and percent.
    /// </summary>
    [JsonPropertyName("rankEffType1")]
    public string RankEffType1 { get; set; } = "";

    [JsonPropertyName("rankEffType2")]
    public string RankEffType2 { get; set; } = "";

    [JsonPropertyName("rankEffType3")]
    public string RankEffType3 { get; set; } = "";

    [JsonPropertyName("rankEffValue1")]
    public int RankEffValue1 { get; set; }

    [JsonPropertyName("rankEffValue2")]
    public int RankEffValue2 { get; set; }

    [JsonPropertyName("rankEffValue3")]
    public int RankEffValue3 { get; set; }

    [JsonPropertyName("rankEffPer1")]
    public int RankEffPer1 { get; set; }

    [JsonPropertyName("rankEffPer2")]
    public int RankEffPer2 { get; set; }

    [JsonPropertyName("rankEffPer3")]
    public int RankEffPer3 { get; set; }

    [JsonPropertyName("gPower")]
    public int GPower { get; set; }

    /// <summary>
    /// All these flag properties are bool, so the file has to give true or false; a numeric flag
    /// throws during deserialization.
    /// </summary>
    [JsonPropertyName("touch")]
    public bool Touch { get; set; }

    [JsonPropertyName("tame")]
    public bool Tame { get; set; }

    [JsonPropertyName("tire")]
    public bool Tire { get; set; }

    [JsonPropertyName("mamoru")]
    public bool Mamoru { get; set; }

    [JsonPropertyName("magicCoat")]
    public bool MagicCoat { get; set; }

    [JsonPropertyName("yokodori")]
    public bool Yokodori { get; set; }

    [JsonPropertyName("oumu")]
    public bool Oumu { get; set; }

    [JsonPropertyName("punch")]
    public bool Punch { get; set; }

    [JsonPropertyName("sound")]
    public bool Sound { get; set; }

    [JsonPropertyName("flying")]
    public bool Flying { get; set; }

    [JsonPropertyName("koorimelt")]
    public bool Koorimelt { get; set; }

    [JsonPropertyName("triplefar")]
    public bool Triplefar { get; set; }

    [JsonPropertyName("kaifukuFuuji")]
    public bool KaifukuFuuji { get; set; }

    [JsonPropertyName("migawariThru")]
    public bool MigawariThru { get; set; }

    [JsonPropertyName("skyBattleFail")]
    public bool SkyBattleFail { get; set; }

    [JsonPropertyName("effectToFriend")]
    public bool EffectToFriend { get; set; }

    [JsonPropertyName("dance")]
    public bool Dance { get; set; }

    [JsonPropertyName("yubiwofuruPermit")]
    public bool YubiwofuruPermit { get; set; }

    [JsonPropertyName("failEncore")]
    public bool FailEncore { get; set; }

    [JsonPropertyName("failSakidori")]
    public bool FailSakidori { get; set; }

    [JsonPropertyName("delayAttack")]
    public bool DelayAttack { get; set; }

    [JsonPropertyName("pressureEffective")]
    public bool PressureEffective { get; set; }

    [JsonPropertyName("combi")]
    public bool Combi { get; set; }

    /// <summary>
    /// Attribute strings are used exactly as written, with their own casing and spelling, because
    /// matching is case-sensitive and exact.
    /// </summary>
    [JsonPropertyName("negotoOmmit")]
    public bool NegotoOmmit { get; set; }

    [JsonPropertyName("nekoNoteOmmit")]
    public bool NekoNoteOmmit { get; set; }

    [JsonPropertyName("manekkoOmmit")]
    public bool ManekkoOmmit { get; set; }

    [JsonPropertyName("saihaiOmmit")]
    public bool SaihaiOmmit { get; set; }

    [JsonPropertyName("oyakoaiOmit")]
    public bool OyakoaiOmit { get; set; }

    [JsonPropertyName("notDisplayUiAffinity")]
    public bool NotDisplayUiAffinity { get; set; }

    [JsonPropertyName("aiSeqNo")]
    public int AiSeqNo { get; set; }

    [JsonPropertyName("tikarazukuEffecive")]
    public bool TikarazukuEffecive { get; set; }

    [JsonPropertyName("damageRecoverRatio")]
    public int DamageRecoverRatio { get; set; }

    [JsonPropertyName("hpRecoverRatio")]
    public int HpRecoverRatio { get; set; }

    /// <summary>
    /// Null when ha_data is absent or explicitly null.
    /// </summary>
    [JsonPropertyName("ha_data")]
    public WazaHaData? HaData { get; set; }
}
