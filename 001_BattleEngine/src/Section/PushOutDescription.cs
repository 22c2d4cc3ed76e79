/*
 * Input for a push out: attacker and target IDs, force and level flags, optional message and
 * EffectNo.
 */
using BattleEngine.Action;

namespace BattleEngine.Section;

public class PushOutDescription
{
    public byte AttackerID = 0;
    public byte TargetID = 0;
    public bool IsForceChange;
    public bool IsIgnoreLevel;
    public StrParam? SucceedMessage;
    public ushort EffectNo;
}
