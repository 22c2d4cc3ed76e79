/*
 * Declares ExtraMoveScript, which adds no members and inherits all of RandomHitCountMove's
 * behavior.
 */
using MoveScripts2;

namespace ExtraMoveScripts
{
    public class ExtraMoveScript : RandomHitCountMove
    {
    }
}
