/*
 * Declares AnimResult and AnimPhase. A default AnimResult has Changed and LeftFoot set to false
 * and Phase set to Standing.
 */
namespace TorvaNo.Overworld;

public struct AnimResult
{
    public bool Changed;
    public AnimPhase Phase;
    public bool LeftFoot;
}

public enum AnimPhase { Standing, Walking }
