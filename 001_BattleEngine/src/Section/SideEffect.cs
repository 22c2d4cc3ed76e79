using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Field;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request to add a side effect. Effect and Side default to their Max and SideCount sentinels, so
/// both must be set.
/// </summary>
public class SideEffectAddDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// サイド効果種。
    /// </summary>
    public BtlSideEffect Effect = BtlSideEffect.Max;

    /// <summary>
    /// ターン状態の継続コンテ
    /// </summary>
    public SickCont Cont;

    /// <summary>
    /// 付加するサイド
    /// </summary>
    public BattleSide Side = BattleSide.SideCount;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// SuccessMessageのarg0にexpand sideを入れる。
    /// </summary>
    public bool IsReplaceSuccessMessageArgs0ByExpandSide;

    /// <summary>
    /// 成功時UI演出ID
    /// </summary>
    public ushort SuccessEffectNo = 269;
}

/// <summary>
/// Reports whether the side effect was added.
/// </summary>
public class SideEffectAddResult
{
    /// <summary>
    /// 実際に効果を付与したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to remove the side effects marked in the four-byte Flags from Side.
/// </summary>
public class SideEffectRemoveDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 対象サイド
    /// </summary>
    public BattleSide Side = BattleSide.SideCount;

    /// <summary>
    /// 除去効果フラグ
    /// </summary>
    public byte[] Flags = new byte[4];

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsTokuseiWindowDisplay;
}

/// <summary>
/// Reports whether anything was removed.
/// </summary>
public class SideEffectRemoveResult
{
    /// <summary>
    /// 実際に取り除けた場合は true を返します。
    /// </summary>

    public bool IsSucceeded;
}

/// <summary>
/// Uses the same side and Flags layout as removal.
/// </summary>
public class SideEffectSleepDescription
{
    /// <summary>
    /// 第二引数で渡したポケモンが目覚める際には入れること
    /// </summary>
    public bool WakeUpFlag;

    /// <summary>
    /// 対象サイド
    /// </summary>
    public BattleSide Side = BattleSide.SideCount;

    /// <summary>
    /// 除去効果フラグ
    /// </summary>
    public byte[] Flags = new byte[4];
}

/// <summary>
/// Reports whether the change was made.
/// </summary>
public class SideEffectSleepResult
{
    /// <summary>
    /// 変更できた場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Both sides default to SideCount and must be set. CheckFunc chooses what is swapped.
/// </summary>
public class SideEffectSwapDescription
{
    public BattleSide Side1 = BattleSide.SideCount;
    public BattleSide Side2 = BattleSide.SideCount;
    public SideEffectSwapCheckFunc CheckFunc;
}

/// <summary>
/// Reports whether a swap happened.
/// </summary>
public class SideEffectSwapResult
{
    /// <summary>
    /// 入れ替えが行われた場合は true を返します。
    /// </summary>
    public bool IsChanged;
}
