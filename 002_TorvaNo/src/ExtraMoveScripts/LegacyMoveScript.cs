using MoveScripts2;

namespace ExtraMoveScripts
{
    // =========================================================================
    // MoveScripts2.cs — MoveScript classes for move effects.
    // =========================================================================

    // ---- Random hit count ----
    public class LegacyMoveScript : RandomHitCountMove
    {
    }
}
