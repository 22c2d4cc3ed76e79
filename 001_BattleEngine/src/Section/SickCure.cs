using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request to cure conditions. Only the first TargetPokeCount of the six IDs count, and the default
/// covers every Pokémon status condition.
/// </summary>
public class CureSickDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 回復する状態異常
    /// </summary>
    public WazaSickExtended Sick = WazaSickExtended.AllPokeSick;

    /// <summary>
    /// 回復対象ポケモン
    /// </summary>
    public byte[] TargetPokeID = new byte[6];

    /// <summary>
    /// 回復対象のポケの数
    /// </summary>
    public byte TargetPokeCount;

    /// <summary>
    /// 回復原因アイテム
    /// </summary>
    public ushort ItemID;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;

    /// <summary>
    /// 専用成功メッセージ
    /// </summary>
    public StrParam SuccessSpMessage = new();

    /// <summary>
    /// メッセージ表示を省くかどうか
    /// </summary>
    public bool IsStandardMessageDisable;
}

/// <summary>
/// IsPokeCured has twelve slots, so it is sized beyond the six-entry target list.
/// </summary>
public class CureSickResult
{
    /// <summary>
    /// 実際に状態異常を治した場合は true を返します。
    /// </summary>
    public bool IsCured;

    /// <summary>
    /// ポケモンごとの成否。
    /// </summary>
    public bool[] IsPokeCured = new bool[12];
}
