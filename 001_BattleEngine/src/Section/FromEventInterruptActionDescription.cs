/*
 * Input for an interrupt action: the PokeID, its WazaNo and a success message.
 */
using BattleEngine.Core.Types;
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventInterruptActionDescription
{
    public byte PokeID = 0;
    public WazaNo WazaNo = WazaNo.Null;
    public StrParam SuccessMessage = new();
}
