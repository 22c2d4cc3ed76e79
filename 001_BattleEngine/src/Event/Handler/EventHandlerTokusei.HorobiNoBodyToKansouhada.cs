/*
 * Event handlers for a set of tokusei, each registered by an ADD_ method that returns a table
 * pairing EventID values with handler methods, plus a count for that table. When the engine raises
 * an event, a handler gets the shared EventHandlerArgs and the ID of the unit that owns the
 * tokusei. Most handlers first check that the event concerns their owner through PokeId, PokeIdAtk
 * or PokeIdDef. They then rewrite or multiply event variables, or issue damage, status, type,
 * tokusei, rank or message actions through HandlerCommon. Several tokusei register one handler for
 * both MemberIn and ChangeTokuseiAfter, so the effect fires on entry and again when the tokusei is
 * gained. State that must carry from one event to a later one lives in work slot 0, accessed
 * through SetWorkValue and GetWorkValue.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;
namespace BattleEngine.Event.Handler;

public static partial class EventHandlerTokusei
{
    /// <summary>
    /// Hits back at a contact attacker only once the owner has fainted from the hit. The damage is
    /// the attacker's original max HP split by QuotMaxHP with divisor 4, and it is credited to the
    /// owner as an Aftermath cause.
    /// </summary>
    private static void Handler_Yuubaku(EventHandlerArgs args, uint pokeID)
    {
        // Only reacts when the owner is the defender and the move made contact; a non-contact hit
        // or another unit's defence ends the handler here.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
        {
            return;
        }

        BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
        // The effect needs the owner to be dead already, so a surviving owner leaves the attacker
        // untouched.
        if (!unitParam.IsDead())
        {
            return;
        }

        uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        BattleUnit atkParam = HandlerCommon.GetUnitParam(args, atkPokeID);
        IBattleTableProvider battleCalc = HandlerCommon.GetBattleCalc(args);
        // The damage is based on GetOriginalMaxHP rather than current HP. DisableDeadProcess is
        // set on the description, and the success message carries the attacker ID as its only
        // argument.
        FromEventDamageDescription from = new FromEventDamageDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)atkPokeID,
            Damage = (ushort)battleCalc.QuotMaxHP(atkParam.GetOriginalMaxHP(), 4u),
            DamageCause = DamageCause.Aftermath,
            DamageCausePokeID = (byte)pokeID,
            IsDisplayTokuseiWindow = true,
            CanHidePokeAvoid = true,
            DisableDeadProcess = true
        };
        from.SuccessMessage.Setup(BattleStringType.Set, 0);
        from.SuccessMessage.AddArg((int)atkPokeID);
        HandlerCommon.Damage(args, from);
    }

    /// <summary>
    /// The second value comes from NumHandlersWithHandlerPri(5, 1) instead of the table length that
    /// the other ADD_ methods return.
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_HorobiNoBody()
    {
        return (new EventHandlerTable[1]
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_HorobiNoBody
            }
        }, NumHandlersWithHandlerPri(5, 1));
    }

    private static void Handler_HorobiNoBody(EventHandlerArgs args, uint pokeID)
    {
        // Bails out unless the owner is the defender, no substitute took the hit (MigawariFlag is
        // 0) and the move made contact.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0 || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
        {
            return;
        }

        uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        BattleUnit atkParam = HandlerCommon.GetUnitParam(args, atkPokeID);
        BattleUnit ownerParam = HandlerCommon.GetUnitParam(args, pokeID);
        // The attacker is processed first, and the owner is processed only if that call reports
        // success. If the attacker cannot be affected, neither unit changes and no message is
        // shown.
        if (Common_Horobinouta(args, pokeID, atkParam))
        {
            Common_Horobinouta(args, pokeID, ownerParam);
            FromEventMessageDescription from = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true
            };
            from.Message.Setup(BattleStringType.Std, 0);
            HandlerCommon.Message(args, from);
        }
    }

    /// <summary>
    /// The table pairs each EventID with the handler the engine calls for it; the returned count is
    /// simply the array length.
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Hensyoku()
    {
        EventHandlerTable[] array = new EventHandlerTable[1]
        {
            new EventHandlerTable
            {
                EventId = EventID.DamageprocEndHitReal,
                Handler = Handler_Hensyoku
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// After a real hit, changes the owner's type to a single pure copy of the move's type.
    /// Example: a Water move hitting an owner that lacks Water makes the owner pure Water.
    /// </summary>
    private static void Handler_Hensyoku(EventHandlerArgs args, uint pokeID)
    {
        // CheckTargetPokeID limits this to hits on the owner, and the handler does nothing while
        // CheckShowDown reports true.
        if (HandlerCommon.CheckTargetPokeID(args, pokeID) && !HandlerCommon.CheckShowDown(args))
        {
            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
            if (!unitParam.IsDead())
            {
                PokeType eventVar_WAZA_TYPE = HandlerCommon.GetEventVar_WAZA_TYPE(args);
                // A Null move type has no type to copy. If the owner already matches the type, the
                // change would be redundant, so no window or message appears.
                if (eventVar_WAZA_TYPE != PokeType.Null && !unitParam.IsMatchType(eventVar_WAZA_TYPE))
                {
                    // The tokuseiWindow_In/Out pair brackets the type change so that the change
                    // shows inside the tokusei window.
                    HandlerCommon.TokuseiWindow_In(args, pokeID);
                    FromEventChangePokeTypeDescription from = new FromEventChangePokeTypeDescription
                    {
                        PokeID = (byte)pokeID,
                        NextType = PokeTypePair.MakePure(eventVar_WAZA_TYPE),
                        ExTypeCause = ExTypeCause.None
                    };
                    HandlerCommon.ChangePokeType(args, from);
                    HandlerCommon.TokuseiWindow_Out(args, pokeID);
                }
            }
        }
    }

    private static (EventHandlerTable[], uint) ADD_Syncro()
    {
        EventHandlerTable[] array = new EventHandlerTable[1]
        {
            new EventHandlerTable
            {
                EventId = EventID.PokesickFixed,
                Handler = Handler_Syncro
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// When the owner receives Poison, Paralysis or Burn from another unit, the same status is
    /// passed back to that unit.
    /// </summary>
    private static void Handler_Syncro(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID)
        {
            return;
        }

        PokeSick pokeSick = (PokeSick)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Any other status, such as sleep or freeze, is not reflected.
        if (pokeSick != PokeSick.Poison && pokeSick != PokeSick.Paralysis && pokeSick != PokeSick.Burn)
        {
            return;
        }

        uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // A self-inflicted status, or one with attacker ID 0 (no attacking unit recorded), has no
        // one to pass the status back to.
        if (atkPokeID == pokeID || atkPokeID == 0)
        {
            return;
        }

        BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
        // SickContAdrs carries the continuation data of the status just applied, as an array that
        // may be null.
        SickCont[] workObject = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
        AddSickDescription from = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)atkPokeID,
            SickID = (WazaSick)pokeSick,
            IsFailResultDisplay = true,
            IsDisplayTokuseiWindow = true
        };
        // A toxic poison is copied from the owner's own continuation, with only the cause changed
        // to the owner, so the attacker also gets the toxic form. Every other case builds a fresh
        // default continuation for the status from the owner's unit.
        if (pokeSick == PokeSick.Poison && workObject != null && workObject.Length >= 1 && workObject[0].IsToxic)
        {
            from.SickCont = workObject[0].WithCausePokeId(pokeID);
        }
        else
        {
            from.SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultWazaSickCont((WazaSick)pokeSick, unitParam);
        }

        HandlerCommon.AddSick(args, from);
    }

    private static (EventHandlerTable[], uint) ADD_Isiatama()
    {
        EventHandlerTable[] array = new EventHandlerTable[1]
        {
            new EventHandlerTable
            {
                EventId = EventID.CalcKickback,
                Handler = Handler_Isiatama
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// During the kickback calculation for the owner's own moves, sets WazaMatchFlg to 1. Events
    /// where the owner is not the attacker are left unchanged.
    /// </summary>
    private static void Handler_Isiatama(EventHandlerArgs args, uint pokeID)
    {
        if ((int)pokeID == HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk))
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaMatchFlg, 1);
        }
    }

    private static (EventHandlerTable[], uint) ADD_NormalSkin()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaParam,
                Handler = Handler_NormalSkin
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaPower,
                Handler = Handler_NormalSkin_Pow
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Work slot 0 is cleared on every WazaParam event before the check, so a flag from an earlier
    /// move cannot leak into this one. The slot ends up 1 only when the owner is the user and the
    /// WazaType rewrite to 0 was accepted.
    /// </summary>
    private static void Handler_NormalSkin(EventHandlerArgs args, uint pokeID)
    {
        HandlerCommon.SetWorkValue(args, 0, 0);
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
        {
            bool typeRewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, 0);
            HandlerCommon.SetWorkValue(args, 0, typeRewritten ? 1 : 0);
        }
    }

    /// <summary>
    /// Uses the shared skin power routine with Normal as the type.
    /// </summary>
    private static void Handler_NormalSkin_Pow(EventHandlerArgs args, uint pokeID)
    {
        Common_Skin_WazaPow(args, pokeID, PokeType.Normal);
    }

    private static (EventHandlerTable[], uint) ADD_Trace()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Trace
            },
            new EventHandlerTable
            {
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_Trace
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Copies an opponent's tokusei to the owner. The copy is tried when the owner itself enters or
    /// gains the tokusei. If nothing can be copied at that point, work slot 0 is set to 1 so that a
    /// later entry of an opponent can be copied instead.
    /// </summary>
    private static void Handler_Trace(EventHandlerArgs args, uint pokeID)
    {
        int enteredPokeID = HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        uint sourcePokeID = 0u;
        TokuseiNo tokuseiNo = TokuseiNo.Null;
        if (enteredPokeID == (int)pokeID)
        {
            // Both buffers hold up to 6 IDs, and opponentCount from ExpandExistPokeID gives how
            // many entries are valid.
            Span<byte> opponentIDs = stackalloc byte[6];
            IBattleTableProvider battleCalc = HandlerCommon.GetBattleCalc(args);
            PokePosition existFrontPokePos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            ExPokePos pos = new ExPokePos(ExPosType.EnemyAll, existFrontPokePos);
            byte opponentCount = HandlerCommon.ExpandExistPokeID(args, pos, opponentIDs);
            byte candidateCount = 0;
            Span<byte> candidateIDs = stackalloc byte[6];
            for (byte i = 0; i < opponentCount; i++)
            {
                BattleUnit unitParam = HandlerCommon.GetUnitParam(args, opponentIDs[i]);
                TokuseiNo tokuseiNo2 = unitParam.GetTokuseiNo();
                // Opponents whose tokusei CheckTraceFailTokusei rejects are left out, so only
                // copyable tokusei remain as candidates.
                if (!battleCalc.CheckTraceFailTokusei(tokuseiNo2))
                {
                    candidateIDs[candidateCount++] = opponentIDs[i];
                }
            }

            if (candidateCount > 0)
            {
                // The RNG is skipped when there is only one candidate, so a single choice uses no
                // random value. Example: three candidates give GetRand(args, 3), whose result
                // indexes candidateIDs.
                byte pick = (byte)((candidateCount == 1) ? 0 : HandlerCommon.GetRand(args, candidateCount));
                BattleUnit unitParam2 = HandlerCommon.GetUnitParam(args, candidateIDs[pick]);
                tokuseiNo = unitParam2.GetTokuseiNo();
                sourcePokeID = unitParam2.GetID();
            }
            else
            {
                // No copyable opponent exists yet. The flag in slot 0 keeps the ability waiting
                // for a later opponent entry handled by the branch below.
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }
        else if (!HandlerCommon.IsFriendPokeID(args, (uint)enteredPokeID, pokeID) && HandlerCommon.GetWorkValue(args, 0) == 1)
        {
            PokePosition pokePosition = HandlerCommon.PokeIDtoPokePos(args, (uint)enteredPokeID);
            // The entering unit needs a valid position. Otherwise tokuseiNo stays Null and the
            // handler ends at the check below.
            if (pokePosition != PokePosition.Null)
            {
                BattleUnit unitParam3 = HandlerCommon.GetUnitParam(args, (uint)enteredPokeID);
                TokuseiNo tokuseiNo3 = unitParam3.GetTokuseiNo();
                if (HandlerCommon.GetBattleCalc(args).CheckTraceFailTokusei(tokuseiNo3))
                {
                    return;
                }

                tokuseiNo = tokuseiNo3;
                sourcePokeID = (uint)enteredPokeID;
            }
        }

        // The handler only applies a change when a tokusei was actually chosen, whichever branch
        // chose it.
        if (tokuseiNo == TokuseiNo.Null || pokeID == 0)
        {
            return;
        }

        // IsSkipMemberInEvent is set on the change. The message receives the source unit's ID and
        // the copied tokusei number as its arguments.
        FromEventChangeTokuseiDescription from = new FromEventChangeTokuseiDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            TokuseiID = tokuseiNo,
            IsSkipMemberInEvent = true,
            IsDisplayTokuseiWindow = true
        };
        from.SuccessMessage.Setup(BattleStringType.Set, 0);
        from.SuccessMessage.AddArg((int)sourcePokeID);
        from.SuccessMessage.AddArg((ushort)tokuseiNo);
        HandlerCommon.ChangeTokusei(args, from);
    }

    private static (EventHandlerTable[], uint) ADD_SizenKaifuku()
    {
        EventHandlerTable[] array = new EventHandlerTable[1]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberOutFixed,
                Handler = Handler_SizenKaifuku
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// When the owner's switch-out is fixed, cures every status in the WazaSickExtended.AllPokeSick
    /// group on the owner alone, without the standard message.
    /// </summary>
    private static void Handler_SizenKaifuku(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }

        // TargetPokeID is a 6-slot array, and TargetPokeCount of 1 means only slot 0 is read; that
        // slot is filled with the owner's ID right after.
        CureSickDescription from = new CureSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = new byte[6],
            TargetPokeCount = 1,
            Sick = WazaSickExtended.AllPokeSick,
            IsStandardMessageDisable = true
        };
        from.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, from);
    }

    private static (EventHandlerTable[], uint) ADD_DownLoad()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Download
            },
            new EventHandlerTable
            {
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_Download
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Raises either Attack or SpAttack by one rank, chosen by comparing the summed Defence and
    /// SpDefence of all opponents at the front.
    /// </summary>
    private static void Handler_Download(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }

        Span<byte> opponentIDs = stackalloc byte[6];
        byte allOpponentFrontPokeID = HandlerCommon.GetAllOpponentFrontPokeID(args, (byte)pokeID, opponentIDs);
        // With no front opponents there is nothing to compare, so no stat is raised.
        if (allOpponentFrontPokeID == 0)
        {
            return;
        }

        uint totalDefence = 0u;
        uint totalSpDefence = 0u;
        for (byte i = 0; i < allOpponentFrontPokeID; i = (byte)(i + 1))
        {
            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, opponentIDs[i]);
            totalDefence += unitParam.GetDeffence();
            totalSpDefence += unitParam.GetSPDeffence();
        }

        // Ties favour SpAttack. Example: opponents with Defence 100 and 80 against SpDefence 90
        // and 90 give 180 against 180, so SpAttack rises; with Defence 170 instead, Attack rises.
        WazaRankEffect rankType = ((totalDefence >= totalSpDefence) ? WazaRankEffect.SpAttack : WazaRankEffect.Attack);
        FromEventRankEffectDescription from = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            TargetPokeID = new byte[6],
            RankType = rankType,
            RankVolume = 1,
            IsDisplayTokuseiWindow = true
        };
        from.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, from);
    }

    private static (EventHandlerTable[], uint) ADD_Yotimu()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Yotimu
            },
            new EventHandlerTable
            {
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_Yotimu
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Reveals one move of the front opponents. The move is chosen at random among those with the
    /// highest score from GetYotimuWazaPri.
    /// </summary>
    private static void Handler_Yotimu(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }

        Span<byte> opponentIDs = stackalloc byte[6];
        byte allOpponentFrontPokeID = HandlerCommon.GetAllOpponentFrontPokeID(args, (byte)pokeID, opponentIDs);
        Span<uint> candidatePokeIDs = stackalloc uint[6];
        Span<ushort> candidateWazaNos = stackalloc ushort[6];
        byte maxPri = 0;
        byte candidateCount = 0;
        IBattleTableProvider battleCalc = HandlerCommon.GetBattleCalc(args);
        for (byte i = 0; i < allOpponentFrontPokeID; i = (byte)(i + 1))
        {
            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, opponentIDs[i]);
            byte wazaCount = unitParam.WAZA_GetCount();
            for (byte wazaIdx = 0; wazaIdx < wazaCount; wazaIdx = (byte)(wazaIdx + 1))
            {
                WazaNo wazaNo = unitParam.WAZA_GetID(wazaIdx);
                byte yotimuWazaPri = GetYotimuWazaPri(battleCalc, wazaNo);
                // A strictly higher score resets the candidate list, and an equal score is added
                // to it. Because maxPri starts at 0, even a move scored 0 becomes a candidate when
                // no higher score exists.
                if (yotimuWazaPri >= maxPri)
                {
                    if (yotimuWazaPri > maxPri)
                    {
                        maxPri = yotimuWazaPri;
                        candidateCount = 0;
                    }

                    // The list holds at most 6 entries. Further moves with the same score are
                    // dropped, but a higher score still resets the list and keeps being collected.
                    if (candidateCount >= candidatePokeIDs.Length)
                    {
                        continue;
                    }

                    candidatePokeIDs[candidateCount] = unitParam.GetID();
                    candidateWazaNos[candidateCount] = (ushort)wazaNo;
                    candidateCount++;
                }
            }
        }

        // No moves were seen, for example with no front opponents, so no window or message
        // appears.
        if (candidateCount == 0)
        {
            return;
        }

        HandlerCommon.TokuseiWindow_In(args, pokeID);
        // The random value indexes the collected candidates, so it must stay below candidateCount.
        // The message shows the chosen move's owner and its number.
        byte pick = (byte)HandlerCommon.GetRand(args, candidateCount);
        FromEventMessageDescription from = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID
        };
        from.Message.Setup(BattleStringType.Set, 0);
        from.Message.AddArg((int)candidatePokeIDs[pick]);
        from.Message.AddArg(candidateWazaNos[pick]);
        HandlerCommon.Message(args, from);
        HandlerCommon.TokuseiWindow_Out(args, pokeID);
    }

    /// <summary>
    /// Scores a move for the move-revealing handler above. A move with damage type None scores 1.
    /// Otherwise a power other than 1 is the score itself, cast to byte. A power of exactly 1
    /// scores 150 for One_Killing moves, 120 for the three listed moves, and 80 for any other move.
    /// </summary>
    private static byte GetYotimuWazaPri(IBattleTableProvider calc, WazaNo waza)
    {
        if (calc.GetWazaDamageType(waza) == WazaDamageType.None)
        {
            return 1;
        }

        // The power is truncated to a byte before comparison, so only values up to 255 keep their
        // exact size.
        byte power = (byte)calc.GetWazaPower(waza);
        if (power != 1)
        {
            return power;
        }

        if ((WazaCategory)calc.GetWazaCategory(waza) == WazaCategory.One_Killing)
        {
            return 150;
        }

        byte pri;
        switch (waza)
        {
            case WazaNo.Kauntaa:
            case WazaNo.Miraakooto:
            case WazaNo.Metarubaasuto:
                pri = 120;
                break;
            default:
                pri = 80;
                break;
        }

        return pri;
    }

    private static (EventHandlerTable[], uint) ADD_KikenYoti()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_KikenYoti
            },
            new EventHandlerTable
            {
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_KikenYoti
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Shows a warning message on entry, or when the tokusei is gained, if any front opponent knows
    /// a move that CheckKikenYotiPoke treats as dangerous to the owner.
    /// </summary>
    private static void Handler_KikenYoti(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID || !CheckKikenYotiEnemys(args, pokeID))
        {
            return;
        }

        HandlerCommon.TokuseiWindow_In(args, pokeID);
        FromEventMessageDescription from = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID
        };
        from.Message.Setup(BattleStringType.Set, 0);
        from.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, from);
        HandlerCommon.TokuseiWindow_Out(args, pokeID);
    }

    /// <summary>
    /// Stops at the first opponent that qualifies. With no front opponents the loop does not run
    /// and the result is false.
    /// </summary>
    private static bool CheckKikenYotiEnemys(EventHandlerArgs args, uint pokeID)
    {
        Span<byte> opponentIDs = stackalloc byte[6];
        byte opponentCount = HandlerCommon.GetAllOpponentFrontPokeID(args, (byte)pokeID, opponentIDs);
        BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
        for (byte i = 0; i < opponentCount; i = (byte)(i + 1))
        {
            BattleUnit enemyParam = HandlerCommon.GetUnitParam(args, opponentIDs[i]);
            if (CheckKikenYotiPoke(args, unitParam, enemyParam))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A One_Killing move qualifies at once, whatever its damage type. A damaging move qualifies
    /// when TypeAffPair rates its type against the owner's type pair above 7.
    /// </summary>
    private static bool CheckKikenYotiPoke(EventHandlerArgs args, BattleUnit unitUser, BattleUnit unitEnemy)
    {
        PokeTypePair pokeType = unitUser.GetPokeType();
        byte wazaCount = unitEnemy.WAZA_GetCount();
        IBattleTableProvider battleCalc = HandlerCommon.GetBattleCalc(args);
        for (byte wazaIdx = 0; wazaIdx < wazaCount; wazaIdx = (byte)(wazaIdx + 1))
        {
            WazaNo wazaNo = unitEnemy.WAZA_GetID(wazaIdx);
            if ((WazaCategory)battleCalc.GetWazaCategory(wazaNo) == WazaCategory.One_Killing)
            {
                return true;
            }

            if (battleCalc.IsDamage(wazaNo))
            {
                // For Mezamerupawaa the type comes from GetMezapaType for that unit instead of the
                // move table, because the move table does not give this move's type for a given
                // unit.
                PokeType type = ((wazaNo != WazaNo.Mezamerupawaa) ? battleCalc.GetWazaType(wazaNo) : HandlerCommon.GetMezapaType(args, unitEnemy.GetID()));
                if ((byte)battleCalc.TypeAffPair(type, pokeType) > 7)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static (EventHandlerTable[], uint) ADD_Omitoosi()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Omitoosi
            },
            new EventHandlerTable
            {
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_Omitoosi
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// On entry, or when the tokusei is gained, reveals the held item of every front opponent, in
    /// front order, with one message per holder.
    /// </summary>
    private static void Handler_Omitoosi(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }

        Span<byte> opponentIDs = stackalloc byte[6];
        byte allOpponentFrontPokeID = HandlerCommon.GetAllOpponentFrontPokeID(args, (byte)pokeID, opponentIDs);
        Span<ushort> items = stackalloc ushort[6];
        Span<byte> holderIdx = stackalloc byte[6];
        byte holderCount = 0;
        // Items are stored by opponent index. holderIdx keeps only the opponents actually
        // holding an item, in front order.
        for (byte i = 0; i < allOpponentFrontPokeID; i = (byte)(i + 1))
        {
            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, opponentIDs[i]);
            items[i] = unitParam.GetItem();
            // An item value of 0 counts as no item, so that opponent gets no message.
            if (items[i] != 0)
            {
                holderIdx[holderCount++] = i;
            }
        }

        if (holderCount == 0)
        {
            return;
        }

        HandlerCommon.TokuseiWindow_In(args, pokeID);
        for (byte j = 0; j < holderCount; j = (byte)(j + 1))
        {
            FromEventMessageDescription from = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            // The first message is a Set message that names the owner. Later messages use Std and
            // leave the owner out, but all of them add the holder ID and item number.
            if (j == 0)
            {
                from.Message.Setup(BattleStringType.Set, 0);
                from.Message.AddArg((int)pokeID);
            }
            else
            {
                from.Message.Setup(BattleStringType.Std, 0);
            }

            byte idx = holderIdx[j];
            from.Message.AddArg(opponentIDs[idx]);
            from.Message.AddArg(items[idx]);
            HandlerCommon.Message(args, from);
        }

        // A single tokuseiWindow_In/Out pair brackets all the item messages, so the window opens
        // once for the whole list.
        HandlerCommon.TokuseiWindow_Out(args, pokeID);
    }

    private static (EventHandlerTable[], uint) ADD_Ganjou()
    {
        EventHandlerTable[] array = new EventHandlerTable[3]
        {
            new EventHandlerTable
            {
                EventId = EventID.IchigekiCheck,
                Handler = Handler_Ganjou_Ichigeki
            },
            new EventHandlerTable
            {
                EventId = EventID.KoraeruCheck,
                Handler = Handler_Ganjou_KoraeCheck
            },
            new EventHandlerTable
            {
                EventId = EventID.KoraeruExe,
                Handler = Handler_Ganjou_KoraeExe
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Against a One-hit-KO check on the owner, sets WazaMatchFlg to 1. The message and
    /// DamageprocEndFlag follow only if that rewrite was accepted, so a refused rewrite leaves the
    /// hit to proceed silently.
    /// </summary>
    private static void Handler_Ganjou_Ichigeki(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID && HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaMatchFlg, 1))
        {
            HandlerCommon.TokuseiWindow_In(args, pokeID);
            FromEventMessageDescription from = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            from.Message.Setup(BattleStringType.Set, 0);
            from.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, from);
            HandlerCommon.TokuseiWindow_Out(args, pokeID);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageprocEndFlag, 1);
        }
    }

    /// <summary>
    /// Records in work slot 0 whether the owner, at full HP, had CalcKoraeruFlg rewritten to 4.
    /// KoraeExe reads this slot later. Each check overwrites the slot, so a failed check clears any
    /// earlier result.
    /// </summary>
    private static void Handler_Ganjou_KoraeCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID)
        {
            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
            int value = ((unitParam.IsHPFull() && HandlerCommon.RewriteEventVar(args, EventVarLabel.CalcKoraeruFlg, 4)) ? 1 : 0);
            HandlerCommon.SetWorkValue(args, 0, value);
        }
    }

    /// <summary>
    /// Shows the message only when the preceding check stored 1 in slot 0. The slot is then reset
    /// to 0, so one survival cannot trigger a second message.
    /// </summary>
    private static void Handler_Ganjou_KoraeExe(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID || HandlerCommon.GetWorkValue(args, 0) == 0)
        {
            return;
        }

        HandlerCommon.TokuseiWindow_In(args, pokeID);
        FromEventMessageDescription from = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID
        };
        from.Message.Setup(BattleStringType.Set, 0);
        from.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, from);
        HandlerCommon.TokuseiWindow_Out(args, pokeID);
        HandlerCommon.SetWorkValue(args, 0, 0);
    }

    private static (EventHandlerTable[], uint) ADD_Tennen()
    {
        EventHandlerTable[] array = new EventHandlerTable[3]
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaHitRank,
                Handler = Handler_Tennen_HitRank
            },
            new EventHandlerTable
            {
                EventId = EventID.AttackerPowerPrev,
                Handler = Handler_Tennen_AtkRank
            },
            new EventHandlerTable
            {
                EventId = EventID.DefenderGuardPrev,
                Handler = Handler_Tennen_DefRank
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// When the owner attacks, the defender's rank is rewritten to 6. When the owner defends, the
    /// attacker's rank is rewritten to 6. The owner acting as attacker takes priority because of
    /// the else.
    /// </summary>
    private static void Handler_Tennen_HitRank(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefRank, 6);
        }
        else if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AtkRank, 6);
        }
    }

    /// <summary>
    /// Applies only when the owner is the defender, setting DefRankMinus to 1 before the attacker's
    /// power is computed.
    /// </summary>
    private static void Handler_Tennen_AtkRank(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefRankMinus, 1);
        }
    }

    /// <summary>
    /// Applies only when the owner is the attacker, setting DefRankMinus to 1 before the defender's
    /// guard is computed.
    /// </summary>
    private static void Handler_Tennen_DefRank(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefRankMinus, 1);
        }
    }

    private static (EventHandlerTable[], uint) ADD_Tainetu()
    {
        EventHandlerTable[] array = new EventHandlerTable[2]
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Tainetu_WazaPow
            },
            new EventHandlerTable
            {
                EventId = EventID.SickDamage,
                Handler = Handler_Tainetu_SickDmg
            }
        };
        return (array, (uint)array.Length);
    }

    /// <summary>
    /// Fire moves aimed at the owner have their power ratio multiplied by 0.5. Other moves, or
    /// other targets, keep the ratio they had.
    /// </summary>
    private static void Handler_Tainetu_WazaPow(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID && HandlerCommon.GetEventVar_WAZA_TYPE(args) == PokeType.Fire)
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(0.5));
        }
    }

    /// <summary>
    /// Handles only burn damage to the owner and replaces SickDamage with half the Damage variable,
    /// passed through BattleMath.Roundup with 1.
    /// </summary>
    private static void Handler_Tainetu_SickDmg(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }

        WazaSick sickID = (WazaSick)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        if (sickID == WazaSick.Burn)
        {
            // The halving uses integer division before Roundup. Example: a Damage value of 13
            // becomes 6 before the Roundup call.
            int halfDamage = BattleMath.Roundup(HandlerCommon.GetEventVar(args, EventVarLabel.Damage) / 2, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SickDamage, halfDamage);
        }
    }

    /// <summary>
    /// Three events feed this tokusei: a weather reaction, a move power adjustment and a tokusei
    /// no-effect check, each with its own handler.
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Kansouhada()
    {
        EventHandlerTable[] array = new EventHandlerTable[3]
        {
            new EventHandlerTable
            {
                EventId = EventID.WeatherReaction,
                Handler = Handler_Kansouhada_Weather
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaPower,
                Handler = Handler_Kansouhada_WazaPow
            },
            new EventHandlerTable
            {
                EventId = EventID.NoeffectCheckTokusei,
                Handler = Handler_Kansouhada_Check
            }
        };
        return (array, (uint)array.Length);
    }
}
