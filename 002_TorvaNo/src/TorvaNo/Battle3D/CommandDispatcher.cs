/*
 * Executes one .bseq command per call by forwarding it to a static handler in the Daldedor,
 * Camera, Particle, Model, Sound or Display command groups, chosen by its opcode. Before
 * dispatching, it can print a one-line trace when the progress value t sits near either end of its
 * range. Handlers that interpolate receive t; the others get only the command and arena, so they
 * act the same whatever t is. Several opcodes share a handler: contest and legacy particle
 * variants, the no-op model commands and all cluster commands reuse existing entry points. The
 * only state kept between calls is the DebugLog flag.
 */
using System;
using TorvaNo.Battle;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// Routes a .bseq command to its handler based on the SeqCommand opcode enum.
/// </summary>
public class CommandDispatcher
{
    /// <summary>
    /// Defaults to true, so a newly built dispatcher traces every command until a caller turns this
    /// off.
    /// </summary>
    public bool DebugLog { get; set; } = true;

    /// <summary>
    /// Applies command cmd, identified by id, to arena at progress t; the trace check below treats
    /// t near 0 as the start and near 1 as the end of the command's duration.
    /// </summary>
    public void Execute(SeqCommandId id, BseqCommand cmd, Battle3DArena arena, float t)
    {
        // Both ends use a 0.01 window, so t=0.995 and t=0.004 print, while t=0.5 does not; a
        // caller that passes several values inside one window, such as 0.992 and 0.999, gets one
        // line for each.
        if (DebugLog && (t >= 0.99f || t <= 0.01f))
        {
            // Only log at start (t=0) and end (t=1) of each command to avoid spam
            var pr = new ParamReader(cmd.Parameters);
            // The first value is read through ParamReader only when the buffer holds at least four
            // bytes; shorter buffers leave extra empty, so the trace prints no parameter text.
            string extra = cmd.Parameters.Length >= 4 ? $"p0={pr.ReadInt32()}" : "";
            // The second value is read with BitConverter at byte offset 4, which uses the
            // machine's byte order. An 8-byte buffer yields "p0=… p1=…", while a 6-byte buffer
            // yields only p0.
            if (cmd.Parameters.Length >= 8)
                extra += $" p1={BitConverter.ToInt32(cmd.Parameters, 4)}";
            // Produces lines such as "[BSEQ] F12 CameraShake t=0.00 dur=30 p0=5", with t always
            // shown to two decimals.
            GD.Print($"[BSEQ] F{cmd.Frame} {id} t={t:F2} dur={cmd.Duration} {extra}");
        }

        // There is no default branch, so an opcode not listed here is skipped silently with no
        // error and no handler call.
        switch (id)
        {
            // ---- DALDEDOR ----
            case SeqCommandId.DaldedorMoveAbsolute:      DaldedorCommands.MoveAbsolute(cmd, arena, t); break;
            case SeqCommandId.DaldedorMoveRelative:      DaldedorCommands.MoveRelative(cmd, arena, t); break;
            case SeqCommandId.DaldedorMoveRelativePoke:  DaldedorCommands.MoveRelativePoke(cmd, arena, t); break;
            case SeqCommandId.DaldedorMoveReset:         DaldedorCommands.MoveReset(cmd, arena); break;
            case SeqCommandId.DaldedorRotate:            DaldedorCommands.Rotate(cmd, arena, t); break;
            case SeqCommandId.DaldedorScale:             DaldedorCommands.Scale(cmd, arena, t); break;
            case SeqCommandId.DaldedorVisible:           DaldedorCommands.SetVisible(cmd, arena); break;
            case SeqCommandId.DaldedorNoTargetVisible:   DaldedorCommands.SetNoTargetVisible(cmd, arena); break;
            case SeqCommandId.DaldedorShadowVisible:     DaldedorCommands.SetShadowVisible(cmd, arena); break;
            case SeqCommandId.DaldedorMotion:            DaldedorCommands.Motion(cmd, arena); break;
            case SeqCommandId.DaldedorAttackMotion:      DaldedorCommands.AttackMotion(cmd, arena); break;
            case SeqCommandId.DaldedorSetAnimeSpeed:     DaldedorCommands.SetAnimeSpeed(cmd, arena); break;
            case SeqCommandId.DaldedorShaderCol:         DaldedorCommands.ShaderColor(cmd, arena, t); break;
            // The Sp opcodes map to the shake handlers: SpMoveReset calls ShakeReset and
            // SpMoveShake calls Shake.
            case SeqCommandId.DaldedorSpMoveReset:       DaldedorCommands.ShakeReset(cmd, arena); break;
            case SeqCommandId.DaldedorSpMoveShake:       DaldedorCommands.Shake(cmd, arena, t); break;

            // ---- CAMERA ----
            case SeqCommandId.CameraMoveAbsolute:            CameraCommands.MoveAbsolute(cmd, arena, t); break;
            case SeqCommandId.CameraMoveRelative:            CameraCommands.MoveRelative(cmd, arena, t); break;
            case SeqCommandId.CameraMoveRelativePoke:        CameraCommands.MoveRelativePoke(cmd, arena, t); break;
            case SeqCommandId.CameraReset:                   CameraCommands.Reset(cmd, arena); break;
            case SeqCommandId.CameraRotate:                  CameraCommands.Rotate(cmd, arena, t); break;
            case SeqCommandId.CameraShake:                   CameraCommands.Shake(cmd, arena, t); break;
            case SeqCommandId.CameraSetDepth:                CameraCommands.SetDepth(cmd, arena); break;
            case SeqCommandId.CameraAnimetionPoke:           CameraCommands.AnimationPoke(cmd, arena, t); break;
            case SeqCommandId.CameraAnimeSetFollow:          CameraCommands.AnimeSetFollow(cmd, arena, t); break;
            case SeqCommandId.CameraAnimetionEnd:            CameraCommands.AnimationEnd(cmd, arena); break;

            // ---- PARTICLES ----
            case SeqCommandId.ParticleCreate:
            case SeqCommandId.ParticleCreateContest: ParticleCommands.Create(cmd, arena); break;
            case SeqCommandId.ParticleStop:          ParticleCommands.Stop(cmd, arena); break;
            case SeqCommandId.ParticleDelete:        ParticleCommands.Delete(cmd, arena); break;
            case SeqCommandId.ParticleMoveAbsolute:  ParticleCommands.MoveAbsolute(cmd, arena, t); break;
            case SeqCommandId.ParticleMoveRelative:  ParticleCommands.MoveRelative(cmd, arena, t); break;
            // The New handlers also serve the older ParticleMoveFixed and ParticleMoveFixedRotate
            // opcodes below, so any change to them affects both opcode pairs.
            case SeqCommandId.ParticleMoveFixedNew:  ParticleCommands.MoveFixedNew(cmd, arena, t); break;
            case SeqCommandId.ParticleMoveFixedRotateNew: ParticleCommands.MoveFixedRotateNew(cmd, arena, t); break;
            case SeqCommandId.ParticleMoveSpecialPos: ParticleCommands.MoveSpecialPos(cmd, arena, t); break;
            case SeqCommandId.ParticleMoveFixedRotatePoke: ParticleCommands.MoveFixedRotatePoke(cmd, arena, t); break;
            case SeqCommandId.ParticleMoveRelativeModel: ParticleCommands.MoveRelativeModel(cmd, arena, t); break;
            case SeqCommandId.ParticleScale:          ParticleCommands.Scale(cmd, arena, t); break;
            case SeqCommandId.ParticleRotate:         ParticleCommands.Rotate(cmd, arena, t); break;
            case SeqCommandId.ParticleRotateRelativePoke: ParticleCommands.RotateRelativePoke(cmd, arena, t); break;
            // The follow, display-lock and auto-rotate setters take no t.
            case SeqCommandId.ParticleFollowCamera:   ParticleCommands.FollowCamera(cmd, arena); break;
            case SeqCommandId.ParticleFollowModel:    ParticleCommands.FollowModel(cmd, arena); break;
            case SeqCommandId.ParticleFollowPoke:     ParticleCommands.FollowPoke(cmd, arena); break;
            case SeqCommandId.ParticleLockDisp:       ParticleCommands.LockDisp(cmd, arena); break;
            case SeqCommandId.ParticleSetAutoRotate:  ParticleCommands.SetAutoRotate(cmd, arena); break;
            case SeqCommandId.ParticleSpMoveReset:    ParticleCommands.SpMoveReset(cmd, arena); break;
            case SeqCommandId.ParticleSpMoveShake:    ParticleCommands.SpMoveShake(cmd, arena, t); break;
            // This opcode is routed to MoveFixedNew, the same handler as ParticleMoveFixedNew.
            case SeqCommandId.ParticleMoveFixed:      ParticleCommands.MoveFixedNew(cmd, arena, t); break;
            // This opcode is routed to MoveFixedRotateNew, the same handler as
            // ParticleMoveFixedRotateNew.
            case SeqCommandId.ParticleMoveFixedRotate: ParticleCommands.MoveFixedRotateNew(cmd, arena, t); break;

            // ---- MODELS ----
            case SeqCommandId.ModelCreate:           ModelCommands.Create(cmd, arena); break;
            case SeqCommandId.ModelBallCreate:       ModelCommands.BallCreate(cmd, arena); break;
            case SeqCommandId.ModelMoveAbsolute:     ModelCommands.MoveAbsolute(cmd, arena, t); break;
            case SeqCommandId.ModelMoveRelative:     ModelCommands.MoveRelative(cmd, arena, t); break;
            case SeqCommandId.ModelMoveRelativePoke: ModelCommands.MoveRelativePoke(cmd, arena, t); break;
            case SeqCommandId.ModelMoveFixedRotate:  ModelCommands.MoveFixedRotate(cmd, arena, t); break;
            case SeqCommandId.ModelMoveSpecialPos:   ModelCommands.MoveSpecialPos(cmd, arena, t); break;
            case SeqCommandId.ModelMoveFixedRotatePoke: ModelCommands.MoveFixedRotatePoke(cmd, arena, t); break;
            case SeqCommandId.ModelRotate:           ModelCommands.Rotate(cmd, arena, t); break;
            case SeqCommandId.ModelRotateRelativePoke: ModelCommands.RotateRelativePoke(cmd, arena, t); break;
            case SeqCommandId.ModelScale:            ModelCommands.Scale(cmd, arena, t); break;
            case SeqCommandId.ModelVisible:          ModelCommands.SetVisible(cmd, arena); break;
            case SeqCommandId.ModelFollowCamera:     ModelCommands.FollowCamera(cmd, arena); break;
            case SeqCommandId.ModelFollowModel:      ModelCommands.FollowModel(cmd, arena); break;
            case SeqCommandId.ModelFollowPoke:       ModelCommands.FollowPoke(cmd, arena); break;
            case SeqCommandId.ModelDelete:           ModelCommands.Delete(cmd, arena); break;
            // The parabola move takes t like the other interpolated moves, so the handler can
            // compute a point along its arc from the progress value.
            case SeqCommandId.ModelMoveParabola:     ModelCommands.MoveParabola(cmd, arena, t); break;
            case SeqCommandId.ModelSpMoveShake:      ModelCommands.SpMoveShake(cmd, arena, t); break;
            // Texture/shader/animation/light commands: no-op for client
            case SeqCommandId.ModelSetAutoRotate:
            case SeqCommandId.ModelSetConstancColor:
            case SeqCommandId.ModelSetDaeMotion:
            case SeqCommandId.ModelChangeDaeMotion:
            case SeqCommandId.ModelSetTexAnime:
            case SeqCommandId.ModelSetVisibleAnime:
            case SeqCommandId.ModelSetShaderAnime:
            case SeqCommandId.ModelSetAnimeSpeed:
            case SeqCommandId.ModelSetLightDir:
            case SeqCommandId.ModelSetBallLightDir:
            case SeqCommandId.ModelSpMoveReset:
            case SeqCommandId.ModelLockDisp:
            case SeqCommandId.ModelReplaceTextureSS:
            case SeqCommandId.ModelResetAdjustScale:
                ModelCommands.NoOp(cmd, arena); break;

            // ---- AUDIO ----
            case SeqCommandId.PlaySE:                SoundCommands.PlaySE(cmd, arena); break;
            case SeqCommandId.PlayVoice:             SoundCommands.PlayVoice(cmd, arena); break;

            // ---- DISPLAY ----
            case SeqCommandId.GaugeDisp:             DisplayCommands.GaugeDisp(cmd, arena); break;
            case SeqCommandId.GaugeDispAll:          DisplayCommands.GaugeDispAll(cmd, arena); break;
            case SeqCommandId.HitBack:               DisplayCommands.HitBack(cmd, arena, t); break;
            case SeqCommandId.EffSpBackColFlg:       DisplayCommands.BackColorFlag(cmd, arena); break;
            case SeqCommandId.EffSpBackColSet:       DisplayCommands.BackColorSet(cmd, arena, t); break;
            case SeqCommandId.EffSpFadeIn:           DisplayCommands.FadeIn(cmd, arena, t); break;
            case SeqCommandId.EffSpFadeOut:          DisplayCommands.FadeOut(cmd, arena, t); break;

            // ---- CLUSTER EFFECTS ----
            case SeqCommandId.ClusterCreate:
                ParticleCommands.Create(cmd, arena); break;
            case SeqCommandId.ClusterMoveAbsolute:
                ParticleCommands.MoveAbsolute(cmd, arena, t); break;
            case SeqCommandId.ClusterMoveRelative:
                ParticleCommands.MoveRelative(cmd, arena, t); break;
            case SeqCommandId.ClusterMoveRelativePoke:
                ParticleCommands.MoveFixedRotatePoke(cmd, arena, t); break;
            case SeqCommandId.ClusterMoveSpecialPos:
                ParticleCommands.MoveSpecialPos(cmd, arena, t); break;
            case SeqCommandId.ClusterRotate:
                // Cluster rotation and scale pass t through to the particle Rotate and Scale
                // handlers unchanged.
                ParticleCommands.Rotate(cmd, arena, t); break;
            case SeqCommandId.ClusterScale:
                ParticleCommands.Scale(cmd, arena, t); break;
        }
    }
}
