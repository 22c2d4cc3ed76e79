using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ハンドラ用のメインモジュール
    /// </summary>
    public interface IHandlerMainModule : IMainModuleQuery
    {
        /// <summary>プレイヤーが使っているクライアントID</summary>
        byte GetPlayerClientID();

        /// <summary>戦闘からの逃げる可能か</summary>
        bool IsEscapeEnableBattle();

        /// <summary>技の効果フェイズか</summary>
        bool IsWazaEffectEnable();

        /// <summary>戦闘の種類</summary>
        BattleCompetitor GetCompetitor();

        /// <summary>立っているセットアップ済みフラグを返す</summary>
        bool GetSetupStatusFlag(byte flag);

        /// <summary>ランダムメソッド</summary>
        uint GetRand(uint range);

        /// <summary>場の状態取得</summary>
        object GetFieldSituation();

        /// <summary>設定上のデフォ天気</summary>
        BattleWeather GetDefaultWeather();
    }
}
