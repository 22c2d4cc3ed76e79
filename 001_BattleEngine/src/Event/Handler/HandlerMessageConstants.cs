namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ハンドラ用のメッセージ定数
    /// </summary>
    public static class HandlerMessageConstants
    {
        /// <summary>メッセージパラメータの文字列大小タイプ（大小）</summary>
        public const byte StrTypeSet = 2;

        /// <summary>マジックコート発動メッセージID</summary>
        public const ushort MsgIdMagicCoatExe = 0;
    }
}
