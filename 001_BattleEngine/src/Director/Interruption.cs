/*
 * Wraps one InterruptionID value, fixed at construction because the field is readonly; GetID
 * returns it unchanged.
 */
using System.Text.Json.Serialization;

namespace BattleEngine.Director
{
    /// <summary>
    /// 割り込み処理一つあたり1つの割合い
    /// </summary>
    public class Interruption
    {
        private readonly InterruptionID.Value _interruptionID;

        public Interruption(InterruptionID.Value interruptionID)
        {
            _interruptionID = interruptionID;
        }

        public InterruptionID.Value GetID() => _interruptionID;
    }
}
