using BattleEngine.Core.Types;

namespace BattleEngine.Field
{
    /// <summary>
    /// 封印チェック情報
    /// </summary>
    public interface IFuinChecker
    {
        /// <summary>味方のポケモンIDかどうか</summary>
        bool IsFriendPokeID(byte attackerPokeID, byte fuinPokeID);

        /// <summary>ポケモンが技を使用できるかどうか</summary>
        bool CanUnitUseMove(byte pokeID, WazaNo waza);
    }
}
