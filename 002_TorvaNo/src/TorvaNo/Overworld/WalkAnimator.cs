using Godot;

namespace TorvaNo.Overworld;

/// <summary>
/// 3-phase walk animation logic used by DaldedorFollower.
/// </summary>
public struct WalkAnimator
{
	private bool _leftFoot;
	private double _stepTimer;
	private double _stepDuration;
	private int _animPhase;

	public bool IsAnimating { get; private set; }
	public bool IsLeftFoot => _leftFoot;

	/// <summary>Begin a new walk segment with the given duration.</summary>
	public void BeginStep(double duration)
	{
		// Flipping here means consecutive steps alternate the foot shown in the walking phase.
		_leftFoot = !_leftFoot;
		_stepTimer = 0.0;
		_stepDuration = duration;
		// Set to -1 so the first Update always reports Changed and the caller draws phase 0 even
		// when it matches the old phase.
		_animPhase = -1;
		IsAnimating = true;
	}

	/// <summary>
	/// Advance animation clock by delta. Returns the current animation state.
	/// Caller uses the result to swap textures.
	/// </summary>
	public AnimResult Update(double delta)
	{
		if (!IsAnimating)
			return new AnimResult { Changed = false, Phase = AnimPhase.Standing };

		_stepTimer += delta;
		// A zero duration gives an infinite or NaN ratio; infinity lands in phase 2.
		double t = _stepTimer / _stepDuration;

		int newPhase;
		// Phase split by fraction of the step: 0 below 0.25, 1 below 0.75, 2 after. A 0.2s step
		// walks from 0.05s to 0.15s and stands for the rest.
		if (t < 0.25) newPhase = 0;
		else if (t < 0.75) newPhase = 1;
		else newPhase = 2;

		if (newPhase != _animPhase)
		{
			_animPhase = newPhase;
			return new AnimResult
			{
				Changed = true,
				Phase = newPhase == 1 ? AnimPhase.Walking : AnimPhase.Standing,
				LeftFoot = _leftFoot
			};
		}

		return new AnimResult
		{
			Changed = false,
			Phase = _animPhase == 1 ? AnimPhase.Walking : AnimPhase.Standing
		};
	}

	/// <summary>Stop animation (step complete).</summary>
	public void EndStep()
	{
		IsAnimating = false;
		_animPhase = -1;
	}

	/// <summary>
	/// Unlike EndStep this also clears the timer, but the foot is kept, so the next step still
	/// alternates.
	/// </summary>
	public void Reset()
	{
		IsAnimating = false;
		_animPhase = -1;
		_stepTimer = 0.0;
	}
}
