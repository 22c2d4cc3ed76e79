using Godot;
using TorvaNo.Battle3D;
using System.Collections.Generic;
using System.Text.Json;

namespace TorvaNo.Battle3D;

/// <summary>
/// Reproduce una lista de comandos SEQ frame a frame contra una Battle3DArena.
/// Avanza anillos de partículas, currents del fondo, swaps de modelo de entidad, etc.
/// </summary>
public partial class SequencePlayer : Node
{
	[Signal]
	public delegate void SequenceFinishedEventHandler();

	[Signal]
	public delegate void FrameAdvancedEventHandler(int frame);

	/// <summary>Velocidad de avance: frames de secuencia por segundo.</summary>
	public float FrameRate { get; set; } = 30f;

	private BseqSequence? _sequence;
	private Battle3DArena? _arena;
	private int _currentFrame;
	private bool _playing;
	private float _frameAccumulator;
	private CommandDispatcher? _dispatcher;

	public int CurrentFrame => _currentFrame;
	public bool IsPlaying => _playing;

	public override void _Ready()
	{
		_dispatcher = new CommandDispatcher();
	}

	public void Play(BseqSequence sequence, Battle3DArena arena)
	{
		_sequence = sequence;
		_arena = arena;
		_currentFrame = 0;
		_frameAccumulator = 0f;
		_activeCommands.Clear();
		_playing = true;

		// Limpiar estado residual de secuencias anteriores
		DaldedorCommands.ClearState();
		ParticleCommands.ClearState();
		ModelCommands.ClearState();
		CameraCommands.ClearState();
	}

	public void Stop()
	{
		_playing = false;
		_activeCommands.Clear();

		// Limpiar estado completo de comandos script individuales
		DaldedorCommands.ClearState();
		ParticleCommands.ClearState();
		ModelCommands.ClearState();
		CameraCommands.ClearState();

		_arena?.ResetAll();
	}

	public override void _Process(double delta)
	{
		if (!_playing || _sequence == null || _arena == null)
			return;

		// Fractional frames carry over between ticks; at 30 fps a 16 ms tick adds 0.48 frames.
		_frameAccumulator += (float)delta * FrameRate;

		// Several frames can be consumed in one call after a slow tick; the loop stops as soon as
		// playback ends so no frame runs past the end.
		while (_frameAccumulator >= 1.0f && _playing)
		{
			_frameAccumulator -= 1.0f;
			ProcessFrame();
			_currentFrame++;
			EmitSignal(SignalName.FrameAdvanced, _currentFrame);

			// MaxFrame is inclusive: frame MaxFrame is processed, then the counter reaches
			// MaxFrame+1 and playback ends.
			if (_currentFrame > _sequence.MaxFrame)
			{
				// Secuencia terminada
				_playing = false;
				// Same cleanup as Stop except the arena is not reset, so the last frame's visual
				// state stays on screen.
				_activeCommands.Clear();
				DaldedorCommands.ClearState();
				ParticleCommands.ClearState();
				ModelCommands.ClearState();
				CameraCommands.ClearState();
				EmitSignal(SignalName.SequenceFinished);
				return;
			}
		}

		// Actualizar comandos activos (interpolación elapsed/duration)
		UpdateActiveCommands();
	}

	private void ProcessFrame()
	{
		foreach (var cmd in _sequence!.Commands)
		{
			if (cmd.Frame != _currentFrame)
				continue;

			// Labels are skipped before the fire-once check, so an id in both lists (LabelEffectSp)
			// never executes.
			if (IsLabelCommand(cmd.CommandNo))
				continue;

			if (!PassesGroupFilter(cmd))
				continue;

			var cmdId = (SeqCommandId)cmd.CommandNo;

			// Comandos sostenidos: se ejecuta cada frame durante su duración
			if (cmd.Duration > 0 && !IsFireOnceCommand(cmd.CommandNo))
			{
				_activeCommands.Add(new ActiveCommand(cmd, _currentFrame));
			}
			else
			{
				// Comandos instantáneos o de disparo único:
				// ejecutan en su frame sin persistir
				_dispatcher!.Execute(cmdId, cmd, _arena!, 1f);
			}
		}
	}

	private readonly List<ActiveCommand> _activeCommands = new();

	private void UpdateActiveCommands()
	{
		// Iterates backwards so RemoveAt does not skip the next entry.
		for (int i = _activeCommands.Count - 1; i >= 0; i--)
		{
			var ac = _activeCommands[i];
			var elapsed = _currentFrame - ac.StartedAtFrame;
			var duration = ac.Command.Duration;

			if (duration <= 0)
			{
				_activeCommands.RemoveAt(i);
				continue;
			}

			// t runs from 0 on the start frame to 1 when elapsed reaches duration; a command
			// lasting 10 frames that started on frame 5 gets t = 0.3 on frame 8.
			float t = Mathf.Clamp((float)elapsed / duration, 0f, 1f);
			var cmdId = (SeqCommandId)ac.Command.CommandNo;
			_dispatcher!.Execute(cmdId, ac.Command, _arena!, t);

			// The final call with t = 1 happens before removal, so every sustained command ends at
			// its full value.
			if (elapsed >= duration)
			{
				_activeCommands.RemoveAt(i);
			}
		}
	}

	private readonly struct ActiveCommand
	{
		public readonly BseqCommand Command;
		public readonly int StartedAtFrame;
		public ActiveCommand(BseqCommand command, int startedAtFrame)
		{
			Command = command;
			StartedAtFrame = startedAtFrame;
		}
	}

	/// <summary>
	/// Comandos de disparo único: aunque tengan duration &gt; 0, se ejecutan
	/// una sola vez en su frame y no se añaden a _activeCommands.
	/// </summary>
	private static bool IsFireOnceCommand(ushort commandNo)
	{
		return (SeqCommandId)commandNo switch
		{
			SeqCommandId.ParticleCreate or SeqCommandId.ParticleCreateContest => true,
			SeqCommandId.ParticleStop or SeqCommandId.ParticleDelete => true,
			SeqCommandId.ParticleFollowCamera or SeqCommandId.ParticleFollowModel or SeqCommandId.ParticleFollowPoke => true,
			SeqCommandId.ParticleLockDisp => true,
			SeqCommandId.ParticleSetAutoRotate or SeqCommandId.ParticleSpMoveReset => true,
			SeqCommandId.ModelCreate or SeqCommandId.ModelBallCreate => true,
			SeqCommandId.ModelDelete => true,
			SeqCommandId.ModelVisible => true,
			SeqCommandId.ModelFollowCamera or SeqCommandId.ModelFollowModel or SeqCommandId.ModelFollowPoke => true,
			SeqCommandId.ModelSetAutoRotate => true,
			SeqCommandId.ModelSetConstancColor or SeqCommandId.ModelSetDaeMotion or SeqCommandId.ModelChangeDaeMotion
				or SeqCommandId.ModelSetTexAnime or SeqCommandId.ModelSetVisibleAnime or SeqCommandId.ModelSetShaderAnime
				or SeqCommandId.ModelSetAnimeSpeed or SeqCommandId.ModelSetLightDir or SeqCommandId.ModelSetBallLightDir => true,
			SeqCommandId.ModelSpMoveReset or SeqCommandId.ModelLockDisp or SeqCommandId.ModelReplaceTextureSS => true,
			SeqCommandId.ClusterCreate => true,
			SeqCommandId.DaldedorMoveReset => true,
			SeqCommandId.DaldedorVisible or SeqCommandId.DaldedorNoTargetVisible or SeqCommandId.DaldedorShadowVisible => true,
			SeqCommandId.DaldedorMotion or SeqCommandId.DaldedorAttackMotion => true,
			SeqCommandId.DaldedorSetAnimeSpeed or SeqCommandId.DaldedorSpMoveReset => true,
			SeqCommandId.CameraReset or SeqCommandId.CameraSetDepth => true,
			SeqCommandId.CameraAnimetionEnd => true,
			SeqCommandId.PlaySE or SeqCommandId.PlayVoice => true,
			SeqCommandId.GaugeDisp or SeqCommandId.GaugeDispAll => true,
			SeqCommandId.GaugeDamage or SeqCommandId.GaugeDamageAll => true,
			SeqCommandId.LabelEffectSp => true,
			SeqCommandId.EffDispBg => true,
			_ => false,
		};
	}

	/// <summary>
	/// Labels de frame y comandos sin efecto: no operan, ignorar.
	/// </summary>
	private static bool IsLabelCommand(ushort commandNo)
	{
		return (SeqCommandId)commandNo is SeqCommandId.LabelDaldedor or SeqCommandId.LabelCamera or SeqCommandId.LabelParticle or SeqCommandId.LabelModel
			or SeqCommandId.LabelSound or SeqCommandId.LabelDisp or SeqCommandId.LabelEffectSp or SeqCommandId.LabelCluster
			or SeqCommandId.LabelSpecial or SeqCommandId.LabelTrainer or SeqCommandId.LabelLayout or SeqCommandId.LabelContest
			or SeqCommandId.LabelTest or SeqCommandId.LabelDustBox or SeqCommandId.DummyLabel;
	}

	private bool PassesGroupFilter(BseqCommand cmd)
	{
		return true;
	}
}
