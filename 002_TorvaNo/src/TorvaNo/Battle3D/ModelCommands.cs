/*
 * Applies model commands to effect models that the arena stores under a group number: it creates
 * them through EffectFactory, then moves, rotates, scales, toggles, follows and deletes them.
 * Handlers that blend over progress t snapshot the model's position, rotation or scale the first
 * time a command runs, in a static dictionary keyed by CmdKey. They blend from that snapshot on
 * later frames. A second static dictionary keeps the last shake offset per group, so SpMoveShake
 * can undo it before applying the next one. Both dictionaries persist until ClearState runs;
 * Delete drops only its group's shake entry.
 */
using System.Collections.Generic;
using TorvaNo.Battle3D;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// BseqTool Code Number 0xx (モデル) のレンダラー実装。
/// </summary>
public static class ModelCommands
{
    // per-command offset save（絶対移動系で対象物の現在位置を初回取得して保持）
    private static readonly Dictionary<long, Vector3> _cmdOrigin = new();

    // SpMoveShake 前フレームのシェイク差分（Position 側で相殺するために保持）
    private static readonly Dictionary<int, Vector3> _lastShake = new();

    // CmdKey 形式は groupNo / frame / cmd_no を pack して collision 防止。
    private static long CmdKey(BseqCommand cmd)
        => ((long)cmd.GroupNo << 32) | ((uint)cmd.StartFrame << 16) | cmd.CommandNo;

    // 絶対位置から Vector3 を返す際、対象物の現在位置を初回にキャッシュして origin として使う。
    private static Vector3 GetOrSetOrigin(BseqCommand cmd, Vector3 currentVal)
    {
        // Caches whatever vector the caller passes, whether position, rotation or scale, under one
        // key per command. Each command should therefore always pass the same kind of value.
        var key = CmdKey(cmd);
        if (!_cmdOrigin.TryGetValue(key, out var v))
        {
            v = currentVal;
            _cmdOrigin[key] = v;
        }
        return v;
    }

    // リセットハンドラー

    /// <summary>Arena 差し替え時に static 状態をリセットする。</summary>
    public static void ClearState()
    {
        // Both caches are keyed only by group and frame numbers. Clearing them when the arena
        // changes keeps old snapshots from seeding new commands.
        _lastShake.Clear();
        _cmdOrigin.Clear();
    }

    // モデル生成・削除

    /// <summary>ModelNo=0: 指定番号のモデルを生成する。param[0]=mdl_no。</summary>
    public static void Create(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        // Only the model number is used. The remaining five ints are read to consume the parameter
        // block in order.
        var mdlNo = reader.ReadInt32();
        _ = reader.ReadInt32(); // mdlSizeX
        _ = reader.ReadInt32(); // mdlSizeY
        _ = reader.ReadInt32(); // mdlSizeZ
        _ = reader.ReadInt32(); // jntNum
        _ = reader.ReadInt32(); // interpType

        // The factory's move type is set from the arena immediately before the model is built.
        EffectFactory.SetMoveType(arena.CurrentMoveType);
        var model = EffectFactory.CreateModelEffect(mdlNo);
        // Registered under the command's group number; later commands in the same group reach it
        // through GetModel.
        arena.AddModel(cmd.GroupNo, model);
    }

    /// <summary>ModelNo=1: 技の球体モデルを生成する。param[0]=target_no。</summary>
    public static void BallCreate(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();

        EffectFactory.SetMoveType(arena.CurrentMoveType);
        // Model number 0 is used here, and it is placed at the target slot's centre before
        // registration.
        var model = EffectFactory.CreateModelEffect(0);
        var slot = arena.GetTarget(targetNo);
        model.Position = slot.GetCenterPosition();

        arena.AddModel(cmd.GroupNo, model);
    }

    // モデル移動

    /// <summary>ModelNo=100: モデルの絶対移動。param[0]=pos, param[1]=intp_flag。</summary>
    public static void MoveAbsolute(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var pos = reader.ReadVec3();
        // interpType is read, but the blend below is plain linear Lerp.
        _ = reader.ReadInt32(); // interpType

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        // The first frame snapshots the current position, so the model travels from wherever it
        // was to pos as t goes from 0 to 1.
        var origin = GetOrSetOrigin(cmd, model.Position);
        model.Position = origin.Lerp(pos, t);
    }

    /// <summary>ModelNo=101: モデルの相対移動。param[0]=pos。</summary>
    public static void MoveRelative(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var offset = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        var origin = GetOrSetOrigin(cmd, model.Position);
        // The offset scales linearly from the snapshot. For example, offset (0,20,0) at t=0.25
        // gives origin + (0,5,0).
        model.Position = origin + offset * t;
    }

    /// <summary>ModelNo=102: モデルをターゲットに対する相対移動。param[0]=target_no, param[1]=pd_flag, param[2]=pos, param[3]=intp_flag。</summary>
    public static void MoveRelativePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();
        _ = reader.ReadInt32(); // pdFlag
        var offset = reader.ReadVec3();
        _ = reader.ReadInt32(); // interpType

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        var slot = arena.GetTarget(targetNo);
        var center = slot.GetCenterPosition();
        var rotatedOffset = slot.RotateOffset(offset);
        var targetPos = center + rotatedOffset;

        // A zero-duration command snaps straight to the target and never creates a cache entry.
        if (cmd.Duration == 0)
        {
            model.Position = targetPos;
            return;
        }

        // The end point is recomputed every frame from the slot, so it follows the slot while the
        // start stays fixed.
        var origin = GetOrSetOrigin(cmd, model.Position);
        model.Position = origin.Lerp(targetPos, t);
    }

    /// <summary>ModelNo=103: モデルの固定回転移動。param[0]=pos, param[1]=trg, param[2]=flag。</summary>
    public static void MoveFixedRotate(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var pos = reader.ReadVec3();
        var target = reader.ReadVec3();
        var flag = reader.ReadInt32();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        // No snapshot is taken: start and end both come from parameters. With the flag set, yaw is
        // overwritten to one full turn over the command, so t=0.5 gives 180°.
        model.Position = pos.Lerp(target, t);
        if (flag != 0)
            model.RotationDegrees = new Vector3(0, t * 360f, 0);
    }

    /// <summary>ModelNo=104: モデルの特殊位置相対移動。param[0]=spMode, param[1]=pos。</summary>
    public static void MoveSpecialPos(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var spMode = reader.ReadInt32();
        var offset = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        // spMode 0 and 1 centre on the attacker and defender. Any other value uses a fixed world
        // point.
        var origin = spMode switch
        {
            0 => arena.Attacker.GetCenterPosition(),
            1 => arena.Defender.GetCenterPosition(),
            _ => new Vector3(0, 40, 0),
        };

        var baseOrigin = GetOrSetOrigin(cmd, model.Position);
        model.Position = baseOrigin.Lerp(origin + offset, t);
    }

    /// <summary>ModelNo=105: ポケモン基準の固定回転移動。param[0]=targetNo, param[1]=flag, param[2]=pos, param[3]=trg。</summary>
    public static void MoveFixedRotatePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();
        _ = reader.ReadInt32(); // pdFlag
        var startOffset = reader.ReadVec3();
        var endOffset = reader.ReadVec3();

        var slot = arena.GetTarget(targetNo);
        var center = slot.GetCenterPosition();

        var model = arena.GetModel(cmd.GroupNo);
        if (model != null)
        {
            // Start and end are both slot-relative offsets recomputed each frame, so no snapshot
            // is needed.
            var startPos = center + slot.RotateOffset(startOffset);
            var endPos = center + slot.RotateOffset(endOffset);
            model.Position = startPos.Lerp(endPos, t);
        }
    }

    // モデル変形

    /// <summary>ModelNo=200: モデルの回転。param[0]=ang, param[1]=intp_flag。</summary>
    public static void Rotate(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var rot = reader.ReadVec3();
        _ = reader.ReadInt32(); // interpType

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        // The rotation is added to the snapshot in degrees. For example, rot (0,90,0) at t=0.5
        // adds 45° of yaw to the starting rotation.
        var origin = GetOrSetOrigin(cmd, model.RotationDegrees);
        model.RotationDegrees = origin + rot * t;
    }

    /// <summary>ModelNo=201: ポケモン基準の相対回転。param[0]=targetNo, param[1]=ang。</summary>
    public static void RotateRelativePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        // The target number is read only to reach the angle. The rotation is the same additive
        // blend as in Rotate.
        _ = reader.ReadInt32(); // targetNo
        var rot = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        var origin = GetOrSetOrigin(cmd, model.RotationDegrees);
        model.RotationDegrees = origin + rot * t;
    }

    /// <summary>ModelNo=202: モデルのスケール変形。param[0]=sx,sy,sz。</summary>
    public static void Scale(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var scale = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        // Scale blends from the snapshot to the absolute value given; a start of 1 and a value of
        // 2 reach 1.5 at t=0.5.
        var origin = GetOrSetOrigin(cmd, model.Scale);
        model.Scale = origin.Lerp(scale, t);
    }

    // 表示制御

    /// <summary>ModelNo=300: モデルの表示/非表示を反転する。</summary>
    public static void SetVisible(BseqCommand cmd, Battle3DArena arena)
    {
        // This toggles rather than sets, so running it twice restores the original visibility.
        var model = arena.GetModel(cmd.GroupNo);
        if (model != null)
            model.Visible = !model.Visible;
    }

    /// <summary>ModelNo=203: カメラ基準の追従。param[0]=pos。</summary>
    public static void FollowCamera(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        var offset = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        if (model != null)
            model.Position = arena.Camera.Position + offset;
    }

    /// <summary>ModelNo=204: 他モデル基準の追従。param[0]=target_group_no, param[1]=offset。</summary>
    public static void FollowModel(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetGroupNo = reader.ReadInt32();
        var offset = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        var target = arena.GetModel(targetGroupNo);
        // Nothing happens unless both this group's model and the target group's model exist.
        if (model != null && target != null)
            model.Position = target.Position + offset;
    }

    /// <summary>ModelNo=205: ポケモン追従。param[0]=targetNo, param[1]=offset。</summary>
    public static void FollowPoke(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();
        var offset = reader.ReadVec3();

        var model = arena.GetModel(cmd.GroupNo);
        var target = arena.GetTarget(targetNo);
        // The offset passes through RotateOffset, like the other slot-relative moves.
        if (model != null && target != null)
            model.Position = target.GetCenterPosition() + target.RotateOffset(offset);
    }

    // モデル削除

    /// <summary>ModelNo=500: モデルを削除する。</summary>
    public static void Delete(BseqCommand cmd, Battle3DArena arena)
    {
        // Dropping the shake record first means a model later created in this group starts with no
        // old offset to undo.
        _lastShake.Remove(cmd.GroupNo);
        arena.RemoveModel(cmd.GroupNo);
    }

    // no-op

    /// <summary>ModelNo=401: INKタイマー値の設定。no-op。</summary>
    public static void NoOp(BseqCommand cmd, Battle3DArena arena) { }

    /// <summary>ModelNo=208: 減衰する正弦波でモデルを揺らす(SpMoveShake)。param: ampX, ampY(周波数), dirX, dirY。前フレームのシェイク分を相殺してから加算する。</summary>
    public static void SpMoveShake(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var ampX = reader.ReadFloat();
        var ampY = reader.ReadFloat();
        var dirX = reader.ReadFloat();
        var dirY = reader.ReadFloat();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        var phase = 1f - t;
        // The wave decays linearly through phase, so amplitude is ampX at the start and 0 at t=1,
        // while ampY sets the number of cycles. For example, ampX 10 and ampY 2 at t=0.125 give
        // sin(π/2)·10·0.875 = 8.75.
        var angle = Mathf.Sin(t * ampY * 2f * Mathf.Pi) * ampX * phase;
        var shakeVec = new Vector3(dirX * angle, dirY * angle, 0);

        // Removing the previous frame's offset before adding the new one keeps the shake from
        // piling up on the position.
        if (_lastShake.TryGetValue(cmd.GroupNo, out var prev))
            model.Position -= prev;

        model.Position += shakeVec;
        // Stored per group and cleared by ClearState or Delete, so a later shake on the same model
        // starts by removing the final offset of the previous one.
        _lastShake[cmd.GroupNo] = shakeVec;
    }

    /// <summary>放物線軌道でモデルを移動する。
    /// y = amp × 4 × t × (1-t) は t=0 / t=1 で y=0、t=0.5 で y=amp（最高点）。
    /// parameters=(amp, target_x, target_z)。</summary>
    public static void MoveParabola(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var amp = reader.ReadFloat();
        var trgX = reader.ReadFloat();
        var trgZ = reader.ReadFloat();

        var model = arena.GetModel(cmd.GroupNo);
        if (model == null) return;

        var origin = GetOrSetOrigin(cmd, model.Position);
        // Only X and Z blend toward the target. Y stays at the snapshot height plus the arc, so
        // amp 40 at t=0.25 gives 40·4·0.25·0.75 = 30.
        var yOffset = amp * 4f * t * (1f - t);
        var x = Mathf.Lerp(origin.X, trgX, t);
        var z = Mathf.Lerp(origin.Z, trgZ, t);
        model.Position = new Vector3(x, origin.Y + yOffset, z);
    }
}
