/*
 * Result flag telling whether the Tokusei was actually changed.
 */
namespace BattleEngine.Section;

public class FromEventChangeTokuseiResult
{
    public bool IsChanged;
}
