using System.Collections.Generic;
using System.Threading.Tasks;
using Godot;
using TorvaNo.Battle;
using TorvaNo.Systems;

namespace TorvaNo.UI
{
    public partial class BattleScreen
    {
        /// <summary>
        /// Shows one engine event: its text, animation and the info panels it changes. nextEvt is
        /// the event after it (null for the last), so a move that misses or has no effect skips
        /// its attack animation.
        /// </summary>
        private async Task ProcessSingleEvent(BattleEvent evt, BattleEvent nextEvt)
        {
            switch (evt)
            {
                case MessageEvent m:
                    if (!string.IsNullOrEmpty(m.Message)) await ShowMessage(m.Message);
                    break;
                case MoveUsedEvent mu:
                    await ShowMessage($"{mu.UserName} used {mu.MoveName}!");
                    // A charged move comes down from its charge pose, whether it hits or misses.
                    await _animator.RestoreFromCharging(mu.IsPlayer);
                    if (nextEvt is not MissEvent && nextEvt is not NoEffectEvent)
                        await _animator.AnimateMoveUsed(mu);
                    break;
                case DamageEvent d:
                    await _animator.AnimateDamage(d);
                    await AnimateHpChange(d.IsPlayer, d.NewHp, d.MaxHp, d.SlotIndex);
                    break;
                case HealEvent h:
                    await _animator.AnimateHeal(h.IsPlayer);
                    await AnimateHpChange(h.IsPlayer, h.NewHp, h.MaxHp, h.SlotIndex);
                    break;
                case RecoilEvent r:
                    await _animator.AnimateRecoil(r.IsPlayer);
                    await AnimateHpChange(r.IsPlayer, r.NewHp, r.MaxHp, r.SlotIndex);
                    break;
                case DrainEvent dr:
                    await _animator.AnimateDrain(dr.IsPlayer);
                    await AnimateHpChange(dr.IsPlayer, dr.NewHp, dr.MaxHp, dr.SlotIndex);
                    break;
                case StatusEvent s:
                    await _animator.AnimateStatus(s);
                    UpdateStatusLabel(s.IsPlayer, s.SlotIndex);
                    if (!s.Cured) await ShowMessage(GetStatusMessage(s.DaldedorName, s.Status));
                    break;
                case StatChangeEvent sc:
                    if (!sc.Failed && sc.Stages != 0) await _animator.AnimateStatChange(sc);
                    break;
                case FaintEvent f:
                    await AnimateFaint(f.IsPlayer, f.SlotIndex);
                    break;
                case SwitchEvent sw when sw.NewDaldedor != null:
                    UpdateDaldedorDisplay(sw.IsPlayer, sw.NewDaldedor, sw.SlotIndex);
                    await _animator.AnimateSwitch(sw);
                    AudioManager.Instance.PlayCry(sw.NewDaldedor.SpeciesDexNumber);
                    break;
                case WeatherEvent w:
                    await _animator.AnimateWeather(w);
                    break;
                case MissEvent miss:
                    await _animator.AnimateMiss(miss);
                    await ShowMessage($"{miss.DaldedorName} avoided the attack!");
                    break;
                case NoEffectEvent ne:
                    await ShowMessage($"It doesn't affect {ne.DaldedorName}...");
                    break;
                case AbilityActivateEvent ab:
                    await _animator.AnimateAbility(ab);
                    break;
                case ChargingEvent ch:
                    await _animator.AnimateCharging(ch.IsPlayer, ch.ChargeEffect);
                    if (!string.IsNullOrEmpty(ch.Message)) await ShowMessage(ch.Message);
                    break;
                case CatchEvent c:
                    await _animator.AnimateCatch(c);
                    break;
                case ExpGainEvent xp:
                    await AnimateExpBar(_engine.State.PlayerActive.Instance.ExpPercent);
                    if (xp.LevelUp)
                    {
                        UpdatePlayerInfo();
                        await CheckLevelUpMoves(_engine.State.PlayerActive.Instance);
                    }
                    break;
                case PPDeductEvent:
                    if (evt.IsPlayer) RefreshMoveMenu();
                    break;
                case ForceSwitchEvent fs when fs.PartyIndex >= 0:
                    await ProcessEventList(_engine.ExecuteForceSwitch(fs.IsPlayer, fs.PartyIndex, fs.SlotIndex));
                    break;
                case PivotSwitchEvent:
                case BatonPassEvent:
                    await ChooseReplacement(evt.IsPlayer);
                    break;
                case ShiftSwitchPromptEvent sp:
                    await HandleShiftSwitchPrompt(sp);
                    break;
                case BattleOverEvent bo:
                    await HandleBattleOver(bo.Result);
                    break;
            }
        }

        /// <summary>
        /// U-turn, Volt Switch and Baton Pass: the player picks the replacement from the party
        /// list; the enemy sends out its next living member.
        /// </summary>
        private async Task ChooseReplacement(bool isPlayer)
        {
            if (!isPlayer)
            {
                int next = FindBestEnemySwitch();
                if (next != _engine.State.EnemyPartyIndex)
                    await ProcessEventList(_engine.ExecuteForceSwitch(false, next));
                return;
            }
            int alive = 0;
            foreach (var p in _engine.State.PlayerParty)
                if (!p.IsFainted) alive++;
            if (alive <= 1) return;

            // Forced mode: the switch happens mid-turn, with no enemy action of its own.
            _forcedSwitch = true;
            _uiState = UIState.PartySelect;
            ShowPartySelect();
            while (_uiState == UIState.PartySelect)
            {
                if (!IsValid) return;
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
            }
        }

        /// <summary>
        /// The player's battler whose action is being chosen: the first living slot from
        /// _currentActionSlot on (slot 0 in singles).
        /// </summary>
        private BattleDaldedor SelectingBattler
        {
            get
            {
                var slots = _engine.State.Sides[0].ActiveSlots;
                for (int i = _currentActionSlot; i < slots.Length; i++)
                    if (slots[i] != null && !slots[i].IsFainted) return slots[i];
                return _engine.State.PlayerActive;
            }
        }

        /// <summary>
        /// Singles run the turn at once. In doubles each living player slot chooses in turn into
        /// _pendingActions, and the last choice runs them all through ProcessTurnMulti.
        /// </summary>
        private void SubmitAction(BattleAction action)
        {
            if (_engine.State.Format.ActivePerSide <= 1)
            {
                RunEvents(_engine.ProcessTurn(action));
                return;
            }
            var user = SelectingBattler;
            action.Side = 0;
            action.SlotIndex = user.SlotIndex;
            action.User = user;
            _pendingActions.Add(action);
            _currentActionSlot = user.SlotIndex + 1;
            if (SelectingBattler.SlotIndex >= _currentActionSlot)
            {
                _uiState = UIState.ActionSelect;
                ShowActionMenu();
                SetDialogText($"What will {SelectingBattler.DisplayName} do?");
                return;
            }
            var actions = new List<BattleAction>(_pendingActions);
            _pendingActions.Clear();
            _currentActionSlot = 0;
            RunEvents(_engine.ProcessTurnMulti(actions));
        }

        /// <summary>True while a living party member is not on the field to replace a fainted one.</summary>
        private bool HasReplacement()
        {
            foreach (var p in _engine.State.PlayerParty)
            {
                if (p.IsFainted) continue;
                bool onField = false;
                foreach (var slot in _engine.State.Sides[0].ActiveSlots)
                    if (slot != null && slot.Instance == p) onField = true;
                if (!onField) return true;
            }
            return false;
        }
    }
}
