using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request for healing one Pokémon. The fail-message and effect flags default to on.
/// </summary>
public class RecoverHPDescription
{
    /// <summary>
    /// 回復量
    /// </summary>
    public ushort RecoverHP;

    /// <summary>
    /// 使用者のポケモンID
    /// </summary>
    public byte UserPokeID = 0;

    /// <summary>
    /// 回復対象のポケモンID
    /// </summary>
    public byte TargetPokeID = 0;

    /// <summary>
    /// 回復アイテムなら、そのアイテム番号
    /// </summary>
    public ushort ItemID;

    /// <summary>
    /// 成功時のメッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;

    /// <summary>
    /// 失敗メッセージ (HP満タン時) を表示する?
    /// </summary>
    public bool IsDisplayFailMessage_HPFull;

    /// <summary>
    /// 失敗メッセージ (状態異常で回復失敗) を表示する?
    /// </summary>
    public bool IsDisplayFailMessage_SP = true;

    /// <summary>
    /// 成功時に回復エフェクトを再生する?
    /// </summary>
    public bool IsDisplayRecoverEffect = true;

    /// <summary>
    /// セットしていると、状態異常チェック判定をスキップする。
    /// </summary>
    public bool IsSkipFailCheckSP;
}

/// <summary>
/// Result is false when no HP was actually restored.
/// </summary>
public class RecoverHPResult
{
    /// <summary>
    /// 実際に回復させたのなら true、
    /// 回復させなかったのなら false を返します。
    /// </summary>
    public bool IsRecovered;
}

/// <summary>
/// Asks whether a unit can be healed, optionally ignoring status conditions.
/// </summary>
public class CheckRecoverHPDescription
{
    /// <summary>
    /// 回復対象の unit。
    /// </summary>
    public BattleUnit Unit;

    /// <summary>
    /// 状態異常の回復判定を行わないことを意味するフラグ
    /// </summary>
    public bool IsSkipFailCheckSP;
}

/// <summary>
/// Holds the failure cause only when healing would fail.
/// </summary>
public class CheckRecoverHPResult
{
    /// <summary>
    /// 回復に失敗していたとき、失敗理由を格納する
    /// </summary>
    public HpRecoverFailCause Cause;
}
