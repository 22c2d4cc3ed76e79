/*
 * Stores party members in a list in insertion order and exposes a count and zero-based indexed
 * access to them.
 */
using System.Collections.Generic;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor
{
    /// <summary>
    /// IUnitParty の具体実装。
    /// エンジン側データプロバイダ（BattleDataAccessor等）が使用する。
    /// </summary>
    public sealed class UnitParty : IUnitParty
    {
        /// <summary>
        /// Duplicates and nulls are not rejected.
        /// </summary>
        private readonly List<IUnitSourceParameter> _members = new();

        public void Add(IUnitSourceParameter member)          => _members.Add(member);
        public uint GetMemberCount()                          => (uint)_members.Count;
        /// <summary>
        /// An index at or past the count makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public IUnitSourceParameter GetMemberPointer(uint index) => _members[(int)index];
        /// <summary>
        /// Same behavior as Add: both append to the end.
        /// </summary>
        public void AddMember(IUnitSourceParameter srcData)   => _members.Add(srcData);
        public void Clear()                                   => _members.Clear();
    }
}
