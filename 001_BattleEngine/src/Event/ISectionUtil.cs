using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event
{
    /// <summary>
    /// Sectionのユーティリティ処理
    /// </summary>
    public interface ISectionUtil
    {
        /// <summary>
        /// 必中判定
        /// </summary>
        bool CheckMustHit(BattleUnit attacker, BattleUnit defender);

        /// <summary>
        /// 素ダメージ計算
        /// </summary>
        uint CalcBaseDamage(in BaseDamageParams parms);

        /// <summary>
        /// なつき度を取得(getFriendship)
        /// </summary>
        byte GetFriendship(BattleUnit poke);
    }
}
