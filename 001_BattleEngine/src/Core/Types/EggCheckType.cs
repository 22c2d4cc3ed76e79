namespace BattleEngine.Core.Types;

/// <summary>Which eggs IsEgg counts.</summary>
public enum EggCheckType : byte
{
    /// <summary>Any egg, the illegal ones included.</summary>
    Both = 0,
    /// <summary>Only a proper egg.</summary>
    Normal,
    /// <summary>Only an illegal egg.</summary>
    Illegal,
}
