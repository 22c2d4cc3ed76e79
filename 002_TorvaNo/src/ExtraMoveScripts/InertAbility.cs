using TorvaNo.Battle;
using TorvaNo.Common;
using TorvaNo.Core;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// The override returns false and adds no other behaviour.
/// </summary>
public class InertAbility : AbilityScript
{
    public override bool __nabfbd10daf8965c8860b3582() => false;
}
