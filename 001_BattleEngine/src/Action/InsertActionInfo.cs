using BattleEngine.Core.Types;
using System;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Action;

/// <summary>Inserted action info: ability window display and previous action message.</summary>
public class InsertActionInfo
{
    public bool IsTokuseiWindowDisplay;
    /// <summary>
    /// Created up front so PokeAction.CopyFrom can copy into it in place.
    /// </summary>
    public StrParam PrevActionMessage = new();
}
