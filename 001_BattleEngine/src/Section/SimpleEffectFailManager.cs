namespace BattleEngine.Section;

/// <summary>
/// 簡易Effect管理
/// </summary>
public class SimpleEffectFailManager
{
    public enum FailCause
    {
        Limit = 0,          // 回数制限
        Migawari = 1,       // みがわり
        OtherEffects = 2,   // その他の効果
    }

    /// <summary>
    /// Null means no cause has been reported since creation or the last Clear.
    /// </summary>
    private FailCause? _cause;

    /// <summary>
    /// 効果失敗の原因を通知する
    /// </summary>
    /// <param name="cause">効果失敗の原因</param>
    public void AddCause(FailCause cause)
    {
        // Overwrites any earlier cause, so only the most recent one is kept.
        _cause = cause;
    }

    /// <summary>
    /// 効果失敗の原因を取得する
    /// </summary>
    /// <returns>cause 効果失敗の原因（なければnull）</returns>
    public FailCause? GetCause()
    {
        return _cause;
    }

    /// <summary>
    /// 効果失敗の原因が存在するか
    /// </summary>
    public bool HasCause => _cause.HasValue;

    /// <summary>
    /// 状態をクリアする
    /// </summary>
    public void Clear()
    {
        _cause = null;
    }
}
