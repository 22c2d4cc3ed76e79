using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Unit
{
    /// <summary>
    /// BattleUnitが持つ基礎情報(技・特性・道具以外)
    /// </summary>
    public struct BaseParam
    {
        /// <summary>こうげき</summary>
        public ushort Attack;

        /// <summary>ぼうぎょ</summary>
        public ushort Defence;

        /// <summary>とくこう</summary>
        public ushort SpAttack;

        /// <summary>とくぼう</summary>
        public ushort SpDefence;

        /// <summary>すばやさ</summary>
        public ushort Agility;

        /// <summary>メインタイプ</summary>
        public PokeType Type1;

        /// <summary>サブタイプ</summary>
        public PokeType Type2;

        /// <summary>追加タイプ</summary>
        public PokeType TypeEx;

        /// <summary>性別区分</summary>
        public Sex Sex;

        /// <summary>追加タイプの原因</summary>
        public ExTypeCause TypeExCause;
    }
}
