/*
 * Input for starting FreeFall: attacker and target IDs plus an optional WazaParam.
 */
using BattleEngine.BattleEnv;

namespace BattleEngine.Section;

public class FromEventFreeFallStartDescription
{
    public byte AttackerID = 0;
    public byte TargetID = 0;
    public WazaParam? WazaParam;
}
