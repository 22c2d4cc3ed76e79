using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// フリーフォールのチェック
    /// </summary>
    public interface IFreeFallChecker
    {
        /// <summary>フリーフォールを使用しているポケモンか</summary>
        bool CheckFreeFallUserPoke(BattleUnit unit);

        /// <summary>フリーフォールしているポケモンか</summary>
        bool CheckFreeFallPoke(BattleUnit unit);
    }
}
