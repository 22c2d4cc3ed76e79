/*
 * Adds to EventHandlerItem a delegate type for functions that return a handler table together with
 * its entry count, and a nested class of message id constants.
 */
using System.Runtime.CompilerServices;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerItem
{
    private delegate (EventHandlerTable[] table, byte arrayLength) HandlerGetFunc();

    private static class HandlerItemMessageConstants
    {
        public const ushort UseItem_RecoverHP = 0;
        public const ushort UseItem_RecoverPP = 0;
        public const ushort UseItem_Rankup_Critical = 0;
    }
}
