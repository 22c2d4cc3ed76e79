namespace BattleEngine.BattleEnv;

/// <summary>Battle state queries used when synthesizing message args (legacy CalcTalkArgFromCheckParam).</summary>
public interface IBattleTalkEnvQuery
{
    uint GetBattleTurnCount();
    byte PokeIdToClientId(byte pokeId);
    byte PokeIdToStartMemberIndex(byte pokeId);
    /// <summary>
    /// clientId is a byte here but a uint in GetPartyAliveMemberCount; a byte widens to uint
    /// implicitly.
    /// </summary>
    byte GetClientPokeId(byte clientId, uint pokeIndex);
    int GetPartyAliveMemberCount(uint clientId);
    /// <summary>
    /// HP values are ushort, ranging from 0 to 65535.
    /// </summary>
    ushort GetPokeMaxHp(byte pokeId);
    ushort GetPokeHp(byte pokeId);
}
