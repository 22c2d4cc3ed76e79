/*
 * Result flag telling whether the special added effect occurs.
 */
namespace BattleEngine.Section;

public class FromEventCheckSpecialWazaAdditionalEffectOccurResult
{
    public bool IsOccur;
}
