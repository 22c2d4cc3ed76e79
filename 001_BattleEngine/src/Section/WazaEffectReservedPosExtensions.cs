using BattleEngine.ServerCommand;

namespace BattleEngine.Section;

/// <summary>
/// WazaEffectReservedPos の拡張メソッド
/// </summary>
public static class WazaEffectReservedPosExtensions
{
    /// <summary>
    /// ServerCommandQueue領域を技エフェクト用に予約する
    /// </summary>
    /// <param name="self">予約位置構造体</param>
    /// <param name="queue">コマンドキュー</param>
    public static void Reserve(this ref WazaEffectReservedPos self, ServerCommandQueue queue)
    {
        // The preparatory slot is reserved first; the ref receiver means the caller's variable,
        // not a copy, is overwritten.
        self.PrevEffectCmd = queue.ReservePutPos();  // 技エフェクト（前処理用）
        self.MainEffectCmd = queue.ReservePutPos();  // 技エフェクト（メイン用）
    }
}
