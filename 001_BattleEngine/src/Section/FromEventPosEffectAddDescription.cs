/*
 * Input for adding a position effect: optional EffectParam, a skip flag, user PokeID, position and
 * effect, which defaults to BtlPosEffect.Max.
 */
using BattleEngine.Field;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventPosEffectAddDescription
{
    public PosEffectParam? EffectParam;
    public bool IsSkipHpRecoverSpFailCheck;
    public byte UserPokeID = 0;
    public PokePosition Pos = PokePosition.Null;
    public BtlPosEffect Effect = BtlPosEffect.Max;
}
