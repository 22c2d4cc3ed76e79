/*
 * Connects a battle unit's held item to the event system. It looks up the handler table for an
 * item number and registers it as an Item-type factor under the unit's ID. Add registers the
 * unit's current item. TMP_Add registers any given item number and marks the resulting factor
 * temporary, both with the factor's own flag and by writing 1 to work slot WorkIdxTmpFlag. Remove
 * walks the unit's Item factors and drops only those whose slot reads zero, so temporary factors
 * survive it and are taken off one at a time with TMP_Remove. All registration goes through
 * AddHandler, which yields null when the lookup offers no table.
 */
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerItem
{
    /// <summary>
    /// Index into an EventFactor's work values that marks a factor as temporary. TMP_Add writes 1
    /// here, and Remove keeps any factor whose value here is nonzero. If an ordinary item factor
    /// ever got a nonzero value in this slot, Remove would skip it and leave it registered.
    /// </summary>
    private const byte WorkIdxTmpFlag = 6;

    // Message IDs -- these reference text-archive rows.
    private const ushort MsgId_RankRecoverItem     = 0;
    private const ushort MsgId_KoraeItem           = 0;
    private const ushort MsgId_InochiNoTama        = 0;
    private const ushort MsgId_UseItem_RecoverLittle = 0;
    private const ushort MsgId_UseItem_TameSkip    = 0;
    private const ushort MsgId_UseItem_Damage      = 0;
    private const ushort MsgId_MeromeroGetItem     = 0;

    private const ushort BTLEFF_SOUBI_ITEM = 4;

    #region Handler Tables

    private static readonly EventHandlerTable[] SiroiHerbTable = [];
    private static readonly EventHandlerTable[] MentalHerbTable = [];

    private static readonly EventHandlerTable[] KaraburiHokenTable = [];

    private static readonly EventHandlerTable[] HikarinoKonaTable = [];

    private static readonly EventHandlerTable[] KyouseiGipusuTable = [];

    private const int SenseiNoTume_RandCheckDone  = 0;
    private const int SenseiNoTume_RandCheckClear = 1;
    private const int SenseiNoTume_UseDone         = 2;

    private static readonly EventHandlerTable[] SenseiNoTumeTable = [];

    private static readonly EventHandlerTable[] KoukouNoSippoTable = [];
    private static readonly EventHandlerTable[] OujaNoSirusiTable = [];

    private static readonly EventHandlerTable[] KoukakuLensTable = [];
    private static readonly EventHandlerTable[] PintLensTable = [];
    private static readonly EventHandlerTable[] NaganegiTable = [];
    private static readonly EventHandlerTable[] FocusLensTable = [];

    private static readonly EventHandlerTable[] NonkiNoOkouTable = [];
    private static readonly EventHandlerTable[] ChikaraNoHachimakiTable = [];
    private static readonly EventHandlerTable[] MonosiriMeganeTable = [];

    private static readonly EventHandlerTable[] MetalPowderTable = [];
    private static readonly EventHandlerTable[] SpeedPowderTable = [];
    private static readonly EventHandlerTable[] DenkiDamaTable = [];
    private static readonly EventHandlerTable[] KokoroNoSizukuTable = [];
    private static readonly EventHandlerTable[] FutoiHoneTable = [];

    private static readonly EventHandlerTable[] KodawariHachimakiTable = [];
    private static readonly EventHandlerTable[] KodawariMeganeTable = [];
    private static readonly EventHandlerTable[] KodawariScarfTable = [];
    private static readonly EventHandlerTable[] KiaiNoTasukiTable = [];
    private static readonly EventHandlerTable[] KiaiNoHachimakiTable = [];
    private static readonly EventHandlerTable[] TatsujinNoObiTable = [];
    private static readonly EventHandlerTable[] InochiNoTamaTable = [];
    private static readonly EventHandlerTable[] MetroNomeTable = [];
    private static readonly EventHandlerTable[] NebariNoKagidmeTable = [];
    private static readonly EventHandlerTable[] KaigaraNoSuzuTable = [];
    private static readonly EventHandlerTable[] HikariNoNendoTable = [];

    private static readonly EventHandlerTable[] PowefulHarbTable = [];
    private static readonly EventHandlerTable[] TabenokosiTable = [];
    private static readonly EventHandlerTable[] KuroiHedoroTable = [];
    private static readonly EventHandlerTable[] AkaiItoTable = [];

    private static readonly EventHandlerTable[] KuttukiBariTable = [];
    private static readonly EventHandlerTable[] PowerWristTable = [];
    private static readonly EventHandlerTable[] PowerBeltTable = [];
    private static readonly EventHandlerTable[] PowerLensTable = [];
    private static readonly EventHandlerTable[] PowerBandTable = [];
    private static readonly EventHandlerTable[] PowerAnkleTable = [];
    private static readonly EventHandlerTable[] PowerWeightTable = [];

    private static readonly EventHandlerTable[] KuraboNomiTable = [];
    private static readonly EventHandlerTable[] KagoNomiTable = [];
    private static readonly EventHandlerTable[] ChigoNomiTable = [];
    private static readonly EventHandlerTable[] NanasiNomiTable = [];
    private static readonly EventHandlerTable[] MomonNomiTable = [];
    private static readonly EventHandlerTable[] KiiNomiTable = [];
    private static readonly EventHandlerTable[] RamNomiTable = [];
    private static readonly EventHandlerTable[] HimeriNomiTable = [];
    private static readonly EventHandlerTable[] OrenNomiTable = [];
    private static readonly EventHandlerTable[] KinomiJuiceTable = [];
    private static readonly EventHandlerTable[] ObonNomiTable = [];
    private static readonly EventHandlerTable[] TarapuNoMiTable = [];
    private static readonly EventHandlerTable[] FiraNomiTable = [];
    private static readonly EventHandlerTable[] UiNomiTable = [];
    private static readonly EventHandlerTable[] MagoNomiTable = [];
    private static readonly EventHandlerTable[] BanziNomiTable = [];
    private static readonly EventHandlerTable[] IaNomiTable = [];
    private static readonly EventHandlerTable[] TiiraNomiTable = [];
    private static readonly EventHandlerTable[] RyugaNomiTable = [];
    private static readonly EventHandlerTable[] KamuraNomiTable = [];
    private static readonly EventHandlerTable[] YatapiNomiTable = [];
    private static readonly EventHandlerTable[] ZuaNomiTable = [];
    private static readonly EventHandlerTable[] SanNomiTable = [];
    private static readonly EventHandlerTable[] SutaaNomiTable = [];
    private static readonly EventHandlerTable[] NazoNomiTable = [];

    private const ushort MsgId_Juel = 0;
    private const ushort MsgId_BougoPat = 0;

    private const int JUEL_SEQ_NULL = 0;
    private const int JUEL_SEQ_STANDBY = 1;
    private const int JUEL_SEQ_END = 2;

    /// <summary>
    /// Indices 0 and 1 do not coincide with WorkIdxTmpFlag (6), the slot Remove inspects.
    /// </summary>
    private const int BOUGOPAD_WORK_INDEX_GUARD = 0;
    private const int BOUGOPAD_WORK_INDEX_MESSAGE = 1;

    private const int BIBIRIDAMA_STAT_NONE = 0;
    private const int BIBIRIDAMA_STAT_READY = 1;
    private const int BIBIRIDAMA_STAT_DONE = 2;

    private static readonly EventHandlerTable[] TotugekiChokkiTable = [];
    private static readonly EventHandlerTable[] JyakutenHokenTable = [];
    private static readonly EventHandlerTable[] NormalJuelTable = [];
    private static readonly EventHandlerTable[] ElecSeedTable = [];
    private static readonly EventHandlerTable[] PsychoSeedTable = [];
    private static readonly EventHandlerTable[] MistSeedTable = [];
    private static readonly EventHandlerTable[] GrassSeedTable = [];
    private static readonly EventHandlerTable[] RoomServiceTable = [];
    private static readonly EventHandlerTable[] GroundCoatTable = [];
    private static readonly EventHandlerTable[] BibiridamaTable = [];
    private static readonly EventHandlerTable[] BougoPadTable = [];
    private static readonly EventHandlerTable[] AtuzokoBootsTable = [];

    private const ushort MsgId_GotugotuMet = 0;
    private const ushort MsgId_FuusenIn = 0;
    private const ushort MsgId_FuusenBreak = 0;
    private const ushort MsgId_RedCard = 0;
    private const ushort MsgId_DassyutuButton = 0;
    private const ushort MsgId_DassyutuPack = 0;
    private const ushort MsgId_BoujinGoggle = 0;
    private const ushort MsgId_Kemuridama = 0;
    private const ushort MsgId_MoudokuGetSP = 0;
    private const ushort MsgId_YakedoGetSP = 0;

    private const ushort BTLEFF_DALDEDOR_MODOSU = 0;

    private static readonly EventHandlerTable[] GinNoKonaTable = [];
    private static readonly EventHandlerTable[] YawarakaiSunaTable = [];
    private static readonly EventHandlerTable[] KataiIsiTable = [];
    private static readonly EventHandlerTable[] KisekiNoTaneTable = [];
    private static readonly EventHandlerTable[] KuroiMeganeTable = [];
    private static readonly EventHandlerTable[] KurooobiTable = [];
    private static readonly EventHandlerTable[] ZisyakuTable = [];
    private static readonly EventHandlerTable[] MetalCoatTable = [];
    private static readonly EventHandlerTable[] SinpiNoSizukuTable = [];
    private static readonly EventHandlerTable[] SurudoiKutibasiTable = [];
    private static readonly EventHandlerTable[] MokutanTable = [];
    private static readonly EventHandlerTable[] RyuunoKibaTable = [];
    private static readonly EventHandlerTable[] SirukuNoSukaafuTable = [];
    private static readonly EventHandlerTable[] AyasiiOkouTable = [];
    private static readonly EventHandlerTable[] GansekiOkouTable = [];
    private static readonly EventHandlerTable[] SazanamiNoOkouTable = [];
    private static readonly EventHandlerTable[] UsioNoOkouTable = [];
    private static readonly EventHandlerTable[] OhanaNoOkouTable = [];
    private static readonly EventHandlerTable[] DokubariTable = [];
    private static readonly EventHandlerTable[] TokenaiKooriTable = [];
    private static readonly EventHandlerTable[] NoroiNoOfudaTable = [];
    private static readonly EventHandlerTable[] MagattaSupuunTable = [];
    private static readonly EventHandlerTable[] HinotamaPlateTable = [];
    private static readonly EventHandlerTable[] SizukuPlateTable = [];
    private static readonly EventHandlerTable[] IkazutiPlateTable = [];
    private static readonly EventHandlerTable[] MidorinoPlateTable = [];
    private static readonly EventHandlerTable[] TuraranoPlateTable = [];
    private static readonly EventHandlerTable[] KobusinoPlateTable = [];
    private static readonly EventHandlerTable[] MoudokuPlateTable = [];
    private static readonly EventHandlerTable[] DaitinoPlateTable = [];
    private static readonly EventHandlerTable[] AozoraPlateTable = [];
    private static readonly EventHandlerTable[] HusiginoPlateTable = [];
    private static readonly EventHandlerTable[] TamamusiPlateTable = [];
    private static readonly EventHandlerTable[] GansekiPlateTable = [];
    private static readonly EventHandlerTable[] MononokePlateTable = [];
    private static readonly EventHandlerTable[] RyuunoPlateTable = [];
    private static readonly EventHandlerTable[] KowamotePlateTable = [];
    private static readonly EventHandlerTable[] KoutetsuPlateTable = [];
    private static readonly EventHandlerTable[] SeireiPlateTable = [];
    private static readonly EventHandlerTable[] TumetaiIwaTable = [];
    private static readonly EventHandlerTable[] SarasaraIwaTable = [];
    private static readonly EventHandlerTable[] AtuiIwaTable = [];
    private static readonly EventHandlerTable[] SimettaIwaTable = [];
    private static readonly EventHandlerTable[] SiratamaTable = [];
    private static readonly EventHandlerTable[] KongoudamaTable = [];
    private static readonly EventHandlerTable[] HakkindamaTable = [];
    private static readonly EventHandlerTable[] OokinaNekkoTable = [];
    private static readonly EventHandlerTable[] KemuridamaTable = [];
    private static readonly EventHandlerTable[] OmamoriKobanTable = [];
    private static readonly EventHandlerTable[] DokudokuDamaTable = [];
    private static readonly EventHandlerTable[] KaenDamaTable = [];
    private static readonly EventHandlerTable[] KuroiTekkyuuTable = [];
    private static readonly EventHandlerTable[] KaruisiTable = [];
    private static readonly EventHandlerTable[] SinkanoKisekiTable = [];
    private static readonly EventHandlerTable[] GotugotuMetTable = [];
    private static readonly EventHandlerTable[] HuusenTable = [];
    private static readonly EventHandlerTable[] RedCardTable = [];
    private static readonly EventHandlerTable[] NerainoMatoTable = [];
    private static readonly EventHandlerTable[] SimetukeBandoTable = [];
    private static readonly EventHandlerTable[] KyuukonTable = [];
    private static readonly EventHandlerTable[] HikariGokeTable = [];
    private static readonly EventHandlerTable[] YukidamaTable = [];
    private static readonly EventHandlerTable[] JuudentiTable = [];
    private static readonly EventHandlerTable[] NodoAmeTable = [];
    private static readonly EventHandlerTable[] DassyutuButtonTable = [];
    private static readonly EventHandlerTable[] DassyutuPackTable = [];
    private static readonly EventHandlerTable[] BoujinGoggleTable = [];
    private static readonly EventHandlerTable[] BannouGasaTable = [];

    private const ushort MsgId_Item_DamageShrink = 0;
    private const ushort MsgId_UseItem_PriorityUpOnce = 0;
    private const ushort MsgId_UseItem_HitRatioUpOnce = 0;
    private const ushort MsgId_UseItem_DamageOpponent = 0;

    private static readonly EventHandlerTable[] OkkaNomiTable = [];
    private static readonly EventHandlerTable[] ItokeNomiTable = [];
    private static readonly EventHandlerTable[] SokunoNomiTable = [];
    private static readonly EventHandlerTable[] RindoNomiTable = [];
    private static readonly EventHandlerTable[] YacheNomiTable = [];
    private static readonly EventHandlerTable[] YopuNomiTable = [];
    private static readonly EventHandlerTable[] BiarNomiTable = [];
    private static readonly EventHandlerTable[] SyukaNomiTable = [];
    private static readonly EventHandlerTable[] BakouNomiTable = [];
    private static readonly EventHandlerTable[] UtanNomiTable = [];
    private static readonly EventHandlerTable[] TangaNomiTable = [];
    private static readonly EventHandlerTable[] YorogiNomiTable = [];
    private static readonly EventHandlerTable[] KasibuNomiTable = [];
    private static readonly EventHandlerTable[] HabanNomiTable = [];
    private static readonly EventHandlerTable[] NamoNomiTable = [];
    private static readonly EventHandlerTable[] RiribaNomiTable = [];
    private static readonly EventHandlerTable[] HozuNomiTable = [];
    private static readonly EventHandlerTable[] RozeruNomiTable = [];
    private static readonly EventHandlerTable[] IbanNomiTable = [];
    private static readonly EventHandlerTable[] MikuruNomiTable = [];
    private static readonly EventHandlerTable[] JapoNomiTable = [];
    private static readonly EventHandlerTable[] RenbuNomiTable = [];
    private static readonly EventHandlerTable[] AkkiNomiTable = [];
    #endregion

    #region Public API

    /// <summary>
    /// Registers the item's event factor on the battle's event system.
    /// </summary>
    public static void Add(EventSystem eventSystem, BattleUnit unit)
    {
        // The item is read once, at call time. If the unit's item changes later, the factor
        // registered here still carries this number until Remove clears it. There is no zero check
        // here, unlike TMP_Add, so whether anything gets registered depends only on the handler
        // lookup. The factor AddHandler returns is discarded.
        ushort itemId = unit.GetItem();
        AddHandler(eventSystem, unit, itemId);
    }

    /// <summary>
    /// Removes all non-temporary item factors for this unit.
    /// </summary>
    public static void Remove(EventSystem eventSystem, BattleUnit unit)
    {
        // This is the same unit ID that AddHandler passed to AddFactor, so SeekFactor is asked for
        // the first Item factor registered under it.
        uint unitId = unit.GetID();
        EventFactorContainer container = eventSystem.GetFactorContainer();
        EventFactor? f = container.SeekFactor(EventFactorType.Item, unitId);
        while (f != null)
        {
            // The successor is fetched before f can be removed, so the walk goes on from a factor
            // obtained while f was still registered. Without this, the loop would ask a removed
            // factor for its neighbour. For example, with temporary item A followed by ordinary
            // item B, A is kept, next points to B, and B is removed on the following pass.
            EventFactor? next = container.GetNextFactor(f, false);
            // Only remove non-TMP items
            if (f.GetWorkValue(WorkIdxTmpFlag) == 0)
                eventSystem.RemoveFactor(f);
            f = next;
        }
    }

    /// <summary>
    /// Adds a temporary item factor.
    /// </summary>
    public static EventFactor? TMP_Add(EventSystem eventSystem, BattleUnit unit, ushort itemNo)
    {
        // Item number 0 is rejected before any lookup. No factor is created, and the caller gets
        // null, the same result as an item with no handler table.
        if (itemNo == 0)
            return null;

        // Registration goes through the same path as Add, so a temporary item is ordered and owned
        // the same way as a held one.
        EventFactor? factor = AddHandler(eventSystem, unit, itemNo);
        if (factor != null)
        {
            // Both markers are applied only when AddHandler produced a factor. The work-slot value
            // is what Remove checks, so without that write Remove would delete temporary factors
            // along with ordinary ones.
            factor.SetTmpItemFlag();
            factor.SetWorkValue(WorkIdxTmpFlag, 1);
        }
        // Null means item 0, an item without handlers, or a null result from AddFactor. A non-null
        // result is already marked temporary.
        return factor;
    }

    /// <summary>
    /// Removes a temporary item factor.
    /// </summary>
    public static void TMP_Remove(EventSystem eventSystem, EventFactor factor)
    {
        // Removes exactly the factor passed in, without checking the temporary flag, so it would
        // also remove an ordinary factor. TMP_Add returns a nullable factor while this parameter
        // is non-nullable, so its result must be null-checked before it is handed here.
        eventSystem.RemoveFactor(factor);
    }

    /// <summary>
    /// Returns the event handler table and count for a given item ID.
    /// </summary>
    public static (EventHandlerTable[] Tables, byte Count) GetEventHandlerTable(ushort itemId)
    {
        // GetHandlerGetFunc maps the item ID to a delegate that builds the table-and-count pair.
        // It returns null when it has nothing for that ID.
        HandlerGetFunc? func = GetHandlerGetFunc(itemId);
        if (func == null)
            return (null!, 0);
        return func();
    }

    #endregion

    #region Private Helpers

    private static EventFactor? AddHandler(EventSystem eventSystem, BattleUnit unit, ushort itemNo)
    {
        // Reusing the public lookup means Add, TMP_Add and outside table queries all resolve an
        // item number the same way.
        var (tables, count) = GetEventHandlerTable(itemNo);
        if (tables == null)
            return null;

        // The unit's base agility is passed to AddFactor next to EventPriority.Item. The unit ID
        // is the owner key that Remove searches by later.
        ushort agility = unit.GetBaseAgility();
        uint unitId = unit.GetID();

        // Returns whatever AddFactor gives back, possibly null. TMP_Add relies on that value to
        // decide whether to mark the factor temporary.
        return eventSystem.AddFactor(
            EventFactorType.Item,
            itemNo,
            EventPriority.Item,
            agility,
            unitId,
            tables,
            count);
    }

    #endregion
}
