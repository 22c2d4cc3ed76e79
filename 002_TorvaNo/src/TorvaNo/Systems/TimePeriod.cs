/*
 * Declares four periods, numbered 0 to 3, with Morning as the default.
 */
using Godot;

namespace TorvaNo.Systems;

public enum TimePeriod { Morning, Day, Evening, Night }
