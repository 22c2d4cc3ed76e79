using BattleEngine.Core.Types;

namespace BattleEngine.AI;

/// <summary>Waza AI result (channels Waza, Pokechange, ChangeAi). Legacy WAZA_INFO.</summary>
public struct AiWazaInfo
{
    public byte TargetPokeID;
    public WazaNo WazaNo;
    /// <summary>
    /// Score is a signed int, so results can rank below zero.
    /// </summary>
    public int Score;
}
