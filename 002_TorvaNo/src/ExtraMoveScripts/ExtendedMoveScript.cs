/*
 * Declares a move script that takes all its behavior from RandomHitCountMove.
 */
namespace ExtraMoveScripts
{
    public class ExtendedMoveScript : MoveScripts2.RandomHitCountMove
    {
    }
}
