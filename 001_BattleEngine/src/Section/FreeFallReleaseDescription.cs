/*
 * Input for ending FreeFall: the attacker and whether self and target may reappear.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class FreeFallReleaseDescription
{
    public BattleUnit Attacker;
    public bool CanAppearSelf;
    public bool CanAppearTarget;
}
