namespace BattleEngine.MainSystem
{
    /// <summary>
    /// 捕獲情報
    /// </summary>
    public struct CaptureRecord
    {
        /// <summary>捕獲したクライアントID</summary>
        public byte ClientId;

        /// <summary>捕まえたポケモンのBattleUnitID</summary>
        public uint PokeId;

        /// <summary>つかったボール</summary>
        public ushort BallItemId;
    }
}
