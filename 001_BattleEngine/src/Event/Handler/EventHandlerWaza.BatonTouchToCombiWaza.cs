/*
 * Defines event handlers for a group of moves and the tables that bind them to battle event IDs.
 * Each ADD_ method returns an array pairing an EventID with a static handler. Each handler first
 * compares the attacker ID in the event variables with its own pokeID and returns on a mismatch,
 * so it only acts for its owner's move. It then reads battle units and item parameters and fills a
 * description object for a HandlerCommon action. State passes between events through event
 * variables (SkipEndFlag, WazaExeFailCause, WazaPower, TypeAff) and through the factor's numbered
 * work slots.
 */
using BattleEngine.Action;
using BattleEngine.Core;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler {
public static partial class EventHandlerWaza {
  /// <summary>
  /// Does nothing unless the owner is the attacker, has a bench member to send in, and no change
  /// request is already pending. It then adds a view effect and asks for a member change that sends
  /// the user out, with a success message carrying the user's ID.
  /// </summary>
  private static void Handler_TonboGaeri_EndHit(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }
    if (false == HandlerCommon.IsExistBenchPoke(args, pokeID)) { return; }
    // With a change request already pending, this returns before adding the view effect, so
    // neither the effect nor a second change is queued.
    if (HandlerCommon.IsExistPokeChangeRequest(args)) { return; }

    // 先に View Effect を追加してから交代を実行.
    var param = new FromEventMemberChangeDescription();
    // The user's current front position is used as both the start and the end of the view effect.
    var posFrom = HandlerCommon.GetExistFrontPokePos(args, pokeID);
    var addViewEffectParam = new FromEventAddViewEffectDescription {
      Pos_From = posFrom,
      Pos_To = posFrom,
    };
    HandlerCommon.AddViewEffect(args, addViewEffectParam);
    param.OutPokeID = (byte)pokeID;
    param.IsInterruptDisable = false;
    param.IsDisplayTokuseiWindow = false;
    param.SuccessMessage.Setup(BattleStringType.Set, 0);
    param.SuccessMessage.AddArg((int)pokeID);
    HandlerCommon.MemberChange(args, param);
  }

  private static EventHandlerTable[] ADD_BatonTouch() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_BatonTouch_Uncategorize },
    };
  }

  /// <summary>
  /// Needs only an attacker match and a bench member; unlike the handler above, it does not check
  /// for a pending change request. The BatonPass position effect and the BatonTouch cont flag are
  /// both set before MemberChange is called, and they stay set even if the change returns false.
  /// </summary>
  private static void Handler_BatonTouch_Uncategorize(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }
    if (HandlerCommon.IsExistBenchPoke(args, pokeID) == false) { return; }

    var param = new FromEventMemberChangeDescription();
    var posFrom = HandlerCommon.GetExistFrontPokePos(args, pokeID);
    var addPosEffectParam = new FromEventPosEffectAddDescription {
      UserPokeID = (byte)pokeID,
      Effect = BtlPosEffect.BatonPass,
      Pos = posFrom,
      EffectParam = new PosEffectParam()
    };
    HandlerCommon.AddPosEffect(args, addPosEffectParam);
    param.OutPokeID = (byte)pokeID;
    param.IsInterruptDisable = false;
    param.IsDisplayTokuseiWindow = false;

    // 交代継承フラグをセット
    var setContFlagParam = new FromEventSetContFlagDescription {
      PokeID = (byte)pokeID,
      Flag = ContFlag.BatonTouch,
    };
    HandlerCommon.SetContFlag(args, setContFlagParam);

    // SkipEndFlag is written only when MemberChange reports success; on false, processing of the
    // move continues as usual.
    var result = HandlerCommon.MemberChange(args, param);
    if (result) {
      HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipEndFlag, true);  // ワザ処理終了
    }
  }

  private static EventHandlerTable[] ADD_Tuibamu() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Tuibamu_EndHitReal },
    };
  }

  /// <summary>
  /// Runs after a real hit. It takes the first target's held item, and only a berry (IsNuts) goes
  /// further. The target's item is cleared, and the user then uses that item on itself.
  /// </summary>
  private static void Handler_Tuibamu_EndHitReal(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
    BattleUnit target = HandlerCommon.GetUnitParam(args, targetPokeID);
    var itemID = target.GetItem();
    // Throughout this file an item ID of 0 means no held item, and every handler that reads an
    // item stops on it.
    if (itemID == 0) { return; }

    var battleCalc = HandlerCommon.GetBattleCalc(args);
    if (!battleCalc.IsNuts(itemID)) { return; }

    // 道具を盗られる（SetItem で成功判定）
    var param = new FromEventSetItemDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)targetPokeID,
      ItemID = 0,
    };
    // If clearing the target's item fails, the user gets no berry effect. itemID was read before
    // the clear, so it still holds the berry's ID for the forced use below.
    if (!HandlerCommon.SetItem(args, param)) { return; }

    // 木の実なら発動
    var useItemForceParam = new FromEventUseItemForceDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)pokeID,
      ItemID = itemID,
      IsAteKinomi = true,
    };
    HandlerCommon.UseItemForce(args, useItemForceParam);
  }

  private static EventHandlerTable[] ADD_Hoobaru() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Hoobaru_ExeCheck },
      new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Hoobaru_Effective },
    };
  }

  /// <summary>
  /// Checks the attacker's item before the move runs. Holding no item, or an item that is not a
  /// berry, writes MoveFailCause.Other into WazaExeFailCause.
  /// </summary>
  private static void Handler_Hoobaru_ExeCheck(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();

    // 木の実を持っていない場合、ワザ失敗
    if (itemID == 0 || !HandlerCommon.GetBattleCalc(args).IsNuts(itemID)) {
      HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExeFailCause, (int)MoveFailCause.Other);
    }
  }

  /// <summary>
  /// Repeats the berry checks before acting. The berry is removed from the user, then force-used on
  /// the user with UseEffectType.Disable, and SkipEndFlag ends the move.
  /// </summary>
  private static void Handler_Hoobaru_Effective(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();
    if (itemID == 0) { return; }

    // 木の実でない場合は何もしない
    var battleCalc = HandlerCommon.GetBattleCalc(args);
    if (!battleCalc.IsNuts(itemID)) { return; }

    // 木の実を失わせる
    var removeParam = new FromEventSetItemDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)pokeID,
      ItemID = 0,
    };
    // The result of SetItem is not checked here, so the forced use below runs either way. It still
    // uses the itemID read before removal.
    HandlerCommon.SetItem(args, removeParam);

    // アイテム発動
    var useItemForceParam = new FromEventUseItemForceDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)pokeID,
      ItemID = itemID,
      IsAteKinomi = true,
      UseEffectType = UseEffectType.Disable,
    };
    HandlerCommon.UseItemForce(args, useItemForceParam);

    // ワザの処理を終了
    HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipEndFlag, true);
  }

  /// <summary>
  /// Five handlers cover one use of the move. Work slot 0 of this factor is shared between the
  /// damage-reaction handler, which sets it, and the done handler, which reads it, so the held item
  /// is consumed at most once through these two paths.
  /// </summary>
  private static EventHandlerTable[] ADD_Nagetukeru() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Nagetukeru_ExeCheck },
      new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Nagetukeru_WazaPower },
      new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_Nagetukeru_DmgStart },
      new EventHandlerTable { EventId = EventID.WazaDmgReactionL2, Handler = Handler_Nagetukeru_DmgReact },
      new EventHandlerTable { EventId = EventID.WazaExecuteDone, Handler = Handler_Nagetukeru_Done },
    };
  }

  /// <summary>
  /// Returns true only if all four tests pass: the user holds an item, that item's NageAtc
  /// parameter is nonzero, HandlerCommon.CheckItemUsable allows it, and CheckCantChangeItemPoke
  /// does not block it. For example, a held item with NageAtc 0 returns false before the usability
  /// checks run.
  /// </summary>
  private static bool Nagetukeru_CanUse(EventHandlerArgs args, uint pokeID) {
    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();
    if (itemID == 0) { return false; }

    var battleCalc = HandlerCommon.GetBattleCalc(args);

    // 投げつける攻撃力を持っていない場合はワザ失敗
    var itemPower = battleCalc.GetItemParam(itemID, ItemParamId.NageAtc);
    if (itemPower == 0) { return false; }

    // 道具使用可否チェック
    if (!HandlerCommon.CheckItemUsable(args, pokeID)) { return false; }
    // 道具変化不可チェック
    if (HandlerCommon.CheckCantChangeItemPoke(args, pokeID)) { return false; }

    return true;
  }

  private static void Handler_Nagetukeru_ExeCheck(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    // Any false result from Nagetukeru_CanUse fails the move with MoveFailCause.Other.
    if (!Nagetukeru_CanUse(args, pokeID)) {
      HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExeFailCause, (int)MoveFailCause.Other);
    }
  }

  /// <summary>
  /// The move's base power is replaced with the held item's NageAtc value. For example, an item
  /// whose NageAtc is 30 gives WazaPower 30. With no item, the power is left as it was.
  /// </summary>
  private static void Handler_Nagetukeru_WazaPower(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();
    if (itemID == 0) { return; }

    var battleCalc = HandlerCommon.GetBattleCalc(args);
    var itemPower = battleCalc.GetItemParam(itemID, ItemParamId.NageAtc);
    HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, itemPower);
  }

  /// <summary>
  /// Before damage, it sets the NagetsukeruUsing turn flag on the user and shows a message with the
  /// user's ID and the item ID.
  /// </summary>
  private static void Handler_Nagetukeru_DmgStart(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();
    if (itemID == 0) { return; }

    var param = new FromEventSetTurnFlagDescription {
      PokeID = (byte)pokeID,
      Flag = TurnFlag.NagetsukeruUsing,
    };
    HandlerCommon.SetTurnFlag(args, param);

    var messageParam = new FromEventMessageDescription();
    messageParam.PokeID = (byte)pokeID;
    messageParam.Message.Setup(BattleStringType.Set, 0);
    messageParam.Message.AddArg((int)pokeID);
    messageParam.Message.AddArg(itemID);
    HandlerCommon.Message(args, messageParam);
  }

  /// <summary>
  /// After damage, the held item is consumed first, with no consume message and without the berry
  /// check. Slot 0 is then marked, and only after that is the defender checked for a substitute. A
  /// substitute therefore still costs the item but blocks the thrown effect.
  /// </summary>
  private static void Handler_Nagetukeru_DmgReact(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var atker = HandlerCommon.GetUnitParam(args, pokeID);
    var itemID = atker.GetItem();
    // itemID is read before ConsumeItem, so the later NageEff lookup and the forced use still
    // refer to the thrown item.
    if (itemID == 0) { return; }

    var defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
    BattleUnit target = HandlerCommon.GetUnitParam(args, defPokeID);

    {
      var consumeParam = new FromEventConsumeItemDescription {
        UserPokeID = (byte)pokeID,
        IsUseActionDisable = true,
        IsKinomiCheckDisable = true,
        IsConsumeMessageEnable = false,
      };
      HandlerCommon.ConsumeItem(args, consumeParam);
    }
    // Value 1 in slot 0 tells Handler_Nagetukeru_Done that consumption already happened in this
    // handler.
    args.MyFactor.SetWorkValue(0, 1); // 消費したかどうかのフラグ

    // みがわりあり判定
    if (target.MIGAWARI_IsExist()) { return; }

    // 投げつけ効果
    var itemEffect = HandlerCommon.GetBattleCalc(args).GetItemParam(itemID, ItemParamId.NageEff);
    // A NageEff of 0 means the item has no thrown effect, so the handler ends after consuming it.
    if (itemEffect == 0) { return; }

    var param = new FromEventUseItemForceDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)defPokeID,
      ItemID = itemID,
      IsAteKinomi = false,
    };
    HandlerCommon.UseItemForce(args, param);
  }

  /// <summary>
  /// Acts as a fallback consume once the move is done. It returns when slot 0 is nonzero, because
  /// the reaction handler already consumed the item. It also returns when the user no longer holds
  /// an item. Otherwise it consumes the item with the same options as the reaction handler.
  /// </summary>
  private static void Handler_Nagetukeru_Done(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }
    if (args.MyFactor.GetWorkValue(0) != 0) { return; }

    // ワザが成功し、アイテムを消費しなかったら道具を消費する
    BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
    if (bu.GetItem() == 0) { return; }

    var param = new FromEventConsumeItemDescription {
      UserPokeID = (byte)pokeID,
      IsUseActionDisable = true,
      IsKinomiCheckDisable = true,
      IsConsumeMessageEnable = false,
    };
    HandlerCommon.ConsumeItem(args, param);
  }

  private static EventHandlerTable[] ADD_NakamaDukuri() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_NakamaDukuri_Uncategorize },
    };
  }

  /// <summary>
  /// Copies the user's effective tokusei onto every target listed in the event, one ChangeTokusei
  /// call per target. IsEffectiveToSameTokusei is false. SkipEndFlag is written only if at least
  /// one change succeeds. For example, with two targets where only the second change succeeds, the
  /// flag is still set. With a target count of 0 the loop does not run and the flag is untouched.
  /// </summary>
  private static void Handler_NakamaDukuri_Uncategorize(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    BattleUnit atker = HandlerCommon.GetUnitParam(args, pokeID);
    var tokuseiNo = atker.GetEffectiveTokuseiNo();
    var targetCount = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
    var hasSucceeded = false;

    for (var i = 0; i < targetCount; ++i) {
      var targetPokeID = GetEventVarTarget(args, i);

      // 特性変更
      var param = new FromEventChangeTokuseiDescription {
        UserPokeID = (byte)pokeID,
        TargetPokeID = (byte)targetPokeID,
        TokuseiID = tokuseiNo,
        Cause = AbilityChangeCause.Other,
        IsEffectiveToSameTokusei = false,
        IsSkipMemberInEvent = false,
        IsDisplayTokuseiWindow = false,
      };
      param.SuccessMessage.Setup(BattleStringType.Set, 0);
      param.SuccessMessage.AddArg((int)targetPokeID);
      param.SuccessMessage.AddArg((ushort)tokuseiNo);
      if (HandlerCommon.ChangeTokusei(args, param)) {
        hasSucceeded = true;
      }
    }

    // ワザの処理を終了
    if (hasSucceeded) {
      HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipEndFlag, true);
    }
  }

  private static EventHandlerTable[] ADD_Yakitukusu() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.WazaDmgReactionL2, Handler = Handler_Yakitukusu_DmgReact },
    };
  }

  /// <summary>
  /// On the damage reaction, it removes the defender's held item when the item is a berry or counts
  /// as isEquip, with a message giving the defender and the item. Any other item stays.
  /// </summary>
  private static void Handler_Yakitukusu_DmgReact(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
    BattleUnit defPoke = HandlerCommon.GetUnitParam(args, defPokeID);
    var itemID = defPoke.GetItem();
    if (itemID == 0) { return; }

    var battleCalc = HandlerCommon.GetBattleCalc(args);
    var isNuts = battleCalc.IsNuts(itemID);
    var equipType = battleCalc.GetItemParam(itemID, ItemParamId.Equip);
    var nageAtc = battleCalc.GetItemParam(itemID, ItemParamId.NageAtc);
    var nageEff = battleCalc.GetItemParam(itemID, ItemParamId.NageEff);
    // isEquip needs a non-berry with a nonzero Equip parameter and both NageAtc and NageEff at 0.
    // For example, a non-berry with nonzero Equip and NageAtc 0 is removed, while the same item
    // with a nonzero NageAtc is kept.
    var isEquip = !isNuts && equipType != 0 && nageAtc == 0 && nageEff == 0;
    if (!isNuts && !isEquip) { return; }

    var param = new FromEventSetItemDescription {
      UserPokeID = (byte)pokeID,
      TargetPokeID = (byte)defPokeID,
      ItemID = 0,
    };
    param.SuccessMessage.Setup(BattleStringType.Set, 0);
    param.SuccessMessage.AddArg((int)defPokeID);
    param.SuccessMessage.AddArg(itemID);
    // The result of SetItem is not used; the handler ends either way.
    HandlerCommon.SetItem(args, param);
  }

  private static EventHandlerTable[] ADD_TomoeNage() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_TomoeNage_EndHitReal },
    };
  }

  /// <summary>
  /// After a real hit, it asks HandlerCommon.PushOut to remove the first target, with IsForceChange
  /// and IsIgnoreLevel both false. The success message carries the attacker and target IDs, and the
  /// PushOut result is not checked.
  /// </summary>
  private static void Handler_TomoeNage_EndHitReal(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

    var param = new PushOutDescription {
      AttackerID = (byte)pokeID,
      TargetID = (byte)targetID,
      IsForceChange = false,
      IsIgnoreLevel = false,
    };
    param.SucceedMessage = new StrParam();
    param.SucceedMessage.Setup(BattleStringType.Set, 0);
    param.SucceedMessage.AddArg((int)pokeID);
    param.SucceedMessage.AddArg((int)targetID);
    HandlerCommon.PushOut(args, param);
  }

  /// <summary>
  /// The CheckPokeHide entry reuses Handler_Kaminari_CheckHide rather than a handler named for this
  /// move.
  /// </summary>
  private static EventHandlerTable[] ADD_Utiotosu() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Utiotosu_DmgAfter },
      new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Kaminari_CheckHide },
    };
  }

  /// <summary>
  /// Reads the defender from PokeIdDef, not PokeIdTarget1, and passes the work to
  /// Common_UtiotosuEffect.
  /// </summary>
  private static void Handler_Utiotosu_DmgAfter(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
    Common_UtiotosuEffect(args, pokeID, defPokeID);
  }

  /// <summary>
  /// Steps run in a fixed order. A target in free fall is excluded first. The floating check
  /// includes the flying type. The GroundLock sick is then added. The SoraWoTobu hide is cancelled
  /// and Telekinesis and MagnetRise are cured where present. The closing message is shown whenever
  /// the floating check passed, whatever AddSick returned.
  /// </summary>
  private static void Common_UtiotosuEffect(EventHandlerArgs args, uint atkPokeID, uint targetPokeID) {
    // フリーフォール状態なら無効
    if (HandlerCommon.CheckFreeFallPoke(args, targetPokeID)) { return; }

    // 飛行状態でない場合は何もしない
    BattleUnit target = HandlerCommon.GetUnitParam(args, targetPokeID);
    var floatParam = new CheckFloatingDescription {
      Target = target,
      IsIncludeHikouType = true,
    };
    if (!HandlerCommon.CheckFloating(args, floatParam)) { return; }

    // 撃ち落とす
    var sickParam = new AddSickDescription();
    sickParam.PokeID = (byte)atkPokeID;
    sickParam.TargetPokeID = (byte)targetPokeID;
    sickParam.SickID = WazaSick.GroundLock;
    // The lock's duration comes from SickCont.MakePermanent, built from the attacker's ID.
    sickParam.SickCont = SickCont.MakePermanent(atkPokeID);
    // The standard sick message is disabled, and the message at the end of this method is used
    // instead.
    sickParam.IsStandardMessageDisable = true;
    HandlerCommon.AddSick(args, sickParam);

    // 「そらをとぶ」「テレキネシス」「マグネットライズ」を打ち消す
    if (target.CONTFLAG_Get(ContFlag.SoraWoTobu)) {
      Common_UtiotosuEffect_Falldown(args, atkPokeID, targetPokeID, ContFlag.SoraWoTobu);
    }
    // These checks read the same target unit after AddSick, and each cure is issued for one target
    // only (TargetPokeCount 1).
    if (target.CheckSick(WazaSick.Telekinesis)) {
      var cureParam = new CureSickDescription();
      cureParam.PokeID = (byte)atkPokeID;
      cureParam.TargetPokeCount = 1;
      cureParam.TargetPokeID[0] = (byte)targetPokeID;
      cureParam.Sick = WazaSickExtended.Telekinesis;
      HandlerCommon.CureSick(args, cureParam);
    }
    if (target.CheckSick(WazaSick.MagnetRise)) {
      var cureParam = new CureSickDescription();
      cureParam.PokeID = (byte)atkPokeID;
      cureParam.TargetPokeCount = 1;
      cureParam.TargetPokeID[0] = (byte)targetPokeID;
      cureParam.Sick = WazaSickExtended.Magnetrise;
      HandlerCommon.CureSick(args, cureParam);
    }

    // メッセージ
    var messageParam = new FromEventMessageDescription();
    messageParam.PokeID = (byte)atkPokeID;
    messageParam.Message.Setup(BattleStringType.Set, 0);
    messageParam.Message.AddArg((int)targetPokeID);
    HandlerCommon.Message(args, messageParam);
  }

  /// <summary>
  /// Wraps TameHideCancel for the given hide flag, with the attacker as the cause.
  /// </summary>
  private static void Common_UtiotosuEffect_Falldown(EventHandlerArgs args, uint atkPokeID, uint targetPokeID, ContFlag hideFlag) {
    var param = new FromEventTameHideCancelDescription();
    param.AtkPokeID = (byte)atkPokeID;
    param.TargetPokeID = (byte)targetPokeID;
    param.Flag = hideFlag;
    HandlerCommon.TameHideCancel(args, param);
  }

  // りんしょう
  private static EventHandlerTable[] ADD_Rinsyou() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_Rinsyou_ExeStart },
      new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Rinsyou_Power },
    };
  }
  // りんしょう 処理
  private static void Handler_Rinsyou_ExeStart(EventHandlerArgs args, uint pokeID) {
    // If the move record shows Rinsyou already used in the current turn (count nonzero), it
    // requests an action interrupt for Rinsyou. With a count of 0, nothing happens.
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }
    WazaRec wazaRec = HandlerCommon.GetWazaRec(args);
    var turnCount = HandlerCommon.GetTurnCount(args);
    if (wazaRec.GetUsedWazaCount(WazaNo.Rinsyou, turnCount) == 0) { return; }

    FromEventInterruptActionByWazaDescription param = new();
    param.Waza = WazaNo.Rinsyou;
    HandlerCommon.InterruptActionByWaza(args, param);
  }
  // りんしょう 威力補正
  private static void Handler_Rinsyou_Power(EventHandlerArgs args, uint pokeID) {
    if (pokeID != HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk)) { return; }

    WazaRec wazaRec = HandlerCommon.GetWazaRec(args);
    var turnCount = HandlerCommon.GetTurnCount(args);
    // A count above 1 doubles the base power once. For example, a count of 2 or 3 gives ×2, and a
    // count of 1 leaves the power unchanged.
    if (wazaRec.GetUsedWazaCount(WazaNo.Rinsyou, turnCount) > 1) {
      HandlerCommon.MulWazaBasePower(args, 2);
    }
  }

  // サイドチェンジ
  private static EventHandlerTable[] ADD_SideChange() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_SideChange },
    };
  }

  /// <summary>
  /// Swaps the user with the ally at friend index 0 of its position. It returns when that lookup
  /// gives back the user's own position, or when no front Pokémon stands there (ID 0).
  /// </summary>
  private static void Handler_SideChange(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    var posAtk = HandlerCommon.GetExistFrontPokePos(args, pokeID);
    var posFriend = HandlerCommon.GetFriendPokePos(args, posAtk, 0);
    if (posFriend == posAtk) { return; }

    var swapPokeID = HandlerCommon.GetFrontPokeID(args, posFriend);
    if (swapPokeID == 0) { return; }
    var param = new FromEventSwapPokeDescription();
    param.PokeID1 = (byte)pokeID;
    param.PokeID2 = swapPokeID;
    param.SuccessMessage.Setup(BattleStringType.Set, 0);
    param.SuccessMessage.AddArg((int)pokeID);
    // SkipEndFlag is written after SwapPoke whatever that call returned.
    HandlerCommon.SwapPoke(args, param);

    HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipEndFlag, true); // ワザ処理終了
  }

  // コートチェンジ
  private static EventHandlerTable[] ADD_CourtChange() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.UncategorizeWazaNoTarget, Handler = Handler_CourtChange },
    };
  }

  /// <summary>
  /// Swaps side effects between the user's side and the opposing side, with CourtChange_CanSwap as
  /// the filter. The message and SkipEndFlag follow without depending on the swap's result.
  /// </summary>
  private static void Handler_CourtChange(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    BattleSide atkSide = HandlerCommon.PokeIDtoSide(args, pokeID);
    BattleSide defSide = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);

    var param = new SideEffectSwapDescription();
    param.Side1 = atkSide;
    param.Side2 = defSide;
    param.CheckFunc = CourtChange_CanSwap;
    HandlerCommon.SideEffectSwap(args, param);

    var messageParam = new FromEventMessageDescription();
    messageParam.PokeID = (byte)pokeID;
    messageParam.Message.Setup(BattleStringType.Set, 0);
    messageParam.Message.AddArg((int)pokeID);
    HandlerCommon.Message(args, messageParam);

    HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipEndFlag, true); // ワザ処理終了
  }

  /// <summary>
  /// Returns true for the eleven effects listed here and false for any other BtlSideEffect. That
  /// result is what SideEffectSwap receives through CheckFunc.
  /// </summary>
  private static bool CourtChange_CanSwap(BtlSideEffect effect) {
    return (effect) switch {
      BtlSideEffect.Reflector => true,
      BtlSideEffect.LightScreen => true,
      BtlSideEffect.Safeguard => true,
      BtlSideEffect.Mist => true,
      BtlSideEffect.Tailwind => true,
      BtlSideEffect.LuckyChant => true,
      BtlSideEffect.Spikes => true,
      BtlSideEffect.ToxicSpikes => true,
      BtlSideEffect.StealthRock => true,
      BtlSideEffect.StickyWeb => true,
      BtlSideEffect.AuroraVeil => true,
      _ => false,
    };
  }

  // いにしえのうた
  private static EventHandlerTable[] ADD_InisieNoUta() {
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.DamageprocEndHitL2, Handler = Handler_InisieNoUta_DmgAfter },
    };
  }

  /// <summary>
  /// After damage, acts only for a DevNo.Meroess unit that is not in the HENSIN state. It then sets
  /// a new form number, with a success message giving the user's ID.
  /// </summary>
  private static void Handler_InisieNoUta_DmgAfter(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    BattleUnit atker = HandlerCommon.GetUnitParam(args, pokeID);
    if (!atker.IsDaldedor(DevNo.Meroess)) { return; }
    if (atker.HENSIN_Check()) { return; }

    var formNo = atker.GetFormNo();
    // Form 0 changes to FormNo.SheimiSky, and any other form changes to FormNo.None.
    var toFormNo = (formNo == 0) ? FormNo.SheimiSky : FormNo.None;
    var param = new FromEventFormChangeDescription();
    param.PokeID = (byte)pokeID;
    param.FormNo = toFormNo;
    param.IsDisplayTokuseiWindow = false;
    param.SuccessMessage.Setup(BattleStringType.Set, 0);
    param.SuccessMessage.AddArg((int)pokeID);
    HandlerCommon.FormChange(args, param);
  }

  // 合体ワザ共通
  private static EventHandlerTable[] ADD_CombiWazaCommon() {
    // All six handlers share the factor's work slots. Slot 0 holds the combination type found in
    // the check, and slot 1 holds the type. Later handlers treat 0 in slot 0 as no combination.
    return new EventHandlerTable[] {
      new EventHandlerTable { EventId = EventID.CombiwazaCheck, Handler = Handler_CombiWaza_Check },
      new EventHandlerTable { EventId = EventID.WazaExeDecide, Handler = Handler_CombiWaza_ExeDecide },
      new EventHandlerTable { EventId = EventID.TypematchCheck, Handler = Handler_CombiWaza_TypeMatch },
      new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_CombiWaza_Power },
      new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_CombiWaza_ExeStart },
      new EventHandlerTable { EventId = EventID.DamageprocEndHitL2, Handler = Handler_CombiWaza_DmgAfter },
    };
  }

  /// <summary>
  /// The factor's sub ID gives the move number passed to GetCombiWazaType. Slot 0 is written on
  /// every check, so a previous combination type is always overwritten. Slot 1 and EnableTypeAff
  /// are written only when the result is not CombiEffectType.Null.
  /// </summary>
  private static void Handler_CombiWaza_Check(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    WazaNo waza = (WazaNo)args.MyFactor.GetSubID();
    var combiType = GetCombiWazaType(args, pokeID, waza, out var type);
    HandlerCommon.SetWorkValue(args, 0, (int)combiType);
    if(combiType != CombiEffectType.Null) {
      HandlerCommon.SetWorkValue(args, 1, (byte)type);
      HandlerCommon.RewriteEventVar(args, EventVarLabel.EnableTypeAff, (byte)type);
    }
  }

  /// <summary>
  /// Shows a message with the user's ID only when slot 0 holds a nonzero combination type.
  /// </summary>
  private static void Handler_CombiWaza_ExeDecide(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

    if (HandlerCommon.GetWorkValue(args, 0) == 0) {
      return;
    }

    var param = new FromEventMessageDescription();
    param.PokeID = (byte)pokeID;
    param.Message.Setup(BattleStringType.Set, 0);
    param.Message.AddArg((int)pokeID);
    HandlerCommon.Message(args, param);
  }

  /// <summary>
  /// With a combination active, a TypeAff of Times0 is rewritten to Grate. Every other affinity,
  /// and every case without a combination, is left unchanged.
  /// </summary>
  private static void Handler_CombiWaza_TypeMatch(EventHandlerArgs args, uint pokeID) {
    if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }
    if (HandlerCommon.GetWorkValue(args, 0) == 0) {
      return;
    }
    var aff = (BattleTypeAffinity)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);
    if (aff == BattleTypeAffinity.Times0) {
      HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeAff, (int)BattleTypeAffinity.Grate);
    }
  }
}

}
