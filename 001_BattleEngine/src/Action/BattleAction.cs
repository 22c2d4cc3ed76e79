/*
 * Action kinds; every value from 0 to 7 fits the four-bit command field that BattleActionParam
 * packs.
 */
using System;
using BattleEngine.Core.Types;

namespace BattleEngine.Action;

/// <summary>Action type (legacy BattleAction).</summary>
public enum BattleAction : byte
{
    Null = 0,
    Fight = 1,
    Item = 2,
    Change = 3,
    Escape = 4,
    Skip = 5,
    RecPlayTimeOver = 6,
    RecPlayError = 7,
}
