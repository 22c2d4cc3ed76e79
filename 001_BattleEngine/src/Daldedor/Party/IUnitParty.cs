using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor.Party
{
    /// <summary>
    /// 手持ちポケモン列 ひとり一個
    /// </summary>
    public interface IUnitParty
    {
        /// <summary>所持ポケモンの数を取得します。</summary>
        uint GetMemberCount();

        /// <summary>列の添え字で指定したポケモンの素</summary>
        IUnitSourceParameter GetMemberPointer(uint index);

        /// <summary>登録します。</summary>
        void AddMember(IUnitSourceParameter srcData);

        /// <summary>所持ポケモンを空にします。</summary>
        void Clear();
    }
}
