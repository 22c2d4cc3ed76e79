using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor.Party
{
    /// <summary>
    /// 型ハッシュで指定することで使うクラスを差し替える。
    /// </summary>
    public interface IBattleUnitFactory
    {
        /// <summary>バトルユニットの生成</summary>
        BattleUnit CreateBattleUnit(ulong typeHash, IFieldStatusQuery fieldStatus);

        /// <summary>素パラメータの生成</summary>
        IUnitSourceParameter CreateUnitSourceParameter(ulong typeHash);
    }
}
