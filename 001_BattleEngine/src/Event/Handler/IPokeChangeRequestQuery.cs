namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ポケモン交代要求のクエリ
    /// </summary>
    public interface IPokeChangeRequestQuery
    {
        /// <summary>ポケモン交代要求が存在するか</summary>
        bool IsExist();

        /// <summary>引数のクライアントIDのポケモン交代要求数を取得</summary>
        byte GetCount(byte clientId);
    }
}
