/*
 * Raises base power by a fifth for the moves in a fixed static set, using MoveEnum to look them
 * up.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {

public class Technician : AbilityScript {
    /// <summary>
    /// Holds 15 punching moves and is shared by all instances, since it is static and readonly.
    /// </summary>
    private static readonly HashSet<MoveId> PunchingMoves = new HashSet<MoveId>
    {
        MoveId.IcePunch, MoveId.FirePunch, MoveId.ThunderPunch, MoveId.MachPunch,
        MoveId.FocusPunch, MoveId.DizzyPunch, MoveId.DynamicPunch, MoveId.MegaPunch,
        MoveId.CometPunch, MoveId.MeteorMash, MoveId.ShadowPunch, MoveId.DrainPunch,
        MoveId.BulletPunch, MoveId.SkyUppercut, MoveId.HammerArm
    };
    public override int OnBasePower(AbilityContext context, int basePower) {
        if (context.Move != null && PunchingMoves.Contains(context.Move.MoveEnum)) {
            // Integer math gives 75 to 90 and 40 to 48. With no move, the power is returned
            // unchanged.
            return basePower * 6 / 5;
        }
        return basePower;
    }
}
}
