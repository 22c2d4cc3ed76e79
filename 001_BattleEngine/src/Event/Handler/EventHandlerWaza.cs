/*
 * Registers, looks up and removes per-unit move event handlers in the battle event system. Each
 * registration is a factor of type Waza, owned by the unit's ID narrowed to a byte and carrying
 * the move number as its sub ID. Add asks CanRegister to reject a duplicate move or a unit already
 * past the count cap, fetches the handler table through GetEventHandlerTable, and passes it to
 * AddFactor. Remove spares factors whose WORKIDX_STICK work value is nonzero, while RemoveForce
 * and RemoveForceAll do not check it. The private Common_ helpers and GetEventVarTarget are shared
 * checks and calculations for move handlers declared elsewhere in this partial class.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

/// <summary>
/// 技イベントハンドラテーブル定義
/// </summary>
public static partial class EventHandlerWaza
{
    /// <summary>
    /// Work slot that Remove reads on each factor: a nonzero value there keeps the factor alive
    /// through Remove, so only RemoveForce or RemoveForceAll take it off.
    /// </summary>
    private const byte WORKIDX_STICK = 6;
    /// <summary>
    /// Limit checked by CanRegister after its duplicate test. The count rises once per factor
    /// walked, and registration fails once it exceeds this value. With 8 factors found the walk
    /// ends with count 8 and Add proceeds; a ninth factor pushes count to 9 and Add returns false.
    /// </summary>
    private const uint EVENT_WAZA_STICK_MAX = 8;
    private const ushort BTL_MSG_ID_TrickRoom = 0;
    private const ushort BTL_MSG_ID_Jyuryoku = 0;
    private const ushort BTL_MSG_ID_HazureJibaku = 0;
    private const ushort BTL_MSG_ID_Monomane = 0;
    private const ushort BTL_MSG_ID_Konoyubi = 0;
    private const byte BTLV_WAZAEFF_KAWARAWARI_BREAK = 0;
    private const ushort BTL_MSG_ID_CantEscWaza = 0;
    private const ushort BTL_MSG_ID_RankReset = 0;
    private const ushort BTL_MSG_ID_NotHappen = 0;
    private const ushort BTL_MSG_ID_Congratulations = 0;
    private const ushort BTL_MSG_ID_Noroi = 0;
    private const ushort BTL_MSG_ID_TokuseiChange = 0;
    private const byte BTLV_WAZAEFF_NOROI_GHOST = 0;
    private const byte BTLV_WAZAEFF_NOROI_NORMAL = 0;
    private const byte BTLV_WAZAEFF_WIDEFORCE_PHYCHO = 0;
    private const ushort BTL_MSG_ID_Makituku_Start = 0;
    private const ushort BTL_MSG_ID_Simetukeru_Start = 0;
    private const ushort BTL_MSG_ID_HonoNoUzu_Start = 0;
    private const ushort BTL_MSG_ID_KaradeHasamu_Start = 0;
    private const ushort BTL_MSG_ID_Sunajigoku_Start = 0;
    private const ushort BTL_MSG_ID_MagmaStorm_Start = 0;
    private const ushort BTL_MSG_ID_Uzusio_Start = 0;
    private const ushort BTL_MSG_ID_Matowarituku_Start = 0;
    private const ushort BTL_MSG_ID_Torabasami = 0;
    private const ushort BTL_MSG_ID_Sandapurizun_Start = 0;
    private const int SITTONOHONOO_WORK_ID_MAX = 5;
    private const ushort BTL_MSG_ID_Takuwaeru = 705;
    private const ushort BTL_MSG_ID_TakuwaeOff = 706;
    private const byte BTLV_WAZAEFF_JIBAKU_TARGET_DAMAGE = 1;
    private const byte BTLV_WAZAEFF_JIBAKU_SELF = 2;
    private const ushort BTL_MSG_ID_KiaiDame = 707;
    private const ushort BTL_MSG_ID_Juuden = 708;
    private const ushort BTL_MSG_ID_HorobiNoUta = 709;
    private const ushort BTL_MSG_ID_NekoNiKoban = 710;
    private const ushort BTL_MSG_ID_AquaRing = 711;
    private const ushort BTL_MSG_ID_KonranAbare = 712;
    private const ushort BTL_MSG_ID_Sawagu = 713;
    private const ushort BTL_MSG_ID_SawaguCure = 714;
    private const ushort BTL_MSG_ID_SawaguCont = 715;
    private const ushort BTL_MSG_ID_SawaguWake = 716;
    private const ushort BTL_MSG_ID_SawaguSleepless = 717;
    private const ushort BTL_MSG_ID_SawaguSleeplessSelf = 718;
    private const int JUDEN_STAT_NONE = 0;
    private const int JUDEN_STAT_START = 1;
    private const int JUDEN_STAT_WAZA = 2;
    private const int KOROGARU_TURNS = 5;
    private const ushort BTLEFF_CRITICAL_HIT_SHORT = 268;
    private const byte BTLV_WAZAEFF_WEATHERBALL_NORMAL = 0;
    private const byte BTLV_WAZAEFF_WEATHERBALL_SHINE = 1;
    private const byte BTLV_WAZAEFF_WEATHERBALL_SNOW = 2;
    private const byte BTLV_WAZAEFF_WEATHERBALL_SAND = 3;
    private const byte BTLV_WAZAEFF_WEATHERBALL_RAIN = 4;
    private const byte BTLV_WAZAEFF_DAICHINOHADO_GRASS = 1;
    private const byte BTLV_WAZAEFF_DAICHINOHADO_MIST = 2;
    private const byte BTLV_WAZAEFF_DAICHINOHADO_ELEKI = 3;
    private const byte BTLV_WAZAEFF_DAICHINOHADO_PHYCHO = 4;
    private const byte BTLV_WAZAEFF_TECKNOBASTER_NORMAL = 0;
    private const byte BTLV_WAZAEFF_TECKNOBASTER_MIZU = 1;
    private const byte BTLV_WAZAEFF_TECKNOBASTER_DENKI = 2;
    private const byte BTLV_WAZAEFF_TECKNOBASTER_HONOO = 3;
    private const byte BTLV_WAZAEFF_TECKNOBASTER_KOORI = 4;
    private const byte BTLV_WAZAEFF_DOROBOU_STEAL = 1;
    private const ushort ITEM_AKUAKASETTO = 116;
    private const ushort ITEM_INAZUMAKASETTO = 117;
    private const ushort ITEM_BUREIZUKASETTO = 118;
    private const ushort ITEM_HURIIZUKASETTO = 119;
    private const ushort BTL_MSG_ID_Hatakiotosu = 719;
    private const ushort BTL_MSG_ID_Fushokugasu = 720;
    private const ushort BTL_MSG_ID_Fushokugasu_T_00 = 721;
    private const ushort BTL_MSG_ID_MagicCoatReady = 722;
    private const ushort BTL_MSG_ID_Dorobou = 0;
    private const ushort BTL_MSG_ID_Trick = 723;
    private const ushort BTL_MSG_ID_TrickGetItem = 724;
    private const ushort BTL_MSG_ID_Recycle = 725;
    private const ushort BTL_MSG_ID_Itamiwake = 726;
    private const ushort BTL_MSG_ID_Koraeru_Ready = 727;
    private const ushort BTL_MSG_ID_MamoruReady = 728;
    private const ushort BTL_MSG_ID_Haradaiko = 729;
    private const ushort BTL_MSG_ID_Feint = 730;
    private const ushort BTL_MSG_ID_MamoruBreak = 731;
    private const ushort BTL_MSG_ID_Nemuru = 732;
    private const ushort BTL_MSG_ID_Encore = 733;
    private const ushort BTL_MSG_ID_HP_Recover = 734;
    private const ushort BTL_MSG_ID_NoEffect_Present = 735;
    private const ushort BTL_MSG_ID_Fuuin = 736;
    private const ushort BTL_MSG_ID_Urami = 737;
    private const ushort BTL_MSG_ID_JikoAnji = 738;
    private const ushort BTL_MSG_ID_HeartSwap = 739;
    private const ushort BTL_MSG_ID_PowerSwap = 740;
    private const ushort BTL_MSG_ID_GuardSwap = 741;
    private const ushort BTL_MSG_ID_PowerTrick = 742;
    private const byte BTLV_WAZAEFF_PRESENT_RECOVER = 1;
    private const byte BTLV_WAZAEFF_PRESENT_DAMAGE = 0;
    private const ushort BTL_MSG_ID_PowerShare = 0;
    private const ushort BTL_MSG_ID_GuardShare = 0;
    private const ushort BTL_MSG_ID_LockOn = 0;
    private const ushort BTL_MSG_ID_Reflector = 0;
    private const ushort BTL_MSG_ID_HikariNoKabe = 0;
    private const ushort BTL_MSG_ID_SinpiNoMamori = 0;
    private const ushort BTL_MSG_ID_SiroiKiri = 0;
    private const ushort BTL_MSG_ID_Oikaze = 0;
    private const ushort BTL_MSG_ID_Makibisi = 0;
    private const ushort BTL_MSG_ID_Dokubisi = 0;
    private const ushort BTL_MSG_ID_StealthRock = 0;
    private const ushort BTL_MSG_ID_NebaNebaNet = 0;
    private const ushort BTL_MSG_ID_WideGuard = 0;
    private const ushort BTL_MSG_ID_TatamiGaeshi = 0;
    private const ushort BTL_MSG_ID_Hensin = 0;
    private const ushort BTL_MSG_ID_Ieki = 0;
    private const ushort BTL_MSG_ID_Narikiri = 0;
    private const ushort BTL_MSG_ID_DenjiFuyu = 0;
    private const ushort BTL_MSG_ID_SoraWoTobu = 0;
    private const ushort BTL_MSG_ID_Tobihaneru = 0;
    private const ushort BTL_MSG_ID_Diving = 0;
    private const ushort BTL_MSG_ID_AnaWoHoru = 0;
    private const ushort BTL_MSG_ID_SolarBeam = 0;
    private const ushort BTL_MSG_ID_GodBird = 0;
    private const ushort BTL_MSG_ID_RocketZutuki = 0;
    private const ushort BTL_MSG_ID_Meteoburasuta = 0;
    private const ushort BTL_MSG_ID_ShadowDive = 0;
    private const ushort BTL_MSG_ID_WaruagakiExe = 0;
    private const ushort BTL_MSG_ID_MirrorType = 0;
    private const ushort BTL_MSG_ID_WonderRoom_Start = 0;
    private const ushort BTL_MSG_ID_MagicRoom_Start = 0;
    private const ushort BTL_MSG_ID_BodyPurge = 0;
    private const ushort BTL_MSG_ID_OsakiniDouzo = 0;
    private const ushort BTL_MSG_ID_Sakiokuri = 0;
    private const ushort BTL_MSG_ID_FreezeBolt = 0;
    private const ushort BTL_MSG_ID_ColdFlare = 0;
    private const ushort BTL_MSG_ID_SIMPLE_FastGuard = 0;
    private const ushort BTL_MSG_ID_Hikkurikaesu = 0;
    private const ushort BTL_MSG_ID_Souden = 0;
    private const ushort BTL_MSG_ID_GeoCtrl = 0;
    private const ushort BTL_MSG_ID_PlasmaShower = 0;
    private const ushort BTL_MSG_ID_HappyTime = 0;
    private const ushort BTL_MSG_ID_FairyLock = 0;
    private const ushort BTL_MSG_ID_Funjin = 0;
    private const ushort BTL_MSG_ID_TrickGuard = 0;
    private const ushort BTL_MSG_ID_NeedleGuard = 0;
    private const ushort BTL_MSG_ID_Porutagaisuto = 0;
    private const ushort BTL_MSG_ID_CorePunisher = 0;
    private const ushort BTL_MSG_ID_Kuraituku = 0;
    private const byte BTLV_WAZAEFF_KAHUNDANGO_DAMAGE = 0;
    private const byte BTLV_WAZAEFF_KAHUNDANGO_RECOVER = 1;
    private const ushort BTL_MSG_ID_HP_Recover_Waza = 0;
    private const ushort BTL_MSG_ID_NoEffect_Waza = 0;
    private const ushort BTL_MSG_ID_Takogatame = 0;
    private const ushort BTL_MSG_ID_Togisumasu = 0;
    private const ushort BTL_MSG_ID_SpeedSwap = 0;
    private const ushort BTL_MSG_ID_Moetukiru = 0;
    private const ushort BTL_MSG_ID_AuroraVeil = 0;
    private const ushort BTL_MSG_ID_Haisuinozin = 0;
    private const byte BTLV_WAZAEFF_RISINGVOLT_DOUBLE = 1;
    private const byte BTLV_WAZAEFF_SHELLARMS_PHYSIC = 1;
    private const ushort BTL_MSG_ID_Tedasuke = 0;
    private const ushort BTL_MSG_ID_HP_Recover_JH = 0;
    private const ushort BTL_MSG_ID_Mitidure = 0;
    private const ushort BTL_MSG_ID_MitidureDead = 0;
    private const ushort BTL_MSG_ID_Aromaserapii = 0;
    private const ushort BTL_MSG_ID_IyasiNoSuzuMsg = 0;
    private const ushort BTL_MSG_ID_Onnen = 0;
    private const ushort BTL_MSG_ID_OnnenPPDrain = 0;
    private const ushort BTL_MSG_ID_YubiWoFuru = 0;
    private const ushort BTL_MSG_ID_SizenNoTikara = 0;
    private const ushort BTL_MSG_ID_Manekko = 0;
    private const ushort BTL_MSG_ID_KiaiPunch = 0;
    private const ushort BTL_MSG_ID_MiraiYoti = 0;
    private const ushort BTL_MSG_ID_MiraiYotiDecide = 0;
    private const ushort BTL_MSG_ID_HametuNoNegai = 0;
    private const ushort BTL_MSG_ID_TonboGaeri = 0;
    private const ushort BTL_MSG_ID_Nagetukeru = 0;
    private const ushort BTL_MSG_ID_NakamaDukuri = 0;
    private const ushort BTL_MSG_ID_Yakitukusu = 0;
    private const ushort BTL_MSG_ID_TomoeNage = 0;
    private const ushort BTL_MSG_ID_TeleportEscape = 0;
    private const byte WORKIDX_NAGETUKERU_ITEM_CONSUMED = 0;
    private const ushort BTL_MSG_ID_Utiotosu = 0;
    private const ushort BTL_MSG_ID_Rinsyou = 0;
    private const ushort BTL_MSG_ID_SideChange = 0;
    private const ushort BTL_MSG_ID_CourtChange = 0;
    private const ushort BTL_MSG_ID_InisieNoUta = 0;
    private const ushort BTL_MSG_ID_CombiWaza = 0;
    private const ushort BTL_MSG_ID_FlameSoul = 0;
    private const ushort BTL_MSG_ID_Hoeru = 0;
    private const ushort BTL_MSG_ID_Hukitobasi = 0;
    private const ushort MEROETTA_FORM_VOICE = 0;
    private const ushort MEROETTA_FORM_STEP = 1;
    private const int COMBI_WORKIDX_COMBO_TYPE = 0;
    private const int COMBI_WORKIDX_WAZA_TYPE_CHG = 1;
    private const ushort BTL_MSG_ID_KutibasiCanon_Charge = 0;
    private const ushort BTL_MSG_ID_TrapShell_Charge = 0;
    private const ushort BTL_MSG_ID_Saihai = 0;
    private const ushort BTL_MSG_ID_ShadowSteal_Effect = 0;
    private const ushort BTL_MSG_ID_Ochakai = 0;
    private const ushort BTL_MSG_ID_Ochakai_Fail = 0;
    private const ushort BTL_MSG_ID_TarShot_Sick = 0;

    /// <summary>
    /// ユニットを指定の技イベントフックに登録
    /// </summary>
    public static bool Add(EventSystem eventSystem, BattleUnit unit, WazaNo waza, uint subPri)
    {
        // Only the low byte of this ID is used as the owner key, in AddFactor and in every
        // SeekFactor call below, so registration and removal always match on the same narrowed
        // value.
        uint pokeID = unit.GetID();
        // Failing here returns false before anything is added, so a rejected call leaves the event
        // system unchanged.
        if (!CanRegister(eventSystem, pokeID, waza))
            return false;

        // A null table means no handler getter is known for this move, and the call returns false
        // without registering anything.
        var (handlers, handlerCount) = GetEventHandlerTable(waza);
        if (handlers == null)
            return false;

        // The move number becomes the factor's sub ID, which Remove, RemoveHandlerForce,
        // CanRegister and Common_IsMyEvent later compare against. The handler count is narrowed to
        // a byte for AddFactor.
        eventSystem.AddFactor(EventFactorType.Waza, (ushort)waza,
            EventPriority.Waza, subPri, (byte)pokeID, handlers, (byte)handlerCount);
        return true;
    }

    /// <summary>
    /// ユニットの技イベントフックを削除
    /// </summary>
    public static void Remove(EventSystem eventSystem, BattleUnit unit, WazaNo waza)
    {
        uint pokeID = unit.GetID();
        EventFactorContainer container = eventSystem.GetFactorContainer();
        EventFactor factor = container.SeekFactor(EventFactorType.Waza, (uint)(byte)pokeID);
        while (factor != null)
        {
            // The next factor is taken before RemoveFactor runs, so the walk continues from a node
            // obtained while the current one was still in the container and does not depend on its
            // links after removal.
            EventFactor next = container.GetNextFactor(factor, false);
            // Both tests must hold: the sub ID names this move and the sticky work slot is zero. A
            // matching factor with a nonzero sticky value is passed over and stays registered.
            if (factor.GetSubID() == (ushort)waza && factor.GetWorkValue(WORKIDX_STICK) == 0)
            {
                eventSystem.RemoveFactor(factor);
            }
            factor = next;
        }
    }

    /// <summary>
    /// ユニットの技イベントフックを強制削除
    /// </summary>
    public static void RemoveForce(EventSystem eventSystem, BattleUnit unit, WazaNo waza)
    {
        uint pokeID = unit.GetID();
        // Unlike Remove, the sticky work slot is ignored, so every factor of this unit with this
        // move's sub ID is removed.
        RemoveHandlerForce(eventSystem, pokeID, waza);
    }

    /// <summary>
    /// ユニットの全技イベントフックを強制削除
    /// </summary>
    public static void RemoveForceAll(EventSystem eventSystem, BattleUnit unit)
    {
        uint pokeID = unit.GetID();
        EventFactorContainer container = eventSystem.GetFactorContainer();
        EventFactor factor;
        // The first remaining factor for the unit is sought again after each removal instead of
        // walking links. The loop ends only when SeekFactor finds no Waza factor for this owner,
        // so every move factor of the unit is removed regardless of its sticky value.
        while ((factor = container.SeekFactor(EventFactorType.Waza, (uint)(byte)pokeID)) != null)
        {
            eventSystem.RemoveFactor(factor);
        }
    }

    /// <summary>
    /// 技イベントハンドラテーブルを取得
    /// </summary>
    public static (EventHandlerTable[] handlers, uint handlerCount) GetEventHandlerTable(WazaNo waza)
    {
        // A null getter means the move has no handlers, reported as a null table with a count of
        // zero.
        HandlerGetFunc func = GetHandlerGetFunc(waza);
        if (func == null)
            return (null, 0);

        // A fresh table is obtained from the getter on each call, and the reported count is simply
        // its length.
        EventHandlerTable[] table = func();
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Walks the unit's Waza factors from SeekFactor through GetNextFactor. It returns false as
    /// soon as a factor with this move's sub ID is found, or once more factors than
    /// EVENT_WAZA_STICK_MAX have been counted. It returns true only when the walk ends with
    /// neither.
    /// </summary>
    private static bool CanRegister(EventSystem eventSystem, uint pokeID, WazaNo waza)
    {
        EventFactorContainer container = eventSystem.GetFactorContainer();
        EventFactor factor = container.SeekFactor(EventFactorType.Waza, (uint)(byte)pokeID);
        uint count = 0;

        while (factor != null)
        {
            // The duplicate test runs before the count, so a duplicate is rejected even within the
            // first factors walked.
            if (factor.GetSubID() == (ushort)waza)
                return false;
            if (++count > EVENT_WAZA_STICK_MAX)
                return false;
            factor = container.GetNextFactor(factor, false);
        }
        return true;
    }

    /// <summary>
    /// Removes every factor of the unit whose sub ID equals the move, with no sticky check.
    /// </summary>
    private static void RemoveHandlerForce(EventSystem eventSystem, uint pokeID, WazaNo waza)
    {
        EventFactorContainer container = eventSystem.GetFactorContainer();
        EventFactor factor = container.SeekFactor(EventFactorType.Waza, (uint)(byte)pokeID);
        while (factor != null)
        {
            if (factor.GetSubID() == (ushort)waza)
            {
                eventSystem.RemoveFactor(factor);
                // After a removal the scan restarts from the first factor of this owner instead of
                // stepping on from the removed one. Earlier non-matching factors are walked again,
                // and the loop ends once a full pass finds no match.
                factor = container.SeekFactor(EventFactorType.Waza, (uint)(byte)pokeID);
            }
            else
            {
                factor = container.GetNextFactor(factor, false);
            }
        }
    }

    /// <summary>
    /// Matches only on the acting unit's ID in the PokeId variable; unlike Common_IsMyEvent it does
    /// not compare the move ID, so any move by this unit satisfies it.
    /// </summary>
    private static bool Common_CheckActStart_IsMyWaza(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return false;
        return true;
    }

    /// <summary>
    /// True only when the variable under pokeIDLabel equals this unit and the event's WazaId equals
    /// the sub ID this factor was registered with in Add. Example: a factor added for unit 3 with
    /// move X returns false for an event from unit 3 whose WazaId is any other move.
    /// </summary>
    private static bool Common_IsMyEvent(EventHandlerArgs args, EventVarLabel pokeIDLabel, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, pokeIDLabel) != (int)pokeID)
            return false;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (int)args.MyFactor.GetSubID())
            return false;
        return true;
    }

    /// <summary>
    /// Target labels are taken as consecutive enum values starting at PokeIdTarget1, so n selects
    /// the nth target. Example: n = 2 reads PokeIdTarget3. The value is narrowed to byte.
    /// </summary>
    private static byte GetEventVarTarget(EventHandlerArgs args, int n)
    {
        ushort targetBaseLabel = (ushort)EventVarLabel.PokeIdTarget1;
        return (byte)HandlerCommon.GetEventVar(args, (EventVarLabel)(ushort)(targetBaseLabel + n));
    }

    /// <summary>
    /// Wraps the index in a FromEventSetWazaEffectIndexDescription, the form that
    /// HandlerCommon.SetWazaEffectIndex takes.
    /// </summary>
    private static void Common_SetWazaEffectIndex(EventHandlerArgs args, byte effectIndex)
    {
        var desc = new FromEventSetWazaEffectIndexDescription { EffectIndex = effectIndex };
        HandlerCommon.SetWazaEffectIndex(args, desc);
    }

    /// <summary>
    /// True only when all three checks pass, in this order: the current ground is the requested
    /// one, the unit is not floating, and CheckTameHidePoke reports false for it. The first failing
    /// check returns false at once.
    /// </summary>
    private static bool Common_CheckStandingOnGround(EventHandlerArgs args, BattleGround ground, uint pokeID)
    {
        if (HandlerCommon.GetGround(args) != ground)
            return false;

        // IsIncludeHikouType is set, so the floating check also takes the unit's type into
        // account, and a unit that this check reports as floating never counts as standing on the
        // ground.
        var checkDesc = new CheckFloatingDescription
        {
            Target = HandlerCommon.GetUnitParam(args, pokeID),
            IsIncludeHikouType = true
        };
        if (HandlerCommon.CheckFloating(args, checkDesc))
            return false;

        if (HandlerCommon.CheckTameHidePoke(args, pokeID))
            return false;

        return true;
    }

    /// <summary>
    /// Fixed damage from the target's current HP: HP times numerator divided by denominator, with
    /// the remainder dropped. Example: HP 7 at 1/2 gives 3, and HP 1 at 1/4 gives 0, which is then
    /// raised to 1.
    /// </summary>
    private static ushort Common_CalcFixDamageByDefenderHp(BattleUnit target, byte numerator, byte denominator)
    {
        ushort hp = target.GetHP();
        // The product is computed in int, because ushort and byte operands are promoted, so it
        // cannot overflow before the division. A denominator of 0 throws DivideByZeroException.
        ushort damage = (ushort)(hp * numerator / denominator);
        // The damage is never below 1, even when HP is 0 or the fraction rounds down to 0.
        if (damage == 0)
            damage = 1;
        return damage;
    }
}
