/*
 * Result flag telling whether the position effect was added.
 */
namespace BattleEngine.Section;

public class FromEventPosEffectAddResult
{
    public bool IsAdded;
}
