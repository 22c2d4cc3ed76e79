/*
 * Input for an item reaction check: the PokeID and a ReactionType byte.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public class CheckItemReactionDescription
{
    public byte PokeID = 0;
    public byte ReactionType;
}
