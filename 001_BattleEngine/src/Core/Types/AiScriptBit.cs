/*
 * Gives each AI script number its own bit, so any set of scripts can be combined into one int
 * mask.
 */
using System;
using System.Runtime.CompilerServices;

namespace BattleEngine.Core.Types
{
    [Flags]
    public enum AiScriptBit : int
    {
        None = 0,

        /// <summary>
        /// Each flag is 1 shifted by its script number: MoveBasic is 1, MoveStrong 2, and so on up
        /// to SwitchBasic at 64.
        /// </summary>
        MoveBasic = 1 << (int)AiScriptNo.MoveBasic,
        MoveStrong = 1 << (int)AiScriptNo.MoveStrong,
        MoveExpert = 1 << (int)AiScriptNo.MoveExpert,
        MoveDouble = 1 << (int)AiScriptNo.MoveDouble,
        MoveAllowance = 1 << (int)AiScriptNo.MoveAllowance,

        ItemBasic = 1 << (int)AiScriptNo.ItemBasic,

        SwitchBasic = 1 << (int)AiScriptNo.SwitchBasic,
    }
}
