using System.Collections.Generic;
using System.Text.Json;
using Godot;

namespace TorvaNo.UI
{
    /// <summary>
    /// Scripted move animations by move id, read once from res://data/move_anims.json (move id →
    /// list of commands). Get returns null for a move with no script, and BattleAnimator then uses
    /// the MoveAnimations table.
    /// </summary>
    public static class MoveAnimDB
    {
        private const string AnimFile = "res://data/move_anims.json";
        private static Dictionary<string, List<AnimCmd>> _anims;

        public static List<AnimCmd> Get(string moveId)
        {
            if (_anims == null)
            {
                using var f = FileAccess.Open(AnimFile, FileAccess.ModeFlags.Read);
                _anims = f != null
                    ? JsonSerializer.Deserialize<Dictionary<string, List<AnimCmd>>>(f.GetAsText(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    : new();
            }
            return moveId != null && _anims.TryGetValue(moveId, out var cmds) ? cmds : null;
        }
    }

    /// <summary>
    /// One animation command. Kind: "fx" (effect sprite from Start to End), "sa"/"da" (move the
    /// attacker/defender sprite to Start), "w" (wait), "bg" (screen flash), "dd"/"ad" (timed
    /// disappear/appear). Times are milliseconds.
    /// </summary>
    public class AnimCmd
    {
        public string Kind { get; set; }
        public int Milliseconds { get; set; }
        public int Delay { get; set; }
        public string Sprite { get; set; }
        public AnimState Start { get; set; }
        public AnimState End { get; set; }
        public string Easing { get; set; }
        /// <summary>"fade", "explode" or none.</summary>
        public string EndBehavior { get; set; }
        public float Opacity { get; set; }
        public string Color { get; set; }
    }

    /// <summary>
    /// A position and look at a point in time. XMode/YMode pick the origin: "a" attacker, "d"
    /// defender, "r" screen centre; DeltaX/DeltaY offset from it (positive Y is up).
    /// </summary>
    public class AnimState
    {
        public string XMode { get; set; }
        public string YMode { get; set; }
        public float DeltaX { get; set; }
        public float DeltaY { get; set; }
        public int Milliseconds { get; set; }
        public float Scale { get; set; } = 1f;
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Opacity { get; set; } = 1f;
    }
}
