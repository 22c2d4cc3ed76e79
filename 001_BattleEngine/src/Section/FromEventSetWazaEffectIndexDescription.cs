/*
 * Input for setting the Waza effect index: the index as a byte.
 */
namespace BattleEngine.Section;

public class FromEventSetWazaEffectIndexDescription
{
    public byte EffectIndex;
}
