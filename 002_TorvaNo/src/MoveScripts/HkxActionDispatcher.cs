/*
 * Decodes action payloads and applies them to a battle arena, with the camera handlers in this
 * file. ActionDispatcher.Apply receives a kind, an entry and a progress value t, logs when t is
 * near either end of its range, and routes the entry to a handler in one of several static
 * classes. The camera handlers read their fields in order through BufferReader and write the
 * arena's position, look target, field of view or drift. Interpolating handlers take their
 * starting camera state from a static cache filled on first use for each key, so repeated calls
 * with a growing t ease from a fixed start until ClearCache empties it.
 */
using Godot;
using System;
using System.Collections.Generic;
using Localization;

namespace MoveScripts
{
    /// <summary>
    /// Reads values one after another from a payload. A read that would pass the end returns 0 and
    /// leaves the position unchanged, so a short payload yields zeros for its missing fields
    /// instead of throwing.
    /// </summary>
    public class BufferReader
    {
        private readonly byte[] buffer;
        private int position;

        public BufferReader(byte[] data)
        {
            buffer = data;
            position = 0;
        }

        public int ReadInt()
        {
            // With a 6-byte payload, the first int read succeeds and the second returns 0, with
            // the position still at 4.
            if (position + 4 > buffer.Length) return 0;
            int result = BitConverter.ToInt32(buffer, position);
            position += 4;
            return result;
        }

        public float ReadFloat()
        {
            if (position + 4 > buffer.Length) return 0;
            float result = BitConverter.ToSingle(buffer, position);
            position += 4;
            return result;
        }

        public ushort ReadUShort()
        {
            if (position + 2 > buffer.Length) return 0;
            ushort result = BitConverter.ToUInt16(buffer, position);
            position += 2;
            return result;
        }

        /// <summary>
        /// Components are read in X, Y, Z order, 12 bytes in all, and if only 8 bytes remain, X and
        /// Y are read while Z comes back as 0.
        /// </summary>
        public Vector3 ReadVector3()
        {
            float x = ReadFloat();
            float y = ReadFloat();
            float z = ReadFloat();
            return new Vector3(x, y, z);
        }

        public bool HasMore => position < buffer.Length;

        /// <summary>
        /// Skip does not check bounds, and moving past the end only makes later reads return 0 and
        /// HasMore false.
        /// </summary>
        public void Skip(int bytes)
        {
            position += bytes;
        }
    }

    public class ActionDispatcher
    {
        /// <summary>
        /// Enabled controls only the debug logging in Apply, and the handlers run whatever its
        /// value.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public void Apply(TileKind kind, ActionEntry entry, Battle3DArena arena, float t)
        {
            // Logging happens only when t is at 0.01 or below or at 0.99 or above, so frames in
            // between print nothing.
            if (Enabled && (t >= 0.99f || t <= 0.01f))
            {
                var reader = new BufferReader(entry.Payload);
                string intVals;
                // The first int is read through the reader and the second straight from offset 4.
                // A payload under 4 bytes gets a fixed text, and one of 4 to 7 bytes shows only
                // the first int.
                if (entry.Payload.Length < 4)
                    intVals = StringDecryptor.GetString7();
                else
                    intVals = StringDecryptor.GetString87() + reader.ReadInt();
                if (entry.Payload.Length >= 8)
                    intVals += StringDecryptor.GetString88() + BitConverter.ToInt32(entry.Payload, 4);
                GD.Print(StringDecryptor.GetString89() + entry.Target + StringDecryptor.GetString52() + kind + StringDecryptor.GetString90() + t.ToString(StringDecryptor.GetString91()) + StringDecryptor.GetString92() + entry.Span + StringDecryptor.GetString52() + intVals);
            }

            // Several kinds share a handler, such as the Alt and Secondary variants and the
            // fourteen IdleStep kinds, and a kind not listed falls to default and does nothing.
            // Handlers called without t ignore progress.
            switch (kind)
            {
                case TileKind.LerpPositionToTarget:
                    ValueTweens.LerpPositionToTarget(entry, arena, t); break;
                case TileKind.OffsetPositionValue:
                    ValueTweens.OffsetPositionValue(entry, arena, t); break;
                case TileKind.LerpBetweenValues:
                    ValueTweens.LerpBetweenValues(entry, arena, t); break;
                case TileKind.ResetPosition:
                    ValueTweens.ResetPosition(entry, arena); break;
                case TileKind.OffsetNodeVector:
                    ValueTweens.OffsetNodeVector(entry, arena, t); break;
                case TileKind.LerpSecondaryVector:
                    ValueTweens.LerpSecondaryVector(entry, arena, t); break;
                case TileKind.SetVisibility:
                    ValueTweens.SetVisibility(entry, arena); break;
                case TileKind.ValueNoOpOne:
                    ValueTweens.NoOpOne(entry, arena); break;
                case TileKind.SetVisibilityIfPresent:
                    ValueTweens.SetVisibilityIfPresent(entry, arena); break;
                case TileKind.ValueNoOpTwo:
                    ValueTweens.NoOpTwo(entry, arena); break;
                case TileKind.ValueNoOpThree:
                    ValueTweens.NoOpThree(entry, arena); break;
                case TileKind.ValueNoOpFour:
                    ValueTweens.NoOpFour(entry, arena); break;
                case TileKind.LerpColorAndValue:
                    ValueTweens.LerpColorAndValue(entry, arena, t); break;
                case TileKind.ZeroOffset:
                    ValueTweens.ZeroOffset(entry, arena); break;
                case TileKind.PulseDirectional:
                    ValueTweens.PulseDirectional(entry, arena, t); break;
                case TileKind.CameraSlide:
                    TransformActions.Slide(entry, arena, t); break;
                case TileKind.CameraMoveBy:
                    TransformActions.MoveBy(entry, arena, t); break;
                case TileKind.CameraMoveWithBone:
                    TransformActions.MoveWithBone(entry, arena, t); break;
                case TileKind.CameraReset:
                    TransformActions.Reset(entry, arena); break;
                case TileKind.CameraOrbit:
                    TransformActions.Orbit(entry, arena, t); break;
                case TileKind.CameraOscillate:
                    TransformActions.Oscillate(entry, arena, t); break;
                case TileKind.CameraClampFov:
                    TransformActions.ClampFov(entry, arena); break;
                case TileKind.CameraChaseBone:
                    TransformActions.ChaseBone(entry, arena, t); break;
                case TileKind.CameraIdleTimed:
                    TransformActions.IdleTimed(entry, arena, t); break;
                case TileKind.CameraIdle:
                    TransformActions.Idle(entry, arena); break;
                // Both kinds, and SpawnLinkedMeshSecondary further down, go to the same spawn
                // handler with the same arguments.
                case TileKind.SpawnLinkedMesh:
                case TileKind.SpawnLinkedMeshAlt:
                    NodeMotionTweens.SpawnLinkedMesh(entry, arena); break;
                case TileKind.RemoveTrackedNode:
                    NodeMotionTweens.RemoveTrackedNode(entry, arena); break;
                case TileKind.ReleaseNode:
                    NodeMotionTweens.ReleaseNode(entry, arena); break;
                case TileKind.LerpPositionTracked:
                    NodeMotionTweens.LerpPositionTracked(entry, arena, t); break;
                case TileKind.OffsetPositionTracked:
                    NodeMotionTweens.OffsetPositionTracked(entry, arena, t); break;
                case TileKind.LerpToTargetNode:
                    NodeMotionTweens.LerpToTargetNode(entry, arena, t); break;
                case TileKind.LerpToNodeOffsetAndSpin:
                    NodeMotionTweens.LerpToNodeOffsetAndSpin(entry, arena, t); break;
                case TileKind.LerpToAnchorTracked:
                    NodeMotionTweens.LerpToAnchorTracked(entry, arena, t); break;
                case TileKind.LerpToNodeOffsetTracked:
                    NodeMotionTweens.LerpToNodeOffset(entry, arena, t); break;
                case TileKind.LerpBetweenNodes:
                    NodeMotionTweens.LerpBetweenNodes(entry, arena, t); break;
                case TileKind.ScaleTracked:
                    NodeMotionTweens.ScaleTracked(entry, arena, t); break;
                case TileKind.RotateTracked:
                    NodeMotionTweens.RotateTracked(entry, arena, t); break;
                case TileKind.AimAtNode:
                    NodeMotionTweens.AimAtNode(entry, arena, t); break;
                case TileKind.SetPositionFromParentTracked:
                    NodeMotionTweens.SetPositionFromParentTracked(entry, arena); break;
                case TileKind.SetPositionFromNodeTracked:
                    NodeMotionTweens.SetPositionFromNodeTracked(entry, arena); break;
                case TileKind.SetPositionFromNodeOffsetTracked:
                    NodeMotionTweens.SetPositionFromNodeOffsetTracked(entry, arena); break;
                case TileKind.SetParticlesEmitting:
                    NodeMotionTweens.SetParticlesEmitting(entry, arena); break;
                case TileKind.IdleStepTracked:
                    NodeMotionTweens.IdleStepTracked(entry, arena); break;
                case TileKind.ReturnToOrigin:
                    NodeMotionTweens.ReturnToOrigin(entry, arena); break;
                case TileKind.Shake:
                    NodeMotionTweens.Shake(entry, arena, t); break;
                // The Alt kinds call the same handlers as LerpToTargetNode and
                // LerpToNodeOffsetAndSpin, unchanged.
                case TileKind.LerpToTargetNodeAlt:
                    NodeMotionTweens.LerpToTargetNode(entry, arena, t); break;
                case TileKind.LerpToNodeOffsetAndSpinAlt:
                    NodeMotionTweens.LerpToNodeOffsetAndSpin(entry, arena, t); break;
                case TileKind.SpawnMesh:
                    NodeTransformTweens.SpawnMesh(entry, arena); break;
                case TileKind.SnapToNode:
                    NodeTransformTweens.SnapToNode(entry, arena); break;
                case TileKind.LerpPosition:
                    NodeTransformTweens.LerpPosition(entry, arena, t); break;
                case TileKind.OffsetPosition:
                    NodeTransformTweens.OffsetPosition(entry, arena, t); break;
                case TileKind.LerpToNodeOffset:
                    NodeTransformTweens.LerpToNodeOffset(entry, arena, t); break;
                case TileKind.LerpPositionAndSpin:
                    NodeTransformTweens.LerpPositionAndSpin(entry, arena, t); break;
                case TileKind.LerpToAnchor:
                    NodeTransformTweens.LerpToAnchor(entry, arena, t); break;
                case TileKind.LerpBetweenOffsets:
                    NodeTransformTweens.LerpBetweenOffsets(entry, arena, t); break;
                case TileKind.RotateDegrees:
                    NodeTransformTweens.RotateDegrees(entry, arena, t); break;
                case TileKind.SpinDegrees:
                    NodeTransformTweens.SpinDegrees(entry, arena, t); break;
                case TileKind.LerpScale:
                    NodeTransformTweens.LerpScale(entry, arena, t); break;
                case TileKind.ToggleVisible:
                    NodeTransformTweens.ToggleVisible(entry, arena); break;
                case TileKind.SetPositionFromParent:
                    NodeTransformTweens.SetPositionFromParent(entry, arena); break;
                case TileKind.SetPositionFromNode:
                    NodeTransformTweens.SetPositionFromNode(entry, arena); break;
                case TileKind.SetPositionFromNodeOffset:
                    NodeTransformTweens.SetPositionFromNodeOffset(entry, arena); break;
                case TileKind.RemoveNode:
                    NodeTransformTweens.RemoveNode(entry, arena); break;
                case TileKind.Hop:
                    NodeTransformTweens.Hop(entry, arena, t); break;
                case TileKind.Wobble:
                    NodeTransformTweens.Wobble(entry, arena, t); break;
                case TileKind.IdleStep1:
                case TileKind.IdleStep2:
                case TileKind.IdleStep3:
                case TileKind.IdleStep4:
                case TileKind.IdleStep5:
                case TileKind.IdleStep6:
                case TileKind.IdleStep7:
                case TileKind.IdleStep8:
                case TileKind.IdleStep9:
                case TileKind.IdleStep10:
                case TileKind.IdleStep11:
                case TileKind.IdleStep12:
                case TileKind.IdleStep13:
                case TileKind.IdleStep14:
                    NodeTransformTweens.IdleStep(entry, arena); break;
                case TileKind.PlayCue:
                    AudioCues.PlayCue(entry, arena); break;
                case TileKind.PlayCountCue:
                    AudioCues.PlayCountCue(entry, arena); break;
                case TileKind.ResetScale:
                    SpriteEffects.ResetScaleA(entry, arena); break;
                case TileKind.ResetColor:
                    SpriteEffects.ResetColorA(entry, arena); break;
                case TileKind.PulseScale:
                    SpriteEffects.PulseScale(entry, arena, t); break;
                case TileKind.SetColorVisibility:
                    SpriteEffects.SetColorVisibility(entry, arena); break;
                case TileKind.LerpColor:
                    SpriteEffects.LerpColor(entry, arena, t); break;
                case TileKind.FadeOut:
                    SpriteEffects.FadeOut(entry, arena, t); break;
                case TileKind.SetAlpha:
                    SpriteEffects.SetAlpha(entry, arena, t); break;
                // The Secondary kinds call the same NodeMotionTweens methods as their tracked
                // counterparts, with identical arguments.
                case TileKind.SpawnLinkedMeshSecondary:
                    NodeMotionTweens.SpawnLinkedMesh(entry, arena); break;
                case TileKind.LerpPositionTrackedSecondary:
                    NodeMotionTweens.LerpPositionTracked(entry, arena, t); break;
                case TileKind.OffsetPositionTrackedSecondary:
                    NodeMotionTweens.OffsetPositionTracked(entry, arena, t); break;
                case TileKind.LerpToNodeOffsetSecondary:
                    NodeMotionTweens.LerpToNodeOffset(entry, arena, t); break;
                case TileKind.LerpToAnchorSecondary:
                    NodeMotionTweens.LerpToAnchorTracked(entry, arena, t); break;
                case TileKind.RotateTrackedSecondary:
                    NodeMotionTweens.RotateTracked(entry, arena, t); break;
                case TileKind.ScaleTrackedSecondary:
                    NodeMotionTweens.ScaleTracked(entry, arena, t); break;
                default:
                    break;
            }
        }
    }

    public static class TransformActions
    {
        /// <summary>
        /// Within this class these are used only by Reset, as the position and look target it snaps
        /// to.
        /// </summary>
        private static readonly Vector3 DefaultPosition = new Vector3(125f, 89f, 342f);
        private static readonly Vector3 DefaultLookTarget = new Vector3(-50f, 15f, 0f);

        /// <summary>
        /// Packs Flags into the high 32 bits, and Source shifted left by 16 and ORed with Kind into
        /// the low 32. For Flags 1, Source 3 and Kind 16, the key is 0x100030010. Only the low 16
        /// bits of Source survive the shift, and Target, Duration and Payload play no part in the
        /// key.
        /// </summary>
        private static long MakeKey(ActionEntry cmd)
        {
            return ((long)cmd.Flags << 32) | ((uint)(cmd.Source << 16) | cmd.Kind);
        }

        /// <summary>
        /// Start states last for the whole process and are shared by every arena and every entry
        /// with the same key, until ClearCache runs.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<long, (Vector3 startPos, Vector3 startLook, float startFov)> sInterpStart = new();

        public static void ClearCache()
        {
            sInterpStart.Clear();
        }

        /// <summary>
        /// The first call for a key records the arena's current position, look target and field of
        /// view, and later calls return that record. Interpolation therefore measures from where
        /// the camera was when the action began, not from where the previous frame left it.
        /// </summary>
        private static (Vector3 startPos, Vector3 startLook, float startFov) GetStartState(ActionEntry cmd, Battle3DArena arena)
        {
            long key = MakeKey(cmd);
            if (!sInterpStart.TryGetValue(key, out var entry))
            {
                entry = (arena.BasePosition, arena.LookTarget, arena.FieldOfView);
                sInterpStart[key] = entry;
            }
            return entry;
        }

        // Moves the camera to an absolute position and look target.
        public static void Slide(ActionEntry cmd, Battle3DArena arena, float t)
        {
            // The payload is two vectors, a float field of view and an int easing mode, 32 bytes
            // in all, and fields missing from a short payload read as 0.
            var p = new BufferReader(cmd.Payload);
            Vector3 newPos = p.ReadVector3();
            Vector3 newLook = p.ReadVector3();
            float newFov = p.ReadFloat();
            int moveType = p.ReadInt();
            
            var (startPos, startLook, startFov) = GetStartState(cmd, arena);
            arena.BasePosition = Easing.Interpolate(startPos, newPos, t, (Facing2)moveType);
            arena.LookTarget = Easing.Interpolate(startLook, newLook, t, (Facing2)moveType);
            // A field of view of 0 or less keeps the current value. The field of view uses a plain
            // linear lerp, while position and look target use the chosen easing.
            if (newFov > 0)
                arena.FieldOfView = Mathf.Lerp(startFov, newFov, t);
        }

        // Moves the camera by an offset relative to where it started.
        public static void MoveBy(ActionEntry cmd, Battle3DArena arena, float t)
        {
            var p = new BufferReader(cmd.Payload);
            Vector3 relPos = p.ReadVector3();
            Vector3 relLook = p.ReadVector3();
            float newFov = p.ReadFloat();
            int moveType = p.ReadInt();
            
            var (startPos, startLook, startFov) = GetStartState(cmd, arena);
            // Targets are relative to the cached start, so with start (0,10,0) and relPos (5,0,0)
            // the position heads for (5,10,0) however many times this runs.
            arena.BasePosition = Easing.Interpolate(startPos, startPos + relPos, t, (Facing2)moveType);
            arena.LookTarget = Easing.Interpolate(startLook, startLook + relLook, t, (Facing2)moveType);
            if (newFov > 0)
                arena.FieldOfView = Mathf.Lerp(startFov, newFov, t);
        }

        // Moves the camera to offsets around a squad's head, rotated with the squad.
        public static void MoveWithBone(ActionEntry cmd, Battle3DArena arena, float t)
        {
            // The layout is the squad index, one skipped int, the position offset, the look
            // offset, the field of view, a skipped int, the easing mode and a final skipped int,
            // 48 bytes in all.
            var p = new BufferReader(cmd.Payload);
            int squadIndex = p.ReadInt();
            p.ReadInt();
            Vector3 posOffset = p.ReadVector3();
            Vector3 lookOffset = p.ReadVector3();
            float newFov = p.ReadFloat();
            p.ReadInt();
            int moveType = p.ReadInt();
            p.ReadInt();
            
            Squad targetEntity = arena.GetSquadByIndex(squadIndex);
            Vector3 targetPos = targetEntity.GetHeadPosition();
            Vector3 rotatedPos = targetEntity.RotateOffset(posOffset);
            Vector3 rotatedLook = targetEntity.RotateOffset(lookOffset);

            // The target is recomputed on each call from the squad's current head and orientation,
            // so the camera follows a moving squad while still starting from the cached state.
            Vector3 newPos = targetPos + rotatedPos;
            Vector3 newLook = targetPos + rotatedLook;

            var (startPos, startLook, startFov) = GetStartState(cmd, arena);

            arena.BasePosition = Easing.Interpolate(startPos, newPos, t, (Facing2)moveType);
            arena.LookTarget = Easing.Interpolate(startLook, newLook, t, (Facing2)moveType);
            if (newFov > 0)
                arena.FieldOfView = Mathf.Lerp(startFov, newFov, t);
        }

        // Snaps back to the default camera position.
        public static void Reset(ActionEntry cmd, Battle3DArena arena)
        {
            // The payload is ignored. PanOffset and Drift are also zeroed, while the field of view
            // and the start cache are left as they are.
            arena.BasePosition = DefaultPosition;
            arena.LookTarget = DefaultLookTarget;
            arena.PanOffset = Vector3.Zero;
            arena.Drift = Vector3.Zero;
        }

        // Rotates the camera around its look target.
        public static void Orbit(ActionEntry cmd, Battle3DArena arena, float t)
        {
            var reader = new BufferReader(cmd.Payload);
            Vector3 angles = reader.ReadVector3();
            int moveType = reader.ReadInt();
            // Only angles.Y is used, in degrees, and the int is passed as the easing mode. For
            // example, Y 90 with the ease at 0.5 gives 45 degrees, about 0.785 rad.
            float rotAngle = Easing.Ease(t, (Facing2)moveType) * angles.Y * Mathf.Pi / 180f;

            // This starts from the cached start state, so each call sets the total turn rather
            // than adding to the previous one.
            var (startPos, startLook, _) = GetStartState(cmd, arena);
            // Only the horizontal distance is kept and the height offset.Y is reused, so the
            // camera turns about the vertical axis. Atan2(X, Z) pairs with Sin for X and Cos for Z
            // below: a start offset of (0,5,10) gives distance 10 and angle 0, and a quarter turn
            // moves it to about (10,5,0).
            Vector3 offset = startPos - startLook;
            float dist = Mathf.Sqrt(offset.X * offset.X + offset.Z * offset.Z);
            float newAngle = Mathf.Atan2(offset.X, offset.Z) + rotAngle;

            // The rotated offset is added to the current look target rather than the cached one,
            // so a look target moved by another action carries the orbit with it.
            arena.BasePosition = arena.LookTarget + new Vector3(
                Mathf.Sin(newAngle) * dist,
                offset.Y,
                Mathf.Cos(newAngle) * dist
            );
        }

        public static void Oscillate(ActionEntry cmd, Battle3DArena arena, float t)
        {
            var reader = new BufferReader(cmd.Payload);
            // Amplitude is lerped linearly between the two floats, so 4 to 0 at t 0.25 gives 3,
            // and the shake fades as t grows.
            float startAmplitude = reader.ReadFloat();
            float endAmplitude = reader.ReadFloat();
            float cycles = reader.ReadFloat();
            int axis = reader.ReadInt();

            float amplitude = Mathf.Lerp(startAmplitude, endAmplitude, t);
            // The sine completes that many full cycles as t runs from 0 to 1. For example, 3 cycles
            // at t 0.5 give 540 degrees, whose sine is 0, so there is no offset.
            float shake = Mathf.Sin(Mathf.DegToRad(cycles * 360f * t)) * amplitude;

            // Axis 0 is X, 1 is Y, and any other value, negatives included, is Z. Drift is
            // overwritten on each call, not accumulated.
            arena.Drift = axis switch
            {
                0 => new Vector3(shake, 0f, 0f),
                1 => new Vector3(0f, shake, 0f),
                _ => new Vector3(0f, 0f, shake),
            };
        }

        public static void ClampFov(ActionEntry cmd, Battle3DArena arena)
        {
            var reader = new BufferReader(cmd.Payload);
            float fov = reader.ReadFloat();
            // The value applies at once and is clamped to 10 to 120, so 150 gives 120, and a
            // payload too short to hold a float reads 0, which clamps to 10.
            arena.FieldOfView = Mathf.Clamp(fov, 10f, 120f);
        }

        // Eases the camera towards a point behind and above a squad's head.
        public static void ChaseBone(ActionEntry cmd, Battle3DArena arena, float t)
        {
            var reader = new BufferReader(cmd.Payload);
            // The first int is skipped, and the squad index is the second.
            reader.ReadInt();
            int squadIndex = reader.ReadInt();
            Vector3 targetPos = arena.GetSquadByIndex(squadIndex).GetHeadPosition();
            Vector3 camPos = targetPos + new Vector3(0f, 60f, 120f);
            // Unlike the other moves, this lerps from the current values rather than the cached
            // start, with weight t*0.5, so each call closes part of the remaining gap. From
            // (0,0,0) toward (0,60,120) at t 1, the camera lands at (0,30,60).
            arena.BasePosition = arena.BasePosition.Lerp(camPos, t * 0.5f);
            arena.LookTarget = arena.LookTarget.Lerp(targetPos, t * 0.5f);
        }

        public static void IdleTimed(ActionEntry cmd, Battle3DArena arena, float t)
        {
        }

        public static void Idle(ActionEntry cmd, Battle3DArena arena)
        {
        }
    }
}
