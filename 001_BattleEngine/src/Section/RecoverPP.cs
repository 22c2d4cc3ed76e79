using BattleEngine.Action;

namespace BattleEngine.Section;

/// <summary>
/// Request to restore PP on the move at WazaIdx.
/// </summary>
public class FromEventRecoverPPDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 回復するわざの位置
    /// </summary>
    public byte WazaIdx;

    /// <summary>
    /// 回復させる量
    /// </summary>
    public byte Volume;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// ひんしのポケモンでも判定に含める
    /// </summary>
    public bool IsDeadPokeEnable;

    /// <summary>
    /// 外部pp(ちえのなみきなど)を減らす場合は true
    /// </summary>
    public bool IsSurfacePP;
}

/// <summary>
/// Reports whether PP was restored.
/// </summary>
public class FromEventRecoverPPResult
{
    public bool IsSucceeded;
}
