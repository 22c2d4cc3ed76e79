using TorvaNo.Battle;
using TorvaNo.Common;
using TorvaNo.Core;
using TorvaNo.Data;
using TorvaNo.Utility;

namespace ExtraMoveScripts;

/// <summary>
/// The override returns true and adds no other behaviour.
/// </summary>
public class ReservedAbility : AbilityScript
{
    public override bool __nabfbd10daf8965c8860b3582() => true;
}
