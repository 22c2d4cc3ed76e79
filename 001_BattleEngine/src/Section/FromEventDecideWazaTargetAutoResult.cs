/*
 * Result holding the automatically chosen target as a PokePosition.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventDecideWazaTargetAutoResult
{
    public PokePosition TargetPos;
}
