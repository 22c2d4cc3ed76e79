/*
 * Move script that adds nothing and keeps every inherited MoveScript behaviour.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class DefaultMoveScript : MoveScript
{
}
