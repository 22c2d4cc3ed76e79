/*
 * Fixed-damage data in five parallel six-slot arrays: index i of each array describes the same
 * target, giving its unit, damage, type affinity, critical kind and KoraeruCause.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// 固定ダメージ用パラメーター
/// </summary>
public class DamageProcParams
{
    public BattleUnit[] Unit = new BattleUnit[6]; // 対象ポケモン
    public ushort[] Dmg = new ushort[6]; // ダメージ
    public BattleTypeAffinity[] AffAry = new BattleTypeAffinity[6]; // 対象ポケモンのタイプ相性
    public CriticalType[] CriticalTypes = new CriticalType[6]; // 急所の種類
    public SurviveCause[] KoraeruCause = new SurviveCause[6]; // 耐えた要因
}
