/*
 * Result flag telling whether the Tokusei window vanished.
 */
namespace BattleEngine.Section;

public class FromEventTokuseiWindowOutResult
{
    public bool IsVanished;
}
