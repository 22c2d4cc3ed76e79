using System.Collections.Generic;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// Handlers for particle-related BSEQ commands.
/// </summary>
public static class ParticleCommands
{
    // Shake state for particles: groupId → offset last applied.
    private static readonly Dictionary<int, Vector3> _lastShake = new();

    // Per-command origin positions: command key → captured origin.
    // Key is (groupNo << 32 | frame << 16 | cmdNo) to ensure uniqueness.
    private static readonly Dictionary<long, Vector3> _cmdOrigin = new();

    /// <summary>
    /// The key packs GroupNo into the high 32 bits, StartFrame shifted by 16 and CommandNo into the
    /// low 32 bits by OR. A StartFrame of 65536 or more shifts out of the uint, and a CommandNo of
    /// 65536 or more overlaps the frame bits, so distinct commands can then share one origin.
    /// Example: group 2, frame 3, command 5 gives 0x0000000200030005.
    /// </summary>
    private static long CmdKey(BseqCommand cmd) =>
        ((long)cmd.GroupNo << 32) | ((uint)(cmd.StartFrame << 16)) | (uint)cmd.CommandNo;

    /// <summary>
    /// Get or capture the origin position for this command instance.
    /// On first call per command frame, stores the current node position as origin.
    /// </summary>
    private static Vector3 GetOrSetOrigin(BseqCommand cmd, Vector3 currentPos)
    {
        // The origin is captured once per command instance and reused on every later tick, so t
        // interpolates from the same start. Re-reading the live position each tick would compound
        // the lerp.
        long key = CmdKey(cmd);
        if (!_cmdOrigin.TryGetValue(key, out Vector3 origin))
        {
            origin = currentPos;
            _cmdOrigin[key] = origin;
        }
        return origin;
    }

    /// <summary>Reset all particle state at battle start.</summary>
    public static void ClearState()
    {
        _lastShake.Clear();
        // Entries are only added during a battle and never removed per command, so this is the
        // only point where the origin map shrinks.
        _cmdOrigin.Clear();
    }

    // ---- Create / Stop / Delete ----

    /// <summary>
    /// Create a particle effect.
    /// Params: [effectId(int), unk(int), unk(int)]
    /// effectId is the PAR file ID (index in the arctable).
    /// </summary>
    public static void Create(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int effectId = r.ReadInt32();
        r.ReadInt32(); // unk1
        r.ReadInt32(); // unk2

        // Clean up shake tracking when creating a new effect on this group
        _lastShake.Remove(cmd.GroupNo);

        // These are set before CreateParticleEffect so the factory reads the current move when it
        // builds the effect.
        EffectFactory.SetMoveType(arena.CurrentMoveType);
        EffectFactory.SetMoveIndex(arena.CurrentMoveIndex);

        // Set attack direction for recoil effects.
        // In DS coords, recoil/dust should be on the defender's side (the push-back side).
        var atkCenter = arena.Attacker.GetCenterPosition();
        var defCenter = arena.Defender.GetCenterPosition();
        var toDef = defCenter - atkCenter;
        // A squared length of 0.001 or less means attacker and defender share a center.
        // Normalizing that near-zero vector gives no usable direction, so the previous
        // AttackDirection is kept.
        if (toDef.LengthSquared() > 0.001f)
        {
            EffectFactory.AttackDirection = toDef.Normalized(); // attack → defender
        }

        Node3D effectNode = EffectFactory.CreateParticleEffect(effectId);
        // The effect is registered under GroupNo. Every later particle command finds the node by
        // that group.
        arena.AddParticle(cmd.GroupNo, effectNode);
    }

    /// <summary>Stop particles.</summary>
    public static void Stop(BseqCommand cmd, Battle3DArena arena)
    {
        _lastShake.Remove(cmd.GroupNo);
        arena.RemoveParticle(cmd.GroupNo);
    }

    /// <summary>Delete particles.</summary>
    public static void Delete(BseqCommand cmd, Battle3DArena arena)
    {
        _lastShake.Remove(cmd.GroupNo);
        arena.RemoveParticle(cmd.GroupNo);
    }

    // ---- Movement (name-matched BSEQ commands) ----

    /// <summary>SPMoveAbsolute: move particle to absolute position.</summary>
    public static void MoveAbsolute(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // [x, y, z, speedSystem] — XYZ format particle system
        ParamReader r = new(cmd.Parameters);
        Vector3 pos = r.ReadVec3();
        r.ReadInt32(); // speedSystem

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        Vector3 origin = GetOrSetOrigin(cmd, node.Position);
        // With t = 0.5, an origin of (0,0,0) and a target of (10,0,0) give (5,0,0). Reaching the
        // target needs t = 1.
        node.Position = origin.Lerp(pos, t);
    }

    /// <summary>SPMoveRelative: move particle by relative offset.</summary>
    public static void MoveRelative(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // [x, y, z] — relative move from current position
        ParamReader r = new(cmd.Parameters);
        Vector3 offset = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        Vector3 origin = GetOrSetOrigin(cmd, node.Position);
        // The offset is scaled from the captured origin rather than added each tick, so the total
        // move equals the offset at t = 1.
        node.Position = origin + offset * t;
    }

    /// <summary>
    /// SPMoveFixedNew: move particle to a position relative to the attacker or defender.
    /// Params: target(int), unk(int), [x,y,z](Vec3), speedSystem(int).
    /// position = daldedor.center + RotateOffset(offset)
    /// </summary>
    public static void MoveFixedNew(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        r.ReadInt32(); // unk
        Vector3 offset = r.ReadVec3();
        r.ReadInt32(); // speedSystem

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        var slot = arena.GetTarget(target);
        Vector3 center = slot.GetCenterPosition();
        Vector3 rotatedOffset = slot.RotateOffset(offset);

        Vector3 targetPos = center + rotatedOffset;

        // A zero-duration command snaps to the target and never captures an origin.
        if (cmd.Duration == 0)
        {
            node.Position = targetPos;
        }
        else
        {
            Vector3 origin = GetOrSetOrigin(cmd, node.Position);
            node.Position = origin.Lerp(targetPos, t);
        }
    }

    /// <summary>
    /// SPMoveFixedRotateNew: move + rotate particle relative to target daldedor.
    /// Params: target(int), unk(int), [x,y,z](Vec3), rotAngle(float), speedSystem(int).
    /// </summary>
    public static void MoveFixedRotateNew(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        r.ReadInt32(); // unk
        Vector3 offset = r.ReadVec3();
        float rotAngle = r.ReadFloat();
        r.ReadInt32(); // speedSystem

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        var slot = arena.GetTarget(target);
        Vector3 center = slot.GetCenterPosition();

        Vector3 rotatedOffset = slot.RotateOffset(offset);
        Vector3 targetPos = center + rotatedOffset;

        if (cmd.Duration == 0)
        {
            node.Position = targetPos;
        }
        else
        {
            Vector3 origin = GetOrSetOrigin(cmd, node.Position);
            node.Position = origin.Lerp(targetPos, t);
        }

        // Apply rotation
        if (Mathf.Abs(rotAngle) > 0.01f)
        {
            // The Y rotation is set outright from rotAngle × t, so any X or Z rotation on the node
            // is cleared. An angle within 0.01 degrees of zero leaves rotation untouched.
            node.RotationDegrees = new Vector3(0, rotAngle * t, 0);
        }
    }

    /// <summary>
    /// SPMoveSpecialPos: move particle to a special screen position relative to attacker/defender.
    /// Params: type(int), [x,y,z](Vec3).
    /// type 0: base position = attacker center, 1: defender center, else: screen center (0,40,0).
    /// </summary>
    public static void MoveSpecialPos(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int type = r.ReadInt32();
        Vector3 offset = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        Vector3 basePos = type switch
        {
            0 => arena.Attacker.GetCenterPosition(),
            1 => arena.Defender.GetCenterPosition(),
            _ => new Vector3(0, 40, 0) // screen center fallback
        };

        Vector3 targetPos = basePos + offset;
        Vector3 origin = GetOrSetOrigin(cmd, node.Position);
        node.Position = origin.Lerp(targetPos, t);
    }

    /// <summary>
    /// SPMoveFixedRotatePoke: move particle relative to daldedor — simplified rotate variant.
    /// Params: target(int), unk(int), [x,y,z](Vec3).
    /// Similar to MoveFixedNew but without speedSystem.
    /// </summary>
    public static void MoveFixedRotatePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        r.ReadInt32(); // unk
        Vector3 offset = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        var slot = arena.GetTarget(target);
        Vector3 center = slot.GetCenterPosition();
        Vector3 rotatedOffset = slot.RotateOffset(offset);

        Vector3 targetPos = center + rotatedOffset;

        if (cmd.Duration == 0)
        {
            node.Position = targetPos;
        }
        else
        {
            Vector3 origin = GetOrSetOrigin(cmd, node.Position);
            node.Position = origin.Lerp(targetPos, t);
        }
    }

    /// <summary>
    /// SPMoveRelativeModel: position particle relative to a model's position.
    /// Params: modelId(int), [x,y,z](Vec3).
    /// </summary>
    public static void MoveRelativeModel(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int modelId = r.ReadInt32();
        Vector3 offset = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        var model = arena.GetModel(modelId);
        if (node == null || model == null) return;

        // No origin is captured here, so this follows the model's current position plus the offset
        // scaled by t.
        node.Position = model.Position + offset * t;
    }

    /// <summary>SPScale: scale particle (matches SPScale command name).</summary>
    public static void Scale(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // [x, y, z] absolute scale
        ParamReader r = new(cmd.Parameters);
        Vector3 scale = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        if (cmd.Duration == 0)
        {
            node.Scale = scale;
        }
        else
        {
            // For scale, the origin map stores the node's starting scale instead of a position. It
            // shares keys with position origins, so two kinds of command with the same key would
            // read each other's origin.
            Vector3 origin = GetOrSetOrigin(cmd, node.Scale);
            node.Scale = origin.Lerp(scale, t);
        }
    }

    /// <summary>SPRotate: rotate particle.</summary>
    public static void Rotate(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // [x, y, z, speedSystem] rotation degrees
        ParamReader r = new(cmd.Parameters);
        Vector3 degrees = r.ReadVec3();
        r.ReadInt32(); // speedSystem

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        Vector3 origin = GetOrSetOrigin(cmd, node.RotationDegrees);
        node.RotationDegrees = origin + degrees * t;
    }

    /// <summary>
    /// SPRotateRelativePoke: Rotate particle to face target.
    /// Params: target, unk, unk, speedSystem.
    /// </summary>
    public static void RotateRelativePoke(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        r.ReadInt32(); // unk
        r.ReadInt32(); // unk
        r.ReadInt32(); // speedSystem

        var particle = arena.GetParticle(cmd.GroupNo);
        if (particle == null) return;

        var targetSlot = arena.GetTarget(target);
        Vector3 targetPos = targetSlot.GetCenterPosition();
        Vector3 dir = targetPos - particle.Position;
        if (dir.LengthSquared() > 0.001f)
        {
            // Atan2(X, Z) gives the yaw about Y from the +Z axis toward the target. X and Z
            // rotation are preserved.
            float angle = Mathf.Atan2(dir.X, dir.Z);
            particle.RotationDegrees = new Vector3(
                particle.RotationDegrees.X,
                Mathf.RadToDeg(angle),
                particle.RotationDegrees.Z
            );
        }
    }

    /// <summary>SPFollowCamera: particle follows camera.</summary>
    public static void FollowCamera(BseqCommand cmd, Battle3DArena arena)
    {
        // [x, y, z] offset from camera
        ParamReader r = new(cmd.Parameters);
        Vector3 offset = r.ReadVec3();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node != null)
        {
            node.Position = arena.Camera.Position + offset;
        }
    }

    /// <summary>SPFollowModel: particle follows a model's position.</summary>
    public static void FollowModel(BseqCommand cmd, Battle3DArena arena)
    {
        // [modelIndex, x, y, z] offset from model
        ParamReader r = new(cmd.Parameters);
        int modelId = r.ReadInt32();
        Vector3 offset = r.ReadVec3();

        var particle = arena.GetParticle(cmd.GroupNo);
        var model = arena.GetModel(modelId);
        if (particle != null && model != null)
        {
            particle.Position = model.Position + offset;
        }
    }

    /// <summary>
    /// SPFollowPoke: particle follows attacker/defender position.
    /// Params: target(int), unk(int), offset Vec3(x,y,z).
    /// </summary>
    public static void FollowPoke(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int target = r.ReadInt32();
        r.ReadInt32(); // unk
        Vector3 offset = r.ReadVec3();

        var particle = arena.GetParticle(cmd.GroupNo);
        var slot = arena.GetTarget(target);
        if (particle != null && slot != null)
        {
            particle.Position = slot.GetCenterPosition() + slot.RotateOffset(offset);
        }
    }

    /// <summary>
    /// SPLockDisp: lock or unlock particle display.
    /// Params: lock(int); particles emit when it is 0.
    /// </summary>
    public static void LockDisp(BseqCommand cmd, Battle3DArena arena)
    {
        // [lock(0 or 1)]
        ParamReader r = new(cmd.Parameters);
        int lockVal = r.ReadInt32();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        bool emitting = lockVal == 0;
        
        // A node that is itself GpuParticles3D is toggled directly. Otherwise only its direct
        // children are toggled, not deeper descendants.
        if (node is GpuParticles3D gp)
        {
            gp.Emitting = emitting;
            return;
        }
        
        // Fallback
        foreach (Node child in node.GetChildren())
        {
            if (child is GpuParticles3D childGp)
            {
                childGp.Emitting = emitting;
            }
        }
    }



    /// <summary>SPSetAutoRotate: auto-rotation mode (no-op in headless).</summary>
    public static void SetAutoRotate(BseqCommand cmd, Battle3DArena arena)
    {
        // No-op: auto-rotation is a rendering concern
    }

    /// <summary>SPMoveReset: reset particle shake offset.</summary>
    public static void SpMoveReset(BseqCommand cmd, Battle3DArena arena)
    {
        if (_lastShake.Remove(cmd.GroupNo, out var offset))
        {
            var node = arena.GetParticle(cmd.GroupNo);
            // The last shake offset is subtracted, so any move applied since the shake is kept.
            if (node != null) node.Position -= offset;
        }
    }

    /// <summary>SPMoveShake: shake particle effect.</summary>
    public static void SpMoveShake(BseqCommand cmd, Battle3DArena arena, float t)
    {
        ParamReader r = new(cmd.Parameters);
        float amplitudeStart = r.ReadFloat();
        float amplitudeEnd = r.ReadFloat();
        float freqStart = r.ReadFloat();
        float freqEnd = r.ReadFloat();
        int dir = r.ReadInt32();

        var node = arena.GetParticle(cmd.GroupNo);
        if (node == null) return;

        float amp = Mathf.Lerp(amplitudeStart, amplitudeEnd, t);
        // The frequency is turned into degrees per unit of t, then converted back to radians
        // below. The net phase is t × freq × 2π.
        float freq = Mathf.Lerp(freqStart, freqEnd, t) * 360f;
        float offset = Mathf.Sin(t * freq * Mathf.DegToRad(1f)) * amp;

        Vector3 newOffset = dir switch
        {
            0 => new Vector3(offset, 0, 0),
            1 => new Vector3(0, offset, 0),
            _ => new Vector3(0, 0, offset),
        };

        // The previous offset is undone before the new one is applied, so shakes never accumulate
        // into drift.
        if (_lastShake.TryGetValue(cmd.GroupNo, out Vector3 last))
            node.Position -= last;
        node.Position += newOffset;
        _lastShake[cmd.GroupNo] = newOffset;
    }
}
