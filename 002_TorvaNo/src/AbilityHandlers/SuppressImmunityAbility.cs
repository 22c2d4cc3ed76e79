using TorvaNo.Battle;
using TorvaNo.Common;
using TorvaNo.Core;
using TorvaNo.Data;
using TorvaNo.Utility;

namespace AbilityHandlers;

/// <summary>
/// The override returns true. Nothing else is changed.
/// </summary>
public class SuppressImmunityAbility : AbilityScript
{
    public override bool __nabfbd10daf8965c8860b3582() => true;
}
