/*
 * Input for updating a Waza slot: PokeID, new Waza, slot index, PpMax and a permanence flag.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventUpdateWazaDescription
{
    public byte PokeID = 0;
    public WazaNo Waza = WazaNo.Null;
    public byte WazaIdx;
    public byte PpMax;
    public bool IsPermanent;
}
