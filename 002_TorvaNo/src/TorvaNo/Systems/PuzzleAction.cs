/*
 * Declares PuzzleAction, whose zero and default value is None.
 */
using Godot;

namespace TorvaNo.Systems;

public enum PuzzleAction { None, IceSlide, Teleport, SpinForce }
