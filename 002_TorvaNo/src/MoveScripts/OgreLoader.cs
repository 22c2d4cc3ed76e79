/*
 * Plays battle effect commands on a 3D arena. Each public method reads its own parameter layout
 * from cmd.Data with a sequential ParamReader, then changes the arena, a squad member, or a
 * spawned node held in one of the arena's two node groups. Methods that take t are driven
 * repeatedly with a progress value, while the rest run once. Most tweens keep a per-command
 * baseline, captured on the first call and kept until ClearAll, so every frame interpolates from
 * the same start instead of compounding. Shake-style tweens store the last displacement per target
 * so it can be undone before the next one is applied.
 */
using System.Collections.Generic;
using Godot;

namespace MoveScripts;

/// <summary>
/// Handles arena-wide and per-squad visual tweaks: a vertical jitter pulse on a squad member, the
/// background override color, and the alpha of the fade overlay.
/// </summary>
public static class SpriteEffects
{
    public static void ResetScaleA(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void ResetColorA(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void PulseScale(EffectContext cmd, Battle3DArena e, float t)
    {
        // Fields are read in order: an actor index, then a peak height.
        var r = new ParamReader(cmd.Data);
        int actor_id = r.ReadInt();
        float height = r.ReadFloat();
        var a = e.GetSquadByIndex(actor_id);
        // Sin(t·π) is 0 at t=0 and t=1 and peaks at t=0.5, so with height 8 the jitter z is 0,
        // then 8 at the midpoint, then back to 0. Because the value is sent as jitter rather than
        // written to the position, the actor's own placement is left alone.
        float arc = Godot.Mathf.Sin(t * Godot.Mathf.Pi) * height;
        a.SetJitter(new Godot.Vector3(0, 0, arc));
    }

    public static void SetColorVisibility(EffectContext cmd, Battle3DArena e)
    {
        // All four color floats are read even when the override is being switched off, so the
        // reader advances the same way in both cases.
        var r = new ParamReader(cmd.Data);
        int actor_id = r.ReadInt();
        float r1 = r.ReadFloat();
        float g = r.ReadFloat();
        float b = r.ReadFloat();
        float a = r.ReadFloat();

        // A nonzero first field turns the background override on and sets its color. Zero turns it
        // off and leaves the stored color as it was.
        e.UseBackgroundOverride = actor_id != 0;
        if (actor_id != 0)
            e.BackgroundOverrideColor = new Godot.Color(r1, g, b, a);
    }

    public static void LerpColor(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        float r1 = r.ReadFloat();
        float g = r.ReadFloat();
        float b = r.ReadFloat();
        float a = r.ReadFloat();
        var c = new Godot.Color(r1, g, b, a);
        // Blends from the color as it stands now, not from a stored start, so what a run produces
        // depends on how many calls happen and at which t values.
        e.BackgroundOverrideColor = e.BackgroundOverrideColor.Lerp(c, t);
    }

    public static void FadeOut(EffectContext cmd, Battle3DArena e, float t)
    {
        // Only the alpha changes and the fade rect's RGB is kept. FadeOut sets alpha to 1−t, so
        // t=0.25 gives 0.75, while SetAlpha below uses t as the alpha directly.
        var c = e.FadeRect.Color;
        e.FadeRect.Color = new Godot.Color(c.R, c.G, c.B, 1.0f - t);
    }

    public static void SetAlpha(EffectContext cmd, Battle3DArena e, float t)
    {
        var c = e.FadeRect.Color;
        e.FadeRect.Color = new Godot.Color(c.R, c.G, c.B, t);
    }
}

/// <summary>
/// Creates and moves marker nodes in the arena's group B, keyed by cmd.TargetId. Positions,
/// rotations and scales are tweened from baselines stored in _baselines, and Wobble keeps its last
/// offset in _shakeOffsets so it can be undone.
/// </summary>
public static class NodeTransformTweens
{
    /// <summary>
    /// Holds, per target id, the displacement Wobble last added, so the next frame can subtract it
    /// before adding a new one.
    /// </summary>
    private static readonly Dictionary<int, Godot.Vector3> _shakeOffsets = new();
    /// <summary>
    /// Holds the start value for each command under GetKey. Position, rotation and scale tweens all
    /// share this one dictionary, and they stay apart only because each command has its own key.
    /// </summary>
    private static readonly Dictionary<long, Godot.Vector3> _baselines = new();

    /// <summary>
    /// Packs TargetId into the high 32 bits and SubFile and SubIndex into the low word. For
    /// example, TargetId 3, SubFile 2 and SubIndex 5 give (3&lt;&lt;32) | (2&lt;&lt;16 | 5).
    /// </summary>
    private static long GetKey(EffectContext cmd) => ((long)cmd.TargetId << 32) | ((uint)(cmd.SubFile << 16) | cmd.SubIndex);

    /// <summary>
    /// The first call for a key stores pos and returns it, and later calls return that stored value
    /// whatever pos is. A second run of the same command before ClearAll therefore starts from the
    /// value captured the first time.
    /// </summary>
    private static Godot.Vector3 GetBaseline(EffectContext cmd, Godot.Vector3 pos)
    {
        var key = GetKey(cmd);
        if (!_baselines.TryGetValue(key, out var baseline))
        {
            baseline = pos;
            _baselines[key] = baseline;
        }
        return baseline;
    }

    /// <summary>
    /// Drops every baseline and shake offset, so the next tween on any key captures a fresh start
    /// value.
    /// </summary>
    public static void ClearAll()
    {
        _shakeOffsets.Clear();
        _baselines.Clear();
    }

    public static void SpawnMesh(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        // Only the first int, the marker index, is used. The five reads after it step over fields
        // in this command's layout.
        int idx = r.ReadInt();
        r.ReadInt();
        r.ReadInt();
        r.ReadInt();
        r.ReadInt();
        r.ReadInt();

        // The tint name is set from the arena title before the marker is built, so the factory
        // creates it with that tint.
        ParticleEffectFactory.SetTintName(e.Title);
        var mi = ParticleEffectFactory.CreateSphereMarker(idx);
        e.AddToGroupB((int)cmd.TargetId, mi);
    }

    public static void SnapToNode(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();

        ParticleEffectFactory.SetTintName(e.Title);
        // Builds marker 0 and puts it at the given actor's anchor before adding it to group B
        // under the target id.
        var mi = ParticleEffectFactory.CreateSphereMarker(0);

        var actor = e.GetSquadByIndex(actorId);
        mi.Position = actor.GetAnchor();

        e.AddToGroupB((int)cmd.TargetId, mi);
    }

    public static void LerpPosition(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        // The trailing int is read only to keep the layout aligned.
        var pos = r.ReadVector3();
        r.ReadInt();

        // Works on the most recently added node for this target, and does nothing if the group has
        // none.
        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.Position);
        // Moves from the position captured on the first call toward pos. For example, a baseline
        // of (0,0,0), pos (10,0,0) and t=0.3 give (3,0,0).
        obj.Position = baseline.Lerp(pos, t);
    }

    public static void OffsetPosition(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.Position);
        // Adds a growing share of pos to the baseline: at t=1 the node sits at baseline + pos.
        obj.Position = baseline + (pos * t);
    }

    public static void LerpToNodeOffset(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int parentId = r.ReadInt();
        r.ReadInt();
        var pos = r.ReadVector3();
        r.ReadInt();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        // The target is the parent actor's anchor plus the offset turned into that actor's frame
        // by TransformOffset. It is worked out again on every call, so it follows the actor if the
        // actor moves.
        var parent = e.GetSquadByIndex(parentId);
        var parentPos = parent.GetAnchor();
        var posOffset = parent.TransformOffset(pos);
        var newPos = parentPos + posOffset;

        // A zero-duration command snaps straight to the target and never records a baseline.
        if (cmd.Duration == 0)
        {
            obj.Position = newPos;
            return;
        }

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(newPos, t);
    }

    public static void LerpPositionAndSpin(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos1 = r.ReadVector3();
        var pos2 = r.ReadVector3();
        int spin = r.ReadInt();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        // No baseline is used here: the position runs straight from pos1 to pos2 as t goes from 0
        // to 1.
        obj.Position = pos1.Lerp(pos2, t);

        // With any nonzero spin, the whole rotation is replaced by a yaw of t·360 degrees, so X
        // and Z rotation are reset to 0 and one full turn is made over the tween.
        if (spin != 0)
        {
            obj.RotationDegrees = new Godot.Vector3(0, t * 360.0f, 0);
        }
    }

    public static void LerpToAnchor(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int refType = r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        Godot.Vector3 target;
        // refType 0 aims at the left squad's anchor and 1 at the right squad's. Any other value
        // uses the fixed point (0,40,0). pos is then added as an offset before blending from the
        // baseline.
        switch (refType)
        {
            case 0:
                target = e.LeftSquad.GetAnchor();
                break;
            case 1:
                target = e.RightSquad.GetAnchor();
                break;
            default:
                target = new Godot.Vector3(0, 40, 0);
                break;
        }

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(target + pos, t);
    }

    public static void LerpBetweenOffsets(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        r.ReadInt();
        var pos1 = r.ReadVector3();
        var pos2 = r.ReadVector3();

        // The actor is looked up before the node-null check, so the lookup runs even when the
        // group is empty.
        var a = e.GetSquadByIndex(actorId);
        var aPos = a.GetAnchor();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj != null)
        {
            // Both endpoints are turned into the actor's frame and re-read every frame, so the
            // path moves with the actor and no baseline is kept.
            var p1 = aPos + a.TransformOffset(pos1);
            var p2 = aPos + a.TransformOffset(pos2);
            obj.Position = p1.Lerp(p2, t);
        }
    }

    public static void RotateDegrees(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos = r.ReadVector3();
        r.ReadInt();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        // Rotation baselines share _baselines with positions but sit under this command's own key.
        // The rotation at time t is baseline + pos·t degrees.
        var baseline = GetBaseline(cmd, obj.RotationDegrees);
        obj.RotationDegrees = baseline + pos * t;
    }

    public static void SpinDegrees(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        // The same rotation as RotateDegrees, but the layout puts the skipped int before the
        // vector, not after it.
        r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.RotationDegrees);
        obj.RotationDegrees = baseline + pos * t;
    }

    public static void LerpScale(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var scale = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        // Scale blends from the captured scale toward the target. For example, a baseline of
        // (1,1,1), a target of (3,3,3) and t=0.5 give (2,2,2).
        var baseline = GetBaseline(cmd, obj.Scale);
        obj.Scale = baseline.Lerp(scale, t);
    }

    public static void ToggleVisible(EffectContext cmd, Battle3DArena e)
    {
        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        // This flips visibility rather than setting it, so two calls bring the node back to where
        // it started.
        if (obj != null)
            obj.Visible = !obj.Visible;
    }

    public static void SetPositionFromParent(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        var pos1 = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj != null)
        {
            // Places the node relative to the arena camera's position, not to any actor.
            obj.Position = e.Camera.Position + pos1;
        }
    }

    public static void SetPositionFromNode(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int parentSlot = r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        // Here the parent is another group-B node, looked up by the slot read from the data, and
        // both nodes must exist.
        var parent = e.GetLastInGroupB(parentSlot);
        if (obj != null && parent != null)
        {
            obj.Position = parent.Position + pos;
        }
    }

    public static void SetPositionFromNodeOffset(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int parentId = r.ReadInt();
        var pos1 = r.ReadVector3();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        var parent = e.GetSquadByIndex(parentId);
        if (obj != null && parent != null)
        {
            // Sets the node at once to the actor's anchor plus the offset in the actor's frame,
            // with no interpolation.
            obj.Position = parent.GetAnchor() + parent.TransformOffset(pos1);
        }
    }

    public static void RemoveNode(EffectContext cmd, Battle3DArena e)
    {
        // The shake record is dropped first so that a later node reusing this id does not have an
        // old offset taken off it.
        _shakeOffsets.Remove((int)cmd.TargetId);
        e.RemoveGroupB((int)cmd.TargetId);
    }

    public static void IdleStep(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void Wobble(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        float x = r.ReadFloat();
        float y = r.ReadFloat();
        float p = r.ReadFloat();
        float q = r.ReadFloat();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj != null)
        {
            // The (1−t) factor fades the wobble out, so it is 0 at t=1.
            float dt = 1.0f - t;
            // x is the amplitude and y the number of cycles over the tween. For example, x=2, y=1
            // and t=0.25 give sin(π/2)·2·0.75 = 1.5, and p and q then scale that onto X and Y.
            float shake = Godot.Mathf.Sin(t * y * Godot.Mathf.Tau) * x * dt;
            var newPos = new Godot.Vector3(p * shake, q * shake, 0);

            // Taking away the last applied offset before adding the new one keeps the node's real
            // position fixed, so the wobble never drifts.
            if (_shakeOffsets.TryGetValue((int)cmd.TargetId, out var prevOffset))
            {
                obj.Position -= prevOffset;
            }
            obj.Position += newPos;
            _shakeOffsets[(int)cmd.TargetId] = newPos;
        }
    }

    public static void Hop(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        float height = r.ReadFloat();
        float hfAngle = r.ReadFloat();
        float hfMove = r.ReadFloat();

        var obj = e.GetLastInGroupB((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.Position);
        // 4·t·(1−t) is a parabola that is 0 at both ends and 1 at t=0.5, so height 10 lifts the
        // node by 10 at the midpoint.
        float arc = height * 4.0f * t * (1.0f - t);
        // X and Z move from the baseline toward the absolute values read from the data, while Y
        // keeps the baseline height plus the arc.
        float newX = Godot.Mathf.Lerp(baseline.X, hfAngle, t);
        float newZ = Godot.Mathf.Lerp(baseline.Z, hfMove, t);
        obj.Position = new Godot.Vector3(newX, baseline.Y + arc, newZ);
    }
}

/// <summary>
/// The same baseline and shake scheme as NodeTransformTweens, but for nodes in the arena's group A,
/// with its own separate dictionaries. It adds spawning of factory-built slot nodes, aiming,
/// control of particle emission, and a shake that can be undone through ReturnToOrigin.
/// </summary>
public static class NodeMotionTweens
{
    private static readonly Dictionary<int, Godot.Vector3> _shakeOffsets = new();
    private static readonly Dictionary<long, Godot.Vector3> _baselines = new();

    private static long GetKey(EffectContext cmd) => ((long)cmd.TargetId << 32) | ((uint)(cmd.SubFile << 16) | cmd.SubIndex);

    private static Godot.Vector3 GetBaseline(EffectContext cmd, Godot.Vector3 pos)
    {
        var key = GetKey(cmd);
        if (!_baselines.TryGetValue(key, out var baseline))
        {
            baseline = pos;
            _baselines[key] = baseline;
        }
        return baseline;
    }

    public static void ClearAll()
    {
        _shakeOffsets.Clear();
        _baselines.Clear();
    }

    public static void SpawnLinkedMesh(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        // Only the actor id is used. The two ints after it are read to stay in step with the
        // layout.
        int actorId = r.ReadInt();
        r.ReadInt();
        r.ReadInt();

        // Any old shake offset for this id is cleared so it is never subtracted from the new node.
        _shakeOffsets.Remove((int)cmd.TargetId);

        ParticleEffectFactory.SetTintName(e.Title);
        // Tint and stage are passed to the factory before BuildSlotNode so the new node is built
        // with them.
        ParticleEffectFactory.SetStage(e.Step);

        var leftAnchor = e.LeftSquad.GetAnchor();
        var rightAnchor = e.RightSquad.GetAnchor();
        // The forward axis points from the left squad's anchor to the right squad's. When the
        // anchors nearly coincide (squared length 0.001 or less), the factory keeps whatever axis
        // it had before, which avoids normalizing a vector of almost zero length.
        var forward = rightAnchor - leftAnchor;
        if (forward.LengthSquared() > 0.001f)
            ParticleEffectFactory.ForwardAxis = forward.Normalized();

        var mesh = ParticleEffectFactory.BuildSlotNode(actorId);
        e.AddToGroupA((int)cmd.TargetId, mesh);
    }

    /// <summary>
    /// Clears the shake record and then removes the group-A node. ReleaseNode below does exactly
    /// the same.
    /// </summary>
    public static void RemoveTrackedNode(EffectContext cmd, Battle3DArena e)
    {
        _shakeOffsets.Remove((int)cmd.TargetId);
        e.RemoveGroupA((int)cmd.TargetId);
    }

    public static void ReleaseNode(EffectContext cmd, Battle3DArena e)
    {
        _shakeOffsets.Remove((int)cmd.TargetId);
        e.RemoveGroupA((int)cmd.TargetId);
    }

    public static void LerpPositionTracked(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos = r.ReadVector3();
        r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(pos, t);
    }

    public static void OffsetPositionTracked(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline + pos * t;
    }

    public static void LerpToTargetNode(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int parentId = r.ReadInt();
        r.ReadInt();
        var pos = r.ReadVector3();
        r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var parent = e.GetSquadByIndex(parentId);
        var parentPos = parent.GetAnchor();
        var posOffset = parent.TransformOffset(pos);
        var newPos = parentPos + posOffset;

        // When the duration is zero the node snaps to the target and no baseline is stored.
        // Otherwise it blends from the position captured on the first frame.
        if (cmd.Duration == 0)
        {
            obj.Position = newPos;
            return;
        }

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(newPos, t);
    }

    public static void LerpToNodeOffsetAndSpin(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int parentId = r.ReadInt();
        r.ReadInt();
        var pos = r.ReadVector3();
        float rot = r.ReadFloat();
        r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var parent = e.GetSquadByIndex(parentId);
        var parentPos = parent.GetAnchor();
        var posOffset = parent.TransformOffset(pos);
        var newPos = parentPos + posOffset;

        if (cmd.Duration == 0)
        {
            obj.Position = newPos;
        }
        else
        {
            var baseline = GetBaseline(cmd, obj.Position);
            obj.Position = baseline.Lerp(newPos, t);
        }

        // Yaw is set only when |rot| is over 0.01, and it replaces the whole rotation: rot=180 at
        // t=0.5 gives (0,90,0). Smaller values leave the rotation untouched.
        if (Godot.Mathf.Abs(rot) > 0.01f)
        {
            obj.RotationDegrees = new Godot.Vector3(0, rot * t, 0);
        }
    }

    public static void LerpToAnchorTracked(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int refType = r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        Godot.Vector3 target;
        switch (refType)
        {
            case 0:
                target = e.LeftSquad.GetAnchor();
                break;
            case 1:
                target = e.RightSquad.GetAnchor();
                break;
            default:
                target = new Godot.Vector3(0, 40, 0);
                break;
        }

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(target + pos, t);
    }

    /// <summary>
    /// Works like LerpToTargetNode, but with a shorter layout that has no trailing int after the
    /// vector.
    /// </summary>
    public static void LerpToNodeOffset(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var a = e.GetSquadByIndex(actorId);
        var aPos = a.GetAnchor();
        var posOffset = a.TransformOffset(pos);
        var newPos = aPos + posOffset;

        if (cmd.Duration == 0)
        {
            obj.Position = newPos;
            return;
        }

        var baseline = GetBaseline(cmd, obj.Position);
        obj.Position = baseline.Lerp(newPos, t);
    }

    public static void LerpBetweenNodes(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int parentSlot = r.ReadInt();
        var pos1 = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        // The parent is a group-B node even though the moved node is in group A. There is no
        // baseline: the node sits at the parent's current position plus pos1·t.
        var parent = e.GetLastInGroupB(parentSlot);
        if (obj != null && parent != null)
        {
            obj.Position = parent.Position + pos1 * t;
        }
    }

    public static void ScaleTracked(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var scale = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        // A zero duration sets the scale at once. Otherwise the scale blends from the first-frame
        // scale.
        if (cmd.Duration == 0)
        {
            obj.Scale = scale;
            return;
        }

        var baseline = GetBaseline(cmd, obj.Scale);
        obj.Scale = baseline.Lerp(scale, t);
    }

    public static void RotateTracked(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        var pos = r.ReadVector3();
        r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var baseline = GetBaseline(cmd, obj.RotationDegrees);
        obj.RotationDegrees = baseline + pos * t;
    }

    public static void AimAtNode(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        // Only the actor id is used. The other three ints are read to keep the layout aligned, and
        // t plays no part.
        int parentId = r.ReadInt();
        r.ReadInt();
        r.ReadInt();
        r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        var parent = e.GetSquadByIndex(parentId);
        var parentPos = parent.GetAnchor();
        // The squared-length check skips the turn when the node already sits on the anchor.
        var dirFlat = parentPos - obj.Position;
        if (dirFlat.LengthSquared() > 0.001f)
        {
            // Atan2(x, z) gives the yaw that turns the node's +Z toward the anchor, so an anchor
            // straight along +X gives 90 degrees. Pitch and roll are kept.
            float yawRad = Godot.Mathf.Atan2(dirFlat.X, dirFlat.Z);
            obj.RotationDegrees = new Godot.Vector3(
                obj.RotationDegrees.X,
                Godot.Mathf.RadToDeg(yawRad),
                obj.RotationDegrees.Z);
        }
    }

    public static void SetPositionFromParentTracked(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        var pos1 = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj != null)
        {
            obj.Position = e.Camera.Position + pos1;
        }
    }

    public static void SetPositionFromNodeTracked(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int parentSlot = r.ReadInt();
        var pos = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        var parent = e.GetLastInGroupB(parentSlot);
        if (obj != null && parent != null)
        {
            obj.Position = parent.Position + pos;
        }
    }

    public static void SetPositionFromNodeOffsetTracked(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int parentId = r.ReadInt();
        r.ReadInt();
        var pos1 = r.ReadVector3();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        var parent = e.GetSquadByIndex(parentId);
        if (obj != null && parent != null)
        {
            obj.Position = parent.GetAnchor() + parent.TransformOffset(pos1);
        }
    }

    public static void SetParticlesEmitting(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int tp = r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        if (obj is Godot.GpuParticles3D particles)
        {
            // A value of 0 switches emission on and any other value switches it off.
            particles.Emitting = tp == 0;
        }
        else
        {
            // When the node is not itself a particle system, only its direct children are checked,
            // not deeper descendants.
            foreach (Godot.Node child in obj.GetChildren())
            {
                if (child is Godot.GpuParticles3D p)
                    p.Emitting = (tp == 0);
            }
        }
    }

    public static void IdleStepTracked(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void ReturnToOrigin(EffectContext cmd, Battle3DArena e)
    {
        // Takes the last shake offset off the node so it goes back to where it was before the
        // shake, then forgets the offset. If the node is gone, the record is still dropped.
        if (_shakeOffsets.TryGetValue((int)cmd.TargetId, out var prevOffset))
        {
            var mesh = e.GetLastInGroupA((int)cmd.TargetId);
            if (mesh != null)
                mesh.Position -= prevOffset;
        }
        _shakeOffsets.Remove((int)cmd.TargetId);
    }

    public static void Shake(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        float amplitudeStart = r.ReadFloat();
        float amplitudeEnd = r.ReadFloat();
        float frequencyStart = r.ReadFloat();
        float frequencyEnd = r.ReadFloat();
        int axis = r.ReadInt();

        var obj = e.GetLastInGroupA((int)cmd.TargetId);
        if (obj == null) return;

        float amplitude = Godot.Mathf.Lerp(amplitudeStart, amplitudeEnd, t);
        // The frequency is in cycles over the tween. Multiplying by 360 and then by DegToRad(1)
        // turns it into radians, so the result is sin(t·f·2π). For example, f=2 and t=0.125 give
        // 90°, so the oscillation equals the amplitude.
        float frequency = Godot.Mathf.Lerp(frequencyStart, frequencyEnd, t) * 360.0f;

        float oscillation = Godot.Mathf.Sin(t * frequency * Godot.Mathf.DegToRad(1.0f)) * amplitude;

        Godot.Vector3 oscillationVec;
        // axis 0 shakes along X and 1 along Y. Any other value shakes along Z.
        switch (axis)
        {
            case 0:
                oscillationVec = new Godot.Vector3(oscillation, 0, 0);
                break;
            case 1:
                oscillationVec = new Godot.Vector3(0, oscillation, 0);
                break;
            default:
                oscillationVec = new Godot.Vector3(0, 0, oscillation);
                break;
        }

        // As in Wobble, the last offset is subtracted before the new one is added, so only the
        // current oscillation is on the node. ReturnToOrigin removes the last one.
        if (_shakeOffsets.TryGetValue((int)cmd.TargetId, out var prevOffset))
        {
            obj.Position -= prevOffset;
        }
        obj.Position += oscillationVec;
        _shakeOffsets[(int)cmd.TargetId] = oscillationVec;
    }
}

/// <summary>
/// Tweens values held on squad members (offset, node and secondary vectors, tint, tint strength,
/// jitter) instead of spawned nodes. Baselines are kept per command in three dictionaries, one for
/// each value type.
/// </summary>
public static class ValueTweens
{
    /// <summary>
    /// There are separate dictionaries per value type because one command can need more than one
    /// baseline under the same key. LerpColorAndValue stores both a color and a float.
    /// </summary>
    private static readonly Dictionary<long, Godot.Vector3> _vectorBaselines = new();
    private static readonly Dictionary<long, float> _floatBaselines = new();
    private static readonly Dictionary<long, Godot.Color> _colorBaselines = new();

    private static long GetKey(EffectContext cmd) => ((long)cmd.TargetId << 32) | ((uint)(cmd.SubFile << 16) | cmd.SubIndex);

    private static Godot.Vector3 GetBaseline(EffectContext cmd, Godot.Vector3 pos)
    {
        var key = GetKey(cmd);
        if (!_vectorBaselines.TryGetValue(key, out var baseline))
        {
            baseline = pos;
            _vectorBaselines[key] = baseline;
        }
        return baseline;
    }

    private static float GetBaseline(EffectContext cmd, float val)
    {
        var key = GetKey(cmd);
        if (!_floatBaselines.TryGetValue(key, out var baseline))
        {
            baseline = val;
            _floatBaselines[key] = baseline;
        }
        return baseline;
    }

    private static Godot.Color GetBaseline(EffectContext cmd, Godot.Color color)
    {
        var key = GetKey(cmd);
        if (!_colorBaselines.TryGetValue(key, out var baseline))
        {
            baseline = color;
            _colorBaselines[key] = baseline;
        }
        return baseline;
    }

    public static void ClearAll()
    {
        _vectorBaselines.Clear();
        _floatBaselines.Clear();
        _colorBaselines.Clear();
    }

    public static void LerpPositionToTarget(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        var pos1 = r.ReadVector3();
        r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        // The target is given as a position and turned into an offset from the actor's base
        // position. For example, a base of (10,0,0) and pos1 of (4,0,0) give a desired offset of
        // (-6,0,0).
        var desired = pos1 - a.GetBasePosition();
        var baseline = GetBaseline(cmd, a.GetOffset());
        a.SetOffset(baseline.Lerp(desired, t));
    }

    public static void OffsetPositionValue(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        var pos = r.ReadVector3();

        var a = e.GetSquadByIndex(actorId);
        var baseline = GetBaseline(cmd, a.GetOffset());
        a.SetOffset(baseline + pos * t);
    }

    public static void LerpBetweenValues(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        int parentId = r.ReadInt();
        r.ReadInt();
        var pos = r.ReadVector3();
        r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        var parent = e.GetSquadByIndex(parentId);
        var posOffset = parent.TransformOffset(pos);
        // The desired offset places this actor at the parent's current position (base plus offset)
        // plus pos in the parent's frame, then expresses that relative to this actor's own base.
        var desired = parent.GetBasePosition() + parent.GetOffset() + posOffset - a.GetBasePosition();
        var baseline = GetBaseline(cmd, a.GetOffset());
        a.SetOffset(baseline.Lerp(desired, t));
    }

    public static void ResetPosition(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        // Zeroes the offset at once. Stored baselines are not touched, so a tween already keyed
        // before ClearAll still starts from its old captured value.
        a.SetOffset(Godot.Vector3.Zero);
    }

    public static void OffsetNodeVector(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        var amp = r.ReadVector3();
        r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        var baseline = GetBaseline(cmd, a.GetNodeVector());
        // The node vector rises from its first-frame value by amp·t, reaching baseline + amp at
        // t=1.
        a.SetNodeVector(baseline + amp * t);
    }

    public static void LerpSecondaryVector(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        var pos = r.ReadVector3();

        var a = e.GetSquadByIndex(actorId);
        var baseline = GetBaseline(cmd, a.GetSecondaryVector());
        // Blends the secondary vector from its first-frame value toward pos.
        a.SetSecondaryVector(baseline.Lerp(pos, t));
    }

    public static void SetVisibility(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        int booleanVal = r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        // Any nonzero value shows the actor and zero hides it.
        a.Visible = booleanVal != 0;
    }

    public static void NoOpOne(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void NoOpTwo(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void NoOpThree(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void NoOpFour(EffectContext cmd, Battle3DArena e)
    {
    }

    public static void SetVisibilityIfPresent(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        int booleanVal = r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        // The overlay is changed only if the actor has one. With none, the command does nothing.
        if (a.GetOverlay() != null)
        {
            a.GetOverlay().Visible = booleanVal != 0;
        }
    }

    public static void LerpColorAndValue(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        float r1 = r.ReadFloat();
        float g = r.ReadFloat();
        float b = r.ReadFloat();
        float a1 = r.ReadFloat();
        float targetStrength = r.ReadFloat();
        r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        var targetColor = new Godot.Color(r1, g, b, a1);
        // The color and strength baselines use the same key but live in different dictionaries, so
        // both are captured on the first frame and blended together.
        var startColor = GetBaseline(cmd, a.GetTint());
        var startStrength = GetBaseline(cmd, a.GetTintStrength());

        a.SetTint(startColor.Lerp(targetColor, t));
        a.SetTintStrength(Godot.Mathf.Lerp(startStrength, targetStrength, t));
    }

    public static void PulseDirectional(EffectContext cmd, Battle3DArena e, float t)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();
        float scaleX = r.ReadFloat();
        float freq = r.ReadFloat();
        var pos = r.ReadVector3();

        var a = e.GetSquadByIndex(actorId);
        // A sine of freq cycles over the tween, scaled by scaleX and faded by (1−t), so it dies
        // out at the end. For example, freq=1, scaleX=4 and t=0.25 give 4·0.75 = 3.
        float mod = Godot.Mathf.Sin(t * freq * Godot.Mathf.Tau) * scaleX * (1.0f - t);
        // pos gives only the direction, since its length is normalized away. The pulse is sent as
        // jitter, separate from the actor's offset.
        a.SetJitter(pos.Normalized() * mod);
    }

    public static void ZeroOffset(EffectContext cmd, Battle3DArena e)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();

        var a = e.GetSquadByIndex(actorId);
        // Clears the jitter left behind by PulseScale or PulseDirectional.
        a.SetJitter(Godot.Vector3.Zero);
    }
}

/// <summary>
/// Plays sound cues by looking up a dispatcher node and calling one of its methods with either a
/// cue name or a numeric sound id.
/// </summary>
public static class AudioCues
{
    public static void PlayCue(EffectContext cmd, Battle3DArena eng)
    {
        var r = new ParamReader(cmd.Data);
        // Only the effect type is used. The three floats after it are read to keep the layout
        // aligned.
        int effectType = r.ReadInt();
        r.ReadFloat();
        r.ReadFloat();
        r.ReadFloat();

        string? musicName = GetCueName(effectType);
        // Types with no mapped name, including negatives and anything above 45, play nothing.
        if (!string.IsNullOrEmpty(musicName))
        {
            // If the dispatcher node cannot be found, the cue is dropped without error.
            var dispatch = eng.GetNodeOrNull(Localization.StringDecryptor.GetString93());
            if (dispatch != null)
            {
                dispatch.Call(Localization.StringDecryptor.GetString94(), new Godot.Variant[] { musicName });
            }
        }
    }

    public static void PlayCountCue(EffectContext cmd, Battle3DArena eng)
    {
        var r = new ParamReader(cmd.Data);
        int actorId = r.ReadInt();

        // The sound id comes from the actor, not from the command data, and only positive ids are
        // played.
        int soundId = eng.GetSquadByIndex(actorId).GetCountCueId();
        if (soundId > 0)
        {
            var dispatch = eng.GetNodeOrNull(Localization.StringDecryptor.GetString93());
            if (dispatch != null)
            {
                dispatch.Call(Localization.StringDecryptor.GetString95(), new Godot.Variant[] { soundId });
            }
        }
    }

    /// <summary>
    /// Maps each effect type to a cue name from Localization.StringDecryptor. Many types share a
    /// name, and unlisted types return null.
    /// </summary>
    private static string? GetCueName(int effectType)
    {
        switch (effectType)
        {
            case 0:
            case 1:
                return Localization.StringDecryptor.GetString96();
            case 2:
                return Localization.StringDecryptor.GetString97();
            case 3:
                return Localization.StringDecryptor.GetString98();
            case 4:
                return Localization.StringDecryptor.GetString96();
            case 5:
            case 6:
                return Localization.StringDecryptor.GetString99();
            case 7:
            case 8:
                return Localization.StringDecryptor.GetString100();
            case 9:
                return Localization.StringDecryptor.GetString101();
            case 10:
            case 11:
                return Localization.StringDecryptor.GetString102();
            case 12:
            case 13:
                return Localization.StringDecryptor.GetString103();
            case 14:
            case 15:
                return Localization.StringDecryptor.GetString104();
            case 16:
            case 17:
                return Localization.StringDecryptor.GetString105();
            case 18:
                return Localization.StringDecryptor.GetString106();
            case 19:
                return Localization.StringDecryptor.GetString107();
            case 20:
                return Localization.StringDecryptor.GetString96();
            case 21:
                return Localization.StringDecryptor.GetString99();
            case 22:
                return Localization.StringDecryptor.GetString98();
            case 23:
                return Localization.StringDecryptor.GetString99();
            case 24:
            case 25:
                return Localization.StringDecryptor.GetString98();
            case 26:
                return Localization.StringDecryptor.GetString96();
            case 27:
                return Localization.StringDecryptor.GetString107();
            case 28:
                return Localization.StringDecryptor.GetString104();
            case 29:
                return Localization.StringDecryptor.GetString98();
            case 30:
                return Localization.StringDecryptor.GetString96();
            case 31:
                return Localization.StringDecryptor.GetString103();
            case 32:
                return Localization.StringDecryptor.GetString107();
            case 33:
                return Localization.StringDecryptor.GetString102();
            case 34:
                return Localization.StringDecryptor.GetString98();
            case 35:
                return Localization.StringDecryptor.GetString107();
            case 36:
            case 37:
                return Localization.StringDecryptor.GetString96();
            case 38:
                return Localization.StringDecryptor.GetString99();
            case 39:
                return Localization.StringDecryptor.GetString100();
            case 40:
                return Localization.StringDecryptor.GetString97();
            case 41:
                return Localization.StringDecryptor.GetString102();
            case 42:
                return Localization.StringDecryptor.GetString103();
            case 43:
                return Localization.StringDecryptor.GetString105();
            case 44:
                return Localization.StringDecryptor.GetString104();
            case 45:
                return Localization.StringDecryptor.GetString107();
            default:
                return null;
        }
    }
}
