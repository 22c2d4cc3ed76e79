/*
 * Runs a four-step exchange with the server through repeated Process calls, using GetProgress as
 * the step counter. Step 0 sends the client limit-time request. Step 1 polls until every reply has
 * arrived and then stores the client limit time. Step 2 sends the sync request, and step 3 polls
 * for its replies before returning Terminate. _requestResult carries the current request number
 * between calls, and step 2 overwrites it, so the store in step 1 must come first.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

//------------------------------------------------------------------------------
/**
 * @brief   クライアントとの時刻同期
 */
//------------------------------------------------------------------------------
public class SyncClientLimitTimeTask : TurnBattleTaskProcess {
    /////////////////////////////////////////////////////
    // 定数宣言
    /////////////////////////////////////////////////////
    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("SyncClientLimitTime");

    /////////////////////////////////////////////////////
    // 構造体宣言
    /////////////////////////////////////////////////////
    public struct Description {
        public int Dummy;
    }

    /////////////////////////////////////////////////////
    // クラス宣言
    /////////////////////////////////////////////////////
    private ServerRequestResult _requestResult;

    /////////////////////////////////////////////////////
    // クラス実装
    /////////////////////////////////////////////////////
    //--------------------------------------------------------------------------
    /**
     * @brief   コンストラクタ
     */
    //--------------------------------------------------------------------------
    public SyncClientLimitTimeTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData) {
    }

    //--------------------------------------------------------------------------
    /**
     * @brief   プロセス処理実行
     */
    //--------------------------------------------------------------------------
    public override ProcessResult Process() {
        // Returning Break on each path except completion hands control back, and the caller
        // re-enters Process here on its next call.
        var progress = GetProgress();
        switch (progress) {
        case 0:
            // クライアントに制限時間を送る
            SendClientLimitTimeRequest();
            // Progress moves on right after sending, so the next call waits for replies instead of
            // sending again.
            IncrementProgress();
            break;
        case 1:
            // 送信完了を待つ
            if (WaitReply()) {
                // クライアントからの制限時間を保存
                StoreClientLimitTime();
                // Progress moves only once the replies are in. Until then this step repeats on
                // every call.
                IncrementProgress();
            }
            break;
        case 2:
            // クライアントと核時刻同期 制限時刻はサーバーからわかる
            SendSyncRequest();
            IncrementProgress();
            break;
        case 3:
            // 同期完了を待つ
            if (WaitReply()) {
                // Terminate is returned only here, after the sync request's replies have all
                // arrived.
                return ProcessResult.Terminate;
            }
            break;
        }
        return ProcessResult.Break;
    }

    private void SendClientLimitTimeRequest() {
        _requestResult = GetServer().SendRequest(CommunicationDataID.SendClientLimitTime_Request);
    }

    private bool WaitReply() {
        // Polls for the request number stored by the most recent send, which is the limit-time
        // request at step 1 and the sync request at step 3.
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void StoreClientLimitTime() {
        // Uses the limit-time request's number, which is still in _requestResult because
        // SendSyncRequest has not run yet.
        GetServer().StoreClientLimitTime(_requestResult.ServerRequestNo);
    }

    private void SendSyncRequest() {
        _requestResult = GetServer().SendRequest(CommunicationDataID.SyncClientLimitTime_Request);
    }
}
