using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Action;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request to add a field effect. Effect defaults to Max and must be set, and Ground is used only
/// for terrain changes.
/// </summary>
public class FieldEffectAddDescription
{
    /// <summary>
    /// わざ使用者のポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// フィールド効果種。
    /// </summary>
    public FieldEffectType Effect = FieldEffectType.Max;

    /// <summary>
    /// ターン状態の継続コンテ
    /// </summary>
    public SickCont Cont;

    /// <summary>
    /// グラウンドを指定。
    /// </summary>
    public BattleGround Ground = BattleGround.None;

    /// <summary>
    /// グラウンドを変化させる理由
    /// </summary>
    public ChangeTerrainCause GroundCause = ChangeTerrainCause.Other;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// 成功時UI演出ID
    /// </summary>
    public ushort SuccessEffectNo = 269;

    /// <summary>
    /// 成功メッセージを無効にします。
    /// </summary>
    public bool IsSuccessMessageDisable;

    /// <summary>
    /// 依存ポケモンを追加するか
    /// </summary>
    public bool IsAddDependPoke;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;
}

/// <summary>
/// Reports whether the field effect was added.
/// </summary>
public class FieldEffectAddResult
{
    /// <summary>
    /// 実際に効果を付与したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to remove a field effect. When DependPoke is set, removal depends on that unit.
/// </summary>
public class FromEventFieldEffectRemoveDescription
{
    /// <summary>
    /// フィールド効果種。
    /// </summary>
    public FieldEffectType Effect = FieldEffectType.Max;

    /// <summary>
    /// 依存先が指定されている時に除去を行うか。nullの場合はチェック判定無し
    /// </summary>
    public BattleUnit DependPoke;
}

/// <summary>
/// Reports whether the field effect was removed.
/// </summary>
public class FromEventFieldEffectRemoveResult
{
    /// <summary>
    /// 実際に効果を除去したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}
