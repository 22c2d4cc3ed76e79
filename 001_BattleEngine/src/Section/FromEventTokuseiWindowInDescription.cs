/*
 * Input for showing a Tokusei window: the PokeID and its TokuseiNo.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class FromEventTokuseiWindowInDescription
{
    public byte PokeID = 0;
    public TokuseiNo TokuseiNo = TokuseiNo.Null;
}
