using BattleEngine.Adapter;
using BattleEngine.Section;

namespace BattleEngine.Director
{
    /// <summary>
    /// 戦闘側がサーバに問い合わせる為のクエリインターフェイス
    /// </summary>
    public interface IServerQuery
    {
        /// <summary>
        /// 通信アダプタ初期化
        /// </summary>
        void InitAllAdapter();

        /// <summary>
        /// シリアルNoの初期化
        /// </summary>
        void InitSendDataSerialNo();

        /// <summary>
        /// クライアントへの要求
        /// </summary>
        ServerRequestResult SendRequest(CommunicationDataID dataID);

        /// <summary>
        /// クライアントへの要求（１体のみ）
        /// </summary>
        ServerRequestResult SendRequestAlone(CommunicationDataID dataID, byte clientID);

        /// <summary>
        /// 指定した要求への返信の受信を待つ
        /// </summary>
        bool WaitAllReceiveReply(uint serverRequestNo);

        /// <summary>
        /// 指定した要求への返信の受信を待つ（１体のみ）
        /// </summary>
        bool WaitReceiveReply(uint serverRequestNo, byte clientID);

        /// <summary>
        /// 戦闘結果の設定
        /// </summary>
        void SetBattleResult();

        /// <summary>
        /// クライアントの制限時間が過ぎたか
        /// </summary>
        bool IsClientLimitTimeOver();

        /// <summary>
        /// クライアントの制限時間の記憶
        /// </summary>
        void StoreClientLimitTime(uint serverRequestNo);

        /// <summary>
        /// クライアントの存在をチェック
        /// </summary>
        bool IsClientExist(byte clientID);

        /// <summary>
        /// FRONTIER以外では使用不可
        /// 受信指示(技選択/どうぐ選択/テレビ参加選択)の復元
        /// </summary>
        void RestoreActionData(ClientInstruction instruction);

        /// <summary>
        /// FRONTIER以外では使用不可
        /// 受信指示(割り込み選択)の復元
        /// </summary>
        void RestoreIntrudePokeData(ClientInstruction instruction);

        /// <summary>
        /// 指定した要求への返信から、（割り込みを含む）入力待ちを取得
        /// </summary>
        void GetOutClientInstructionFromUnProcessedReplyData(ClientInstruction instruction, uint serverRequestNo);

        /// <summary>
        /// 指定した要求への返信から、（割り込みを含む）入力待ちを取得
        /// </summary>
        void GetOutClientInstructionFromUnProcessedReplyData(ClientInstruction instruction, uint serverRequestNo, byte clientID);

        /// <summary>
        /// 受信アダプタ群の内の該当するクライアントIDをもつ受信アダプタを取得
        /// </summary>
        ReceiveAdapter GetReceiveAdapter(byte clientID);

        /// <summary>
        /// バトルドライバを取得
        /// </summary>
        IBattleDriverQuery GetBattleDriver();

        /// <summary>
        /// サーバリクエストジェネレータを取得
        /// </summary>
        IServerRequestGeneratorQuery GetServerRequestGenerator();

        /// <summary>
        /// 変更が入っているかのチェック
        /// </summary>
        bool IsChangeSelectedInReplyData(uint serverRequestNo, byte playerClientID);

        /// <summary>
        /// 敵が出すポケモンを取得
        /// </summary>
        uint GetEnemyPutPokeIDFromReplyData(uint serverRequestNo, byte enemyClientID);

        /// <summary>
        /// [CMDCHECK] クライアントの制限時間を復元
        /// </summary>
        void CMDCHECK_RestoreClientLimitTime();

        /// <summary>
        /// [CMDCHECK] 現在の情報からコマンド用セーブデータを作成
        /// </summary>
        void CMDCHECK_Make();
    }

    /// <summary>
    /// サーバリクエストジェネレータの戦闘側で使用するクエリ
    /// （個別対応用メソッド）
    /// </summary>
    public interface IServerRequestGeneratorQuery
    {
        /// <summary>
        /// 対面相手が変化した場合、その変化を、変化を受けた対面ポケモン側のジェネレータに通知
        /// </summary>
        void SetSendData_ConfirmCounterPokeChange(uint pokeID);
    }

    /// <summary>
    /// サーバーリクエスト関連の定数
    /// </summary>
    public static class ServerRequestConstants
    {
        /// <summary>サーバリクエストナンバー未設定値</summary>
        public const uint RequestNoNull = 0;
    }

    /// <summary>
    /// サーバリクエスト要求結果
    /// </summary>
    public struct ServerRequestResult
    {
        /// <summary>サーバリクエストナンバー</summary>
        public uint ServerRequestNo;

        /// <summary>割り込みコード</summary>
        public InterruptCode InterruptCode;

        /// <summary>逃走に成功したか</summary>
        public bool IsEscapeSucceeded;
    }
}
