using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Row highlight strip: the selection tint with a thin selection border, drawn at a fixed size.
/// </summary>
public partial class SelectionGlow : Control
{
    public SelectionGlow(Vector2 size)
    {
        Size = size;
        CustomMinimumSize = size;
        MouseFilter = MouseFilterEnum.Ignore;
    }

    public override void _Draw()
    {
        DrawRect(new Rect2(Vector2.Zero, Size), UITheme.SelectionHl);
        DrawRect(new Rect2(Vector2.Zero, Size), UITheme.SelectionBorder, false, 1f);
    }
}
