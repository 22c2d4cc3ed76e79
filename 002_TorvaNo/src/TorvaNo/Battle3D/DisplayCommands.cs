/*
 * Applies screen-level commands to the arena: a depth shake on one target slot, the background
 * colour and its flag, and the alpha of a full-screen overlay. Each value comes from the command's
 * parameters and progress t. No start values are cached here; blends read the arena's current
 * state or use t directly.
 */
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// BseqTool Code Number 3xx (画面) のレンダラー実装。
/// </summary>
public static class DisplayCommands
{
    /// <summary>HP ゲージ表示。ゲージ非表示のため描画処理なし。</summary>
    public static void GaugeDisp(BseqCommand cmd, Battle3DArena arena) { }

    /// <summary>全 HP ゲージ表示。ゲージ非表示のため描画処理なし。</summary>
    public static void GaugeDispAll(BseqCommand cmd, Battle3DArena arena) { }

    /// <summary>DisplayNo=301: ポケモンを奥行き方向に揺らす。param[0]=targetNo, param[1]=distance。</summary>
    public static void HitBack(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var targetNo = reader.ReadInt32();
        var distance = reader.ReadFloat();

        var slot = arena.GetTarget(targetNo);
        // sin(t·π) is 0 at both ends and peaks at t=0.5, so the slot moves out by distance along Z
        // and comes back. For example, distance 10 gives 7.07 at t=0.25. The offset is replaced
        // each frame.
        var shake = Mathf.Sin(t * Mathf.Pi) * distance;
        slot.ShakeOffset = new Vector3(0, 0, shake);
    }

    /// <summary>DisplayNo=303 BackColorFlag: 背景色フラグの設定と背景色の即時変更。param[0]=flag, param[1-4]=rgba。</summary>
    public static void BackColorFlag(BseqCommand cmd, Battle3DArena arena)
    {
        var reader = new ParamReader(cmd.Parameters);
        // Reads the flag first, then four floats in r, g, b, a order.
        var flag = reader.ReadInt32();
        var r = reader.ReadFloat();
        var g = reader.ReadFloat();
        var blue = reader.ReadFloat();
        var a = reader.ReadFloat();

        // A flag of 0 turns the back colour off and leaves the stored colour as it was.
        arena.BackColorEnabled = flag != 0;
        if (flag != 0)
            arena.BackColor = new Color(r, g, blue, a);
    }
    public static void BackColorSet(BseqCommand cmd, Battle3DArena arena, float t)
    {
        var reader = new ParamReader(cmd.Parameters);
        var r = reader.ReadFloat();
        var g = reader.ReadFloat();
        var blue = reader.ReadFloat();
        var a = reader.ReadFloat();
        var target = new Color(r, g, blue, a);
        // Lerps with weight t from the colour currently stored, which earlier frames of this
        // command have already moved.
        arena.BackColor = arena.BackColor.Lerp(target, t);
    }

    /// <summary>DisplayNo=305: フェードイン / 306: フェードアウト。</summary>
    public static void FadeIn(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // Alpha falls from 1 to 0 as t runs from 0 to 1, and the overlay's existing RGB is kept.
        var alpha = 1f - t;
        var overlay = arena.ScreenOverlay.Color;
        arena.ScreenOverlay.Color = new Color(overlay.R, overlay.G, overlay.B, alpha);
    }
    public static void FadeOut(BseqCommand cmd, Battle3DArena arena, float t)
    {
        // The mirror of FadeIn: alpha rises with t, so the overlay is fully opaque at t=1.
        var alpha = t;
        var overlay = arena.ScreenOverlay.Color;
        arena.ScreenOverlay.Color = new Color(overlay.R, overlay.G, overlay.B, alpha);
    }
}
