/*
 * Input for removing a position effect, defaulting to PokePosition.Null and BtlPosEffect.Max.
 */
using BattleEngine.Core.Types;
using BattleEngine.Field;

namespace BattleEngine.Section;

public class FromEventRemovePosEffectDescription
{
    public PokePosition Pos = PokePosition.Null;
    public BtlPosEffect Effect = BtlPosEffect.Max;
}
