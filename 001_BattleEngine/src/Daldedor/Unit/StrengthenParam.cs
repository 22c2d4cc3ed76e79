/*
 * Stores one strengthen value per stat as a byte, where 10 leaves a stat unchanged, and scales
 * stat values by it in tenths. A default-constructed struct holds zeros, so Clear or CreateDefault
 * is needed before CalculatePower returns anything but 0.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Unit;

public struct StrengthenParam
{
    public const byte DefaultValue = 10;

    private byte _hp;
    private byte _attack;
    private byte _defense;
    private byte _spAttack;
    private byte _spDefense;
    private byte _agility;

    public void Clear()
    {
        _hp = _attack = _defense = _spAttack = _spDefense = _agility = DefaultValue;
    }

    public void CopyFrom(in StrengthenParam src)
    {
        _hp = src._hp;
        _attack = src._attack;
        _defense = src._defense;
        _spAttack = src._spAttack;
        _spDefense = src._spDefense;
        _agility = src._agility;
    }

    public void SetValue(StatId powerID, ushort value)
    {
        switch (powerID)
        {
            // The value is truncated to a byte, so 300 is stored as 44; stat ids outside these six
            // are ignored.
            case StatId.Hp: _hp = (byte)value; break;
            case StatId.Attack: _attack = (byte)value; break;
            case StatId.Defense: _defense = (byte)value; break;
            case StatId.SpAtk: _spAttack = (byte)value; break;
            case StatId.SpDef: _spDefense = (byte)value; break;
            case StatId.Speed: _agility = (byte)value; break;
        }
    }

    public ushort GetValue(StatId powerID)
    {
        // Unknown stat ids read as 10, so they scale by one.
        return powerID switch
        {
            StatId.Hp => _hp,
            StatId.Attack => _attack,
            StatId.Defense => _defense,
            StatId.SpAtk => _spAttack,
            StatId.SpDef => _spDefense,
            StatId.Speed => _agility,
            _ => DefaultValue,
        };
    }

    /// <summary>
    /// Calculates the strengthen power: base * strengthenValue / 10.
    /// </summary>
    public ushort CalculatePower(StatId powerID, ushort value)
    {
        ushort strengthenValue = GetValue(powerID);
        // The product is computed as int and then cast: value 200 with strength 15 gives 300, and
        // with 10 gives 200 unchanged.
        return (ushort)(value * strengthenValue / 10);
    }

    /// <summary>
    /// Calculates the stored rate from a percentage: rate * 10 / 100.
    /// </summary>
    public static ushort CalculateValue(ushort rate)
    {
        // Converts a percentage to tenths with truncation: 150 gives 15 and 125 gives 12.
        return (ushort)(rate * 10 / 100);
    }

    public static StrengthenParam CreateDefault()
    {
        var param = new StrengthenParam();
        param.Clear();
        return param;
    }
}
