/*
 * Declares two empty move scripts that get all behavior from RandomHitCountMove.
 */
namespace ExtraMoveScripts;

using MoveScripts2;

public class PlaceholderMoveOne : RandomHitCountMove 
{
}
public class PlaceholderMoveTwo : RandomHitCountMove 
{
}
