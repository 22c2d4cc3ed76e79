using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request to change stat stages. Only the first TargetPokeCount of the five IDs count, and
/// RankVolume is signed, with negative values lowering the stage.
/// </summary>
public class FromEventRankEffectDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// ターゲットのポケモンID
    /// </summary>
    public byte[] TargetPokeID = new byte[5];

    /// <summary>
    /// 対象の数
    /// </summary>
    public byte TargetPokeCount;

    /// <summary>
    /// ランク操作要因
    /// </summary>
    public RankEffectCause Cause = RankEffectCause.Other;

    /// <summary>
    /// ランク操作要因とくせい
    /// </summary>
    public TokuseiNo TokuseiNo = TokuseiNo.Null;

    /// <summary>
    /// ランク操作項目
    /// </summary>
    public WazaRankEffect RankType = WazaRankEffect.None;

    /// <summary>
    /// ランク操作値
    /// </summary>
    public sbyte RankVolume;

    /// <summary>
    /// 表示するか
    /// </summary>
    public RankEffectViewType EffectViewType = RankEffectViewType.Enable;

    /// <summary>
    /// 原因アイテム
    /// </summary>
    public ushort ItemID;

    /// <summary>
    /// ランク変動演出番号
    /// </summary>
    public uint EffectSerial;

    /// <summary>
    /// メッセージ
    /// </summary>
    public StrParam Message = new();

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;

    /// <summary>
    /// デフォルトメッセージを使用することを抑制するか?
    /// </summary>
    public bool IsStandardMessageDisable;

    /// <summary>
    /// ランク上昇失敗メッセージを有効にするか
    /// </summary>
    public bool IsSpFailMessageDisplay;

    /// <summary>
    /// わざ効果に起因するか
    /// </summary>
    public bool ByWazaEffect;

    /// <summary>
    /// エフェクト直前に表示するエフェクトメッセージを有効にするか
    /// </summary>
    public bool IsPreEffectMessageEnable;

    /// <summary>
    /// 身代わりを挟んだ後にランクダウン操作をしたか
    /// </summary>
    public bool IsMigawariThrew;
}

/// <summary>
/// Reports whether any stage actually changed.
/// </summary>
public class FromEventRankEffectResult
{
    /// <summary>
    /// 実際に成功した場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to set each stat stage directly to the value given.
/// </summary>
public class FromEventRankSetDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;
    /// <summary>
    /// These fields have no initializer, so each stat stage is given as zero unless set.
    /// </summary>
    public byte Attack;
    public byte Defence;
    public byte SpAttack;
    public byte SpDefence;
    public byte Agility;
    public byte HitRatio;
    public byte AvoidRatio;
    public byte CriticalRank;
}

/// <summary>
/// Reports whether the stages were set.
/// </summary>
public class FromEventRankSetResult
{
    /// <summary>
    /// 実際に成功した場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to reset stages for the first PokeCount of the five IDs.
/// </summary>
public class FromEventRankResetDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte[] PokeID = new byte[5];
    /// <summary>
    /// Entries at or beyond this count are ignored.
    /// </summary>
    public byte PokeCount;
}

/// <summary>
/// Reports whether any stages were reset.
/// </summary>
public class FromEventRankResetResult
{
    /// <summary>
    /// 実際に成功した場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to restore stat stages for one Pokémon.
/// </summary>
public class RankFlatRecoverDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;
}

/// <summary>
/// Reports whether any stage was restored.
/// </summary>
public class RankFlatRecoverResult
{
    /// <summary>
    /// 実際に回復が行われた場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to weaken stat stages for one Pokémon.
/// </summary>
public class FromEventRankFlatWeakenDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;
}

/// <summary>
/// Reports whether at least one stage moved back by one or more.
/// </summary>
public class FromEventRankFlatWeakenResult
{
    /// <summary>
    /// 能力値ランクが１以上戻る効果が成功したとき
    /// true を返す。
    /// </summary>
    public bool IsSucceeded;
}
