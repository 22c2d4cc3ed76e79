
/*
 * Identifies the kinds of data exchanged between client and server, the direction each message
 * travels, and the numbering of server requests. The data kinds come in Request/Reply pairs, and
 * each reply directly follows its request. Num marks the end of each enum and gives its count.
 */
namespace BattleEngine.Adapter;

/// <summary>Client-server data kind (legacy ClientServerDataID).</summary>
public enum CommunicationDataID : int
{
    None = 0,
    /// <summary>
    /// Values are implicit from None = 0, so each request is odd and its reply is the next even
    /// value: Setup_Request = 1 and Setup_Reply = 2.
    /// </summary>
    Setup_Request,
    Setup_Reply,
    PokeChangeAfterFirstPokeIn_Request,
    PokeChangeAfterFirstPokeIn_Reply,
    SelectAction_Request,
    SelectAction_Reply,
    SelectCoverPoke_Request,
    SelectCoverPoke_Reply,
    ConfirmCounterPokeChange_Request,
    ConfirmCounterPokeChange_Reply,
    SelectChangePoke_Request,
    SelectChangePoke_Reply,
    SelectChangeOrEscape_Request,
    SelectChangeOrEscape_Reply,
    ServerCommandFirstBattleIn_Request,
    ServerCommandFirstBattleIn_Reply,
    ServerCommandPokeChangeAfterFirstPokeIn_Request,
    ServerCommandPokeChangeAfterFirstPokeIn_Reply,
    ServerCommandAfterActionSelect_Request,
    ServerCommandAfterActionSelect_Reply,
    ServerCommandAfterCoverPokeSelect_Request,
    ServerCommandAfterCoverPokeSelect_Reply,
    ServerCommandAfterInterruptPokeChange_Request,
    ServerCommandAfterInterruptPokeChange_Reply,
    ServerCommandEscapeByChangeOrEscape_Request,
    ServerCommandEscapeByChangeOrEscape_Reply,
    ServerCommandIntrudePokeIn_Request,
    ServerCommandIntrudePokeIn_Reply,
    NotifyTimeUp_Request,
    NotifyTimeUp_Reply,
    ExitWildWin_Request,
    ExitWildWin_Reply,
    ExitWildLose_Request,
    ExitWildLose_Reply,
    ExitWildForce_Request,
    ExitWildForce_Reply,
    ExitComm_Request,
    ExitComm_Reply,
    ExitNPC_Request,
    ExitNPC_Reply,
    ExitBattleSpotTrainer_Request,
    ExitBattleSpotTrainer_Reply,
    ExitFadeOut_Request,
    ExitFadeOut_Reply,
    QuitBattle_Request,
    QuitBattle_Reply,
    ExitWildCapture_Request,
    ExitWildCapture_Reply,
    SendLatestReply_Request,
    SendLatestReply_Reply,
    SendClientLimitTime_Request,
    SendClientLimitTime_Reply,
    SyncClientLimitTime_Request,
    SyncClientLimitTime_Reply,
    SyncBattleEnv_Request,
    SyncBattleEnv_Reply,
    /// <summary>
    /// Num is 57, one past SyncBattleEnv_Reply at 56.
    /// </summary>
    Num,
}

/// <summary>Client-server route ID (legacy ClientServerRouteID).</summary>
public enum CommunicationRouteID : int
{
    /// <summary>
    /// Num is 3, after ServerRequest = 1 and ClientReply = 2.
    /// </summary>
    Invalid = 0,
    ServerRequest,
    ClientReply,
    Num,
}

/// <summary>Server request incremental No constants.</summary>
public static class ServerRequestNoConstants
{
    /// <summary>
    /// Request numbers start at Min, so 0 is left free to mean no request.
    /// </summary>
    public const ulong Null = 0;
    public const ulong Min = 1;
}
