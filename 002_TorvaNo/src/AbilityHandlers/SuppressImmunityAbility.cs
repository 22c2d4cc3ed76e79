using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers;

/// <summary>
/// The override returns true. Nothing else is changed.
/// </summary>
public class SuppressImmunityAbility : AbilityScript
{
    public bool __nabfbd10daf8965c8860b3582() => true;
}
