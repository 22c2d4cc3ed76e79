/*
 * Holds one ExpCalcWork per party slot, six in all, for experience and effort results. The
 * constructor clears every slot. IsExpExist returns true as soon as any slot has nonzero Exp, and
 * false when all six are zero.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// 経験値計算コンポ
/// </summary>
public class ExpCalcContainer
{
    /// <summary>
    /// ワーク配列。モンスターごとに増減値を持つ。
    /// </summary>
    public readonly ExpCalcWork[] Work = new ExpCalcWork[6];

    public ExpCalcContainer()
    {
        Clear();
    }

    /// <summary>
    /// 格納済みのデータを破棄する
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < Work.Length; i++)
            Work[i].Clear();
    }

    /// <summary>
    /// 経験値がある?
    /// </summary>
    /// <returns>trueならある、falseならない。</returns>
    public bool IsExpExist()
    {
        for (int i = 0; i < Work.Length; i++)
        {
            if (Work[i].Exp != 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 他のコンポの内容を合成する
    /// </summary>
    /// <param name="rhs">合成対象</param>
    public void Merge(ExpCalcContainer rhs)
    {
        // Combines slot i with rhs slot i. The rules for combining two slots belong to
        // ExpCalcWork.Merge.
        for (int i = 0; i < Work.Length; i++)
            Work[i].Merge(rhs.Work[i]);
    }
}
