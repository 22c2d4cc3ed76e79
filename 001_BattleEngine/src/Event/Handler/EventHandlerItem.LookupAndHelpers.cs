/*
 * Maps each item number to the factory that builds its event handlers, and provides small helpers
 * for those handlers. GetHandlerGetFunc is the only lookup here: it turns a raw item number into a
 * HandlerGetFunc, or null when the item has no handlers. The other helpers read state through
 * HandlerCommon from the EventHandlerArgs that each handler receives. They can roll a chance, read
 * the held item's parameters, turn the item's attack parameter into a fixed-point multiplier,
 * trigger the item's use, or check whether the event concerns a given Pokémon.
 */
namespace BattleEngine.Event.Handler;

using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Section;
using System.Runtime.InteropServices;

/// <summary>
/// もちものイベントFactory．
/// </summary>
public static partial class EventHandlerItem {

    /// <summary>
    /// Returns the factory delegate for the given item number, or null when the item has no entry.
    /// A null result means the item gets no event handlers, so callers must test for it before
    /// invoking.
    /// </summary>
    private static HandlerGetFunc? GetHandlerGetFunc(ushort itemNo) {
        // The raw number is cast to ItemNo without a range check, so numbers with no enum member
        // reach the discard arm and give null. Several items share one factory: MANPUKUOKOU uses
        // ADD_KoukouNoSippo, SURUDOITUME uses ADD_PintLens and KOUUNNOOKOU uses ADD_OmamoriKoban.
        // Adding an item means adding an arm here; otherwise it silently falls to null.
        return (ItemNo)itemNo switch {
            ItemNo.KURABONOMI => ADD_KuraboNomi,
            ItemNo.KAGONOMI => ADD_KagoNomi,
            ItemNo.TIIGONOMI => ADD_ChigoNomi,
            ItemNo.NANASINOMI => ADD_NanasiNomi,
            ItemNo.MOMONNOMI => ADD_MomonNomi,
            ItemNo.KIINOMI => ADD_KiiNomi,
            ItemNo.RAMUNOMI => ADD_RamNomi,
            ItemNo.HIMERINOMI => ADD_HimeriNomi,
            ItemNo.ORENNOMI => ADD_OrenNomi,
            ItemNo.KINOMIZYUUSU => ADD_KinomiJuice,
            ItemNo.OBONNOMI => ADD_ObonNomi,
            ItemNo.TARAPUNOMI => ADD_TarapuNoMi,
            ItemNo.FIRANOMI => ADD_FiraNomi,
            ItemNo.UINOMI => ADD_UiNomi,
            ItemNo.MAGONOMI => ADD_MagoNomi,
            ItemNo.BANZINOMI => ADD_BanziNomi,
            ItemNo.IANOMI => ADD_IaNomi,
            ItemNo.TIIRANOMI => ADD_TiiraNomi,
            ItemNo.RYUGANOMI => ADD_RyugaNomi,
            ItemNo.KAMURANOMI => ADD_KamuraNomi,
            ItemNo.YATAPINOMI => ADD_YatapiNomi,
            ItemNo.ZUANOMI => ADD_ZuaNomi,
            ItemNo.SANNOMI => ADD_SanNomi,
            ItemNo.SUTAANOMI => ADD_SutaaNomi,
            ItemNo.NAZONOMI => ADD_NazoNomi,
            ItemNo.OKKANOMI => ADD_OkkaNomi,
            ItemNo.ITOKENOMI => ADD_ItokeNomi,
            ItemNo.SOKUNONOMI => ADD_SokunoNomi,
            ItemNo.RINDONOMI => ADD_RindoNomi,
            ItemNo.YATHENOMI => ADD_YacheNomi,
            ItemNo.YOPUNOMI => ADD_YopuNomi,
            ItemNo.BIAANOMI => ADD_BiarNomi,
            ItemNo.SYUKANOMI => ADD_SyukaNomi,
            ItemNo.BAKOUNOMI => ADD_BakouNomi,
            ItemNo.UTANNOMI => ADD_UtanNomi,
            ItemNo.TANGANOMI => ADD_TangaNomi,
            ItemNo.YOROGINOMI => ADD_YorogiNomi,
            ItemNo.KASIBUNOMI => ADD_KasibuNomi,
            ItemNo.HABANNOMI => ADD_HabanNomi,
            ItemNo.NAMONOMI => ADD_NamoNomi,
            ItemNo.RIRIBANOMI => ADD_RiribaNomi,
            ItemNo.HOZUNOMI => ADD_HozuNomi,
            ItemNo.IBANNOMI => ADD_IbanNomi,
            ItemNo.MIKURUNOMI => ADD_MikuruNomi,
            ItemNo.ZYAPONOMI => ADD_JapoNomi,
            ItemNo.RENBUNOMI => ADD_RenbuNomi,
            ItemNo.ROZERUNOMI => ADD_RozeruNomi,
            ItemNo.AKKINOMI => ADD_AkkiNomi,
            ItemNo.SIROIHAABU => ADD_SiroiHerb,
            ItemNo.MENTARUHAABU => ADD_MentalHerb,
            ItemNo.KARABURIHOKEN => ADD_KaraburiHoken,
            ItemNo.HIKARINOKONA => ADD_HikarinoKona,
            ItemNo.KYOUSEIGIPUSU => ADD_KyouseiGipusu,
            ItemNo.SENSEINOTUME => ADD_SenseiNoTume,
            ItemNo.KOUKOUNOSIPPO => ADD_KoukouNoSippo,
            ItemNo.MANPUKUOKOU => ADD_KoukouNoSippo,
            ItemNo.OUZYANOSIRUSI => ADD_OujaNoSirusi,
            ItemNo.SURUDOITUME => ADD_PintLens,
            ItemNo.KOUKAKURENZU => ADD_KoukakuLens,
            ItemNo.PINTORENZU => ADD_PintLens,
            ItemNo.FOOKASURENZU => ADD_FocusLens,
            ItemNo.NONKINOOKOU => ADD_NonkiNoOkou,
            ItemNo.TIKARANOHATIMAKI => ADD_ChikaraNoHachimaki,
            ItemNo.MONOSIRIMEGANE => ADD_MonosiriMegane,
            ItemNo.METARUPAUDAA => ADD_MetalPowder,
            ItemNo.SUPIIDOPAUDAA => ADD_SpeedPowder,
            ItemNo.DENKIDAMA => ADD_DenkiDama,
            ItemNo.NAGANEGI => ADD_Naganegi,
            ItemNo.KOKORONOSIZUKU => ADD_KokoroNoSizuku,
            ItemNo.HUTOIHONE => ADD_FutoiHone,
            ItemNo.KODAWARIHATIMAKI => ADD_KodawariHachimaki,
            ItemNo.KODAWARIMEGANE => ADD_KodawariMegane,
            ItemNo.KODAWARISUKAAHU => ADD_KodawariScarf,
            ItemNo.KIAINOTASUKI => ADD_KiaiNoTasuki,
            ItemNo.KIAINOHATIMAKI => ADD_KiaiNoHachimaki,
            ItemNo.TATUZINNOOBI => ADD_TatsujinNoObi,
            ItemNo.INOTINOTAMA => ADD_InochiNoTama,
            ItemNo.METORONOOMU => ADD_MetroNome,
            ItemNo.NEBARINOKAGIDUME => ADD_NebariNoKagidume,
            ItemNo.KAIGARANOSUZU => ADD_KaigaraNoSuzu,
            ItemNo.HIKARINONENDO => ADD_HikariNoNendo,
            ItemNo.PAWAHURUHAABU => ADD_PowefulHarb,
            ItemNo.TABENOKOSI => ADD_Tabenokosi,
            ItemNo.DOKUDOKUDAMA => ADD_DokudokuDama,
            ItemNo.KAENDAMA => ADD_KaenDama,
            ItemNo.SIRATAMA => ADD_Siratama,
            ItemNo.KONGOUDAMA => ADD_Kongoudama,
            ItemNo.KUROITEKKYUU => ADD_KuroiTekkyuu,
            ItemNo.AKAIITO => ADD_AkaiIto,
            ItemNo.TUMETAIIWA => ADD_TumetaiIwa,
            ItemNo.SARASARAIWA => ADD_SarasaraIwa,
            ItemNo.ATUIIWA => ADD_AtuiIwa,
            ItemNo.SIMETTAIWA => ADD_SimettaIwa,
            ItemNo.KUTTUKIBARI => ADD_KuttukiBari,
            ItemNo.PAWAARISUTO => ADD_PowerWrist,
            ItemNo.PAWAABERUTO => ADD_PowerBelt,
            ItemNo.PAWAARENZU => ADD_PowerLens,
            ItemNo.PAWAABANDO => ADD_PowerBand,
            ItemNo.PAWAAANKURU => ADD_PowerAnkle,
            ItemNo.PAWAAUEITO => ADD_PowerWeight,
            ItemNo.HINOTAMAPUREETO => ADD_HinotamaPlate,
            ItemNo.SIZUKUPUREETO => ADD_SizukuPlate,
            ItemNo.IKAZUTIPUREETO => ADD_IkazutiPlate,
            ItemNo.MIDORINOPUREETO => ADD_MidorinoPlate,
            ItemNo.TURARANOPUREETO => ADD_TuraranoPlate,
            ItemNo.KOBUSINOPUREETO => ADD_KobusinoPlate,
            ItemNo.MOUDOKUPUREETO => ADD_MoudokuPlate,
            ItemNo.DAITINOPUREETO => ADD_DaitinoPlate,
            ItemNo.AOZORAPUREETO => ADD_AozoraPlate,
            ItemNo.HUSIGINOPUREETO => ADD_HusiginoPlate,
            ItemNo.TAMAMUSIPUREETO => ADD_TamamusiPlate,
            ItemNo.GANSEKIPUREETO => ADD_GansekiPlate,
            ItemNo.MONONOKEPUREETO => ADD_MononokePlate,
            ItemNo.RYUUNOPUREETO => ADD_RyuunoPlate,
            ItemNo.KOWAMOTEPUREETO => ADD_KowamotePlate,
            ItemNo.KOUTETUPUREETO => ADD_KoutetsuPlate,
            ItemNo.SEIREIPUREETO => ADD_SeireiPlate,
            ItemNo.OOKINANEKKO => ADD_OokinaNekko,
            ItemNo.KEMURIDAMA => ADD_Kemuridama,
            ItemNo.OMAMORIKOBAN => ADD_OmamoriKoban,
            ItemNo.KOUUNNOOKOU => ADD_OmamoriKoban,
            ItemNo.HAKKINDAMA => ADD_HakkinDama,
            ItemNo.GINNOKONA => ADD_GinNoKona,
            ItemNo.YAWARAKAISUNA => ADD_YawarakaiSuna,
            ItemNo.KATAIISI => ADD_KataiIsi,
            ItemNo.KISEKINOTANE => ADD_KisekiNoTane,
            ItemNo.KUROIMEGANE => ADD_KuroiMegane,
            ItemNo.KUROOBI => ADD_Kuroobi,
            ItemNo.ZISYAKU => ADD_Zisyaku,
            ItemNo.METARUKOOTO => ADD_MetalCoat,
            ItemNo.SINPINOSIZUKU => ADD_SinpiNoSizuku,
            ItemNo.SURUDOIKUTIBASI => ADD_SurudoiKutibasi,
            ItemNo.DOKUBARI => ADD_Dokubari,
            ItemNo.TOKENAIKOORI => ADD_TokenaiKoori,
            ItemNo.NOROINOOHUDA => ADD_NoroiNoOfuda,
            ItemNo.MAGATTASUPUUN => ADD_MagattaSupuun,
            ItemNo.MOKUTAN => ADD_Mokutan,
            ItemNo.RYUUNOKIBA => ADD_RyuunoKiba,
            ItemNo.SIRUKUNOSUKAAHU => ADD_SirukuNoSukaafu,
            ItemNo.AYASIIOKOU => ADD_AyasiiOkou,
            ItemNo.GANSEKIOKOU => ADD_GansekiOkou,
            ItemNo.SAZANAMINOOKOU => ADD_SazanamiNoOkou,
            ItemNo.USIONOOKOU => ADD_UsioNoOkou,
            ItemNo.OHANANOOKOU => ADD_OhanaNoOkou,
            ItemNo.KUROIHEDORO => ADD_KuroiHedoro,
            ItemNo.KARUISI => ADD_Karuisi,
            ItemNo.SINKANOKISEKI => ADD_SinkanoKiseki,
            ItemNo.GOTUGOTUMETTO => ADD_GotugotuMet,
            ItemNo.HUUSEN => ADD_Huusen,
            ItemNo.REDDOKAADO => ADD_RedCard,
            ItemNo.NERAINOMATO => ADD_NerainoMato,
            ItemNo.SIMETUKEBANDO => ADD_SimetukeBand,
            ItemNo.KYUUKON => ADD_Kyuukon,
            ItemNo.ZYUUDENTI => ADD_Juudenti,
            ItemNo.NODOAME => ADD_NodoAme,
            ItemNo.DASSYUTUBOTAN => ADD_DassyutuButton,
            ItemNo.DASSYUTUPAKKU => ADD_DassyutuPack,
            ItemNo.ZYAKUTENHOKEN => ADD_JyakutenHoken,
            ItemNo.TOTUGEKITYOKKI => ADD_TotugekiChokki,
            ItemNo.HIKARIGOKE => ADD_HikariGoke,
            ItemNo.BOUZINGOOGURU => ADD_BoujinGoggle,
            ItemNo.BANNOUGASA => ADD_BannouGasa,
            ItemNo.YUKIDAMA => ADD_Yukidama,
            ItemNo.BIBIRIDAMA => ADD_Bibiridama,
            ItemNo.NOOMARUZYUERU => ADD_NormalJuel,
            ItemNo.EREKISIIDO => ADD_ElecSeed,
            ItemNo.SAIKOSIIDO => ADD_PsychoSeed,
            ItemNo.MISUTOSIIDO => ADD_MistSeed,
            ItemNo.GURASUSIIDO => ADD_GrassSeed,
            ItemNo.RUUMUSAABISU => ADD_RoomService,
            ItemNo.BOUGOPATTO => ADD_BougoPad,
            ItemNo.ATUZOKOBUUTU => ADD_AtuzokoBoots,
            ItemNo.GURANDOKOOTO => ADD_GroundCoat,
            _ => null,
        };
    }

    /// <summary>
    /// Forwards the chance check to the battle calculator taken from args. The result depends only
    /// on that calculator's IsOccurPer, so handlers get the battle's own random source rather than
    /// a local one.
    /// </summary>
    private static bool IsOccurPer(EventHandlerArgs args, uint per) => HandlerCommon.GetBattleCalc(args).IsOccurPer(per);

    /// <summary>
    /// Reads one numeric parameter of the item that the current handler belongs to.
    /// </summary>
    private static int CommonGetItemParam(EventHandlerArgs args, ItemParamId paramId)
    {
        // The handler's sub ID is used as the item key for the parameter lookup, so the value
        // comes from whichever item the handler was registered for. That can differ from the item
        // currently held.
        var subId = HandlerCommon.GetSubID(args);
        // GetItemParam receives both the sub ID and the requested parameter, so one helper serves
        // every ItemParamId.
        return HandlerCommon.GetBattleCalc(args).GetItemParam(subId, paramId);
    }

    /// <summary>
    /// Converts the item's Attack parameter, read as a percentage bonus, into a fixed-point
    /// multiplier centred on 1.
    /// </summary>
    private static Fx32 ItemAttackValueToRatio(EventHandlerArgs args)
    {
        // Read through CommonGetItemParam, so the value belongs to the item identified by the
        // handler's sub ID.
        int itemAttackValue = CommonGetItemParam(args, ItemParamId.Attack);
        // The ratio is (100 + value) / 100 in Fx32. For example, 20 gives 120 / 100 = 1.2, 0 gives
        // exactly 1.0, and -30 gives 0.7. The integer sum is formed before conversion, so only the
        // final division works in fixed point.
        return Fx32.Div(Fx32.FromDouble(100 + itemAttackValue), Fx32.FromDouble(100.0));
    }

    /// <summary>
    /// Makes the given Pokémon use its equipped item during the current event.
    /// </summary>
    private static void ItemPushRun(EventHandlerArgs args, uint pokeId)
    {
        // Recall is enabled on args before the use request is issued, so the setting is already in
        // effect when UseItemEquip processes the description.
        HandlerCommon.SetRecallEnable(args);

        // The unchecked cast keeps only the low 8 bits of pokeId. An ID of 300, for instance,
        // would be stored as 44, so IDs are expected to fit in a byte.
        var param = new UseItemEquipDescription() {
            UserPokeID = unchecked((byte)pokeId),
        };

        // The description carries only the user's ID. Other fields keep their defaults, and
        // HandlerCommon performs the actual item use.
        HandlerCommon.UseItemEquip(args, param);
    }

    /// <summary>
    /// True only when the event's PokeId variable equals pokeId exactly. Handlers use this to react
    /// only to events about their own Pokémon, and any other ID gives false.
    /// </summary>
    private static bool IsPOKEID(EventHandlerArgs args, uint pokeId) => HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeId;
}
