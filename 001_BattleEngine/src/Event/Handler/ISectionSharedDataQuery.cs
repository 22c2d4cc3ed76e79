using BattleEngine.Core.Types;

namespace BattleEngine.Event.Handler
{
    /// <summary>Section用の情報共有用インターフェイス</summary>
    public interface ISectionSharedDataQuery
    {
        /// <summary>カレントが積極的な割り込み行動か</summary>
        bool GetCurrentIsInterruptAction();

        /// <summary>いまやってるマジックコート技へのIDなど登録</summary>
        void AddCurrentMagicCoatAction(uint pokeID, byte targetPokeID, PokePosition targetPos);

        /// <summary>現在の技へのIDなど登録</summary>
        void AddCurrentSubEffectPoke(uint pokeID);
    }
}
