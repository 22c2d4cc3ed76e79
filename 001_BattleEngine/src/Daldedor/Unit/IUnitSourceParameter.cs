/*
 * Abstracts the stored data a battle unit reads from and writes back to: stats, HP, status,
 * experience, moves and PP, held item, types and names. PokeParam reads from it at setup and
 * pushes battle results back through the setters. Clone gives CoreParam.CopyFrom a separate
 * object. Members with bodies are default implementations that return 0 or false or do nothing, so
 * an implementer may leave them out.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Unit;

public interface IUnitSourceParameter
{
    ulong GetTypeHash();

    uint GetPower(StatId id);
    uint GetMaxHp();
    uint GetHp();
    void SetHp(uint value);
    void RecoverHp(uint value);
    bool IsHpZero();

    PokeSick GetSick();
    void SetSick(PokeSick sick);

    uint GetLevel();
    uint GetExp();
    void SetExp(uint value);
    uint GetGiveExp();

    byte GetBasicPower(StatId powerId);
    uint GetNativeTalentPower(StatId powerId);
    uint GetEffortPower(StatId powerId);
    void ChangeEffortPower(StatId powerId, uint value);

    WazaNo GetWazaNo(byte index);
    void SetWaza(byte index, WazaNo wazaNo);
    byte GetWazaPP(byte index);
    byte GetWazaMaxPP(byte index);
    void SetWazaPP(byte index, byte value);
    byte GetWazaPPUpCount(byte index);
    void SetWazaPPUpCount(byte index, byte value);

    Sex GetSex();
    Seikaku GetSeikaku();
    TokuseiNo GetTokuseiNo();
    void SetFriendship(uint value);
    bool IsEgg(EggCheckType type);

    ushort GetItem();
    void SetItem(ushort itemNo);

    PokeType GetType1();
    PokeType GetType2();
    ushort GetWeight100g();

    bool HavePokerusUntilNow();

    string GetName();
    string GetNickName();

    IUnitSourceParameter Clone();

    // -- Optional serialization/memory methods (default no-ops for modules that don't need them) ---
    int Serialize(byte[] buffer) => 0;
    int Deserialize(byte[] data) => 0;
    int GetSerializedDataSize() => 0;

    /// <summary>
    /// PokeParam.AddExp keeps what StartFastMode returns and passes it to EndFastMode after its
    /// batch of writes; the defaults return false.
    /// </summary>
    bool StartFastMode() => false;
    bool EndFastMode(bool validFlag) => false;

    uint GetMemories(BattleEngine.Core.Types.Memories memoriesKind) => 0;
    void SetMemories(BattleEngine.Core.Types.Memories memoriesKind, uint value) { }

    byte GetMaxControllableLevel() => 0;
    void SetMaxControllableLevel(byte value) { }
}
