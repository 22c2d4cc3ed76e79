/*
 * Declares ExtraMove, which inherits RandomHitCountMove unchanged and overrides nothing.
 */
using MoveScripts2;

namespace ExtraMoveScripts;

public class ExtraMove : RandomHitCountMove
{
}
