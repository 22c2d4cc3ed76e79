/*
 * Stores up to six units in parallel arrays, with a damage amount and a damage kind per slot, kept
 * in insertion order. _count is the live size, and _countMax is the largest size reached or the
 * value set by SetDefaultTargetCount. _seek is the cursor for SeekStart/SeekNext, and Remove keeps
 * it aligned. The Copy methods rebuild a destination set from filtered entries and carry the
 * damage data along.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    /// <summary>
    /// ワザの対象などに使うポケモンの集合。与えたダメージも一緒に覚える。
    /// GetCountMax は最初に入った数（取り除いても減らない）を返す。
    /// </summary>
    public class PokeSet
    {
        public enum DamageType
        {
            /// ダメージなし
            None,
            /// 本体へのダメージ
            Real,
            /// みがわりへのダメージ
            Migawari,
        }

        private const int Max = 6;

        private readonly BattleUnit[] _units = new BattleUnit[Max];
        private readonly uint[] _damage = new uint[Max];
        private readonly DamageType[] _damageType = new DamageType[Max];
        private uint _count;
        private uint _countMax;
        private uint _seek;

        public void Clear()
        {
            System.Array.Clear(_units);
            System.Array.Clear(_damage);
            System.Array.Clear(_damageType);
            _count = 0;
            _countMax = 0;
            _seek = 0;
        }

        public void Add(BattleUnit unit)
        {
            // Entries added here have kind None, so GetDamage(unit, out) reports no damage for
            // them.
            AddCore(unit, 0, DamageType.None);
        }

        public void AddWithDamage(BattleUnit unit, uint damage, bool isMigawari)
        {
            AddCore(unit, damage, isMigawari ? DamageType.Migawari : DamageType.Real);
        }

        private void AddCore(BattleUnit unit, uint damage, DamageType type)
        {
            // A null unit or a seventh entry is ignored without notice.
            if (unit == null || _count >= Max) return;
            _units[_count] = unit;
            _damage[_count] = damage;
            _damageType[_count] = type;
            _count++;
            if (_count > _countMax) _countMax = _count;
        }

        /// <summary>取り除く（最初の数 GetCountMax は変わらない）</summary>
        public void Remove(BattleUnit unit)
        {
            for (uint i = 0; i < _count; i++)
            {
                if (!ReferenceEquals(_units[i], unit)) continue;
                // Later slots shift down by one to keep the order; only the first matching
                // reference is removed.
                for (uint j = i; j + 1 < _count; j++)
                {
                    _units[j] = _units[j + 1];
                    _damage[j] = _damage[j + 1];
                    _damageType[j] = _damageType[j + 1];
                }
                _count--;
                _units[_count] = null;
                // Example: after SeekNext has returned slots 0 and 1, _seek is 2; removing slot 0
                // drops it to 1, so the next call returns the unit that was in slot 2 and now sits
                // in slot 1.
                if (_seek > i) _seek--;
                return;
            }
        }

        public BattleUnit Get(uint idx) => idx < _count ? _units[idx] : null;
        /// <summary>
        /// A negative index returns null rather than wrapping to a huge uint.
        /// </summary>
        public BattleUnit Get(int idx) => idx >= 0 ? Get((uint)idx) : null;

        public uint GetCount() => _count;
        public uint GetCountMax() => _countMax;

        /// <summary>対象の元の数を設定する（取り除いた後でも元の数として残す）</summary>
        public void SetDefaultTargetCount(uint count) => _countMax = count;

        /// <summary>最初はいたが全部取り除かれたか</summary>
        public bool IsRemovedAll() => _countMax > 0 && _count == 0;

        public void SeekStart() => _seek = 0;

        /// <summary>順に取り出す（終わりは null）</summary>
        public BattleUnit SeekNext() => _seek < _count ? _units[_seek++] : null;

        /// <summary>
        /// Indices should be below GetCount; the fixed six-slot arrays throw only at 6 or more.
        /// </summary>
        public void Swap(byte idx1, byte idx2)
        {
            (_units[idx1], _units[idx2]) = (_units[idx2], _units[idx1]);
            (_damage[idx1], _damage[idx2]) = (_damage[idx2], _damage[idx1]);
            (_damageType[idx1], _damageType[idx2]) = (_damageType[idx2], _damageType[idx1]);
        }

        public bool GetDamage(BattleUnit unit, out uint damage)
        {
            for (uint i = 0; i < _count; i++)
            {
                // Entries of kind None are skipped, so a unit added without damage yields false
                // with damage 0.
                if (ReferenceEquals(_units[i], unit) && _damageType[i] != DamageType.None)
                {
                    damage = _damage[i];
                    return true;
                }
            }
            damage = 0;
            return false;
        }

        /// <summary>記録したダメージの合計</summary>
        public uint GetDamage()
        {
            uint total = 0;
            for (uint i = 0; i < _count; i++) total += _damage[i];
            return total;
        }

        public DamageType GetDamageType(BattleUnit unit)
        {
            for (uint i = 0; i < _count; i++)
            {
                // The kind of the first slot holding this reference is returned; an absent unit
                // reads as None.
                if (ReferenceEquals(_units[i], unit)) return _damageType[i];
            }
            return DamageType.None;
        }

        public void CopyFrom(PokeSet src)
        {
            // All six slots are copied, including leftover ones past _count, and the seek cursor
            // is copied too.
            System.Array.Copy(src._units, _units, Max);
            System.Array.Copy(src._damage, _damage, Max);
            System.Array.Copy(src._damageType, _damageType, Max);
            _count = src._count;
            _countMax = src._countMax;
            _seek = src._seek;
        }

        /// <summary>場にいないポケモンを取り除く</summary>
        public void RemoveDisablePoke(PosPoke posPoke)
        {
            // Walking from the end keeps the indices valid, because Remove only shifts the slots
            // after the removed one.
            for (int i = (int)_count - 1; i >= 0; i--)
            {
                if (!posPoke.IsExist(_units[i].GetID())) Remove(_units[i]);
            }
        }

        /// <summary>生きているポケモンだけを dst に写す</summary>
        public void CopyAlive(PokeSet dst)
        {
            // Clearing dst first also resets its maximum, which then equals the number of entries
            // copied.
            dst.Clear();
            for (uint i = 0; i < _count; i++)
            {
                if (!_units[i].IsDead()) dst.AddCore(_units[i], _damage[i], _damageType[i]);
            }
        }

        /// <summary>unit の味方だけを dst に写す</summary>
        public void CopyFriends(BattleEnvUtil util, BattleUnit unit, PokeSet dst)
        {
            dst.Clear();
            for (uint i = 0; i < _count; i++)
            {
                // Membership is decided by IsFriendPokeId relative to unit; CopyEnemys takes the
                // exact complement, so each entry lands in exactly one of the two sets.
                if (util.IsFriendPokeId(unit.GetID(), _units[i].GetID())) dst.AddCore(_units[i], _damage[i], _damageType[i]);
            }
        }

        /// <summary>unit の相手だけを dst に写す</summary>
        public void CopyEnemys(BattleEnvUtil util, BattleUnit unit, PokeSet dst)
        {
            dst.Clear();
            for (uint i = 0; i < _count; i++)
            {
                if (!util.IsFriendPokeId(unit.GetID(), _units[i].GetID())) dst.AddCore(_units[i], _damage[i], _damageType[i]);
            }
        }
    }
}
