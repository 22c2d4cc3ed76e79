/*
 * Values start at 2, so default(UILayer), which is 0, names no member.
 */
using Godot;

namespace TorvaNo.UI;

public enum UILayer { Dialogue = 2, Menu = 3, BattleUI = 4, Transition = 5 }
