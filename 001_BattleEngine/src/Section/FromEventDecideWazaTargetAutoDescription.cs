/*
 * Input for automatic Waza target choice: the acting PokeID and its Waza.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventDecideWazaTargetAutoDescription
{
    public byte PokeID = 0;
    public WazaNo Waza = WazaNo.Null;
}
