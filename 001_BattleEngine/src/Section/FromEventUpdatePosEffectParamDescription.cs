/*
 * Input for updating a position effect's parameters: optional EffectParam, the position and the
 * effect.
 */
using BattleEngine.Core.Types;
using BattleEngine.Field;

namespace BattleEngine.Section;

public class FromEventUpdatePosEffectParamDescription
{
    public PosEffectParam? EffectParam;
    public PokePosition Pos = PokePosition.Null;
    public BtlPosEffect Effect = BtlPosEffect.Max;
}
