namespace BattleEngine.Section;

/// <summary>
/// セクション処理の中断理由。サーバーはこの値で次に何を求めるか（交代の選択、バトル終了など）を決める。
/// </summary>
public enum InterruptCode
{
    /// 中断なし
    None = 0,
    /// 中断なし（None と同じ値）
    Default = None,
    /// ターン途中のポケモン入れ替え（とんぼがえり等）
    PokeChange,
    /// 倒れたポケモンの代わりを選ぶ
    PokeCover,
    /// 経験値・レベルアップの処理
    LevelUp,
    /// 決着がついた
    QuitShowdown,
    /// 逃げた
    QuitEscape,
    /// ターン数の上限に達した
    QuitTurnover,
}
