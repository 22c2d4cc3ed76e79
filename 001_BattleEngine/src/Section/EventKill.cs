using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request to make a Pokémon faint directly. By default it is skipped if the target has already
/// fainted.
/// </summary>
public class FromEventKillDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte UserPokeID = 0;

    /// <summary>
    /// 処理対象ポケモンID
    /// </summary>
    public byte TargetPokeID = 0;

    /// <summary>
    /// ワザ記録値
    /// </summary>
    public WazaNo RecordWazaNo = WazaNo.Null;

    /// <summary>
    /// 死亡原因
    /// </summary>
    public DamageCause DeadCause = DamageCause.Other;

    /// <summary>
    /// ひんし退場時の表示メッセージ
    /// </summary>
    public StrParam Message = new();

    /// <summary>
    /// ひんし状態でも実行する
    /// </summary>
    public bool IsDeadPokeEnable;

    /// <summary>
    /// ひんし時の汎用処理を無効にする
    /// </summary>
    public bool IsDisableDeadProcess;
}

/// <summary>
/// Reports whether the Pokémon was made to faint.
/// </summary>
public class FromEventKillResult
{
    /// <summary>
    /// 成功したら true を返します
    /// </summary>
    public bool IsKilled;
}

/// <summary>
/// Request to check whether a Pokémon has fainted.
/// </summary>
public class FromEventDeadCheckDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;
}

/// <summary>
/// True when the Pokémon has fainted.
/// </summary>
public class FromEventDeadCheckResult
{
    /// <summary>
    /// ひんし状態なら true を返します。
    /// </summary>
    public bool IsChecked;
}
