/*
 * Remembers, per poke ID, the type affinity recorded for a move's target and whether floating
 * caused no effect. Each array has 256 entries, so every byte ID indexes in range. Init clears all
 * three arrays before reuse.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// ワザの対象ごとのタイプ相性の記録（ふゆうで無効になったかも覚える）。
/// </summary>
public class DmgAffRec
{
    private const int PokeIdMax = 256;

    private readonly bool[] _enable = new bool[PokeIdMax];
    private readonly BattleTypeAffinity[] _affinity = new BattleTypeAffinity[PokeIdMax];
    private readonly bool[] _noEffectByFloating = new bool[PokeIdMax];

    public void Init()
    {
        System.Array.Clear(_enable);
        System.Array.Clear(_affinity);
        System.Array.Clear(_noEffectByFloating);
    }

    public void Add(byte pokeId, BattleTypeAffinity affinity, bool isNoEffectByFloating)
    {
        _enable[pokeId] = true;
        _affinity[pokeId] = affinity;
        _noEffectByFloating[pokeId] = isNoEffectByFloating;
    }

    /// <summary>記録した相性（記録がなければ等倍）</summary>
    public BattleTypeAffinity GetIfEnable(byte pokeId) => _enable[pokeId] ? _affinity[pokeId] : BattleTypeAffinity.Times1;

    /// <summary>
    /// The enable check keeps an unrecorded ID false; Add overwrites any earlier record for the
    /// same ID.
    /// </summary>
    public bool IsNoEffectByFloatingStatus(byte pokeId) => _enable[pokeId] && _noEffectByFloating[pokeId];
}
