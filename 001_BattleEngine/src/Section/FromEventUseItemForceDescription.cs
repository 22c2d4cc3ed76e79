/*
 * Input for forcing item use: user and target PokeIDs, ItemID, UseEffectType and an IsAteKinomi
 * flag.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventUseItemForceDescription
{
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
    public ushort ItemID;
    public UseEffectType UseEffectType = UseEffectType.Normal;
    public bool IsAteKinomi;
}
