/*
 * Two reserved command queue positions for a Waza effect; IsValid checks only MainEffectCmd for a
 * non-negative value. A default value has both at 0 and counts as valid, so use Invalid, which
 * sets both to -1, for the unset state.
 */
namespace BattleEngine.Section;

/// <summary>
/// 技エフェクト予約位置を保持する構造体（サーバコマンドキューへの予約用）
/// </summary>
public struct WazaEffectReservedPos
{
    public int MainEffectCmd;                     // メイン効果を発動するために用意した枠（コマンドの発行位置）
    public int PrevEffectCmd;                     // 前処理的な位置を発動させるための枠（コマンドの発行位置）

    // 有効なキュー位置かどうかをチェック
    public readonly bool IsValid() => MainEffectCmd >= 0;

    // 無効状態のインスタンスを作成
    public static WazaEffectReservedPos Invalid => new()
    {
        MainEffectCmd = -1,
        PrevEffectCmd = -1
    };
}
