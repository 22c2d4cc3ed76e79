/*
 * Gives the AI read-only estimates. Units are looked up by ID through the poke container, and
 * field and position effects come from the battle env. A missing unit yields neutral defaults:
 * agility 0, affinity Times1, damage 0. CalcDamage chains the base damage section, a 3/2 same-type
 * bonus and the affinity, with the affinity applied as a bit shift.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.MainSystem;
using BattleEngine.Section;

namespace BattleEngine.AI
{
    /// <summary>
    /// AI が行動を選ぶための見積もり。バトルの状態を変えずに、ダメージ・相性・すばやさ・天候を求める。
    /// </summary>
    public class BattleSimulator
    {
        private readonly MainModule _mainModule;
        private readonly BattleEnv.BattleEnv _battleEnv;
        private readonly IWazaDataProvider _wazaData;

        public BattleSimulator(MainModule mainModule, BattleEnv.BattleEnv battleEnv, IWazaDataProvider wazaData)
        {
            _mainModule = mainModule;
            _battleEnv = battleEnv;
            _wazaData = wazaData;
        }

        public BattleWeather GetWeather() => _battleEnv.GetFieldStatus().GetWeather();

        public bool IsPosEffectExist(PokePosition pos, BtlPosEffect effect)
        {
            var status = _battleEnv.GetPosEffectStatus(pos, effect);
            // An effect whose status exists but is not effective counts as absent.
            return status != null && status.IsEffective();
        }

        public uint CalcAgility(byte pokeID)
        {
            var unit = _battleEnv.GetPokeCon().GetUnitParam(pokeID);
            // An unknown ID returns 0, the lowest possible speed.
            return unit != null ? (uint)unit.GetAgility() : 0u;
        }

        /// <summary>ワザのタイプと対象のタイプの相性</summary>
        public BattleTypeAffinity CalcTypeAffinity(byte attackerID, byte targetID, WazaNo waza)
        {
            var target = _battleEnv.GetPokeCon().GetUnitParam(targetID);
            // A missing target is treated as neutral, not immune.
            if (target == null) return BattleTypeAffinity.Times1;
            return _mainModule.GetBattleCalcInstance().TypeAffPair(_wazaData.GetType(waza), target.GetPokeType());
        }

        /// <summary>
        /// 乱数・急所なしのダメージの見積もり：基本ダメージ × タイプ一致 1.5 × 相性。変化ワザは 0。
        /// </summary>
        public int CalcDamage(byte attackerID, byte targetID, WazaNo waza)
        {
            var attacker = _battleEnv.GetPokeCon().GetUnitParam(attackerID);
            var target = _battleEnv.GetPokeCon().GetUnitParam(targetID);
            if (attacker == null || target == null) return 0;

            WazaDamageType damageType = _wazaData.GetDamageType(waza);
            ushort power = _wazaData.GetPower(waza);
            // Status moves (damage type None) and zero-power moves are estimated at 0.
            if (damageType == WazaDamageType.None || power == 0) return 0;

            // Physical moves pair Attack with Defence. Every other damaging move pairs the special
            // stats.
            bool physic = damageType == WazaDamageType.Physic;
            var param = new Section.BaseDamageParams
            {
                WazaPower = power,
                AttackerLevel = attacker.GetLevel(),
                AttackPower = physic ? attacker.GetAttack() : attacker.GetSPAttack(),
                DefensePower = physic ? target.GetDeffence() : target.GetSPDeffence(),
            };
            uint damage = SectionUtil.CalcBaseDamage(_mainModule, param);

            PokeType wazaType = _wazaData.GetType(waza);
            // Integer 3/2, so 41 becomes 61.
            if (attacker.IsMatchType(wazaType)) damage = damage * 3 / 2;

            BattleTypeAffinity aff = CalcTypeAffinity(attackerID, targetID, waza);
            // Immunity must return before the shift, because a right shift would not reach 0.
            if (aff == BattleTypeAffinity.Times0) return 0;
            // Each affinity step above Times1 doubles the damage and each step below halves it.
            // Two steps above turns 60 into 240, and one below turns 60 into 30.
            int shift = (int)aff - (int)BattleTypeAffinity.Times1;
            damage = shift >= 0 ? damage << shift : damage >> -shift;
            return (int)damage;
        }
    }
}
