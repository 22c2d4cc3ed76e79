using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor.Party
{
    /// <summary>
    /// One client's party in battle: up to six units in their order. The first members stand on
    /// the field (front positions), the rest wait on the bench.
    /// </summary>
    public class BattleParty
    {
        public const int MemberMax = 6;

        private readonly BattleUnit[] _members = new BattleUnit[MemberMax];
        private byte _memberCount;

        public BattleParty()
        {
            Initialize();
        }

        public void Initialize()
        {
            for (int i = 0; i < MemberMax; i++) _members[i] = null;
            _memberCount = 0;
        }

        public byte GetMemberCount() => _memberCount;
        public bool IsFull() => _memberCount >= MemberMax;

        /// <summary>Adds a member at the end. False when the party is full.</summary>
        public bool AddMember(BattleUnit unit)
        {
            if (unit == null || IsFull()) return false;
            _members[_memberCount++] = unit;
            return true;
        }

        /// <summary>Removes a member; the members after it move up.</summary>
        public void RemoveMember(BattleUnit unit)
        {
            int idx = System.Array.IndexOf(_members, unit, 0, _memberCount);
            if (idx < 0) return;
            for (int i = idx; i < _memberCount - 1; i++) _members[i] = _members[i + 1];
            _members[--_memberCount] = null;
        }

        public BattleUnit GetMemberData(byte idx) => idx < _memberCount ? _members[idx] : null;
        public BattleUnit GetMemberDataConst(byte idx) => GetMemberData(idx);
        public PokeParam GetMemberDaldedorData(byte idx) => GetMemberData(idx) as PokeParam;

        /// <summary>The member's index by poke id, or -1.</summary>
        public int GetMemberIndex(byte pokeID)
        {
            for (int i = 0; i < _memberCount; i++)
            {
                if (_members[i].GetID() == pokeID) return i;
            }
            return -1;
        }

        /// <summary>Members that can still fight.</summary>
        public byte GetAliveMemberCount() => GetAliveMemberCountRear(0);

        /// <summary>Members from startIdx on (the bench, when startIdx is the first bench slot) that can still fight.</summary>
        public byte GetAliveMemberCountRear(byte startIdx)
        {
            byte n = 0;
            for (int i = startIdx; i < _memberCount; i++)
            {
                if (_members[i].IsFightEnable()) n++;
            }
            return n;
        }

        public void SwapMembers(byte idx1, byte idx2)
        {
            if (idx1 >= _memberCount || idx2 >= _memberCount || idx1 == idx2) return;
            (_members[idx1], _members[idx2]) = (_members[idx2], _members[idx1]);
        }

        /// <summary>
        /// Moves the members that can fight to the front, keeping their order, so a fainted lead
        /// does not take a front position at the start.
        /// </summary>
        public void MoveAlivePokeToFirst()
        {
            var sorted = new BattleUnit[MemberMax];
            int n = 0;
            for (int i = 0; i < _memberCount; i++)
            {
                if (_members[i].IsFightEnable()) sorted[n++] = _members[i];
            }
            for (int i = 0; i < _memberCount; i++)
            {
                if (!_members[i].IsFightEnable()) sorted[n++] = _members[i];
            }
            System.Array.Copy(sorted, _members, _memberCount);
        }

        /// <summary>
        /// The member an illusion shows: the last member that can fight. 0 or less means there is
        /// none other than the lead.
        /// </summary>
        public int GetIllusionTargetMemberIndex()
        {
            for (int i = _memberCount - 1; i > 0; i--)
            {
                if (_members[i].IsFightEnable()) return i;
            }
            return 0;
        }
    }
}
