/*
 * Input for bringing back a FreeFall target: the target's PokeID, default 0.
 */
namespace BattleEngine.Section;

public class AppearFreeFallTargetDescription
{
    public byte TargetPokeID = 0;
}
