/*
 * Registers effects that belong to a battle position, not to a Pokémon, as event factors, and
 * holds the handlers those factors run. Add finds the static handler table for the effect and
 * refuses a second factor for the same effect at the same position. It then copies the caller's
 * parameters into the factor's work slots and writes the user's poke id into slot 6. Each handler
 * reads those slots through HandlerCommon, checks that the event concerns its own position, and
 * then heals, damages or transfers. Once an effect has acted, its handler removes the recorded
 * position effect and its factor. The delayed attack instead counts turns and stays in place until
 * its turn comes.
 */
using System;
using System.Runtime.CompilerServices;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static class EventHandlerPos
{
    /// <summary>
    /// Add writes this slot after copying param, so it overrides any param entry at index 6.
    /// Handlers read it back as the Pokémon that set up the effect.
    /// </summary>
    private const byte WorkIdxUserPokeId = 6;

    private const ushort MsgIdNegaigoto = 0;
    private const ushort MsgIdMikadukiNoMai = 0;
    private const ushort MsgIdIyasiNoNegai = 0;
    private const ushort MsgIdDelayAttack = 0;

    private const ushort BtlEffMikadukiNoMaiKaihuku = 0;
    private const ushort BtlEffIyasiNoNegaiKaihuku = 0;

    private static readonly EventHandlerTable[] NegaigotoTable = new EventHandlerTable[1]
    {
        new()
        {
            EventId = EventID.TurncheckBegin,
            Handler = Handler_Pos_Negaigoto
        }
    };

    /// <summary>
    /// Both MemberIn and AfterMove use the same handler, and the handler filters by position and by
    /// what can be restored. The first event that finds an occupant needing recovery therefore uses
    /// up the effect.
    /// </summary>
    private static readonly EventHandlerTable[] MikadukiNoMaiTable = new EventHandlerTable[2]
    {
        new()
        {
            EventId = EventID.MemberIn,
            Handler = Handler_Pos_MikadukiNoMai
        },
        new()
        {
            EventId = EventID.AfterMove,
            Handler = Handler_Pos_MikadukiNoMai
        }
    };

    /// <summary>
    /// Same double registration as Lunar Dance; the handler differs only in not restoring PP.
    /// </summary>
    private static readonly EventHandlerTable[] IyasiNoNegaiTable = new EventHandlerTable[2]
    {
        new()
        {
            EventId = EventID.MemberIn,
            Handler = Handler_Pos_IyasiNoNegai
        },
        new()
        {
            EventId = EventID.AfterMove,
            Handler = Handler_Pos_IyasiNoNegai
        }
    };

    private static readonly EventHandlerTable[] DelayAttackTable = new EventHandlerTable[1]
    {
        new()
        {
            EventId = EventID.TurncheckBegin,
            Handler = Handler_Pos_DelayAttack
        }
    };

    private static readonly EventHandlerTable[] BatonTouchTable = new EventHandlerTable[1]
    {
        new()
        {
            EventId = EventID.MemberInBatontouch,
            Handler = Handler_Pos_BatonTouch
        }
    };

    /// <summary>
    /// Work-slot layout for Wish. Slot 0 comes from Add's param. Slots 1 and 2 start at whatever
    /// param supplied, or zero, and Handler_Pos_Negaigoto fills them on its first run.
    /// </summary>
    private const byte WorkIdxSkipSpFailCheck = 0;
    private const byte WorkIdxFirstTurnFlag = 1;
    private const byte WorkIdxTurn = 2;

    /// <summary>
    /// Work-slot layout for the delayed attack, all supplied through Add's param: the turn to
    /// strike on, the move id and the attacker's position. These indices overlap the Wish layout,
    /// which is harmless because each factor uses only one layout.
    /// </summary>
    private const byte WorkIdxDelayTurn = 0;
    private const byte WorkIdxDelayWazaId = 1;
    private const byte WorkIdxDelayAtkPos = 2;

    /// <summary>
    /// Maps an effect to its static table and the table length as a byte. Any unlisted effect
    /// yields (null, 0), which Add treats as nothing to register.
    /// </summary>
    public static (EventHandlerTable[] table, byte arrayLength) GetEventHandlerTable(BtlPosEffect effect)
    {
        return effect switch
        {
            BtlPosEffect.Wish => new ValueTuple<EventHandlerTable[], byte>(NegaigotoTable, (byte)NegaigotoTable.Length),
            BtlPosEffect.LunarDance => new ValueTuple<EventHandlerTable[], byte>(MikadukiNoMaiTable,
                (byte)MikadukiNoMaiTable.Length),
            BtlPosEffect.HealingWish => new ValueTuple<EventHandlerTable[], byte>(IyasiNoNegaiTable,
                (byte)IyasiNoNegaiTable.Length),
            BtlPosEffect.DelayAttack => new ValueTuple<EventHandlerTable[], byte>(DelayAttackTable,
                (byte)DelayAttackTable.Length),
            BtlPosEffect.BatonPass => new ValueTuple<EventHandlerTable[], byte>(BatonTouchTable,
                (byte)BatonTouchTable.Length),
            _ => new ValueTuple<EventHandlerTable[], byte>(null, 0)
        };
    }

    /// <summary>
    /// The order matters. Check for a duplicate, resolve the table, create the factor, and only
    /// then fill its work slots, because the slots live on the factor.
    /// </summary>
    public static void Add(EventSystem eventSystem, BtlPosEffect effect, PokePosition pos, uint pokeID,
        ReadOnlySpan<int> param)
    {
        // If this effect is already registered at this position, the call does nothing and the
        // existing factor keeps its old work values.
        if (!IsRegistable(eventSystem, effect, pos))
        {
            return;
        }

        var (table, tableLength) = GetEventHandlerTable(effect);
        if (table == null)
        {
            return;
        }

        // The factor's sub id is the effect and its dependency value is the position byte. These
        // are exactly the keys GetEventFactor searches on, and handlers recover the effect from
        // the sub id.
        var eventFactor = eventSystem.AddFactor(EventFactorType.Pos, (ushort)effect, EventPriority.Pos, 0u, (byte)pos,
            table, tableLength);
        // AddFactor can return null, in which case no work values are stored and nothing is
        // registered.
        if (eventFactor != null)
        {
            for (byte b = 0; b < param.Length; b++)
            {
                eventFactor.SetWorkValue(b, param[b]);
            }

            eventFactor.SetWorkValue(WorkIdxUserPokeId, (int)pokeID);
        }
    }

    /// <summary>
    /// Returns true only when a matching factor was found and removed. False means nothing was
    /// registered for that effect at that position.
    /// </summary>
    public static bool Remove(EventSystem eventSystem, BtlPosEffect effect, PokePosition pos)
    {
        var eventFactor = GetEventFactor(eventSystem, effect, pos);
        if (eventFactor != null)
        {
            eventSystem.RemoveFactor(eventFactor);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Defined as the inverse of IsRegistable, so it is true exactly when a factor for this effect
    /// exists at this position.
    /// </summary>
    public static bool IsRegistered(EventSystem eventSystem, BtlPosEffect effect, PokePosition pos)
    {
        return !IsRegistable(eventSystem, effect, pos);
    }

    /// <summary>
    /// Starts from the first Pos factor tied to this position and walks on with GetNextFactor. It
    /// returns the first factor whose sub id equals the effect, or null when none matches.
    /// </summary>
    private static EventFactor GetEventFactor(EventSystem eventSystem, BtlPosEffect effect, PokePosition pos)
    {
        var factorContainer = eventSystem.GetFactorContainer();
        var eventFactor = factorContainer.SeekFactor(EventFactorType.Pos, (byte)pos);
        while (eventFactor != null)
        {
            if (eventFactor.GetSubID() == (ushort)effect)
            {
                return eventFactor;
            }

            eventFactor = factorContainer.GetNextFactor(eventFactor, false);
        }

        return null;
    }

    private static bool IsRegistable(EventSystem eventSystem, BtlPosEffect effect, PokePosition pos)
    {
        return GetEventFactor(eventSystem, effect, pos) == null;
    }

    /// <summary>
    /// The effect is recovered from the factor's sub id, narrowed to a byte. Both calls are needed:
    /// one clears the position effect record, the other unregisters this handler's factor.
    /// </summary>
    private static void Common_RemovePosEffect(EventHandlerArgs args, PokePosition myPos)
    {
        var effect = (BtlPosEffect)(byte)HandlerCommon.GetSubID(args);
        FromEventRemovePosEffectDescription section = new()
        {
            Pos = myPos,
            Effect = effect
        };
        HandlerCommon.RemovePosEffect(args, section);
        HandlerCommon.RemoveFactor(args);
    }

    /// <summary>
    /// A nonzero PokeId event variable means the turn check concerns a specific Pokémon, and this
    /// handler reacts only to the general one. The first qualifying run just records the turn. For
    /// example, if it sees turn count 3, it stores 3 and waits, and a later check that sees 4 heals
    /// and removes the effect.
    /// </summary>
    private static void Handler_Pos_Negaigoto(EventHandlerArgs args, uint pokePos)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != 0 || HandlerCommon.CheckShowDown(args))
        {
            return;
        }

        var turnCount = HandlerCommon.GetTurnCount(args);
        if (HandlerCommon.GetWorkValue(args, WorkIdxFirstTurnFlag) == 0)
        {
            HandlerCommon.SetWorkValue(args, WorkIdxFirstTurnFlag, 1);
            HandlerCommon.SetWorkValue(args, WorkIdxTurn, turnCount);
        }
        else if (HandlerCommon.GetWorkValue(args, WorkIdxTurn) < turnCount)
        {
            var btlPokePos = (PokePosition)(byte)pokePos;
            Negaigoto_RecoverHP(args, btlPokePos);
            // Removal happens even when Negaigoto_RecoverHP healed nothing, so an empty or full-HP
            // position still uses up the effect.
            Common_RemovePosEffect(args, btlPokePos);
        }
    }

    /// <summary>
    /// A front id of 0 means the position is empty. The heal amount comes from the user's original
    /// max HP with divisor 2, not from the target's HP. Slot 0 decides the IsSkipFailCheckSP flag.
    /// </summary>
    private static void Negaigoto_RecoverHP(EventHandlerArgs args, PokePosition btlPokePos)
    {
        var frontPokeID = HandlerCommon.GetFrontPokeID(args, btlPokePos);
        if (frontPokeID == 0)
        {
            return;
        }

        var unitParam = HandlerCommon.GetUnitParam(args, frontPokeID);
        if (unitParam.IsHPFull())
        {
            return;
        }

        var userPokeId = HandlerCommon.GetWorkValue(args, WorkIdxUserPokeId);
        var userParam = HandlerCommon.GetUnitParam(args, (uint)userPokeId);
        RecoverHPDescription section = new()
        {
            UserPokeID = (byte)userPokeId,
            TargetPokeID = frontPokeID,
            RecoverHP = (ushort)BattleCalcHelpers.QuotMaxHP(userParam.GetOriginalMaxHP(), 2u),
            IsSkipFailCheckSP = HandlerCommon.GetWorkValue(args, WorkIdxSkipSpFailCheck) != 0
        };
        section.SuccessMessage.Setup(BattleStringType.Set, 0);
        section.SuccessMessage.AddArg(userPokeId);
        HandlerCommon.RecoverHP(args, section);
    }

    /// <summary>
    /// Acts only when the event's Pokémon now stands at this position. If that Pokémon has nothing
    /// to restore, the effect stays registered for a later entrant.
    /// </summary>
    private static void Handler_Pos_MikadukiNoMai(EventHandlerArgs args, uint pokePos)
    {
        var pokeID = HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        var btlPokePos = (PokePosition)(byte)pokePos;
        if (HandlerCommon.PokeIDtoPokePos(args, (uint)pokeID) != btlPokePos)
        {
            return;
        }

        var unitParam = HandlerCommon.GetUnitParam(args, (uint)pokeID);
        if (!MikadukiNoMai_Check(unitParam))
        {
            return;
        }

        MikadukiNoMai_Recover(args, (uint)pokeID, unitParam, btlPokePos);
        Common_RemovePosEffect(args, btlPokePos);
    }

    /// <summary>
    /// Returns true if HP is below max, any status is present, or any move is short of PP. A
    /// Pokémon at full HP, with no status and no PP shortfall, returns false.
    /// </summary>
    private static bool MikadukiNoMai_Check(BattleUnit unit)
    {
        if (!unit.IsHPFull())
        {
            return true;
        }

        if (unit.GetPokeSick() != 0)
        {
            return true;
        }

        var wazaCount = unit.WAZA_GetCount();
        for (byte wazaIdx = 0; wazaIdx < wazaCount; wazaIdx = (byte)(wazaIdx + 1))
        {
            if (unit.WAZA_GetPPShort(wazaIdx) > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The view effect and its message are queued before the recoveries. HP is topped up by the
    /// exact shortfall, so 120 of 300 recovers 180. Each move's PP is restored by its own
    /// shortfall.
    /// </summary>
    private static void MikadukiNoMai_Recover(EventHandlerArgs args, uint pokeID, BattleUnit unit,
        PokePosition btlPokePos)
    {
        FromEventAddViewEffectDescription section = new()
        {
            TargetPokeID = (byte)pokeID,
            EffectNo = BtlEffMikadukiNoMaiKaihuku,
            Pos_From = btlPokePos,
            Pos_To = PokePosition.Null,
            IsMessageWindowVanish = true
        };
        section.AfterMessage.Setup(BattleStringType.Set, MsgIdMikadukiNoMai);
        section.AfterMessage.AddArg((int)pokeID);
        HandlerCommon.AddViewEffect(args, section);
        if (!unit.IsHPFull())
        {
            RecoverHPDescription section2 = new()
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                RecoverHP = (ushort)(unit.GetMaxHP() - unit.GetHP())
            };
            HandlerCommon.RecoverHP(args, section2);
        }

        if (unit.GetPokeSick() != 0)
        {
            CureSickDescription section3 = new()
            {
                PokeID = (byte)pokeID,
                Sick = WazaSickExtended.AllPokeSick,
                TargetPokeCount = 1
            };
            section3.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.CureSick(args, section3);
        }

        // The move count is read again here because each move is checked on its own. Only moves
        // with a PP shortfall get a recovery description.
        var wazaCount = unit.WAZA_GetCount();
        for (byte wazaIdx = 0; wazaIdx < wazaCount; wazaIdx = (byte)(wazaIdx + 1))
        {
            var ppShort = unit.WAZA_GetPPShort(wazaIdx);
            if (ppShort > 0)
            {
                FromEventRecoverPPDescription section4 = new()
                {
                    PokeID = (byte)pokeID,
                    Volume = ppShort,
                    WazaIdx = wazaIdx
                };
                HandlerCommon.RecoverPP(args, section4);
            }
        }
    }

    /// <summary>
    /// Same flow as Lunar Dance but without PP, so a Pokémon short only of PP does not trigger it.
    /// HP and status are checked once, before any recovery is queued.
    /// </summary>
    private static void Handler_Pos_IyasiNoNegai(EventHandlerArgs args, uint pokePos)
    {
        var pokeID = HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        if (HandlerCommon.PokeIDtoPokePos(args, (uint)pokeID) != (PokePosition)(byte)pokePos)
        {
            return;
        }

        var unitParam = HandlerCommon.GetUnitParam(args, (uint)pokeID);
        var hpShort = !unitParam.IsHPFull();
        var hasSick = unitParam.GetPokeSick() != 0;
        if (!hpShort && !hasSick)
        {
            return;
        }

        FromEventAddViewEffectDescription section = new()
        {
            TargetPokeID = (byte)pokeID,
            EffectNo = BtlEffIyasiNoNegaiKaihuku,
            Pos_From = HandlerCommon.PokeIDtoPokePos(args, (uint)pokeID),
            Pos_To = PokePosition.Null
        };
        section.AfterMessage.Setup(BattleStringType.Set, MsgIdIyasiNoNegai);
        section.AfterMessage.AddArg(pokeID);
        HandlerCommon.AddViewEffect(args, section);
        if (hpShort)
        {
            RecoverHPDescription section2 = new()
            {
                TargetPokeID = (byte)pokeID,
                UserPokeID = (byte)pokeID,
                RecoverHP = (ushort)(unitParam.GetMaxHP() - unitParam.GetHP())
            };
            HandlerCommon.RecoverHP(args, section2);
        }

        if (hasSick)
        {
            CureSickDescription section3 = new()
            {
                PokeID = (byte)pokeID,
                Sick = WazaSickExtended.AllPokeSick,
                TargetPokeCount = 1
            };
            section3.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.CureSick(args, section3);
        }

        Common_RemovePosEffect(args, (PokePosition)(byte)pokePos);
    }

    /// <summary>
    /// Slot 0 holds the turn to strike on. For example, with slot 0 set to 5, a check at turn 4
    /// only increments DelayAttackExecTurnCount, and a check at turn 5 fires.
    /// </summary>
    private static void Handler_Pos_DelayAttack(EventHandlerArgs args, uint pokePos)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != 0 || HandlerCommon.CheckShowDown(args))
        {
            return;
        }

        var turnCount = HandlerCommon.GetTurnCount(args);
        if (turnCount >= HandlerCommon.GetWorkValue(args, WorkIdxDelayTurn))
        {
            var battleEnv = (BattleEnv.BattleEnv)args.BattleEnv;
            // The hit is skipped if the position is empty, if the attacker itself now stands
            // there, or if the occupant is dead. The effect is still removed below in every case.
            var frontPokeID = battleEnv.GetPokeCon().GetFrontPokeID((PokePosition)(byte)pokePos);
            var attackerPokeId = HandlerCommon.GetWorkValue(args, WorkIdxUserPokeId);
            if (frontPokeID != 0 && frontPokeID != (byte)attackerPokeId)
            {
                var unitParam = HandlerCommon.GetUnitParam(args, frontPokeID);
                if (!unitParam.IsDead())
                {
                    FromEventMessageDescription section = new()
                    {
                        PokeID = (byte)attackerPokeId
                    };
                    // The message takes the target's id first, then the move id from slot 1.
                    section.Message.Setup(BattleStringType.Set, MsgIdDelayAttack);
                    section.Message.AddArg(frontPokeID);
                    section.Message.AddArg(HandlerCommon.GetWorkValue(args, WorkIdxDelayWazaId));
                    HandlerCommon.Message(args, section);
                    FromEventDelayWazaDamageDescription section2 = new()
                    {
                        AttackerPokeID = (byte)attackerPokeId,
                        TargetPokeID = frontPokeID,
                        AttackerPos = (PokePosition)(byte)HandlerCommon.GetWorkValue(args, WorkIdxDelayAtkPos),
                        WazaID = (WazaNo)(ushort)HandlerCommon.GetWorkValue(args, WorkIdxDelayWazaId)
                    };
                    HandlerCommon.DelayWazaDamage(args, section2);
                }
            }

            // RemovePosEffect also removes this effect's event factor, so unlike the other effects
            // no separate RemoveFactor call follows.
            FromEventRemovePosEffectDescription section3 = new()
            {
                Pos = (PokePosition)(byte)pokePos,
                Effect = (BtlPosEffect)(byte)HandlerCommon.GetSubID(args)
            };
            HandlerCommon.RemovePosEffect(args, section3);
        }
        else
        {
            var pos = (PokePosition)(byte)pokePos;
            var effect = (BtlPosEffect)(byte)HandlerCommon.GetSubID(args);
            var battleEnv = (BattleEnv.BattleEnv)args.BattleEnv;
            var posEffectStatus = battleEnv.GetPosEffectStatus(pos, effect);
            // If no status record exists, a default parameter is used, so the update stores a
            // count of 1.
            var posEffectParam = posEffectStatus != null ? posEffectStatus.GetEffectParam() : default;
            posEffectParam.DelayAttackExecTurnCount += 1;
            FromEventUpdatePosEffectParamDescription section4 = new()
            {
                Pos = pos,
                Effect = effect,
                EffectParam = posEffectParam
            };
            HandlerCommon.UpdatePosEffectParam(args, section4);
        }
    }

    /// <summary>
    /// Fires only when the entering Pokémon is the one in front at this position. The transfer runs
    /// from the poke id saved in slot 6 to that Pokémon, and then the effect is cleared.
    /// </summary>
    private static void Handler_Pos_BatonTouch(EventHandlerArgs args, uint pokePos)
    {
        var pokeID = HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        var btlPokePos = (PokePosition)(byte)pokePos;
        if ((byte)pokeID != HandlerCommon.GetFrontPokeID(args, btlPokePos))
        {
            return;
        }

        FromEventBattonTouchDescription section = new()
        {
            UserPokeID = (byte)HandlerCommon.GetWorkValue(args, WorkIdxUserPokeId),
            TargetPokeID = (byte)pokeID
        };
        HandlerCommon.BattonTouch(args, section);
        Common_RemovePosEffect(args, btlPokePos);
    }
}
