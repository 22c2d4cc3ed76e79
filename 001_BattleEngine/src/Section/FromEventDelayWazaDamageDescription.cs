/*
 * Input for delayed Waza damage: attacker and target PokeIDs, attacker position and WazaID, with
 * Null defaults.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventDelayWazaDamageDescription
{
    public byte AttackerPokeID = 0;
    public byte TargetPokeID = 0;
    public PokePosition AttackerPos = PokePosition.Null;
    public WazaNo WazaID = WazaNo.Null;
}
