using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// The override returns false and adds no other behaviour.
/// </summary>
public class InertAbility : AbilityScript
{
    public bool __nabfbd10daf8965c8860b3582() => false;
}
