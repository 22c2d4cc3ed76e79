/*
 * Charge-move outcome byte: None, then fail and ok pairs for charging and release.
 */
namespace BattleEngine.Core.Types
{
    public enum ChargeMoveResult : byte
    {
        None = 0,
        ChargeFail, ChargeOk, ReleaseFail, ReleaseOk,
    }
}
