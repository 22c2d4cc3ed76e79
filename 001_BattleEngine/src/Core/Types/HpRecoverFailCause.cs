namespace BattleEngine.Core.Types;

/// <summary>Why HP could not be recovered.</summary>
public enum HpRecoverFailCause : byte
{
    None = 0,
    Full,
    HealBlock,
    Other,
}
