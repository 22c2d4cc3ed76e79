/*
 * Carries a catch attempt's outcome as a shake count plus a caught flag.
 */
namespace TorvaNo.Battle
{
    public struct CatchResult
    {
        public int Shakes;
        public bool Caught;
    }
}
