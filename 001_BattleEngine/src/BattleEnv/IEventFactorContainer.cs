using BattleEngine.Daldedor.Unit;

namespace BattleEngine.BattleEnv;

/// <summary>Container for event factors; filled by daldedor (legacy DaldedorEventFactorContainer).</summary>
public interface IEventFactorContainer : IBattleSerializable
{
    void Clear();
    /// <summary>
    /// Takes the interface type, so an implementation may be handed another implementation's
    /// instance.
    /// </summary>
    void CopyFrom(IEventFactorContainer src);
}
