/*
 * Result flag telling whether the item swap succeeded.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventSwapItemResult
{
    public bool IsSucceeded;
}
