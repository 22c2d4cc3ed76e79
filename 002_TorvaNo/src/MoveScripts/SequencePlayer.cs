/*
 * Plays a move sequence by turning elapsed time into whole steps at PlaybackSpeed steps per
 * second. Play resets the counters and clears the static tween and UV animator registries. Each
 * _Process dispatches the actions whose MicroFrame equals the current step, queues those with a
 * duration, and then advances the queue with a progress fraction. After FinalFrame it does the
 * same cleanup and emits Finished, while Stop also resets the arena. _Ready must run before steps
 * are processed, because it creates the dispatcher.
 */
using System.Collections.Generic;
using Godot;

namespace MoveScripts;

/// <summary>
/// Steps through a move sequence at a fixed rate. Actions fire on their step; actions with a duration are spread over it.
/// </summary>
public partial class SequencePlayer : Node
{
    /// <summary>
    /// At 30 steps per second, a 0.05 s frame adds 1.5: one step runs now and 0.5 carries over.
    /// </summary>
    private float _playbackSpeed = 30f;

    [Signal]
    public delegate void FinishedEventHandler();
    [Signal]
    public delegate void SteppedEventHandler(int step);

    public float PlaybackSpeed
    {
        get => _playbackSpeed;
        set => _playbackSpeed = value;
    }

    /// <summary>
    /// Both stay null until Play, and _Process does nothing while either is null.
    /// </summary>
    private SequenceState? _sequence;
    private Battle3DArena? _arena;
    private int _currentStep;
    private bool _playing;
    private float _elapsed;
    private SequenceActionDispatcher? _dispatcher;
    /// <summary>
    /// Filled by AdvanceCommandStream and drained by ContinueQueuedEffects.
    /// </summary>
    private readonly List<QueuedEffect> _queued = new();

    public int GetCurrentStep => _currentStep;
    public bool IsPlaying => _playing;

    public override void _Ready()
    {
        _dispatcher = new SequenceActionDispatcher();
    }

    public void Play(SequenceState sequence, Battle3DArena arena)
    {
        _sequence = sequence;
        _arena = arena;
        _currentStep = 0;
        _elapsed = 0f;
        _queued.Clear();
        _playing = true;
        // Clearing the static registries keeps motion left over from an earlier sequence from
        // running on.
        ValueTweens.ClearAll();
        NodeMotionTweens.ClearAll();
        NodeTransformTweens.ClearAll();
        SeqUvAnimator.Clear();
    }

    public void Stop()
    {
        _playing = false;
        _queued.Clear();
        ValueTweens.ClearAll();
        NodeMotionTweens.ClearAll();
        NodeTransformTweens.ClearAll();
        SeqUvAnimator.Clear();
        _arena?.ResetArena();
    }

    public override void _Process(double delta)
    {
        if (!_playing || _sequence == null || _arena == null)
        {
            return;
        }

        _elapsed += (float)delta * PlaybackSpeed;
        // A long frame can run several steps in one call. Actions run for the step before it is
        // incremented, so step 0's actions fire and then Stepped reports 1.
        while (_elapsed >= 1f && _playing)
        {
            _elapsed -= 1f;
            AdvanceCommandStream();
            _currentStep++;
            EmitSignal(SignalName.Stepped, _currentStep);
            // With FinalFrame 10, steps 0 to 10 are dispatched, and the counter reaching 11 ends
            // playback without another queued update.
            if (_currentStep > _sequence.FinalFrame)
            {
                _playing = false;
                _queued.Clear();
                ValueTweens.ClearAll();
                NodeMotionTweens.ClearAll();
                NodeTransformTweens.ClearAll();
                SeqUvAnimator.Clear();
                EmitSignal(SignalName.Finished);
                return;
            }
        }

        // Runs once per frame after all of that frame's steps, so frames with no new step reapply
        // the same progress.
        ContinueQueuedEffects();
    }

    private void AdvanceCommandStream()
    {
        // Each step rescans the whole action list, and list order is dispatch order.
        foreach (EffectContext action in _sequence!.Actions)
        {
            if (action.MicroFrame == _currentStep && !IsResourceActionHandled(action.Code) && ShouldExecuteFrameAction(action))
            {
                var kind = (TileKind)action.Code;
                // Instant codes and zero-duration actions run once with progress 1.
                if (action.Duration > 0 && !IsInstantAction(action.Code))
                {
                    _queued.Add(new QueuedEffect(action, _currentStep));
                }
                else
                {
                    _dispatcher!.ExecuteFrame(kind, action, _arena!, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Applies each queued action with its progress through its duration and drops it once the duration has passed.
    /// </summary>
    private void ContinueQueuedEffects()
    {
        // Iterating backwards keeps RemoveAt from skipping the next entry.
        for (int i = _queued.Count - 1; i >= 0; i--)
        {
            QueuedEffect queued = _queued[i];
            int elapsed = _currentStep - queued.StartStep;
            int duration = queued.Action.Duration;
            if (duration <= 0)
            {
                _queued.RemoveAt(i);
                continue;
            }

            // An action queued at step 5 with duration 4 gets 0.25 once the counter reaches 6, and
            // 1.0 at 9, when it is removed.
            float progress = Mathf.Clamp((float)elapsed / duration, 0f, 1f);
            _dispatcher!.ExecuteFrame((TileKind)queued.Action.Code, queued.Action, _arena!, progress);
            if (elapsed >= duration)
            {
                _queued.RemoveAt(i);
            }
        }
    }

    /// <summary>Actions with these codes run at once even when they carry a duration.</summary>
    private static bool IsInstantAction(ushort code)
    {
        return code is 4
            or (>= 9 and <= 14) or 18
            or 26 or 27 or 34
            or 43 or 44
            or (>= 55 and <= 60) or 63 or 64
            or (>= 74 and <= 88) or 90 or 91 or 93 or 98
            or (>= 110 and <= 113) or 116 or 119 or 123
            or 172 or 194 or 195;
    }

    /// <summary>Actions with these codes are never dispatched by the player.</summary>
    private static bool IsResourceActionHandled(ushort code)
    {
        return code is 0 or 20 or 42 or 62 or 92 or 109 or 116 or 122
            or 140 or 150 or 159 or 171 or 188 or 204 or 211;
    }

    /// <summary>
    /// Returns true for every action, so dispatch depends only on step and code.
    /// </summary>
    private bool ShouldExecuteFrameAction(EffectContext action)
    {
        return true;
    }

    /// <summary>
    /// Pairs an action with the step it was queued on, which sets its elapsed step count.
    /// </summary>
    private readonly struct QueuedEffect
    {
        public readonly EffectContext Action;
        public readonly int StartStep;

        public QueuedEffect(EffectContext action, int startStep)
        {
            Action = action;
            StartStep = startStep;
        }
    }
}
