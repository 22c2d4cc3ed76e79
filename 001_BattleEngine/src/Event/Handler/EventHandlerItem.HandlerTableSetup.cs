// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo


namespace BattleEngine.Event.Handler;

public static partial class EventHandlerItem
{
    /// <summary>
    /// The runtime runs this static constructor once, before any static member of EventHandlerItem
    /// is first used, so every table below is filled before anything can read one. It only assigns
    /// arrays of EventHandlerTable entries, and each entry pairs one EventID with one handler
    /// method. No assignment reads another table, so the order of the assignments has no effect.
    /// Many handlers are listed in more than one table, or under more than one event in the same
    /// table. Editing such a handler changes the behaviour of every table and event that lists it,
    /// so search for all of its uses before changing it.
    /// </summary>
    static EventHandlerItem()
    {
        #region Item Reactivation event handlers

        // SiroiHerbTable gives each of its six events a separate handler. UseItem and UseItemTmp
        // are kept apart here (Handler_SiroiHerb_Use versus Handler_SiroiHerb_UseTmp). Many berry
        // tables further down instead list one _Use method under both of those events.
        SiroiHerbTable =
        [
            new()
            {
                // MemberInComp appears in no other table. Items that react on entry elsewhere list
                // MemberIn or MemberInEvo, so code that raises only MemberIn will not reach this
                // table's Handler_SiroiHerb_MemberInComp.
                EventId = EventID.CheckItemReaction,
                Handler = Handler_SiroiHerb_Reaction
            },
            new()
            {
                EventId = EventID.MemberInComp,
                Handler = Handler_SiroiHerb_MemberInComp
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_SiroiHerb_ActEnd
            },
            new()
            {
                EventId = EventID.TurncheckEnd,
                Handler = Handler_SiroiHerb_TurnCheck
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_SiroiHerb_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_SiroiHerb_UseTmp
            }
        ];
        // Handler_MentalHerb_React is listed under both CheckItemReaction and MemberIn. One method
        // therefore serves both events, and any behaviour that depends on which event fired has to
        // be decided inside that method, not by this table.
        MentalHerbTable =
        [
            new()
            {
                // The same handler appears again two entries below under MemberIn. Replacing one
                // of the two Handler fields splits the behaviour for the two events without
                // touching the other one.
                EventId = EventID.CheckItemReaction,
                Handler = Handler_MentalHerb_React
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_MentalHerb_React
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_MentalHerb_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_MentalHerb_UseTmp
            }
        ];
        // KaraburiHokenTable lists WazaAvoid, WazaExecuteDone and UseItem, each with its own
        // handler. Unlike the two herb tables above, it has no UseItemTmp entry, so that event is
        // paired with nothing for this item.
        KaraburiHokenTable =
        [
            new()
            {
                EventId = EventID.WazaAvoid,
                Handler = Handler_KaraburiHoken_Avoid
            },
            new()
            {
                EventId = EventID.WazaExecuteDone,
                Handler = Handler_KaraburiHoken_Done
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KaraburiHoken_Use
            }
        ];
        // HikarinoKonaTable has a single entry, so WazaHitRatio is the only event it pairs with a
        // handler. KoukakuLensTable, FocusLensTable and NonkiNoOkouTable below also list
        // WazaHitRatio, each with a handler of its own.
        HikarinoKonaTable =
        [
            new()
            {
                EventId = EventID.WazaHitRatio,
                Handler = Handler_HikarinoKona
            }
        ];
        // KyouseiGipusuTable has one CalcAgility entry. CalcAgility is also listed by
        // SpeedPowderTable, KodawariScarfTable, the six Power tables and KuroiTekkyuuTable, each
        // with its own handler.
        KyouseiGipusuTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_KyouseiGipusu
            }
        ];
        // SenseiNoTumeTable lists three events in the order CheckSpPriority, UseItem,
        // TurncheckDone, each with a separate handler. CheckSpPriority is also listed by
        // KoukouNoSippoTable and IbanNomiTable. TurncheckDone is also listed by DassyutuPackTable.
        SenseiNoTumeTable =
        [
            new()
            {
                EventId = EventID.CheckSpPriority,
                Handler = Handler_SenseiNoTume_SpPriorityCheck
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_SenseiNoTume_Use
            },
            new()
            {
                EventId = EventID.TurncheckDone,
                Handler = Handler_SenseiNoTume_TurnCheckDone
            }
        ];
        // The trailing comma after the only entry is allowed in a C# collection expression and
        // adds no element, so KoukouNoSippoTable still holds exactly one entry, for
        // CheckSpPriority.
        KoukouNoSippoTable =
        [
            new()
            {
                EventId = EventID.CheckSpPriority,
                Handler = Handler_KoukouNoSippo
            },
        ];
        // OujaNoSirusiTable pairs WazaShrinkPer and UseItemTmp with handlers but has no UseItem
        // entry. No other table here lists WazaShrinkPer.
        OujaNoSirusiTable =
        [
            new()
            {
                EventId = EventID.WazaShrinkPer,
                Handler = Handler_OujaNoSirusi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_OujaNoSirusi_UseTmp
            }
        ];
        // KoukakuLensTable is another single WazaHitRatio table. Its handler differs from those of
        // HikarinoKonaTable, FocusLensTable and NonkiNoOkouTable, so each of them can be changed
        // on its own.
        KoukakuLensTable =
        [
            new()
            {
                EventId = EventID.WazaHitRatio,
                Handler = Handler_KoukakuLens
            }
        ];
        // PintLensTable and NaganegiTable both list CriticalCheck only, each with its own handler.
        // A change to one does not affect the other.
        PintLensTable =
        [
            new()
            {
                EventId = EventID.CriticalCheck,
                Handler = Handler_PintLens
            }
        ];
        NaganegiTable =
        [
            new()
            {
                EventId = EventID.CriticalCheck,
                Handler = Handler_Naganegi
            }
        ];
        // FocusLensTable pairs WazaHitRatio with Handler_FocusLens and nothing else.
        FocusLensTable =
        [
            new()
            {
                EventId = EventID.WazaHitRatio,
                Handler = Handler_FocusLens
            }
        ];
        // NonkiNoOkouTable pairs WazaHitRatio with Handler_NonkiNoOkou and nothing else.
        NonkiNoOkouTable =
        [
            new()
            {
                EventId = EventID.WazaHitRatio,
                Handler = Handler_NonkiNoOkou
            }
        ];
        // ChikaraNoHachimakiTable, MonosiriMeganeTable and KokoroNoSizukuTable each have a single
        // WazaPower entry with a separate handler. They sit with the other tables in the first
        // region, not with the WazaPower tables in the plate region.
        ChikaraNoHachimakiTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_ChikaraNoHachimaki
            }
        ];
        MonosiriMeganeTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_MonosiriMegane
            }
        ];
        // MetalPowderTable lists DefenderGuard only. TotugekiChokkiTable and SinkanoKisekiTable
        // list the same event, each with a handler of its own.
        MetalPowderTable =
        [
            new()
            {
                EventId = EventID.DefenderGuard,
                Handler = Handler_MetalPowder
            }
        ];
        // SpeedPowderTable pairs CalcAgility with Handler_SpeedPowder only.
        SpeedPowderTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_SpeedPowder
            }
        ];
        // DenkiDamaTable pairs AttackerPower with Handler_DenkiDama and has a UseItemTmp entry
        // with a separate handler. It has no UseItem entry.
        DenkiDamaTable =
        [
            new()
            {
                EventId = EventID.AttackerPower,
                Handler = Handler_DenkiDama
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_DenkiDama_UseTmp
            }
        ];
        KokoroNoSizukuTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KokoroNoSizuku
            }
        ];
        // FutoiHoneTable lists AttackerPower only. The same event also appears in DenkiDamaTable,
        // KodawariHachimakiTable and KodawariMeganeTable.
        FutoiHoneTable =
        [
            new()
            {
                EventId = EventID.AttackerPower,
                Handler = Handler_FutoiHone
            }
        ];
        // The three Kodawari tables share the same method for their first, second and fourth
        // entries: WazaCallDecide, ItemsetDecide and CheckKodawariFactor. They differ only in the
        // third entry, so changing one of the three Handler_Kodawari_Common_* methods changes all
        // three items.
        KodawariHachimakiTable =
        [
            new()
            {
                EventId = EventID.WazaCallDecide,
                Handler = Handler_Kodawari_Common_WazaExe
            },
            new()
            {
                EventId = EventID.ItemsetDecide,
                Handler = Handler_Kodawari_Common_ItemChange
            },
            new()
            {
                EventId = EventID.AttackerPower,
                Handler = Handler_KodawariHachimaki_Pow
            },
            new()
            {
                EventId = EventID.CheckKodawariFactor,
                Handler = Handler_Kodawari_Common_Check
            }
        ];
        // KodawariMeganeTable matches KodawariHachimakiTable entry for entry. The one difference
        // is that its AttackerPower entry uses Handler_KodawariMegane_Pow.
        KodawariMeganeTable =
        [
            new()
            {
                EventId = EventID.WazaCallDecide,
                Handler = Handler_Kodawari_Common_WazaExe
            },
            new()
            {
                EventId = EventID.ItemsetDecide,
                Handler = Handler_Kodawari_Common_ItemChange
            },
            new()
            {
                EventId = EventID.AttackerPower,
                Handler = Handler_KodawariMegane_Pow
            },
            new()
            {
                EventId = EventID.CheckKodawariFactor,
                Handler = Handler_Kodawari_Common_Check
            }
        ];
        // KodawariScarfTable replaces the AttackerPower entry of the other two Kodawari tables
        // with a CalcAgility entry. The shared WazaCallDecide, ItemsetDecide and
        // CheckKodawariFactor handlers stay the same.
        KodawariScarfTable =
        [
            new()
            {
                EventId = EventID.WazaCallDecide,
                Handler = Handler_Kodawari_Common_WazaExe
            },
            new()
            {
                EventId = EventID.ItemsetDecide,
                Handler = Handler_Kodawari_Common_ItemChange
            },
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_KodawariScarf
            },
            new()
            {
                EventId = EventID.CheckKodawariFactor,
                Handler = Handler_Kodawari_Common_Check
            }
        ];
        // KiaiNoTasukiTable pairs KoraeruCheck and KoraeruExe with handlers. The trailing comma
        // adds no element, so the table has two entries and no UseItem event.
        KiaiNoTasukiTable =
        [
            new()
            {
                EventId = EventID.KoraeruCheck,
                Handler = Handler_KiaiNoTasuki_Check
            },
            new()
            {
                EventId = EventID.KoraeruExe,
                Handler = Handler_KiaiNoTasuki_Exe
            },
        ];
        // KiaiNoHachimakiTable also lists KoraeruCheck and KoraeruExe, with different handlers
        // from KiaiNoTasukiTable. It adds a third entry for UseItem.
        KiaiNoHachimakiTable =
        [
            new()
            {
                EventId = EventID.KoraeruCheck,
                Handler = Handler_KiaiNoHachimaki_Check
            },
            new()
            {
                EventId = EventID.KoraeruExe,
                Handler = Handler_KiaiNoHachimaki_Exe
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KiaiNoHachimaki_UseItem
            }
        ];
        // TatsujinNoObiTable lists WazaDmgProc3 only. The same event is listed by
        // InochiNoTamaTable, MetroNomeTable and the berry tables after the Misc region.
        TatsujinNoObiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_TatsujinNoObi
            }
        ];
        // InochiNoTamaTable pairs two events with two different handlers: DamageprocEndHitL2 with
        // the _Reaction method and WazaDmgProc3 with the _Damage method.
        InochiNoTamaTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitL2,
                Handler = Handler_InochiNoTama_Reaction
            },
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_InochiNoTama_Damage
            }
        ];
        // MetroNomeTable pairs WazaDmgProc3 with Handler_MetroNome only.
        MetroNomeTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_MetroNome
            }
        ];
        // NebariNoKagidmeTable lists WazasickParam only. SimetukeBandoTable lists the same event
        // with its own handler.
        NebariNoKagidmeTable =
        [
            new()
            {
                EventId = EventID.WazasickParam,
                Handler = Handler_NebariNoKagidume
            }
        ];
        // KaigaraNoSuzuTable lists DamageprocEndHitL2, the same event as the _Reaction entry of
        // InochiNoTamaTable, but with a handler of its own.
        KaigaraNoSuzuTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitL2,
                Handler = Handler_KaigaraNoSuzu
            }
        ];
        // HikariNoNendoTable is the only table here that lists CheckSideeffParam.
        HikariNoNendoTable =
        [
            new()
            {
                EventId = EventID.CheckSideeffParam,
                Handler = Handler_HikariNoNendo
            }
        ];

        // PowefulHarbTable pairs the two skip-related events, CheckTameturnSkip and TameSkip, with
        // separate handlers, plus a UseItem entry. No other table lists either of the two skip
        // events.
        PowefulHarbTable =
        [
            new()
            {
                EventId = EventID.CheckTameturnSkip,
                Handler = Handler_PowefulHarb_CheckTameSkip
            },
            new()
            {
                EventId = EventID.TameSkip,
                Handler = Handler_PowefulHarb_FixTameSkip
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_PowefulHarb_Use
            }
        ];

        // TabenokosiTable lists TurncheckBegin and UseItem. KuroiHedoroTable lists the same
        // TurncheckBegin event without a UseItem entry.
        TabenokosiTable =
        [
            new()
            {
                EventId = EventID.TurncheckBegin,
                Handler = Handler_Tabenokosi_Reaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_Tabenokosi_Use
            }
        ];
        // KuroiHedoroTable pairs TurncheckBegin with Handler_KuroiHedoro only.
        KuroiHedoroTable =
        [
            new()
            {
                EventId = EventID.TurncheckBegin,
                Handler = Handler_KuroiHedoro
            }
        ];
        // AkaiItoTable is the only table here that lists WazasickFixed.
        AkaiItoTable =
        [
            new()
            {
                EventId = EventID.WazasickFixed,
                Handler = Handler_AkaiIto
            }
        ];
        // KuttukiBariTable pairs WazaDmgReaction and TurncheckEnd with two separate handlers.
        KuttukiBariTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_KuttukiBari_DamageReaction
            },
            new()
            {
                EventId = EventID.TurncheckEnd,
                Handler = Handler_KuttukiBari_TurnCheck
            }
        ];

        // PowerWristTable through PowerWeightTable, six tables in all, each have one CalcAgility
        // entry, and every one of them points at the same Handler_PowerXXX_CalcAgility. Any
        // difference between the six items has to come from inside that shared method.
        PowerWristTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];
        // PowerBeltTable is the same single entry as PowerWristTable: CalcAgility with
        // Handler_PowerXXX_CalcAgility.
        PowerBeltTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];
        // PowerLensTable is again CalcAgility with the shared Handler_PowerXXX_CalcAgility.
        PowerLensTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];
        // PowerBandTable is again CalcAgility with the shared Handler_PowerXXX_CalcAgility.
        PowerBandTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];
        // PowerAnkleTable is again CalcAgility with the shared Handler_PowerXXX_CalcAgility.
        PowerAnkleTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];
        // PowerWeightTable is the last of the six tables that use Handler_PowerXXX_CalcAgility.
        PowerWeightTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_PowerXXX_CalcAgility
            }
        ];

        // KuraboNomiTable lists Handler_KuraboNomi under three events: MemberIn, CheckItemReaction
        // and ActprocEnd. It lists Handler_KuraboNomi_Use under both UseItem and UseItemTmp.
        // KagoNomiTable, ChigoNomiTable, NanasiNomiTable, MomonNomiTable, KiiNomiTable and
        // RamNomiTable follow the same five-entry layout with their own pair of methods.
        KuraboNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_KuraboNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_KuraboNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_KuraboNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KuraboNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_KuraboNomi_Use
            }
        ];
        // KagoNomiTable follows the KuraboNomiTable layout. Handler_KagoNomi serves three events
        // and Handler_KagoNomi_Use serves both use events.
        KagoNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_KagoNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_KagoNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_KagoNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KagoNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_KagoNomi_Use
            }
        ];
        // ChigoNomiTable follows the same five-entry layout, with the Handler_ChigoNomi pair.
        ChigoNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_ChigoNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_ChigoNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_ChigoNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_ChigoNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_ChigoNomi_Use
            }
        ];
        // NanasiNomiTable follows the same five-entry layout, with the Handler_NanasiNomi pair.
        NanasiNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_NanasiNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_NanasiNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_NanasiNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_NanasiNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_NanasiNomi_Use
            }
        ];
        // MomonNomiTable follows the same five-entry layout, with the Handler_MomonNomi pair.
        MomonNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_MomonNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_MomonNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_MomonNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_MomonNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_MomonNomi_Use
            }
        ];
        // KiiNomiTable follows the same five-entry layout, with the Handler_KiiNomi pair.
        KiiNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_KiiNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_KiiNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_KiiNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KiiNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_KiiNomi_Use
            }
        ];
        // RamNomiTable is the last of the tables with this five-entry layout.
        RamNomiTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_RamNomi
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_RamNomi
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_RamNomi
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_RamNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_RamNomi_Use
            }
        ];
        // HimeriNomiTable has seven entries. Handler_HimeriNomi_Get is listed under both MemberIn
        // and ItemsetFixed. WazaseqEnd and DecrementPpDone appear in no other table here. UseItem
        // and UseItemTmp have separate handlers.
        HimeriNomiTable =
        [
            new()
            {
                EventId = EventID.WazaseqEnd,
                Handler = Handler_HimeriNomi_WazaEnd
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_HimeriNomi_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_HimeriNomi_Get
            },
            new()
            {
                EventId = EventID.ItemsetFixed,
                Handler = Handler_HimeriNomi_Get
            },
            new()
            {
                EventId = EventID.DecrementPpDone,
                Handler = Handler_HimeriNomi_PpDec
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_HimeriNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_HimeriNomi_UseTmp
            }
        ];
        // OrenNomiTable supplies Handler_OrenNomi_Reaction and Handler_OrenNomi_MemberIn.
        // KinomiJuiceTable and ObonNomiTable reuse both methods, so a change to either one affects
        // all three items. Handler_OrenNomi_Use serves both use events.
        OrenNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_OrenNomi_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_OrenNomi_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_OrenNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_OrenNomi_Use
            }
        ];
        // KinomiJuiceTable borrows the Oren reaction and MemberIn handlers. It has only a UseItem
        // entry, so UseItemTmp is paired with nothing for this item.
        KinomiJuiceTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_OrenNomi_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_OrenNomi_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KinomiJuice_Use
            }
        ];
        // ObonNomiTable also borrows the two Oren handlers. Its own Handler_ObonNomi_Use is listed
        // under both UseItem and UseItemTmp.
        ObonNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_OrenNomi_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_OrenNomi_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_ObonNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_ObonNomi_Use
            }
        ];
        // TarapuNoMiTable reacts on DamageprocEndHitReal. The same event is listed by
        // RedCardTable, DassyutuButtonTable and AkkiNomiTable. Its _Use method is listed under
        // both use events.
        TarapuNoMiTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitReal,
                Handler = Handler_TarapuNoMi_Reaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_TarapuNoMi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_TarapuNoMi_Use
            }
        ];
        // FiraNomiTable, UiNomiTable, MagoNomiTable, BanziNomiTable and IaNomiTable all pair
        // CheckItemReaction and MemberIn with the shared Handler_Common_KaifukuKonran_* methods.
        // Each table has its own separate UseItem and UseItemTmp handlers.
        FiraNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_Common_KaifukuKonran_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Common_KaifukuKonran_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_FiraNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_FiraNomi_UseTmp
            }
        ];
        // UiNomiTable uses the shared KaifukuKonran reaction handlers and its own
        // Handler_UiNomi_Use and Handler_UiNomi_UseTmp.
        UiNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_Common_KaifukuKonran_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Common_KaifukuKonran_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_UiNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_UiNomi_UseTmp
            }
        ];
        // MagoNomiTable uses the shared KaifukuKonran reaction handlers and its own
        // Handler_MagoNomi use handlers.
        MagoNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_Common_KaifukuKonran_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Common_KaifukuKonran_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_MagoNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_MagoNomi_UseTmp
            }
        ];
        // BanziNomiTable uses the shared KaifukuKonran reaction handlers. Its use entries point at
        // the methods named Handler_BanjiNomi_Use and Handler_BanjiNomi_UseTmp.
        BanziNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_Common_KaifukuKonran_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Common_KaifukuKonran_MemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_BanjiNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_BanjiNomi_UseTmp
            }
        ];
        // IaNomiTable spells out new EventHandlerTable() for every entry. The result is the same
        // as the target-typed new() used in the four tables above it.
        IaNomiTable =
        [
            new EventHandlerTable()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_Common_KaifukuKonran_Reaction
            },
            new EventHandlerTable()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Common_KaifukuKonran_MemberIn
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItem,
                Handler = Handler_IaNomi_Use
            },
            new EventHandlerTable()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_IaNomi_UseTmp
            }
        ];
        // TiiraNomiTable pairs CheckItemReaction with Handler_PinchReactCommon and MemberIn with
        // Handler_PinchReactMemberIn. The same two methods are used by the Ryuga, Kamura, Yatapi,
        // Zua, San and Sutaa tables. One item-specific method serves both UseItem and UseItemTmp.
        TiiraNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_TiiraNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_TiiraNomi
            }
        ];
        // RyugaNomiTable uses the shared pinch handlers, with Handler_RyugaNomi listed under both
        // use events.
        RyugaNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_RyugaNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_RyugaNomi
            }
        ];
        // KamuraNomiTable uses the shared pinch handlers, with Handler_KamuraNomi listed under
        // both use events.
        KamuraNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_KamuraNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_KamuraNomi
            }
        ];
        // YatapiNomiTable uses the shared pinch handlers, with Handler_YatapiNomi listed under
        // both use events.
        YatapiNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_YatapiNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_YatapiNomi
            }
        ];
        // ZuaNomiTable uses the shared pinch handlers, with Handler_ZuaNomi listed under both use
        // events.
        ZuaNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_ZuaNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_ZuaNomi
            }
        ];
        // SanNomiTable uses the shared pinch handlers, with Handler_SanNomi listed under both use
        // events.
        SanNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_SanNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_SanNomi
            }
        ];
        // SutaaNomiTable is the last table that uses Handler_PinchReactCommon and
        // Handler_PinchReactMemberIn.
        SutaaNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PinchReactCommon
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_PinchReactMemberIn
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_SutaaNomi
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_SutaaNomi
            }
        ];
        // NazoNomiTable reacts on WazaDmgReaction. Its single _Use method is listed under both
        // UseItem and UseItemTmp.
        NazoNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_NazoNomi
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_NazoNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_NazoNomi_Use
            }
        ];
        // TotugekiChokkiTable pairs DefenderGuard with Handler_TotugekiChokki only.
        TotugekiChokkiTable =
        [
            new()
            {
                EventId = EventID.DefenderGuard,
                Handler = Handler_TotugekiChokki
            }
        ];
        // JyakutenHokenTable pairs WazaDmgReaction and UseItem with separate handlers and has no
        // UseItemTmp entry.
        JyakutenHokenTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_JyakutenHoken_Damage
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_JyakutenHoken_Use
            }
        ];
        // NormalJuelTable is the only table here that lists DamageprocStart or DamageprocEnd. Its
        // three entries pair DamageprocStart with the _Decide method, WazaPower with the _Pow
        // method, and DamageprocEnd with Handler_Juel_EndDmgSeq.
        NormalJuelTable =
        [
            new()
            {
                EventId = EventID.DamageprocStart,
                Handler = Handler_NormalJuel_Decide
            },
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_NormalJuel_Pow
            },
            new()
            {
                EventId = EventID.DamageprocEnd,
                Handler = Handler_Juel_EndDmgSeq
            }
        ];
        // Each seed table registers its _MemberIn handler under both MemberInEvo and
        // CheckItemReaction, so one method runs for both events. The table also adds
        // ChangeGroundAfter and UseItem entries with separate handlers. PsychoSeedTable,
        // MistSeedTable and GrassSeedTable repeat this layout.
        ElecSeedTable =
        [
            new()
            {
                EventId = EventID.MemberInEvo,
                Handler = Handler_ElecSeed_MemberIn
            },
            new()
            {
                EventId = EventID.ChangeGroundAfter,
                Handler = Handler_ElecSeed_ChangeGroundAfter
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_ElecSeed_Use
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_ElecSeed_MemberIn
            }
        ];
        // PsychoSeedTable follows the ElecSeedTable layout with the PsychoSeed handlers.
        PsychoSeedTable =
        [
            new()
            {
                EventId = EventID.MemberInEvo,
                Handler = Handler_PsychoSeed_MemberIn
            },
            new()
            {
                EventId = EventID.ChangeGroundAfter,
                Handler = Handler_PsychoSeed_ChangeGroundAfter
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_PsychoSeed_Use
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_PsychoSeed_MemberIn
            }
        ];
        // MistSeedTable follows the ElecSeedTable layout with the MistSeed handlers.
        MistSeedTable =
        [
            new()
            {
                EventId = EventID.MemberInEvo,
                Handler = Handler_MistSeed_MemberIn
            },
            new()
            {
                EventId = EventID.ChangeGroundAfter,
                Handler = Handler_MistSeed_ChangeGroundAfter
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_MistSeed_Use
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_MistSeed_MemberIn
            }
        ];
        // GrassSeedTable follows the ElecSeedTable layout with the GrassSeed handlers.
        GrassSeedTable =
        [
            new()
            {
                EventId = EventID.MemberInEvo,
                Handler = Handler_GrassSeed_MemberIn
            },
            new()
            {
                EventId = EventID.ChangeGroundAfter,
                Handler = Handler_GrassSeed_ChangeGroundAfter
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_GrassSeed_Use
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_GrassSeed_MemberIn
            }
        ];
        // RoomServiceTable matches the seed layout, except that its second entry listens for
        // ChangeFieldAfter instead of ChangeGroundAfter. Its _MemberIn handler again serves both
        // MemberInEvo and CheckItemReaction.
        RoomServiceTable =
        [
            new()
            {
                EventId = EventID.MemberInEvo,
                Handler = Handler_RoomService_MemberIn
            },
            new()
            {
                EventId = EventID.ChangeFieldAfter,
                Handler = Handler_RoomService_ChangeFieldAfter
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_RoomService_Use
            },
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_RoomService_MemberIn
            }
        ];
        // GroundCoatTable is the only table here that lists ChangeGroundBefore.
        GroundCoatTable =
        [
            new()
            {
                EventId = EventID.ChangeGroundBefore,
                Handler = Handler_GroundCoat
            }
        ];
        // BibiridamaTable lists Handler_Bibiridama_RankEffectFailed under both RankeffFailed and
        // RankeffFixed, so that one method runs for both outcomes. Its other two entries,
        // RankeffLastCheck and UseItem, have separate handlers.
        BibiridamaTable =
        [
            new()
            {
                EventId = EventID.RankeffLastCheck,
                Handler = Handler_Bibiridama_RankEffectLastCheck
            },
            new()
            {
                EventId = EventID.RankeffFailed,
                Handler = Handler_Bibiridama_RankEffectFailed
            },
            new()
            {
                EventId = EventID.RankeffFixed,
                Handler = Handler_Bibiridama_RankEffectFailed
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_Bibiridama_Use
            }
        ];
        // BougoPadTable has seven entries, each with its own handler. They cover both the check
        // and the failure event of three groups: simple damage, rank effects and tokusei changes.
        // They also cover AddsickCheckfail. The trailing comma after the last entry adds no
        // element.
        BougoPadTable =
        [
            new()
            {
                EventId = EventID.SimpleDamageEnable,
                Handler = Handler_BougoPad_SimpleDamageEnable
            },
            new()
            {
                EventId = EventID.SimpleDamageFailed,
                Handler = Handler_BougoPad_SimpleDamageFailed
            },
            new()
            {
                EventId = EventID.AddsickCheckfail,
                Handler = Handler_BougoPad_AddSickCheckFail
            },
            new()
            {
                EventId = EventID.RankeffLastCheck,
                Handler = Handler_BougoPad_RankEffectLastCheck
            },
            new()
            {
                EventId = EventID.RankeffFailed,
                Handler = Handler_BougoPad_RankEffectFailed
            },
            new()
            {
                EventId = EventID.TokuseiChangeCheckfail,
                Handler = Handler_BougoPad_TokuseiChangeCheckFail
            },
            new()
            {
                EventId = EventID.TokuseiChangeFailed,
                Handler = Handler_BougoPad_TokuseiChangeFailed
            },
        ];
        // AtuzokoBootsTable lists three of the events that BougoPadTable lists
        // (SimpleDamageEnable, AddsickCheckfail and RankeffLastCheck), but with handlers of its
        // own. It has no failure-side entries.
        AtuzokoBootsTable =
        [
            new()
            {
                EventId = EventID.SimpleDamageEnable,
                Handler = Handler_AtuzokoBoots_SimpleDamageEnable
            },
            new()
            {
                EventId = EventID.AddsickCheckfail,
                Handler = Handler_AtuzokoBoots_AddSickCheckFail
            },
            new()
            {
                EventId = EventID.RankeffLastCheck,
                Handler = Handler_AtuzokoBoots_RankEffectLastCheck
            }
        ];

        #endregion

        #region Plate Events Handlers

        // The tables from GinNoKonaTable to MagattaSupuunTable each pair WazaPower with a handler
        // of their own. The plate tables later in this region reuse these same handlers instead of
        // defining new ones, so editing one of these methods also changes the matching plate.
        GinNoKonaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_GinNoKona
            }
        ];
        // Handler_YawarakaiSuna is reused by DaitinoPlateTable.
        YawarakaiSunaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_YawarakaiSuna
            }
        ];
        // Handler_KataiIsi is reused by GansekiPlateTable.
        KataiIsiTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KataiIsi
            }
        ];
        // Handler_KisekiNoTane is reused by MidorinoPlateTable.
        KisekiNoTaneTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KisekiNoTane
            }
        ];
        // Handler_KuroiMegane is reused by KowamotePlateTable.
        KuroiMeganeTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KuroiMegane
            }
        ];
        // KurooobiTable points at Handler_Kuroobi, which KobusinoPlateTable also uses.
        KurooobiTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Kuroobi
            }
        ];
        // Handler_Zisyaku is reused by IkazutiPlateTable.
        ZisyakuTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Zisyaku
            }
        ];
        // Handler_MetalCoat is reused by KoutetsuPlateTable.
        MetalCoatTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_MetalCoat
            }
        ];
        // Handler_SinpiNoSizuku is reused by SizukuPlateTable.
        SinpiNoSizukuTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SinpiNoSizuku
            }
        ];
        // Handler_SurudoiKutibasi is reused by AozoraPlateTable.
        SurudoiKutibasiTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SurudoiKutibasi
            }
        ];
        // Handler_Mokutan is reused by HinotamaPlateTable.
        MokutanTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Mokutan
            }
        ];
        // Handler_RyuunoKiba is reused by RyuunoPlateTable.
        RyuunoKibaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_RyuunoKiba
            }
        ];
        // SirukuNoSukaafuTable's handler is not reused by any plate table below.
        SirukuNoSukaafuTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SirukuNoSukaafu
            }
        ];
        // The four Okou tables from AyasiiOkouTable to OhanaNoOkouTable each use a WazaPower
        // handler that no other table lists.
        AyasiiOkouTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_AyasiiOkou
            }
        ];
        GansekiOkouTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_GansekiOkou
            }
        ];
        SazanamiNoOkouTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SazanamiNoOkou
            }
        ];
        UsioNoOkouTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_UsioNoOkou
            }
        ];
        OhanaNoOkouTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_OhanaNoOkou
            }
        ];
        // DokubariTable adds a UseItemTmp entry to its WazaPower entry. MoudokuPlateTable reuses
        // Handler_Dokubari for WazaPower only and does not list UseItemTmp.
        DokubariTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Dokubari
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Dokubari_UseTmp
            }
        ];
        // Handler_TokenaiKoori is reused by TuraranoPlateTable.
        TokenaiKooriTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_TokenaiKoori
            }
        ];
        // Handler_NoroiNoOfuda is reused by MononokePlateTable.
        NoroiNoOfudaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_NoroiNoOfuda
            }
        ];
        // Handler_MagattaSupuun is reused by HusiginoPlateTable.
        MagattaSupuunTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_MagattaSupuun
            }
        ];
        // HinotamaPlateTable defines no handler of its own. Its single WazaPower entry points at
        // Handler_Mokutan from MokutanTable.
        HinotamaPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Mokutan
            }
        ];
        // SizukuPlateTable points at Handler_SinpiNoSizuku.
        SizukuPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SinpiNoSizuku
            }
        ];
        // IkazutiPlateTable points at Handler_Zisyaku.
        IkazutiPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Zisyaku
            }
        ];
        // MidorinoPlateTable points at Handler_KisekiNoTane.
        MidorinoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KisekiNoTane
            }
        ];
        // TuraranoPlateTable points at Handler_TokenaiKoori.
        TuraranoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_TokenaiKoori
            }
        ];
        // KobusinoPlateTable points at Handler_Kuroobi.
        KobusinoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Kuroobi
            }
        ];
        // MoudokuPlateTable points at Handler_Dokubari but copies only the WazaPower entry, not
        // DokubariTable's UseItemTmp entry.
        MoudokuPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Dokubari
            }
        ];
        // DaitinoPlateTable points at Handler_YawarakaiSuna.
        DaitinoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_YawarakaiSuna
            }
        ];
        // AozoraPlateTable points at Handler_SurudoiKutibasi.
        AozoraPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SurudoiKutibasi
            }
        ];
        // HusiginoPlateTable points at Handler_MagattaSupuun.
        HusiginoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_MagattaSupuun
            }
        ];
        // TamamusiPlateTable points at Handler_GinNoKona.
        TamamusiPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_GinNoKona
            }
        ];
        // GansekiPlateTable points at Handler_KataiIsi.
        GansekiPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KataiIsi
            }
        ];
        // MononokePlateTable points at Handler_NoroiNoOfuda.
        MononokePlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_NoroiNoOfuda
            }
        ];
        // RyuunoPlateTable points at Handler_RyuunoKiba.
        RyuunoPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_RyuunoKiba
            }
        ];
        // KowamotePlateTable points at Handler_KuroiMegane.
        KowamotePlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_KuroiMegane
            }
        ];
        // KoutetsuPlateTable points at Handler_MetalCoat.
        KoutetsuPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_MetalCoat
            }
        ];
        // SeireiPlateTable is the only plate table here with a handler of its own,
        // Handler_SeireiPlate, which no other table lists.
        SeireiPlateTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_SeireiPlate
            }
        ];

        #endregion

        #region Misc handlers

        // TumetaiIwaTable, SarasaraIwaTable, AtuiIwaTable and SimettaIwaTable each list
        // WazaWeatherTurncnt only, each with a separate handler. No other table lists that event.
        TumetaiIwaTable =
        [
            new()
            {
                EventId = EventID.WazaWeatherTurncnt,
                Handler = Handler_TumetaiIwa
            }
        ];
        // SarasaraIwaTable pairs WazaWeatherTurncnt with Handler_SarasaraIwa.
        SarasaraIwaTable =
        [
            new()
            {
                EventId = EventID.WazaWeatherTurncnt,
                Handler = Handler_SarasaraIwa
            }
        ];
        // AtuiIwaTable pairs WazaWeatherTurncnt with Handler_AtuiIwa.
        AtuiIwaTable =
        [
            new()
            {
                EventId = EventID.WazaWeatherTurncnt,
                Handler = Handler_AtuiIwa
            }
        ];
        // SimettaIwaTable pairs WazaWeatherTurncnt with Handler_SimettaIwa.
        SimettaIwaTable =
        [
            new()
            {
                EventId = EventID.WazaWeatherTurncnt,
                Handler = Handler_SimettaIwa
            }
        ];
        // SiratamaTable, KongoudamaTable and HakkindamaTable are single WazaPower tables, each
        // with a separate handler.
        SiratamaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Siratama
            }
        ];
        KongoudamaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Kongoudama
            }
        ];
        HakkindamaTable =
        [
            new()
            {
                EventId = EventID.WazaPower,
                Handler = Handler_HakkinDama
            }
        ];
        // OokinaNekkoTable is the only table here that lists CalcDrain.
        OokinaNekkoTable =
        [
            new()
            {
                EventId = EventID.CalcDrain,
                Handler = Handler_OokinaNekko
            }
        ];
        // KemuridamaTable pairs SkipNigeruCalc and NigeruExmsg with separate handlers. No other
        // table lists either event.
        KemuridamaTable =
        [
            new()
            {
                EventId = EventID.SkipNigeruCalc,
                Handler = Handler_Kemuridama
            },
            new()
            {
                EventId = EventID.NigeruExmsg,
                Handler = Handler_Kemuridama_Msg
            }
        ];
        // OmamoriKobanTable lists MemberIn only.
        OmamoriKobanTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_OmamoriKoban
            }
        ];
        // DokudokuDamaTable and KaenDamaTable share a layout: TurncheckEnd plus UseItemTmp, with
        // no UseItem entry. Each has its own pair of handlers.
        DokudokuDamaTable =
        [
            new()
            {
                EventId = EventID.TurncheckEnd,
                Handler = Handler_DokudokuDama
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_DokudokuDama_UseTmp
            }
        ];
        // KaenDamaTable follows DokudokuDamaTable's layout with the KaenDama handlers.
        KaenDamaTable =
        [
            new()
            {
                EventId = EventID.TurncheckEnd,
                Handler = Handler_KaenDama
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_KaenDama_UseTmp
            }
        ];
        // KuroiTekkyuuTable pairs CalcAgility and CheckFlying with separate handlers. CheckFlying
        // is also listed by HuusenTable.
        KuroiTekkyuuTable =
        [
            new()
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_KuroiTekkyuu_Agility
            },
            new()
            {
                EventId = EventID.CheckFlying,
                Handler = Handler_KuroiTekkyuu_CheckFly
            }
        ];
        // KaruisiTable is the only table here that lists WeightRatio.
        KaruisiTable =
        [
            new()
            {
                EventId = EventID.WeightRatio,
                Handler = Handler_Karuisi
            }
        ];
        // SinkanoKisekiTable lists DefenderGuard only.
        SinkanoKisekiTable =
        [
            new()
            {
                EventId = EventID.DefenderGuard,
                Handler = Handler_SinkanoKiseki
            }
        ];
        // GotugotuMetTable lists WazaDmgReaction only.
        GotugotuMetTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_GotugotuMet
            }
        ];
        // HuusenTable has three entries, MemberIn, CheckFlying and WazaDmgReaction, each with its
        // own handler.
        HuusenTable =
        [
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Huusen_MemberIn
            },
            new()
            {
                EventId = EventID.CheckFlying,
                Handler = Handler_Huusen_CheckFlying
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Huusen_DamageReaction
            }
        ];
        // RedCardTable lists DamageprocEndHitReal only.
        RedCardTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitReal,
                Handler = Handler_RedCard
            }
        ];
        // NerainoMatoTable is the only table here that lists CheckAffinity.
        NerainoMatoTable =
        [
            new()
            {
                EventId = EventID.CheckAffinity,
                Handler = Handler_NerainoMato
            }
        ];
        // SimetukeBandoTable lists WazasickParam, the same event as NebariNoKagidmeTable, with a
        // separate handler.
        SimetukeBandoTable =
        [
            new()
            {
                EventId = EventID.WazasickParam,
                Handler = Handler_SimetukeBand
            }
        ];
        // KyuukonTable, HikariGokeTable, YukidamaTable and JuudentiTable all pair WazaDmgReaction
        // with an item-specific handler and add a UseItem entry.
        KyuukonTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Kyuukon_DmgReaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_Kyuukon_Use
            }
        ];
        // HikariGokeTable has its own WazaDmgReaction handler and its own UseItem handler.
        HikariGokeTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_HikariGoke_DmgReaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_HikariGoke_Use
            }
        ];
        // YukidamaTable has its own WazaDmgReaction handler, but its UseItem entry points at
        // Handler_Juudenti_Use. Editing that method therefore changes both this table and
        // JuudentiTable.
        YukidamaTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Yukidama_DmgReaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_Juudenti_Use
            }
        ];
        // Handler_Juudenti_Use is listed both here and in YukidamaTable.
        JuudentiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Juudenti_DmgReaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_Juudenti_Use
            }
        ];
        // NodoAmeTable reacts on WazaExecuteEffective, which no other table lists.
        // Handler_NodoAme_Use is listed under both UseItem and UseItemTmp.
        NodoAmeTable =
        [
            new()
            {
                EventId = EventID.WazaExecuteEffective,
                Handler = Handler_NodoAme_Waza
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_NodoAme_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_NodoAme_Use
            }
        ];
        // DassyutuButtonTable pairs DamageprocEndHitReal with a _Reaction handler and UseItem with
        // a _Use handler.
        DassyutuButtonTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitReal,
                Handler = Handler_DassyutuButton_Reaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_DassyutuButton_Use
            }
        ];
        // DassyutuPackTable has five entries. Handler_DassyutuPack_Launch is listed under both
        // DassyutupackLaunch and ActprocEnd. RankeffFixed, TurncheckDone and UseItem each have
        // their own handler. No other table lists DassyutupackLaunch.
        DassyutuPackTable =
        [
            new()
            {
                EventId = EventID.RankeffFixed,
                Handler = Handler_DassyutuPack_Reaction
            },
            new()
            {
                EventId = EventID.DassyutupackLaunch,
                Handler = Handler_DassyutuPack_Launch
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_DassyutuPack_Launch
            },
            new()
            {
                EventId = EventID.TurncheckDone,
                Handler = Handler_DassyutuPack_TurnCheckDone
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_DassyutuPack_Use
            }
        ];
        // BoujinGoggleTable pairs WeatherReaction and NoeffectCheckTokusei with separate handlers.
        // No other table lists either event.
        BoujinGoggleTable =
        [
            new()
            {
                EventId = EventID.WeatherReaction,
                Handler = Handler_BoujinGoggle_CalcDamage
            },
            new()
            {
                EventId = EventID.NoeffectCheckTokusei,
                Handler = Handler_BoujinGoggle_WazaNoEffect
            }
        ];
        // BannouGasaTable is the only table here that lists WeatherLocalCheck.
        BannouGasaTable =
        [
            new()
            {
                EventId = EventID.WeatherLocalCheck,
                Handler = Handler_BannouGasa
            }
        ];

        #endregion
        
        // These tables sit after the Misc region, in no region. Each of them from OkkaNomiTable to
        // RozeruNomiTable pairs WazaDmgProc3 with its own handler. All of them share
        // Handler_Common_WeakAff_DmgAfter for WazaDmgReaction and
        // Handler_Common_Kinomi_UseTmp_OnlyConsume for UseItemTmp.
        OkkaNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_OkkaNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // ItokeNomiTable follows the OkkaNomiTable layout with Handler_ItokeNomi.
        ItokeNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_ItokeNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // SokunoNomiTable follows the same layout with Handler_SokunoNomi.
        SokunoNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_SokunoNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // RindoNomiTable follows the same layout with Handler_RindoNomi.
        RindoNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_RindoNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // YacheNomiTable follows the same layout with Handler_YacheNomi.
        YacheNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_YacheNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // YopuNomiTable follows the same layout with Handler_YopuNomi.
        YopuNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_YopuNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // BiarNomiTable follows the same layout with Handler_BiarNomi.
        BiarNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_BiarNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // SyukaNomiTable follows the same layout with Handler_SyukaNomi.
        SyukaNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_SyukaNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // BakouNomiTable follows the same layout with Handler_BakouNomi.
        BakouNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_BakouNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // UtanNomiTable follows the same layout with Handler_UtanNomi.
        UtanNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_UtanNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // TangaNomiTable follows the same layout with Handler_TangaNomi.
        TangaNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_TangaNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // YorogiNomiTable follows the same layout with Handler_YorogiNomi.
        YorogiNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_YorogiNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // KasibuNomiTable follows the same layout with Handler_KasibuNomi.
        KasibuNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_KasibuNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // HabanNomiTable follows the same layout with Handler_HabanNomi.
        HabanNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_HabanNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // NamoNomiTable follows the same layout with Handler_NamoNomi.
        NamoNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_NamoNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // RiribaNomiTable follows the same layout with Handler_RiribaNomi.
        RiribaNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_RiribaNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // HozuNomiTable follows the same layout with Handler_HozuNomi.
        HozuNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_HozuNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // RozeruNomiTable is the last table with the OkkaNomiTable layout.
        RozeruNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_RozeruNomi
            },
            new()
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Common_WeakAff_DmgAfter
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // IbanNomiTable lists CheckSpPriority, like SenseiNoTumeTable, and UseItem, with handlers
        // of its own. For UseItemTmp it uses the shared Handler_Common_Kinomi_UseTmp_OnlyConsume.
        IbanNomiTable =
        [
            new()
            {
                EventId = EventID.CheckSpPriority,
                Handler = Handler_IbanNomi_SpPriorityCheck
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_IbanNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // MikuruNomiTable gives each of its five events a separate handler, including separate
        // UseItem and UseItemTmp methods.
        MikuruNomiTable =
        [
            new()
            {
                EventId = EventID.CheckItemReaction,
                Handler = Handler_MikuruNomi_Reaction
            },
            new()
            {
                EventId = EventID.MemberIn,
                Handler = Handler_MikuruNomi_MemberIn
            },
            new()
            {
                EventId = EventID.ActprocEnd,
                Handler = Handler_MikuruNomi_ActProcEnd
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_MikuruNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_MikuruNomi_UseTmp
            }
        ];
        // JapoNomiTable reacts on WazaDmgReactionL2 and uses the shared only-consume handler for
        // UseItemTmp.
        JapoNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReactionL2,
                Handler = Handler_JapoNomi_Damage
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_JapoNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // RenbuNomiTable has its own WazaDmgReactionL2 handler, but its UseItem entry points at
        // Handler_JapoNomi_Use. That method is shared with JapoNomiTable.
        RenbuNomiTable =
        [
            new()
            {
                EventId = EventID.WazaDmgReactionL2,
                Handler = Handler_RenbuNomi_Damage
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_JapoNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_Common_Kinomi_UseTmp_OnlyConsume
            }
        ];
        // AkkiNomiTable reacts on DamageprocEndHitReal. Its single Handler_AkkiNomi_Use is listed
        // under both UseItem and UseItemTmp.
        AkkiNomiTable =
        [
            new()
            {
                EventId = EventID.DamageprocEndHitReal,
                Handler = Handler_AkkiNomi_DmgReaction
            },
            new()
            {
                EventId = EventID.UseItem,
                Handler = Handler_AkkiNomi_Use
            },
            new()
            {
                EventId = EventID.UseItemTmp,
                Handler = Handler_AkkiNomi_Use
            }
        ];

    }
}
