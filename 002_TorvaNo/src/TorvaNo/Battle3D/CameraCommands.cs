/*
 * Renders camera commands by writing the arena's camera base position, base target, field of view
 * and shake offset from each command's parameters and a progress value t. The move and rotate
 * handlers read their start pose once per command through GetOrSetCamOrigin. Every later frame of
 * that command then blends from the same fixed origin, not from the pose the previous frame left
 * behind. That cache is static and keyed by CmdKey, so entries persist across calls until
 * ClearState empties them. Reset and SetDepth write their values directly and ignore any progress.
 */
using System.Collections.Generic;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// BseqTool Code Number 4xx (カメラ) のレンダラー実装。
/// </summary>
public static class CameraCommands
{
    // カメラの初期位置・注視点
    private static readonly Vector3 DefaultCameraPos = new(125f, 89f, 342f);
    private static readonly Vector3 DefaultCameraTarget = new(-50f, 15f, 0f);

    // コマンド発火時のカメラ原点（CmdKey → (position, target, fov)）。
    // 相対系コマンドが毎フレーム二重加算されずに正しく t=0→1 の 0→offset になるよう、初回フレームで原点を記録する。
    private static readonly Dictionary<long, (Vector3 pos, Vector3 tgt, float fov)> _camOrigin = new();
    /// <summary>
    /// Packs the group number into the high 32 bits, the start frame shifted left by 16, and the
    /// command number into one key, so one command entry maps to the same cache slot on every
    /// frame. Example: group 2, frame 10, command 1 gives (2&lt;&lt;32)|(10&lt;&lt;16)|1 =
    /// 8590589953.
    /// </summary>
    private static long CmdKey(BseqCommand cmd)
        => ((long)cmd.GroupNo << 32) | ((uint)cmd.StartFrame << 16) | cmd.CommandNo;
    /// <summary>カメラ原点キャッシュをクリア。</summary>
    public static void ClearState() => _camOrigin.Clear();
    /// <summary>カメラ原点をキャッシュしてタプル (pos, target, fov) を返す。</summary>
    private static (Vector3 pos, Vector3 tgt, float fov) GetOrSetCamOrigin(BseqCommand cmd, Battle3DArena arena)
    {
        var key = CmdKey(cmd);
        // On the first call for a key, the arena's current camera values are captured. Later calls
        // return that snapshot, and an entry stays until ClearState runs.
        if (!_camOrigin.TryGetValue(key, out var v))
        {
            v = (arena.CameraBasePosition, arena.CameraBaseTarget, arena.CameraFov);
            _camOrigin[key] = v;
        }
        return v;
    }

    /// <summary>CameraNo=0: カメラに絶対座標を設定。param[0]=camera_pos, param[1]=camera_trg, param[2]=camera_pd, param[3]=flag。</summary>
    public static void MoveAbsolute(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // ParamReader reads in stored order: two vectors, a float, then an int. Reordering these
        // reads would shift every later value.
        var reader = new ParamReader(cmd.Parameters);
        var pos = reader.ReadVec3();
        var target = reader.ReadVec3();
        var fov = reader.ReadFloat();
        var interpMode = reader.ReadInt32();
        // Because the origin comes from the cache, t=0 gives the start pose and t=1 the given
        // absolute pose, whatever earlier frames wrote.
        var (pos0, tgt0, fov0) = GetOrSetCamOrigin(cmd, arena);
        arena.CameraBasePosition = Interpolation.Lerp(pos0, pos, t, (InterpMode)interpMode);
        arena.CameraBaseTarget = Interpolation.Lerp(tgt0, target, t, (InterpMode)interpMode);
        // A field of view of zero or less leaves the current value as it is. When set, it blends
        // with plain Mathf.Lerp rather than through the interpolation mode.
        if (fov > 0f) arena.CameraFov = Mathf.Lerp(fov0, fov, t);
    }

    /// <summary>CameraNo=1: カメラが相対移動する。CameraPos / CameraTrg に相対移動分を加える。</summary>
    public static void MoveRelative(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var deltaPos = reader.ReadVec3();
        var deltaTarget = reader.ReadVec3();
        var fov = reader.ReadFloat();
        var interpMode = reader.ReadInt32();
        var (pos0, tgt0, fov0) = GetOrSetCamOrigin(cmd, arena);
        // The end point is the cached origin plus the delta. With a linear mode, start (0,10,100)
        // and delta (0,0,-50) give (0,10,75) at t=0.5.
        arena.CameraBasePosition = Interpolation.Lerp(pos0, pos0 + deltaPos, t, (InterpMode)interpMode);
        arena.CameraBaseTarget = Interpolation.Lerp(tgt0, tgt0 + deltaTarget, t, (InterpMode)interpMode);
        if (fov > 0f) arena.CameraFov = Mathf.Lerp(fov0, fov, t);
    }

    /// <summary>CameraNo=2: カメラがポケモンの位置を基準に相対移動する。param[0]=target_no, param[1]=pd_flag, param[2]=pos, param[3]=trg, param[4]=fov, param[5]=anm_no, param[6]=intp_flag, param[7]=timing。</summary>
    public static void MoveRelativePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();
        // Unused fields are still read so that later values come from the right offset.
        reader.ReadInt32(); // pdFlag
        var deltaPos = reader.ReadVec3();
        var deltaTarget = reader.ReadVec3();
        var fov = reader.ReadFloat();
        reader.ReadInt32(); // animationNo
        var interpMode = reader.ReadInt32();
        reader.ReadInt32(); // timing

        var slot = arena.GetTarget(targetNo);
        var center = slot.GetCenterPosition();
        // Both offsets pass through the slot's RotateOffset before they are added to its centre
        // position.
        var posOffset = slot.RotateOffset(deltaPos);
        var trgOffset = slot.RotateOffset(deltaTarget);

        var targetPos = center + posOffset;
        var targetTarget = center + trgOffset;
        var (pos0, tgt0, fov0) = GetOrSetCamOrigin(cmd, arena);
        arena.CameraBasePosition = Interpolation.Lerp(pos0, targetPos, t, (InterpMode)interpMode);
        arena.CameraBaseTarget = Interpolation.Lerp(tgt0, targetTarget, t, (InterpMode)interpMode);
        if (fov > 0f) arena.CameraFov = Mathf.Lerp(fov0, fov, t);
    }

    /// <summary>CameraNo=8: カメラを既定の位置・注視点へ戻し、オフセットと振動をリセットする。</summary>
    public static void Reset(BseqCommand cmd, Battle3DArena arena)
    {
        // Writes fixed defaults at once and ignores t. It clears both offset terms but leaves the
        // field of view and the origin cache untouched.
        arena.CameraBasePosition = DefaultCameraPos;
        arena.CameraBaseTarget = DefaultCameraTarget;
        arena.CameraOffset = Vector3.Zero;
        arena.CameraShakeOffset = Vector3.Zero;
    }

    /// <summary>CameraNo=101: カメラを注視点から見て水平方向（Y軸）に回転させる。param[0]=angle, param[1]=intp_flag。</summary>
    public static void Rotate(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var angle = reader.ReadVec3();
        var interpMode = reader.ReadInt32();

        var eased = Interpolation.Evaluate(t, (InterpMode)interpMode);
        // Only angle.Y is used, converted from degrees to radians after easing. For example,
        // angle.Y=90 at an eased value of 0.5 gives π/4.
        var rotY = eased * angle.Y * Mathf.Pi / 180f;

        // カメラ位置を注視点周りに回転
        var (pos0, tgt0, _) = GetOrSetCamOrigin(cmd, arena);
        var toCamera = pos0 - tgt0;
        // Like the move steps, this rotates from the cached origin, so each frame's rotation
        // replaces the last instead of adding to it.
        var distance = Mathf.Sqrt(toCamera.X * toCamera.X + toCamera.Z * toCamera.Z);
        // Atan2(X, Z) measures heading from +Z toward +X, which matches Sin for X and Cos for Z
        // below. For example, toCamera (0, y, 100) has heading 0, and a 90° turn moves it to (100,
        // y, 0); the height y is kept.
        var currentAngle = Mathf.Atan2(toCamera.X, toCamera.Z);
        var newAngle = currentAngle + rotY;
        // The rotated horizontal offset is added to the arena's current base target.
        arena.CameraBasePosition = arena.CameraBaseTarget + new Vector3(
            Mathf.Sin(newAngle) * distance,
            toCamera.Y,
            Mathf.Cos(newAngle) * distance);
    }

    /// <summary>CameraNo=102: カメラを振動させる。param[0]=angle_w, param[1]=angle_h, param[2]=freq, param[3]=axis。</summary>
    public static void Shake(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var angleW = reader.ReadFloat();
        var angleH = reader.ReadFloat();
        var freq = reader.ReadFloat();
        var axis = reader.ReadInt32();

        // Amplitude slides from angleW at t=0 to angleH at t=1, and the sine completes freq full
        // cycles over the command. With freq 2, the signal crosses zero at t=0, 0.25, 0.5, 0.75
        // and 1.
        var amplitude = Mathf.Lerp(angleW, angleH, t);
        var signal = Mathf.Sin(Mathf.DegToRad(freq * 360f * t)) * amplitude;
        // Axis 0 selects X and axis 1 selects Y; any other value, negatives included, shakes along
        // Z. The offset is replaced each frame, not accumulated.
        arena.CameraShakeOffset = axis switch
        {
            0 => new Vector3(signal, 0, 0),
            1 => new Vector3(0, signal, 0),
            _ => new Vector3(0, 0, signal),
        };
    }

    /// <summary>CameraNo=103: カメラ視野角（FOV=奥行き感）を設定する。param[0]=dep（上書き）。</summary>
    public static void SetDepth(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        var dep = reader.ReadFloat();
        // Values outside 10 to 120 are clamped, so 0 becomes 10 and 150 becomes 120.
        arena.CameraFov = Mathf.Clamp(dep, 10f, 120f);
    }

    /// <summary>CameraNo=104: 対象ポケモンに寄るようにカメラを移動する。param[0]=anm_no（未使用）, param[1]=target_no。</summary>
    public static void AnimationPoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var animationNo = reader.ReadInt32();
        var targetNo = reader.ReadInt32();

        var slot = arena.GetTarget(targetNo);
        var center = slot.GetCenterPosition();

        // The camera looks at the slot centre from a fixed world offset of 60 up and 120 along +Z,
        // which is not passed through RotateOffset.
        var targetPos = center + new Vector3(0, 60, 120);
        var targetTarget = center;

        // Blends from the camera's current value rather than a cached origin, with weight t/2, so
        // each call covers part of the remaining distance.
        arena.CameraBasePosition = arena.CameraBasePosition.Lerp(targetPos, t * 0.5f);
        arena.CameraBaseTarget = arena.CameraBaseTarget.Lerp(targetTarget, t * 0.5f);
    }

    /// <summary>CameraNo=105: CAMERA チャンネル実行中フラグを立てる。
    /// レンダラー側はステートレス（Vector3位置ベース）のため no-op。</summary>
    public static void AnimeSetFollow(BseqCommand cmd, Battle3DArena arena, float t) { }
    /// <summary>CameraNo=108: CAMERA チャンネル実行中フラグを下ろす。
    /// レンダラー側はステートレスのため no-op。</summary>
    public static void AnimationEnd(BseqCommand cmd, Battle3DArena arena) { }
}
