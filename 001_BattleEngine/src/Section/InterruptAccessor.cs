/*
 * Holds one pending InterruptCode: Request overwrites it so only the latest survives, GetRequest
 * reads it, and Clear resets it to None.
 */
namespace BattleEngine.Section;

public class InterruptAccessor
{
    private InterruptCode _request = InterruptCode.None;

    public void Request(InterruptCode code)
    {
        _request = code;
    }

    public InterruptCode GetRequest()
    {
        return _request;
    }

    public void Clear()
    {
        _request = InterruptCode.None;
    }
}
