/*
 * Builds event handler tables for several tokusei, with shared fixed-point ratios and a form
 * pairing table. Each ADD_ method returns an array that binds EventID values to handlers, together
 * with its length, and so fits the HandlerGetFunc delegate at the end. Every registered handler
 * first compares an event variable with the owning pokeID and returns unless they match. It then
 * rewrites event variables, adds tokusei or shows a message through HandlerCommon. The Siro and
 * Kuro variants share their member-in and change handlers, which both call one message routine
 * guarded by work slot 0.
 */
using System.Buffers.Binary;
using BattleEngine.Core.Types;
using BattleEngine.Data;
using BattleEngine.Core.Math;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerTokusei
{
    // Handler_ScrewObire
    private static (EventHandlerTable[] Table, uint Num) ADD_ScrewObire()
    {
        var table = new EventHandlerTable[]
        {
            new() { EventId = EventID.CheckTemptTargetEnable, Handler = Handler_ScrewObire_Tempt },
            new() { EventId = EventID.CheckAimTargetEnable, Handler = Handler_ScrewObire_Aim },
        };
        // Num is taken from table.Length instead of being written out, so adding or removing an
        // entry above keeps the two in step.
        return (table, (uint)table.Length);
    }

    private static void Handler_ScrewObire_Tempt(EventHandlerArgs args, uint pokeID)
    {
        // Only the event about the owner is acted on; for any other PokeId, RetFlg is left as the
        // event set it.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlg, false);
    }

    private static void Handler_ScrewObire_Aim(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        // The Aim check works the other way from the Tempt check: it sets a flag to true for the
        // owner instead of clearing one.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.AimTargetEnableFlag, true);
    }

    // Handler_FukasinoKobusi
    private static (EventHandlerTable[] Table, uint Num) ADD_FukasinoKobusi()
    {
        var table = new EventHandlerTable[]
        {
            new() { EventId = EventID.CheckMamoruThrough, Handler = Handler_FukasinoKobusi },
            new() { EventId = EventID.NoeffectCheckSideeffGuardBegin, Handler = Handler_FukasinoKobusi_NoEffCheckBegin },
            new() { EventId = EventID.NoeffectCheckSideeffGuardEnd, Handler = Handler_FukasinoKobusi_NoEffCheckEnd },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_FukasinoKobusi(EventHandlerArgs args, uint pokeID)
    {
        // This is keyed on PokeIdAtk, not PokeId, so it fires only when the owner is the attacker.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        // A zero WazaTouchFlag returns early, so a move without this flag skips every handler in
        // this group.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
            return;

        HandlerCommon.RewriteEventVar(args, EventVarLabel.BadSleepNoeffFlag, true);
    }

    private static void Handler_FukasinoKobusi_NoEffCheckBegin(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
            return;

        // Begin and End repeat the same two checks so that each false call here is matched by a
        // true call in End. If the conditions drifted apart, one half of the pair could run
        // without the other.
        HandlerCommon.SleepGuardSideEffects(args, false);
    }

    private static void Handler_FukasinoKobusi_NoEffCheckEnd(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
            return;

        HandlerCommon.SleepGuardSideEffects(args, true);
    }

    // Handler_JinbaIttaiSiro
    private static (EventHandlerTable[] Table, uint Num) ADD_JinbaIttaiSiro()
    {
        var table = new EventHandlerTable[]
        {
            new() { EventId = EventID.AdditionalTokusei, Handler = Handler_JinbaIttaiSiro_Tokusei },
            new() { EventId = EventID.MemberInPrev2, Handler = Handler_JinbaIttai_MemberIn },
            new() { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_JinbaIttai_Change },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_JinbaIttaiSiro_Tokusei(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        // Both tokusei are added in one event. Kintyoukan is also added by the Kuro variant, which
        // differs only in its second entry.
        HandlerCommon.AddAdditionalTokusei(args, TokuseiNo.Kintyoukan);
        HandlerCommon.AddAdditionalTokusei(args, TokuseiNo.Sironoinanaki);
    }

    // Handler_JinbaIttai (shared message handler)
    private static void JinbaIttai_Message(EventHandlerArgs args, uint pokeID)
    {
        // Work slot 0 is a once-only latch. While it holds 0, the message is shown and 1 is
        // stored, and any later call from either member-in or change returns here as long as it
        // stays 1.
        if (HandlerCommon.GetWorkValue(args, 0) != 0)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        // The message is tied to the owner's PokeID and asks for the tokusei window, with the
        // owner's id as the only format argument.
        msg.IsDisplayTokuseiWindow = true;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        HandlerCommon.SetWorkValue(args, 0, 1);
    }

    private static void Handler_JinbaIttai_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        // Member-in and tokusei change both end in the shared routine, so only the first of the
        // two to reach the owner shows the message.
        JinbaIttai_Message(args, pokeID);
    }

    private static void Handler_JinbaIttai_Change(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        JinbaIttai_Message(args, pokeID);
    }

    // Handler_JinbaIttaiKuro
    private static (EventHandlerTable[] Table, uint Num) ADD_JinbaIttaiKuro()
    {
        var table = new EventHandlerTable[]
        {
            new() { EventId = EventID.AdditionalTokusei, Handler = Handler_JinbaIttaiKuro_Tokusei },
            new() { EventId = EventID.MemberInPrev2, Handler = Handler_JinbaIttai_MemberIn },
            new() { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_JinbaIttai_Change },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_JinbaIttaiKuro_Tokusei(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        HandlerCommon.AddAdditionalTokusei(args, TokuseiNo.Kintyoukan);
        HandlerCommon.AddAdditionalTokusei(args, TokuseiNo.Kuronoinanaki);
    }

    // Constants
    private static readonly Fx32 TOK_HAYAASI_AGIRATIO = Fx32.FromDouble(1.5);
    /// <summary>
    /// These ratios are converted from double once, when the type is initialized. As multipliers,
    /// 0.5 halves a value and 1.5 adds half of it, so 100 becomes 50 or 150.
    /// </summary>
    private static readonly Fx32 TOK_CHIDORI_HITRATIO = Fx32.FromDouble(0.5);
    private static readonly Fx32 TOK_HARIKIRI_HITRATIO = Fx32.FromDouble(0.8);
    private static readonly Fx32 TOK_HARIKIRI_POWRATIO = Fx32.FromDouble(1.5);
    private static readonly Fx32 TOK_FUKUGAN_HITRATIO = Fx32.FromDouble(1.3);
    private static readonly Fx32 TOK_SUNAGAKURE_HITRATIO = Fx32.FromDouble(0.8);
    private static readonly Fx32 TOK_SLOWSTART_AGIRATIO = Fx32.FromDouble(0.5);
    private static readonly Fx32 TOK_SLOWSTART_ATKRATIO = Fx32.FromDouble(0.5);
    private static readonly Fx32 TOK_PLUS_POWRATIO = Fx32.FromDouble(1.5);
    private static readonly Fx32 TOK_TECKNICIAN_POWRATIO = Fx32.FromDouble(1.5);
    private static readonly Fx32 TOK_TECHNICIAN_POWRATIO = Fx32.FromDouble(1.5);
    private static readonly Fx32 TOK_TETUNOKOBUSI_POWRATIO = Fx32.FromDouble(1.2);
    private static readonly Fx32 TOK_SUTEMI_POWRATIO = Fx32.FromDouble(1.2);
    private static readonly Fx32 TOK_FUSIGINAUROKO_GDRATIO = Fx32.FromDouble(1.5);

    // Hihidaruma Form Table
    private static readonly (FormNo, FormNo)[] HihidarumaFormTable =
    {
        (FormNo.Form0, FormNo.Form1),
        (FormNo.Form2, FormNo.Form3),
    };

    /// <summary>
    /// This is the signature shared by every ADD_ method above: a handler table plus its entry
    /// count.
    /// </summary>
    private delegate (EventHandlerTable[] Table, uint Num) HandlerGetFunc();
}
