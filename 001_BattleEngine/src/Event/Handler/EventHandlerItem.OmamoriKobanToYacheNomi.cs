/*
 * Implements the battle-event reactions of a group of held items and berries. Each item has an
 * ADD_ method that hands its handler table to the caller, and the handlers read and rewrite event
 * variables through HandlerCommon or queue actions such as status, damage, rank changes or
 * switching. Most handlers first confirm that the holder fills the expected role in the event
 * (IsPOKEID, IsPOKEID_DEF or IsPOKEID_ATK) and return early otherwise. Several items work in two
 * stages: a reaction handler decides and calls ItemPushRun, and a matching _Use handler applies
 * the effect and sets IsContinueAction and ItemId only when that effect succeeds. Work slot 0
 * carries a pending flag between two events for DassyutuPack and for the berries that go through
 * CommonWeakAffRelieve.
 */
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler 
{
  public static partial class EventHandlerItem
  {
    /// <summary>
    /// Has no pokeID guard of its own; the whole decision is left to
    /// HandlerCommon.SkipEscapeCalculation.
    /// </summary>
    private static void Handler_Kemuridama(EventHandlerArgs args, uint pokeID)
{
  HandlerCommon.SkipEscapeCalculation(args, pokeID);
}

private static void Handler_Kemuridama_Msg(EventHandlerArgs args, uint pokeID)
{
  // Nothing is shown unless CheckEscapeExMessage approves, so this handler never posts a message
  // by itself.
  if (!HandlerCommon.CheckEscapeExMessage(args, pokeID))
  {
    return;
  }

  var message = new FromEventMessageDescription()
  {
    PokeID = (byte)pokeID
  };
  // Message arguments are positional: the holder's ID fills the first slot and the item sub ID the
  // second, so reordering the AddArg calls changes the text.
  message.Message.Setup(BattleStringType.Set, 0);
  message.Message.AddArg((int)pokeID);
  message.Message.AddArg(HandlerCommon.GetSubID(args));
  HandlerCommon.Message(args, message);
}

/// <summary>
/// Each ADD_ method pairs a table with its length narrowed to byte; a table of 256 entries would
/// report a size of 0.
/// </summary>
private static (EventHandlerTable[] tokusei, byte size) ADD_OmamoriKoban() => (OmamoriKobanTable, (byte)OmamoriKobanTable.Length);

private static void Handler_OmamoriKoban(EventHandlerArgs args, uint pokeID)
{
  // The money change applies only when the event's poke is the holder, with the Standard cause.
  if (IsPOKEID(args, pokeID))
  {
    HandlerCommon.SetMoneyDoubleUp(args, pokeID, MoneyDoubleUpCause.Standard);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_DokudokuDama() => (DokudokuDamaTable, (byte)DokudokuDamaTable.Length);

/// <summary>
/// The holder poisons itself: it is both the source and the target, and the toxic continuation is
/// keyed to the holder's own ID.
/// </summary>
private static void Handler_DokudokuDama(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  var addSick = new AddSickDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeID = (byte)pokeID,
    SickID = WazaSick.Poison,
    SickCont = SickCont.MakeToxic(pokeID),
    IsFailResultDisplay = false,
  };
  addSick.SpecialMessage.Setup(BattleStringType.Set, 0);
  addSick.SpecialMessage.AddArg((int)pokeID);
  addSick.SpecialMessage.AddArg(HandlerCommon.GetSubID(args));
  HandlerCommon.AddSick(args, addSick);
}

/// <summary>
/// Unlike Handler_DokudokuDama, the attacker from the event is recorded as the source and owns the
/// toxic continuation, while the holder is the target; the fail display keeps its default.
/// </summary>
private static void Handler_DokudokuDama_UseTmp(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  uint pokeIdAtk = GetPOKEID_ATK(args);
  var addSick = new AddSickDescription()
  {
    PokeID = (byte)pokeIdAtk,
    TargetPokeID = (byte)pokeID,
    SickID = WazaSick.Poison,
    SickCont = SickCont.MakeToxic(pokeIdAtk)
  };

  bool result = HandlerCommon.AddSick(args, addSick);

  // ItemId is rewritten only when AddSick reports success, so a failed infliction leaves it
  // unchanged.
  if (result)
  {
    HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_KaenDama() => (KaenDamaTable, (byte)KaenDamaTable.Length);

/// <summary>
/// Same shape as Handler_DokudokuDama, but inflicts Burn, with the continuation built by the battle
/// calculator from the holder's own unit.
/// </summary>
private static void Handler_KaenDama(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  var addSick = new AddSickDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeID = (byte)pokeID,
    SickID = WazaSick.Burn,
    SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Burn, unit),
    IsFailResultDisplay = false,
  };
  addSick.SpecialMessage.Setup(BattleStringType.Set, 0);
  addSick.SpecialMessage.AddArg((int)pokeID);
  addSick.SpecialMessage.AddArg(HandlerCommon.GetSubID(args));
  HandlerCommon.AddSick(args, addSick);
}

private static void Handler_KaenDama_UseTmp(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  uint pokeIdAtk = GetPOKEID_ATK(args);
  // The unit is the attacker's, not the holder's, so the default burn continuation here is built
  // from the attacker's parameters.
  var unit = HandlerCommon.GetUnitParam(args, pokeIdAtk);
  var addSick = new AddSickDescription()
  {
    PokeID = (byte)pokeIdAtk,
    TargetPokeID = (byte)pokeID,
    SickID = WazaSick.Burn,
    SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Burn, unit),
  };

  bool result = HandlerCommon.AddSick(args, addSick);

  if (result)
  {
    HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_KuroiTekkyuu() => (KuroiTekkyuuTable, (byte)KuroiTekkyuuTable.Length);

/// <summary>
/// Halves whatever ratio the event carries for the holder; a ratio of 1.0 becomes 0.5, and
/// multipliers from other handlers stack through MulEventVar.
/// </summary>
private static void Handler_KuroiTekkyuu_Agility(EventHandlerArgs args, uint pokeID)
{
  if (IsPOKEID(args, pokeID))
  {
    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
  }
}

/// <summary>
/// Sets FailFlag only for the holder; other pokes in the same event are untouched.
/// </summary>
private static void Handler_KuroiTekkyuu_CheckFly(EventHandlerArgs args, uint pokeID)
{
  if (IsPOKEID(args, pokeID))
  {
    HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_Karuisi() => (KaruisiTable, (byte)KaruisiTable.Length);

/// <summary>
/// Same halving as Handler_KuroiTekkyuu_Agility, applied on this item's own events.
/// </summary>
private static void Handler_Karuisi(EventHandlerArgs args, uint pokeID)
{
  if (IsPOKEID(args, pokeID))
  {
    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_SinkanoKiseki() => (SinkanoKisekiTable, (byte)SinkanoKisekiTable.Length);

/// <summary>
/// Acts only for the defending holder.
/// </summary>
private static void Handler_SinkanoKiseki(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID_DEF(args, pokeID))
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  // Floette in form 5 is excluded outright, before the evolution check runs.
  if (unit.IsDaldedor(DevNo.Floette, (FormNo)5))
  {
    return;
  }

  // A holder that is not fully evolved gets the ratio scaled by 1.5, so 1.0 becomes 1.5.
  if (HandlerCommon.CheckEvolutionIncompleted(args, pokeID))
  {
    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_GotugotuMet() => (GotugotuMetTable, (byte)GotugotuMetTable.Length);

private static void Handler_GotugotuMet(EventHandlerArgs args, uint pokeID)
{
  // Reacts only when the holder is the defender and the MIGAWARI flag is clear.
  if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID || GetMIGAWARI_FLAG(args))
  {
    return;
  }

  // A WazaTouchFlag of 0 ends the reaction, so only moves with that flag set trigger it.
  if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
  {
    return;
  }

  uint pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
  var unit = HandlerCommon.GetUnitParam(args, pokeIdAtk);

  int attackPoint = CommonGetItemParam(args, ItemParamId.Attack);
  // QuotMaxHP derives the amount from the attacker's original max HP and the item's Attack
  // parameter, so current HP and in-battle changes to max HP play no part.
  uint damageDmgPoint = HandlerCommon.GetBattleCalc(args).QuotMaxHP(unit.GetOriginalMaxHP(), (uint)attackPoint);

  // The amount is narrowed to ushort; DisableDeadProcess is set, and the message's only argument
  // is the attacker's ID.
  var damage = new FromEventDamageDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeID = (byte)pokeIdAtk,
    Damage = (ushort)damageDmgPoint,
    DamageCause = DamageCause.RockyHelmet,
    DamageCausePokeID = (byte)pokeID,
    DisableDeadProcess = true,
  };
  damage.SuccessMessage.Setup(BattleStringType.Set, 0);
  damage.SuccessMessage.AddArg((int)pokeIdAtk);

  HandlerCommon.Damage(args, damage);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_Huusen() => (HuusenTable, (byte)HuusenTable.Length);

/// <summary>
/// Announces the item when the holder enters, but stays silent while the Gravity field effect is
/// active.
/// </summary>
private static void Handler_Huusen_MemberIn(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.Gravity))
  {
    return;
  }

  var message = new FromEventMessageDescription()
  {
    PokeID = (byte)pokeID
  };
  message.Message.Setup(BattleStringType.Set, 0);
  message.Message.AddArg((int)pokeID);
  HandlerCommon.Message(args, message);
}

private static void Handler_Huusen_CheckFlying(EventHandlerArgs args, uint pokeID)
{
  if (IsPOKEID(args, pokeID))
  {
    // Sets IgnoreFlag for the holder only.
    HandlerCommon.RewriteEventVar(args, EventVarLabel.IgnoreFlag, true);
  }
}

/// <summary>
/// When the holder is hit as defender, its item is set to 0 with IsCallConsumedEvent, so the item
/// is removed and the consumed event fires.
/// </summary>
private static void Handler_Huusen_DamageReaction(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID_DEF(args, pokeID))
  {
    return;
  }

  var setItem = new FromEventSetItemDescription()
  {
    UserPokeID = (byte)pokeID,
    TargetPokeID = (byte)pokeID,
    ItemID = 0,
    IsCallConsumedEvent = true,
  };
  setItem.SuccessMessage.Setup(BattleStringType.Set, 0);
  setItem.SuccessMessage.AddArg((int)pokeID);
  HandlerCommon.SetItem(args, setItem);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_RedCard() => (RedCardTable, (byte)RedCardTable.Length);

/// <summary>
/// Runs a chain of guards before doing anything: the holder must be the target, and the attacker
/// must still hold a front position.
/// </summary>
private static void Handler_RedCard(EventHandlerArgs args, uint pokeID)
{
  if (!HandlerCommon.CheckTargetPokeID(args, pokeID))
  {
    return;
  }

  uint pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
  if (HandlerCommon.GetExistFrontPokePos(args, pokeIdAtk) == PokePosition.Null)
  {
    return;
  }

  // Delayed attacks are excluded, as are attackers with no bench poke, no poke able to switch in,
  // or a showdown in progress.
  if (HandlerCommon.GetEventVar(args, EventVarLabel.DelayAttackFlag) != 0)
  {
    return;
  }

  if (!HandlerCommon.IsExistBenchPoke(args, pokeIdAtk))
  {
    return;
  }

  if (!HandlerCommon.CheckChangeEnablePokeExist(args, pokeIdAtk))
  {
    return;
  }

  if (HandlerCommon.CheckShowDown(args))
  {
    return;
  }

  // The item is consumed before the push-out is issued; the message takes the holder first and the
  // attacker second.
  var consumeItem = new FromEventConsumeItemDescription()
  {
    UserPokeID = (byte)pokeID,
    IsConsumeMessageEnable = true,
  };
  consumeItem.SuccessMessage.Setup(BattleStringType.Set, 0);
  consumeItem.SuccessMessage.AddArg((int)pokeID);
  consumeItem.SuccessMessage.AddArg((int)pokeIdAtk);
  HandlerCommon.ConsumeItem(args, consumeItem);

  // The holder forces the attacker out, with IsIgnoreLevel set so level does not decide whether
  // the push-out works.
  var pushOut = new PushOutDescription()
  {
    AttackerID = (byte)pokeID,
    TargetID = (byte)pokeIdAtk,
    IsIgnoreLevel = true,
    EffectNo = (byte)0,
  };
  HandlerCommon.PushOut(args, pushOut);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_NerainoMato() => (NerainoMatoTable, (byte)NerainoMatoTable.Length);

private static void Handler_NerainoMato(EventHandlerArgs args, uint pokeID)
{
  // Only the defending holder sets CriticalRankUp; the value written is simply true.
  if (IsPOKEID_DEF(args, pokeID))
  {
    HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalRankUp, true);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_SimetukeBand() => (SimetukeBandoTable, (byte)SimetukeBandoTable.Length);

private static void Handler_SimetukeBand(EventHandlerArgs args, uint pokeID)
{
  // Acts only when the holder is the attacker.
  if (!IsPOKEID_ATK(args, pokeID))
  {
    return;
  }

  // The continuation array is shared through the work object; a null or empty array leaves
  // everything unchanged.
  var addSickArr = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
  if (addSickArr != null && addSickArr.Length > 0)
  {
    // WithFlag's result is stored back into slot 0, so the change reaches whoever reads the array
    // next; later elements are left alone.
    addSickArr[0] = addSickArr[0].WithFlag(true);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_Kyuukon() => (KyuukonTable, (byte)KyuukonTable.Length);

/// <summary>
/// Same logic as HandCommon_TypeDamageRankUp_Reaction with Water and SpAttackRank: the defending
/// holder with no MIGAWARI flag, hit by a Water move, queues the item through ItemPushRun only if a
/// +1 SpAttack rank can still take effect.
/// </summary>
private static void Handler_Kyuukon_DmgReaction(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID_DEF(args, pokeID) || GetMIGAWARI_FLAG(args))
  {
    return;
  }

  if (GetWAZA_TYPE(args) != PokeType.Water)
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  if (unit.IsRankEffectValid(ValueID.SpAttackRank, 1))
  {
    ItemPushRun(args, pokeID);
  }
}

/// <summary>
/// The second stage of the Kyuukon reaction raises the holder's own SpAttack by 1, with exactly one
/// target in slot 0.
/// </summary>
private static void Handler_Kyuukon_Use(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  var rankEffect = new FromEventRankEffectDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeCount = 1,
    RankType = WazaRankEffect.SpAttack,
    RankVolume = 1,
    ItemID = HandlerCommon.GetSubID(args),
  };
  rankEffect.TargetPokeID[0] = (byte)pokeID;
  bool result = HandlerCommon.RankEffect(args, rankEffect);

  // If the rank effect fails, IsContinueAction and ItemId stay as they were, so the item is not
  // treated as used.
  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_HikariGoke() => (HikariGokeTable, (byte)HikariGokeTable.Length);

/// <summary>
/// Same as Handler_Kyuukon_DmgReaction, except that the rank being checked is SpDefence.
/// </summary>
private static void Handler_HikariGoke_DmgReaction(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID_DEF(args, pokeID) || GetMIGAWARI_FLAG(args))
  {
    return;
  }

  if (GetWAZA_TYPE(args) != PokeType.Water)
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  if (unit.IsRankEffectValid(ValueID.SpDefenceRank, 1))
  {
    ItemPushRun(args, pokeID);
  }
}

private static void Handler_HikariGoke_Use(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // Mirrors Handler_Kyuukon_Use but raises SpDefense; the flags are written only after a
  // successful rank change.
  var rankEffect = new FromEventRankEffectDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeCount = 1,
    RankType = WazaRankEffect.SpDefense,
    RankVolume = 1,
    ItemID = HandlerCommon.GetSubID(args),
  };
  rankEffect.TargetPokeID[0] = (byte)pokeID;
  bool result = HandlerCommon.RankEffect(args, rankEffect);

  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

/// <summary>
/// Shared reaction for items of the form "hit by a move of type X, raise rank Y". rankValue is only
/// checked here, and the actual boost comes from the item's _Use handler, so the two must name the
/// same rank.
/// </summary>
private static void HandCommon_TypeDamageRankUp_Reaction(EventHandlerArgs args, uint pokeID, PokeType wazaType, ValueID rankValue)
{
  if (!IsPOKEID_DEF(args, pokeID) || GetMIGAWARI_FLAG(args))
  {
    return;
  }

  if (GetWAZA_TYPE(args) != wazaType)
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  if (unit.IsRankEffectValid(rankValue, 1))
  {
    ItemPushRun(args, pokeID);
  }
}

private static (EventHandlerTable[] tokusei, byte size) ADD_Yukidama() => (YukidamaTable, (byte)YukidamaTable.Length);

/// <summary>
/// Ice move type, checking the Attack rank.
/// </summary>
private static void Handler_Yukidama_DmgReaction(EventHandlerArgs args, uint pokeID) => HandCommon_TypeDamageRankUp_Reaction(args, pokeID, PokeType.Ice, ValueID.AttackRank);

private static (EventHandlerTable[] tokusei, byte size) ADD_Juudenti() => (JuudentiTable, (byte)JuudentiTable.Length);

/// <summary>
/// Electric move type, checking the Attack rank; Handler_Juudenti_Use below raises Attack, which
/// matches this check.
/// </summary>
private static void Handler_Juudenti_DmgReaction(EventHandlerArgs args, uint pokeID) => HandCommon_TypeDamageRankUp_Reaction(args, pokeID, PokeType.Electric, ValueID.AttackRank);

private static void Handler_Juudenti_Use(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // Raises the holder's Attack by 1, with the item's sub ID attached to the rank effect.
  var rankEffect = new FromEventRankEffectDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeCount = 1,
    RankType = WazaRankEffect.Attack,
    RankVolume = 1,
    ItemID = HandlerCommon.GetSubID(args),
  };
  rankEffect.TargetPokeID[0] = (byte)pokeID;
  bool result = HandlerCommon.RankEffect(args, rankEffect);

  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_NodoAme() => (NodoAmeTable, (byte)NodoAmeTable.Length);

/// <summary>
/// Triggers on the holder's own move, not on being hit.
/// </summary>
private static void Handler_NodoAme_Waza(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // The move ID comes from the event as an int and is narrowed to ushort before the cast to
  // WazaNo.
  var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
  // Only moves the battle calculator classes as sound continue; the item is then queued if a +1
  // SpAttack rank can still apply.
  if (!HandlerCommon.GetBattleCalc(args).IsSound(wazaNo))
  {
    return;
  }

  var unit = HandlerCommon.GetUnitParam(args, pokeID);
  if (unit.IsRankEffectValid(ValueID.SpAttackRank, 1))
  {
    ItemPushRun(args, pokeID);
  }
}

private static void Handler_NodoAme_Use(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // Same use step as Handler_Kyuukon_Use: +1 SpAttack to the holder, with the flags written only
  // on success.
  var rankEffect = new FromEventRankEffectDescription()
  {
    PokeID = (byte)pokeID,
    TargetPokeCount = 1,
    RankType = WazaRankEffect.SpAttack,
    RankVolume = 1,
    ItemID = HandlerCommon.GetSubID(args)
  };
  rankEffect.TargetPokeID[0] = (byte)pokeID;
  bool result = HandlerCommon.RankEffect(args, rankEffect);

  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_DassyutuButton() => (DassyutuButtonTable, (byte)DassyutuButtonTable.Length);

/// <summary>
/// Every guard must pass before the item is queued: the holder is the target, the attack is not
/// delayed, the holder is not a free-fall poke, and there is no showdown.
/// </summary>
private static void Handler_DassyutuButton_Reaction(EventHandlerArgs args, uint pokeID)
{
  if (!HandlerCommon.CheckTargetPokeID(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.GetEventVar(args, EventVarLabel.DelayAttackFlag) != 0)
  {
    return;
  }

  if (HandlerCommon.CheckFreeFallPoke(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.CheckShowDown(args))
  {
    return;
  }

  // It also stops while a member-out interrupt is already running, or when a switch request
  // already exists, so two switches are never queued at once.
  if (HandlerCommon.CheckMemberOutInterruptActionProceeding(args))
  {
    return;
  }

  // The holder's side also needs a bench poke that is able to switch in.
  if (!HandlerCommon.IsExistBenchPoke(args, pokeID))
  {
    return;
  }

  if (!HandlerCommon.CheckChangeEnablePokeExist(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.IsExistPokeChangeRequest(args))
  {
    return;
  }

  ItemPushRun(args, pokeID);
}

private static void Handler_DassyutuButton_Use(EventHandlerArgs args, uint pokeID)
{
  // Compares the raw PokeId event variable instead of calling IsPOKEID.
  if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
  {
    return;
  }

  var message = new FromEventMessageDescription()
  {
    PokeID = (byte)pokeID
  };
  // The message is posted before the switch is attempted, so it appears even if MemberChange then
  // fails.
  message.Message.Setup(BattleStringType.Set, 0);
  message.Message.AddArg((int)pokeID);
  HandlerCommon.Message(args, message);

  // The holder is the one switched out, with IsInterruptDisable set; the flags are written only
  // when the change succeeds.
  var memberChange = new FromEventMemberChangeDescription()
  {
    OutPokeID = (byte)pokeID,
    IsInterruptDisable = true
  };
  bool result = HandlerCommon.MemberChange(args, memberChange);

  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_DassyutuPack() => (DassyutuPackTable, (byte)DassyutuPackTable.Length);

/// <summary>
/// Only records that a trigger happened; the switch itself waits for Handler_DassyutuPack_Launch.
/// </summary>
private static void Handler_DassyutuPack_Reaction(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // Only a negative Volume arms the item: -1 sets work slot 0 to 1, while 0 or any positive value
  // leaves it alone.
  int volume = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);
  if (volume >= 0)
  {
    return;
  }

  HandlerCommon.SetWorkValue(args, 0, 1);
}

/// <summary>
/// Fires only if Handler_DassyutuPack_Reaction armed slot 0; it does not check pokeID itself.
/// </summary>
private static void Handler_DassyutuPack_Launch(EventHandlerArgs args, uint pokeID)
{
  if (HandlerCommon.GetWorkValue(args, 0) == 0)
  {
    return;
  }

  // The pending flag is cleared before the guards run, so a launch blocked by any guard below is
  // dropped, not retried later.
  HandlerCommon.SetWorkValue(args, 0, 0);

  if (HandlerCommon.CheckFreeFallPoke(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.CheckShowDown(args))
  {
    return;
  }

  if (HandlerCommon.CheckMemberOutInterruptActionProceeding(args))
  {
    return;
  }

  if (!HandlerCommon.IsExistBenchPoke(args, pokeID))
  {
    return;
  }

  if (!HandlerCommon.CheckChangeEnablePokeExist(args, pokeID))
  {
    return;
  }

  if (HandlerCommon.IsExistPokeChangeRequest(args))
  {
    return;
  }

  ItemPushRun(args, pokeID);
}

/// <summary>
/// Checks that the holder is the event's poke before handing over to the launch step.
/// </summary>
private static void Handler_DassyutuPack_TurnCheckDone(EventHandlerArgs args, uint pokeID)
{
  if (IsPOKEID(args, pokeID))
  {
    Handler_DassyutuPack_Launch(args, pokeID);
  }
}

/// <summary>
/// Same as Handler_DassyutuButton_Use but gated with IsPOKEID: a message, a switch-out of the
/// holder, then the flags only on success.
/// </summary>
private static void Handler_DassyutuPack_Use(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  var message = new FromEventMessageDescription()
  {
    PokeID = (byte)pokeID
  };
  message.Message.Setup(BattleStringType.Set, 0);
  message.Message.AddArg((int)pokeID);
  HandlerCommon.Message(args, message);

  var memberChange = new FromEventMemberChangeDescription()
  {
    OutPokeID = (byte)pokeID,
    IsInterruptDisable = true
  };
  bool result = HandlerCommon.MemberChange(args, memberChange);

  if (!result)
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsContinueAction, true);
  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_BoujinGoggle() => (BoujinGoggleTable, (byte)BoujinGoggleTable.Length);

/// <summary>
/// The whole decision is left to HandlerCommon.Boujin_WeatherReaction.
/// </summary>
private static void Handler_BoujinGoggle_CalcDamage(EventHandlerArgs args, uint pokeID) => HandlerCommon.Boujin_WeatherReaction(args, pokeID);

private static void Handler_BoujinGoggle_WazaNoEffect(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID_DEF(args, pokeID))
  {
    return;
  }

  // Goes on only for the defending holder, and only when Boujin_WazaNoEffect reports that the move
  // is blocked.
  if (!HandlerCommon.Boujin_WazaNoEffect(args, pokeID))
  {
    return;
  }

  uint subID = HandlerCommon.GetSubID(args);
  uint wazaNo = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);

  var message = new FromEventMessageDescription()
  {
    PokeID = (byte)pokeID
  };
  // Message arguments are positional: the holder, the item sub ID, then the move ID.
  message.Message.Setup(BattleStringType.Set, 0);
  message.Message.AddArg((int)pokeID);
  message.Message.AddArg((int)subID);
  message.Message.AddArg((int)wazaNo);
  HandlerCommon.Message(args, message);

  // Setting IsWazaNoEffect is the step that cancels the move's effect; the message alone does not.
  HandlerCommon.RewriteEventVar(args, EventVarLabel.IsWazaNoEffect, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_BannouGasa() => (BannouGasaTable, (byte)BannouGasaTable.Length);

private static void Handler_BannouGasa(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  // The weather value is narrowed to a byte before the cast to BattleWeather.
  var weather = (BattleWeather)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.Weather);
  switch (weather)
  {
    // Only these four weathers set FailFlag; any other weather leaves the event unchanged.
    case BattleWeather.Sun:
    case BattleWeather.StrongSun:
    case BattleWeather.Mist:
    case BattleWeather.StrongMist:
      HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
      break;
  }
}

/// <summary>
/// Shared berry logic that cuts damage from a move of the given type. Returns true only when it
/// applied the cut, and the wrappers below discard that result.
/// </summary>
private static bool CommonWeakAffRelieve(EventHandlerArgs args, uint pokeID, PokeType type, bool fIgnoreAffine)
{
  // The holder must be the defender, the move must match the type, and the MIGAWARI flag must be
  // clear.
  if (!IsPOKEID_DEF(args, pokeID))
  {
    return false;
  }

  if (GetWAZA_TYPE(args) != type || GetMIGAWARI_FLAG(args))
  {
    return false;
  }

  // Unless fIgnoreAffine is set, the affinity must be above Times1, so neutral or resisted hits do
  // not trigger; every wrapper here passes false.
  if (!fIgnoreAffine && GetTYPEAFF(args) <= BattleTypeAffinity.Times1)
  {
    return false;
  }

  // Work slot 0 is a once-per-hit guard: once set, further calls do nothing until
  // Handler_Common_WeakAff_DmgAfter clears it.
  if (HandlerCommon.GetWorkValue(args, 0) != 0)
  {
    return false;
  }

  // A nonzero KinomiEffectUp quarters the ratio (1.0 becomes 0.25) instead of halving it (1.0
  // becomes 0.5).
  if (HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0)
  {
    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.25));
  }
  else
  {
    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
  }
  HandlerCommon.SetWorkValue(args, 0, 1);

  // 対象ポケが持っている道具を使った。
  var setTurnFlag = new FromEventSetTurnFlagDescription()
  {
    PokeID = (byte)pokeID,
    Flag = TurnFlag.ReserveItemSpend,
  };
  HandlerCommon.SetTurnFlag(args, setTurnFlag);
  return true;
}

/// <summary>
/// The second stage of CommonWeakAffRelieve; it does nothing unless slot 0 was armed during the
/// damage calculation.
/// </summary>
private static void Handler_Common_WeakAff_DmgAfter(EventHandlerArgs args, uint pokeID)
{
  if (HandlerCommon.GetWorkValue(args, 0) == 0)
  {
    return;
  }

  if (!IsPOKEID_DEF(args, pokeID))
  {
    return;
  }

  // Slot 0 is cleared first, then the move's sub-effect is re-enabled for the holder and the berry
  // is consumed with IsUseActionDisable set.
  HandlerCommon.SetWorkValue(args, 0, 0);
  HandlerCommon.EnableWazaSubEffect(args, pokeID);
  var consumeItem = new FromEventConsumeItemDescription()
  {
    UserPokeID = (byte)pokeID,
    IsUseActionDisable = true,
  };
  consumeItem.SuccessMessage.Setup(BattleStringType.Set, 0);
  consumeItem.SuccessMessage.AddArg((int)pokeID);
  consumeItem.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
  HandlerCommon.ConsumeItem(args, consumeItem);
}

/// <summary>
/// Has no effect of its own beyond setting ItemId for the holder.
/// </summary>
private static void Handler_Common_Kinomi_UseTmp_OnlyConsume(EventHandlerArgs args, uint pokeID)
{
  if (!IsPOKEID(args, pokeID))
  {
    return;
  }

  HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemId, true);
}

private static (EventHandlerTable[] tokusei, byte size) ADD_OkkaNomi() => (OkkaNomiTable, (byte)OkkaNomiTable.Length);

/// <summary>
/// Each berry wrapper only picks the move type; all of them share CommonWeakAffRelieve with the
/// affinity check kept on.
/// </summary>
private static void Handler_OkkaNomi(EventHandlerArgs args, uint pokeID) => CommonWeakAffRelieve(args, pokeID, PokeType.Fire, false);

private static (EventHandlerTable[] tokusei, byte size) ADD_ItokeNomi() => (ItokeNomiTable, (byte)ItokeNomiTable.Length);

private static void Handler_ItokeNomi(EventHandlerArgs args, uint pokeID) => CommonWeakAffRelieve(args, pokeID, PokeType.Water, false);

private static (EventHandlerTable[] tokusei, byte size) ADD_SokunoNomi() => (SokunoNomiTable, (byte)SokunoNomiTable.Length);

private static void Handler_SokunoNomi(EventHandlerArgs args, uint pokeID) => CommonWeakAffRelieve(args, pokeID, PokeType.Electric, false);

private static (EventHandlerTable[] tokusei, byte size) ADD_RindoNomi() => (RindoNomiTable, (byte)RindoNomiTable.Length);

private static void Handler_RindoNomi(EventHandlerArgs args, uint pokeID) => CommonWeakAffRelieve(args, pokeID, PokeType.Grass, false);

private static (EventHandlerTable[] tokusei, byte size) ADD_YacheNomi() => (YacheNomiTable, (byte)YacheNomiTable.Length);

private static void Handler_YacheNomi(EventHandlerArgs args, uint pokeID) => CommonWeakAffRelieve(args, pokeID, PokeType.Ice, false);
  }
}
