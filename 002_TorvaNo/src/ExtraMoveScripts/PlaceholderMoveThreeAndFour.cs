/*
 * Declares two more empty move scripts that inherit all behavior from RandomHitCountMove.
 */
namespace ExtraMoveScripts;

using MoveScripts2;

public class PlaceholderMoveThree : RandomHitCountMove 
{
}
public class PlaceholderMoveFour : RandomHitCountMove 
{
}
