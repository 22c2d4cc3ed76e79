using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request to overwrite stat values. Each value is used only when its matching Is...Enable flag is
/// set, so a zero with the flag off is not written.
/// </summary>
public class FromEventSetPowerDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// 攻撃操作値
    /// </summary>
    public ushort Attack;
    /// <summary>
    /// 防御操作値
    /// </summary>
    public ushort Defence;
    /// <summary>
    /// 特攻操作値
    /// </summary>
    public ushort SpAttack;
    /// <summary>
    /// 特防操作値
    /// </summary>
    public ushort SpDefence;
    /// <summary>
    /// 素早さ操作値
    /// </summary>
    public ushort Agility;

    /// <summary>
    /// 攻撃操作を行う判定要素を有効にするか
    /// </summary>
    public bool IsAttackEnable;

    /// <summary>
    /// 防御操作を行う判定要素を有効にするか
    /// </summary>
    public bool IsDefenceEnable;

    /// <summary>
    /// 特攻操作を行う判定要素を有効にするか
    /// </summary>
    public bool IsSpAttackEnable;

    /// <summary>
    /// 特防操作を行う判定要素を有効にするか
    /// </summary>
    public bool IsSpDefenceEnable;

    /// <summary>
    /// 素早さ操作を行う判定要素を有効にするか
    /// </summary>
    public bool IsAgilityEnable;
}

/// <summary>
/// Reports whether any stat value was overwritten.
/// </summary>
public class FromEventSetPowerResult
{
    /// <summary>
    /// 実際に状態値書き換えが行われたら true
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to replace a Pokémon's types with NextType.
/// </summary>
public class FromEventChangePokeTypeDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 変更後タイプ
    /// </summary>
    public PokeTypePair NextType;

    /// <summary>
    /// 変更終了時のわざメッセージ
    /// </summary>
    public StrParam ChangedMessage = new();

    /// <summary>
    /// デフォルトメッセージを使用することを抑制するか?
    /// </summary>
    public bool IsStandardMessageDisable;

    /// <summary>
    /// 変化失敗時にもメッセージを表示するか?
    /// </summary>
    public bool IsFailMessageEnable;

    /// <summary>
    /// 表示要因
    /// </summary>
    public ExTypeCause ExTypeCause = ExTypeCause.None;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;
}

/// <summary>
/// Reports whether the types were changed.
/// </summary>
public class FromEventChangePokeTypeResult
{
    /// <summary>
    /// 実際に変化させた場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to add a type to a Pokémon. The default type is Normal, so ExType must be set
/// explicitly.
/// </summary>
public class FromEventExtendPokeTypeDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// たしたいタイプ
    /// </summary>
    public PokeType ExType = PokeType.Normal;

    /// <summary>
    /// 表示要因
    /// </summary>
    public ExTypeCause ExTypeCause = ExTypeCause.None;
}

/// <summary>
/// Reports whether the type was added.
/// </summary>
public class FromEventExtendPokeTypeResult
{
    /// <summary>
    /// 実際に変化させた場合は true を返す
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to change form. By default it plays the effect, fails on a fainted Pokémon and resets
/// the form when the Pokémon leaves the field.
/// </summary>
public class FromEventFormChangeDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 変更後フォルム
    /// </summary>
    public FormNo FormNo = FormNo.None;

    /// <summary>
    /// 変身演出を入れるか
    /// </summary>
    public bool IsDisplayChangeEffect = true;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// 参照先に指定したポケモンが再出場するタイミングでフォルムチェンジ値をリセットするか?
    /// </summary>
    public bool IsDontResetFormByOut;

    /// <summary>
    /// このイベント実行時に指定したポケモンが瀕死状態であっても、フォルムチェンジを成功させるか?
    /// </summary>
    public bool IsEnableInCaseOfDead;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;
}

/// <summary>
/// Reports whether the form was changed.
/// </summary>
public class FromEventFormChangeResult
{
    /// <summary>
    /// 実際にフォルムチェンジさせた場合は true を返します。
    /// </summary>
    public bool IsChanged;
}
