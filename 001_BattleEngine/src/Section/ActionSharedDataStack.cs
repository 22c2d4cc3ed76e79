/*
 * Stack of eight ActionSharedData objects, all allocated once in the constructor. Push clears the
 * next level as it enters it, Pop steps back down, and GetCurrent returns the active level.
 */
namespace BattleEngine.Section;

/// <summary>
/// アクションユニットの中で引き渡して良い情報のスタック
/// </summary>
public class ActionSharedDataStack
{
    private const int MaxDepth = 8;
    private readonly ActionSharedData[] _stack = new ActionSharedData[MaxDepth];
    private int _depth;

    public ActionSharedDataStack()
    {
        for (var i = 0; i < MaxDepth; i++) _stack[i] = new ActionSharedData();
    }

    public void Initialize()
    {
        _depth = 0;
        _stack[0].Clear();
    }

    public void Push()
    {
        // At depth seven Push does nothing, so any deeper push reuses the top level without
        // clearing it.
        if (_depth + 1 < MaxDepth)
        {
            _depth++;
            _stack[_depth].Clear();
        }
    }

    public void Pop()
    {
        if (_depth > 0) _depth--;
    }

    public ActionSharedData GetCurrent()
    {
        return _stack[_depth];
    }
}
