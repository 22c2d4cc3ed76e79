/*
 * Answers yes/no questions about an ability by membership in fixed hash sets, one set per
 * question, each exposed through a one-line static method at the end. The sets are built once,
 * when the class is first used, and this code never changes them afterwards. An ability missing
 * from a set simply gets false. Three of the questions share a single set instance, and the other
 * sets are separate lists that overlap heavily.
 */
using System.Collections.Generic;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Ability (tokusei) data system — conditional query helpers.
/// </summary>
public static class TokuseiDataSystem
{
    /// <summary>
    /// The widest of the fail lists: 25 abilities. Every member of the trace and skill-swap sets is
    /// also in here.
    /// </summary>
    private static readonly HashSet<TokuseiNo> FailNarikiriSet = new()
    {
        TokuseiNo.Nakamadukuri, // 25
        TokuseiNo.Tokyo,        // 36
        TokuseiNo.Otoku,        // 59
        TokuseiNo.Zyotyaku,     // 121
        TokuseiNo.Mouka,        // 122
        TokuseiNo.Syokou,       // 149
        TokuseiNo.Sousyoku,     // 150
        TokuseiNo.Dassi,        // 161
        TokuseiNo.Hensin,       // 176
        TokuseiNo.Nigeasi,      // 197
        TokuseiNo.Tuyomekesi,   // 208
        TokuseiNo.BodyArmor,    // 209
        TokuseiNo.Doryoku,      // 210
        TokuseiNo.StoneAser,    // 211
        TokuseiNo.Daimoubuu,    // 213
        TokuseiNo.Hosiguregyo,  // 222
        TokuseiNo.Huuin,        // 223
        TokuseiNo.Esupa,        // 225
        TokuseiNo.MinusSizen,   // 248
        TokuseiNo.PlusSizen,    // 256
        TokuseiNo.Ibutaki,      // 258
        TokuseiNo.Hisitu,       // 278
        TokuseiNo.Sokuhou,      // 279
        TokuseiNo.TokkyuHagane, // 281
        TokuseiNo.Endureance,   // 282
    };

    /// <summary>
    /// The same instance as FailNarikiriSet, not a copy, so any change to one set's contents would
    /// change all three answers.
    /// </summary>
    private static readonly HashSet<TokuseiNo> FailReceiverSet = FailNarikiriSet;
    /// <summary>
    /// Also the FailNarikiriSet instance; IsFailNarikiri, IsFailReceiver and IsFailNakamaDukuri
    /// therefore always agree.
    /// </summary>
    private static readonly HashSet<TokuseiNo> FailNakamaDukuriSet = FailNarikiriSet;

    /// <summary>
    /// Equal to FailNarikiriSet without Nakamadukuri, so IsFailTrace is false for that one ability
    /// even though the shared set lists it.
    /// </summary>
    private static readonly HashSet<TokuseiNo> FailTraceSet = new()
    {
        TokuseiNo.Tokyo,
        TokuseiNo.Otoku,
        TokuseiNo.Zyotyaku,
        TokuseiNo.Mouka,
        TokuseiNo.Syokou,
        TokuseiNo.Sousyoku,
        TokuseiNo.Dassi,
        TokuseiNo.Hensin,
        TokuseiNo.Nigeasi,
        TokuseiNo.Tuyomekesi,
        TokuseiNo.BodyArmor,
        TokuseiNo.Doryoku,
        TokuseiNo.StoneAser,
        TokuseiNo.Daimoubuu,
        TokuseiNo.Hosiguregyo,
        TokuseiNo.Huuin,
        TokuseiNo.Esupa,
        TokuseiNo.MinusSizen,
        TokuseiNo.PlusSizen,
        TokuseiNo.Ibutaki,
        TokuseiNo.Hisitu,
        TokuseiNo.Sokuhou,
        TokuseiNo.TokkyuHagane,
        TokuseiNo.Endureance,
    };

    /// <summary>
    /// FailNarikiriSet without Tokyo, Otoku, Mouka, Sousyoku, Hosiguregyo and Huuin, leaving 19
    /// members.
    /// </summary>
    private static readonly HashSet<TokuseiNo> FailSkillSwapSet = new()
    {
        TokuseiNo.Nakamadukuri,
        TokuseiNo.Zyotyaku,
        TokuseiNo.Syokou,
        TokuseiNo.Dassi,
        TokuseiNo.Hensin,
        TokuseiNo.Nigeasi,
        TokuseiNo.Tuyomekesi,
        TokuseiNo.BodyArmor,
        TokuseiNo.Doryoku,
        TokuseiNo.StoneAser,
        TokuseiNo.Daimoubuu,
        TokuseiNo.Esupa,
        TokuseiNo.MinusSizen,
        TokuseiNo.PlusSizen,
        TokuseiNo.Ibutaki,
        TokuseiNo.Hisitu,
        TokuseiNo.Sokuhou,
        TokuseiNo.TokkyuHagane,
        TokuseiNo.Endureance,
    };

    /// <summary>
    /// Not a subset of the fail lists: TousoSimei, Hojin and Rakutan appear here but in none of the
    /// fail sets, while Nakamadukuri, Tokyo, Otoku, Mouka, Syokou, Sousyoku, Hosiguregyo, Huuin,
    /// PlusSizen and Ibutaki are left out.
    /// </summary>
    private static readonly HashSet<TokuseiNo> NeverChangeSet = new()
    {
        TokuseiNo.Zyotyaku,    // 121
        TokuseiNo.Dassi,       // 161
        TokuseiNo.Hensin,      // 176
        TokuseiNo.Nigeasi,     // 197
        TokuseiNo.Tuyomekesi,  // 208
        TokuseiNo.BodyArmor,   // 209
        TokuseiNo.Doryoku,     // 210
        TokuseiNo.StoneAser,   // 211
        TokuseiNo.Daimoubuu,   // 213
        TokuseiNo.Esupa,       // 225
        TokuseiNo.TousoSimei,  // 241
        TokuseiNo.MinusSizen,  // 248
        TokuseiNo.Hojin,       // 266
        TokuseiNo.Rakutan,     // 267
        TokuseiNo.Hisitu,      // 278
        TokuseiNo.Sokuhou,     // 279
        TokuseiNo.TokkyuHagane, // 281
        TokuseiNo.Endureance,  // 282
    };

    /// <summary>
    /// An independent list, mostly distinct from the others; BodyArmor, Nakamadukuri, Mouka and
    /// MinusSizen also appear in the fail lists.
    /// </summary>
    private static readonly HashSet<TokuseiNo> KatayaburiSet = new()
    {
        TokuseiNo.Konjyou,       // 4
        TokuseiNo.Moukaka,       // 5
        TokuseiNo.Eidansekai,    // 6
        TokuseiNo.Massyouhada,   // 7
        TokuseiNo.Murinasyuugyo, // 8
        TokuseiNo.Sima,          // 10
        TokuseiNo.Taizyuu,       // 11
        TokuseiNo.Konousyou,     // 12
        TokuseiNo.Camouflage,    // 15
        TokuseiNo.NikutaiSaisei, // 17
        TokuseiNo.ImpMarm,       // 18
        TokuseiNo.Moukatoguro,   // 19
        TokuseiNo.Mypace,        // 20
        TokuseiNo.Kyuuban,       // 21
        TokuseiNo.Nakamadukuri,  // 25
        TokuseiNo.Huyuu,         // 26
        TokuseiNo.Kuriabodi,     // 29
        TokuseiNo.Hiraisin,      // 31
        TokuseiNo.Seisinryoku,   // 39
        TokuseiNo.Magumanoyoroi, // 40
        TokuseiNo.Mizunobeeru,   // 41
        TokuseiNo.Bouon,         // 43
        TokuseiNo.Atuisibou,     // 47
        TokuseiNo.Surudoime,     // 51
        TokuseiNo.Kairikibasami, // 52
        TokuseiNo.Netuboufu,     // 60
        TokuseiNo.Husiginauroko, // 63
        TokuseiNo.Fuka,          // 72
        TokuseiNo.Nemuriekisu,   // 73
        TokuseiNo.Oyasai,        // 75
        TokuseiNo.Kuisimboukara, // 77
        TokuseiNo.Syokaku,       // 78
        TokuseiNo.Inyou,         // 81
        TokuseiNo.Hayaasi,       // 85
        TokuseiNo.Tanbanokeno,   // 86
        TokuseiNo.Kusuriooku,    // 87
        TokuseiNo.Ranbousya,     // 102
        TokuseiNo.KireAji,       // 109
        TokuseiNo.Zyoukinaku,    // 111
        TokuseiNo.Syakunetu,     // 114
        TokuseiNo.AnteiMyaku,    // 116
        TokuseiNo.Mouka,         // 122
        TokuseiNo.Pressure,      // 126
        TokuseiNo.Amehuribozu,   // 132
        TokuseiNo.Mudanimasayan, // 134
        TokuseiNo.Katakoradaki,  // 135
        TokuseiNo.Makennki,      // 136
        TokuseiNo.Teisin,        // 140
        TokuseiNo.Kyousei,       // 142
        TokuseiNo.Mimizawari,    // 145
        TokuseiNo.Mizuvale,      // 147
        TokuseiNo.Sororu,        // 156
        TokuseiNo.Syoutotu,      // 157
        TokuseiNo.Exsupreme,     // 165
        TokuseiNo.Hudousuke,     // 166
        TokuseiNo.Mutiyaku,      // 169
        TokuseiNo.MadBrood,      // 171
        TokuseiNo.Choaku,        // 175
        TokuseiNo.Uzusio,        // 179
        TokuseiNo.TanduBaku,     // 188
        TokuseiNo.DarkAura,      // 199
        TokuseiNo.BodyArmor,     // 209
        TokuseiNo.Strasimash,    // 214
        TokuseiNo.Point,         // 218
        TokuseiNo.Yotituibi,     // 219
        TokuseiNo.NullPoint,     // 240
        TokuseiNo.Debu,          // 244
        TokuseiNo.Youkai,        // 246
        TokuseiNo.MinusSizen,    // 248
        TokuseiNo.Kaneatume,     // 257
        TokuseiNo.Sabenuru,      // 270
        TokuseiNo.BibiCan,       // 272
        TokuseiNo.Tiume,         // 273
        TokuseiNo.Enrkufyou,     // 274
        TokuseiNo.Kimengaga,     // 275
        TokuseiNo.DokkonDekko,   // 283
        TokuseiNo.RuroinoKonngou, // 284
        TokuseiNo.KitateHatote,  // 285
        TokuseiNo.Soukidaiji,    // 286
        TokuseiNo.Atumareba,     // 287
        TokuseiNo.Kaitaiya,      // 296
        TokuseiNo.Toumeida,      // 297
    };

    /// <summary>
    /// Nine members; all except TousoSimei are also in FailNarikiriSet.
    /// </summary>
    private static readonly HashSet<TokuseiNo> OmmitAfterHensinSet = new()
    {
        TokuseiNo.BodyArmor,   // 209
        TokuseiNo.TousoSimei,  // 241
        TokuseiNo.MinusSizen,  // 248
        TokuseiNo.PlusSizen,   // 256
        TokuseiNo.Ibutaki,     // 258
        TokuseiNo.Hisitu,      // 278
        TokuseiNo.Sokuhou,     // 279
        TokuseiNo.TokkyuHagane, // 281
        TokuseiNo.Endureance,  // 282
    };

    /// <summary>
    /// Each query is a single hash lookup, and an enum value outside every set, including one with
    /// no named member, returns false.
    /// </summary>
    public static bool IsFailNarikiri(TokuseiNo tokuseiNo) => FailNarikiriSet.Contains(tokuseiNo);
    public static bool IsFailReceiver(TokuseiNo tokuseiNo) => FailReceiverSet.Contains(tokuseiNo);
    public static bool IsFailNakamaDukuri(TokuseiNo tokuseiNo) => FailNakamaDukuriSet.Contains(tokuseiNo);
    public static bool IsFailTrace(TokuseiNo tokuseiNo) => FailTraceSet.Contains(tokuseiNo);
    /// <summary>
    /// Unlike the Is methods above, true here means the ability is in the skill-swap fail list.
    /// </summary>
    public static bool CheckSkillSwapFailTokusei(TokuseiNo tokuseiNo) => FailSkillSwapSet.Contains(tokuseiNo);
    public static bool IsNeverChange(TokuseiNo tokuseiNo) => NeverChangeSet.Contains(tokuseiNo);
    public static bool IsKatayaburi(TokuseiNo tokuseiNo) => KatayaburiSet.Contains(tokuseiNo);
    /// <summary>
    /// Checks only the nine-member list above, not NeverChangeSet, although the two share most of
    /// their members.
    /// </summary>
    public static bool IsOmmitAfterHensin(TokuseiNo tokuseiNo) => OmmitAfterHensinSet.Contains(tokuseiNo);
}
