/*
 * Input for a special Waza added-effect check: attacker, defender and DefaultPer byte.
 */
namespace BattleEngine.Section;

public class FromEventCheckSpecialWazaAdditionalEffectOccurDescription
{
    public byte AtkPokeID = 0;
    public byte DefPokeID = 0;
    public byte DefaultPer;
}
