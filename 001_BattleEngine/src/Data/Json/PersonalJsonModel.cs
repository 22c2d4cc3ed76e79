/*
 * Holds one record of a personal data file, filled by System.Text.Json when
 * DataRegistry.GetPersonal reads personal_data_{monsno:D4}_{formno:D2}.json and cached per (DevNo,
 * FormNo) pair. The class has no logic. Each property is bound to its snake_case key only through
 * its JsonPropertyName attribute. Keys missing from the file keep the initializers: 0 for numbers,
 * false for bools, "" for strings, empty arrays for the *_array lists and null for HaData. Callers
 * get the cached instance itself, so a change made through one reference shows up in every later
 * GetPersonal call for that pair.
 */
using System;
using System.Text.Json.Serialization;

namespace BattleEngine.Data.Json;

/// <summary>
/// Raw JSON model for personal_data_*.json.
/// </summary>
public sealed class PersonalJsonModel
{
    /// <summary>
    /// Binding goes by the attribute string, not the C# name, so a property can be renamed freely
    /// but the attribute text must stay equal to the file's key.
    /// </summary>
    [JsonPropertyName("personalDataId")]
    public int PersonalDataId { get; set; }

    /// <summary>
    /// Declared as bool, so the file must hold true or false here; with default options a numeric 0
    /// or 1 makes deserialization throw.
    /// </summary>
    [JsonPropertyName("is_valid")]
    public bool IsValid { get; set; }

    [JsonPropertyName("monsno")]
    public int MonsNo { get; set; }

    [JsonPropertyName("formno")]
    public int FormNo { get; set; }

    /// <summary>
    /// The "" initializer covers only a missing key; an explicit JSON null still sets the property
    /// to null.
    /// </summary>
    [JsonPropertyName("monsname")]
    public string MonsName { get; set; } = "";

    [JsonPropertyName("formname")]
    public string FormName { get; set; } = "";

    [JsonPropertyName("gra_no")]
    public int GraNo { get; set; }

    [JsonPropertyName("gra_form_no")]
    public int GraFormNo { get; set; }

    [JsonPropertyName("gra_region_no")]
    public int GraRegionNo { get; set; }

    /// <summary>
    /// These gra_ fields are ints, not bools, so numeric values are read as given and a JSON true
    /// or false would fail to deserialize.
    /// </summary>
    [JsonPropertyName("gra_has_female_model")]
    public int GraHasFemaleModel { get; set; }

    [JsonPropertyName("gra_has_special_g_model")]
    public int GraHasSpecialGModel { get; set; }

    [JsonPropertyName("gra_meta_data_pattern")]
    public int GraMetaDataPattern { get; set; }

    /// <summary>
    /// Properties are matched by name, not by position, so the stat order here can differ from the
    /// exp_ group below without any effect on reading.
    /// </summary>
    [JsonPropertyName("basic_hp")]
    public int BasicHp { get; set; }

    [JsonPropertyName("basic_atk")]
    public int BasicAtk { get; set; }

    [JsonPropertyName("basic_def")]
    public int BasicDef { get; set; }

    [JsonPropertyName("basic_agi")]
    public int BasicAgi { get; set; }

    [JsonPropertyName("basic_spatk")]
    public int BasicSpatk { get; set; }

    [JsonPropertyName("basic_spdef")]
    public int BasicSpdef { get; set; }

    [JsonPropertyName("type1")]
    public int Type1 { get; set; }

    [JsonPropertyName("type2")]
    public int Type2 { get; set; }

    [JsonPropertyName("get_rate")]
    public int GetRate { get; set; }

    [JsonPropertyName("evolution_rank")]
    public int EvolutionRank { get; set; }

    [JsonPropertyName("no_jump")]
    public int NoJump { get; set; }

    [JsonPropertyName("exp_hp")]
    public int ExpHp { get; set; }

    [JsonPropertyName("exp_atk")]
    public int ExpAtk { get; set; }

    [JsonPropertyName("exp_def")]
    public int ExpDef { get; set; }

    [JsonPropertyName("exp_spatk")]
    public int ExpSpatk { get; set; }

    [JsonPropertyName("exp_spdef")]
    public int ExpSpdef { get; set; }

    [JsonPropertyName("exp_agi")]
    public int ExpAgi { get; set; }

    [JsonPropertyName("wild_item1")]
    public int WildItem1 { get; set; }

    [JsonPropertyName("wild_item2")]
    public int WildItem2 { get; set; }

    [JsonPropertyName("wild_item3")]
    public int WildItem3 { get; set; }

    [JsonPropertyName("sex_vector")]
    public int SexVector { get; set; }

    [JsonPropertyName("egg_birth_count")]
    public int EggBirthCount { get; set; }

    [JsonPropertyName("initial_friendship")]
    public int InitialFriendship { get; set; }

    [JsonPropertyName("egg_group1")]
    public int EggGroup1 { get; set; }

    [JsonPropertyName("egg_group2")]
    public int EggGroup2 { get; set; }

    [JsonPropertyName("grow_type")]
    public int GrowType { get; set; }

    [JsonPropertyName("exp")]
    public int Exp { get; set; }

    [JsonPropertyName("tokusei1")]
    public int Tokusei1 { get; set; }

    [JsonPropertyName("tokusei2")]
    public int Tokusei2 { get; set; }

    [JsonPropertyName("tokusei3")]
    public int Tokusei3 { get; set; }

    [JsonPropertyName("color")]
    public int Color { get; set; }

    [JsonPropertyName("height_cm")]
    public int HeightCm { get; set; }

    [JsonPropertyName("weight_100g")]
    public int Weight100g { get; set; }

    [JsonPropertyName("region_zukan_no")]
    public int RegionZukanNo { get; set; }

    /// <summary>
    /// These flag fields are 64-bit, so values above the int range still load; a number beyond the
    /// long range throws JsonException.
    /// </summary>
    [JsonPropertyName("waza_machine_flag1")]
    public long WazaMachineFlag1 { get; set; }

    [JsonPropertyName("waza_machine_flag2")]
    public long WazaMachineFlag2 { get; set; }

    [JsonPropertyName("waza_machine_flag3")]
    public long WazaMachineFlag3 { get; set; }

    [JsonPropertyName("waza_machine_flag4")]
    public long WazaMachineFlag4 { get; set; }

    [JsonPropertyName("waza_oshie_flag_ultimate")]
    public long WazaOshieFlagUltimate { get; set; }

    [JsonPropertyName("waza_record_flag1")]
    public long WazaRecordFlag1 { get; set; }

    [JsonPropertyName("waza_record_flag2")]
    public long WazaRecordFlag2 { get; set; }

    [JsonPropertyName("waza_record_flag3")]
    public long WazaRecordFlag3 { get; set; }

    [JsonPropertyName("waza_record_flag4")]
    public long WazaRecordFlag4 { get; set; }

    [JsonPropertyName("egg_mons_no")]
    public int EggMonsNo { get; set; }

    [JsonPropertyName("egg_mons_name")]
    public string EggMonsName { get; set; } = "";

    [JsonPropertyName("egg_form_no")]
    public int EggFormNo { get; set; }

    [JsonPropertyName("egg_form_name")]
    public string EggFormName { get; set; } = "";

    /// <summary>
    /// Declared bool, unlike the numeric gra_ fields, so the file must give a JSON boolean for this
    /// key.
    /// </summary>
    [JsonPropertyName("egg_form_no_change_by_kawarazunoishi")]
    public bool EggFormNoChangeByKawarazunoishi { get; set; }

    [JsonPropertyName("egg_form_no_by_kawarazunoishi")]
    public int EggFormNoByKawarazunoishi { get; set; }

    [JsonPropertyName("egg_form_name_kawarazunoishi")]
    public string EggFormNameKawarazunoishi { get; set; } = "";

    /// <summary>
    /// Stays null when ha_data is absent or null, so readers have to check before reaching
    /// EscapeValue.
    /// </summary>
    [JsonPropertyName("ha_data")]
    public PersonalHaData? HaData { get; set; }

    /// <summary>
    /// Array.Empty gives a shared zero-length array when the key is missing, so loops need no null
    /// check unless the file writes an explicit null.
    /// </summary>
    [JsonPropertyName("waza_machine_flag1_array")]
    public int[] WazaMachineFlag1Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_machine_flag2_array")]
    public int[] WazaMachineFlag2Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_machine_flag3_array")]
    public int[] WazaMachineFlag3Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_machine_flag4_array")]
    public int[] WazaMachineFlag4Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_oshie_flag_ultimate_array")]
    public int[] WazaOshieFlagUltimateArray { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_record_flag1_array")]
    public int[] WazaRecordFlag1Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_record_flag2_array")]
    public int[] WazaRecordFlag2Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_record_flag3_array")]
    public int[] WazaRecordFlag3Array { get; set; } = Array.Empty<int>();

    [JsonPropertyName("waza_record_flag4_array")]
    public int[] WazaRecordFlag4Array { get; set; } = Array.Empty<int>();
}

/// <summary>
/// Models the nested ha_data object. Only escape_value is read, and other keys inside it are
/// skipped because default options ignore unknown properties.
/// </summary>
public sealed class PersonalHaData
{
    [JsonPropertyName("escape_value")]
    public int EscapeValue { get; set; }
}
