using System.Collections.Generic;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// Handlers for Pokémon-related BSEQ commands.
/// </summary>
public static class DaldedorCommands
{
    // Per-command origin: captured on first tick, used for interpolation.
    private static readonly Dictionary<long, Vector3> _cmdOriginVec = new();
    /// <summary>
    /// These float and color maps share keys with the vector map, and each is keyed per command
    /// instance.
    /// </summary>
    private static readonly Dictionary<long, float> _cmdOriginFloat = new();
    private static readonly Dictionary<long, Color> _cmdOriginColor = new();

    private static long CmdKey(BseqCommand cmd) =>
        ((long)cmd.GroupNo << 32) | ((uint)(cmd.StartFrame << 16)) | (uint)cmd.CommandNo;

    private static Vector3 GetOrSetOrigin(BseqCommand cmd, Vector3 currentVal)
    {
        long key = CmdKey(cmd);
        if (!_cmdOriginVec.TryGetValue(key, out Vector3 origin))
        {
            origin = currentVal;
            _cmdOriginVec[key] = origin;
        }
        return origin;
    }

    private static float GetOrSetOriginF(BseqCommand cmd, float currentVal)
    {
        long key = CmdKey(cmd);
        if (!_cmdOriginFloat.TryGetValue(key, out float origin))
        {
            origin = currentVal;
            _cmdOriginFloat[key] = origin;
        }
        return origin;
    }

    private static Color GetOrSetOriginColor(BseqCommand cmd, Color currentVal)
    {
        long key = CmdKey(cmd);
        if (!_cmdOriginColor.TryGetValue(key, out Color origin))
        {
            origin = currentVal;
            _cmdOriginColor[key] = origin;
        }
        return origin;
    }

    /// <summary>Reset all per-command origin state at battle start.</summary>
    public static void ClearState()
    {
        _cmdOriginVec.Clear();
        _cmdOriginFloat.Clear();
        _cmdOriginColor.Clear();
    }

    // ---- Movement ----

    /// <summary>
    /// ChangeAbsolute: Move daldedor to absolute position.
    /// Params: target(int), [x,y,z](Vec3), speedSystem(int).
    /// DS coordinates are relative to screen center; we convert to offset from home position.
    /// </summary>
    public static void MoveAbsolute(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        Vector3 pos = r.ReadVec3();
        r.ReadInt32(); // speedSystem — ignored for now

        var slot = arena.GetTarget(target);
        // Convert DS absolute to offset from home: offset = absolute - home
        Vector3 offset = pos - slot.HomePosition;

        // Store origin only at start of interpolation
        Vector3 origin = GetOrSetOrigin(cmd, slot.MoveOffset);
        // MoveOffset is relative to HomePosition. With a home of (10,0,0) and pos (4,0,0), the
        // offset is (-6,0,0).
        slot.MoveOffset = origin.Lerp(offset, t);
    }

    /// <summary>
    /// ChangeRelative: Move daldedor by relative offset from current position.
    /// Params: target(int), [x,y,z](Vec3).
    /// </summary>
    public static void MoveRelative(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        Vector3 offset = r.ReadVec3();

        var slot = arena.GetTarget(target);
        Vector3 origin = GetOrSetOrigin(cmd, slot.MoveOffset);
        slot.MoveOffset = origin + offset * t;
    }

    /// <summary>
    /// ChangeRelativePoke: Move daldedor relative to another daldedor's position.
    /// Params: target(int), targetPoke(int), unk(int), [x,y,z](Vec3), speedSystem(int).
    /// </summary>
    public static void MoveRelativePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        int targetPoke = r.ReadInt32();
        r.ReadInt32(); // unk
        Vector3 offset = r.ReadVec3();
        r.ReadInt32(); // speedSystem

        var slot = arena.GetTarget(target);
        var relativeTo = arena.GetTarget(targetPoke);

        Vector3 rotatedOffset = relativeTo.RotateOffset(offset);
        // The target point is the other creature's current position plus the offset rotated into
        // its facing. The result is then expressed relative to this slot's home.
        Vector3 targetPos = relativeTo.HomePosition + relativeTo.MoveOffset + rotatedOffset;
        Vector3 relativeToOffset = targetPos - slot.HomePosition;

        // Lerp(origin, target, t) like MoveAbsolute.
        Vector3 origin = GetOrSetOrigin(cmd, slot.MoveOffset);
        slot.MoveOffset = origin.Lerp(relativeToOffset, t);
    }

    /// <summary>
    /// ChangeReset: Reset daldedor back to home position.
    /// Params: target(int).
    /// </summary>
    public static void MoveReset(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();

        // The slot named by the target parameter is reset.
        var slot = arena.GetTarget(target);
        slot.MoveOffset = Vector3.Zero;
    }

    /// <summary>
    /// ChangeRotate: Rotate daldedor.
    /// Params: target(int), [degX, degY, degZ](Vec3), speedSystem(int).
    /// </summary>
    public static void Rotate(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        Vector3 degrees = r.ReadVec3();
        r.ReadInt32(); // speedSystem

        var slot = arena.GetTarget(target);
        Vector3 origin = GetOrSetOrigin(cmd, slot.RotationOffset);
        slot.RotationOffset = origin + degrees * t;
    }

    /// <summary>
    /// ChangeScale: Scale daldedor.
    /// Params: target(int), [scaleX, scaleY, scaleZ](Vec3).
    /// </summary>
    public static void Scale(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        Vector3 scaleMult = r.ReadVec3();

        var slot = arena.GetTarget(target);
        Vector3 origin = GetOrSetOrigin(cmd, slot.ScaleMultiplier);
        slot.ScaleMultiplier = origin.Lerp(scaleMult, t);
    }

    // ---- Visibility ----

    /// <summary>
    /// VisibleSet: Show/hide daldedor.
    /// Params: target(int), visible(int).
    /// </summary>
    public static void SetVisible(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        int visible = r.ReadInt32();

        var slot = arena.GetTarget(target);
        slot.Visible = visible != 0;
    }

    /// <summary>
    /// VisibleNoTargetSet: Show/hide daldedor that aren't targets of current move.
    /// Params: visible(int).
    /// </summary>
    public static void SetNoTargetVisible(BseqCommand cmd, Battle3DArena arena)
    {
        // No-op
    }

    // ---- Animation ----

    /// <summary>
    /// DaldedorMotion: Play a daldedor animation by ID.
    /// Params: target, motionId, ...
    /// </summary>
    public static void Motion(BseqCommand cmd, Battle3DArena arena)
    {
        // No-op for rendering
    }

    /// <summary>
    /// DaldedorAttackMotion: Play attack motion for target.
    /// </summary>
    public static void AttackMotion(BseqCommand cmd, Battle3DArena arena)
    {
        // No-op for rendering
    }

    /// <summary>
    /// AnimeSpeedSet: Adjust animation speed.
    /// </summary>
    public static void SetAnimeSpeed(BseqCommand cmd, Battle3DArena arena)
    {
        // No-op for rendering
    }

    /// <summary>
    /// ShadeVisibleSet: Show/hide shadow.
    /// Params: target(int), visible(int).
    /// </summary>
    public static void SetShadowVisible(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        int visible = r.ReadInt32();

        var slot = arena.GetTarget(target);
        if (slot.Shadow != null)
        {
            slot.Shadow.Visible = visible != 0;
        }
    }

    /// <summary>
    /// Handle ColorComb(goes by ShaderColor in BSEQ): color tint effect.
    /// Params: target, r, g, b, a, blendFactor, unk.
    /// </summary>
    public static void ShaderColor(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        float cr = r.ReadFloat();
        float cg = r.ReadFloat();
        float cb = r.ReadFloat();
        float ca = r.ReadFloat();
        float blend = r.ReadFloat();
        r.ReadInt32(); // unk

        var slot = arena.GetTarget(target);

        Color targetColor = new(cr, cg, cb, ca);
        Color origin = GetOrSetOriginColor(cmd, slot.ShaderTint);
        // The tint and blend capture their origins separately, and both interpolate on the same t.
        float originBlend = GetOrSetOriginF(cmd, slot.ShaderTintBlend);
        slot.ShaderTint = origin.Lerp(targetColor, t);
        slot.ShaderTintBlend = Mathf.Lerp(originBlend, blend, t);
    }

    /// <summary>
    /// Shake: Shake daldedor.
    /// Params: target, amplitude, frequency, direction(Vec3).
    /// </summary>
    public static void Shake(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        float amplitude = r.ReadFloat();
        float frequency = r.ReadFloat();
        Vector3 dir = r.ReadVec3();

        var slot = arena.GetTarget(target);

        // Sinusoidal shake
        float offset = Mathf.Sin(t * frequency * Mathf.Tau) * amplitude * (1f - t);
        slot.ShakeOffset = dir.Normalized() * offset;
    }

    /// <summary>
    /// ShakeReset: Reset shake for target.
    /// </summary>
    public static void ShakeReset(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        var slot = arena.GetTarget(target);
        slot.ShakeOffset = Vector3.Zero;
    }
}
