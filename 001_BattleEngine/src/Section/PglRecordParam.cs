/*
 * Primary-constructor holder pairing the attacking unit with the WazaID it used.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class PglRecordParam(BattleUnit attacker, WazaNo wazaID)
{
    public BattleUnit Attacker = attacker;
    public WazaNo WazaID = wazaID;
}
