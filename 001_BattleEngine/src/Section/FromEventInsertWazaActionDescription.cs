/*
 * Input for inserting a Waza action: an ActionDesc, the acting PokeID, its WazaNo and the target
 * position.
 */
using BattleEngine.Core.Types;
using BattleEngine.Action;

namespace BattleEngine.Section;

public class FromEventInsertWazaActionDescription
{
    public ActionDesc ActionDesc = new();
    public byte ActPokeID = 0;
    public WazaNo ActWazaNo = WazaNo.Null;
    public PokePosition TargetPos = PokePosition.Null;
}
