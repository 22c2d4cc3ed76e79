namespace BattleEngine.Daldedor.Status
{
    /// <summary>
    /// 状態異常持続効果の種類 =sick_cont_type=
    /// </summary>
    public enum SickContType : byte
    {
        /// <summary>持続効果無し(無限)</summary>
        None = 0,

        /// <summary>活動限定(無限継続)</summary>
        Permanent,

        /// <summary>ターン＆活動限定(指定したターン数継続)</summary>
        Turn,

        /// <summary>ポケモン入場(ポケモンの入場で回復)</summary>
        Poke,

        /// <summary>ターン＆ポケモン入場</summary>
        PokeTurn,
    }
}
