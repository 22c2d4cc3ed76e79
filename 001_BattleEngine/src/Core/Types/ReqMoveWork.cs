/*
 * Immutable pairing of a move identifier with its target position.
 */
namespace BattleEngine.Core.Types;

public readonly record struct ReqMoveWork(
    WazaNo MoveId, 
    PokePosition TargetPosition) ;
