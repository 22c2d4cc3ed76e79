/*
 * Bundles one damage outcome: amount dealt, effectiveness factor, and critical and stab flags.
 */
namespace TorvaNo.Battle
{
    public struct DamageResult
    {
        public int Damage;
        public float Effectiveness;
        public bool IsCritical;
        public bool IsStab;
    }
}
