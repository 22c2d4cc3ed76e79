using BattleEngine.Action;

namespace BattleEngine.Section;

/// <summary>
/// Request to damage one Pokémon and heal another by RecoverHP.
/// </summary>
public class FromEventDrainHPDescription
{
    /// <summary>
    /// 回復体の対象ポケモンID
    /// </summary>
    public byte RecoverPokeID = 0;

    /// <summary>
    /// ダメージを与える対象ポケモンID
    /// </summary>
    public byte DamagedPokeID = 0;

    /// <summary>
    /// 回復量
    /// </summary>
    public ushort RecoverHP;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// セットしていると、状態異常チェック判定をスキップする。
    /// </summary>
    public bool IsSkipFailCheckSP;
}

/// <summary>
/// Reports whether the drain took place.
/// </summary>
public class FromEventDrainHPResult
{
    /// <summary>
    /// 原因が成功したか
    /// </summary>
    public bool IsSucceeded;
}
