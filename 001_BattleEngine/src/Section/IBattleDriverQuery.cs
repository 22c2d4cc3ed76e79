namespace BattleEngine.Section;

/// <summary>
/// Director 側から見たバトルドライバ（ポケモンチェンジ要求の参照と初期化）。
/// </summary>
public interface IBattleDriverQuery
{
    /// <summary>バトル開始時の初期化</summary>
    void Initialize();

    /// <summary>直前のサーバー処理で出たポケモンチェンジ要求</summary>
    PokeChangeRequest GetPokeChangeRequest();
}
