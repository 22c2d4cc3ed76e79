using BattleEngine.BattleEnv;

namespace BattleEngine.Event.Handler
{
    /// <summary>Section用のユーティリティAPI抽象</summary>
    public interface ISectionUtilQuery
    {
        /// <summary>戦闘が終了できる状態か</summary>
        bool CheckShowdown(BattleEnv.BattleEnv env);

        /// <summary>戦闘追加チェック 強制終了無視してスキップする処理</summary>
        bool CheckSkipBattleAfterShowdown(BattleEnv.BattleEnv env);
    }
}
