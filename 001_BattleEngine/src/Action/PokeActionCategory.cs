/*
 * PokeAction categories whose values 0 to 7 match BattleAction one for one, with PokeChange at 3.
 */
using System;
using BattleEngine.Core.Types;

namespace BattleEngine.Action;

/// <summary>Poke action category.</summary>
public enum PokeActionCategory : byte
{
    Null = 0,
    Fight = 1,
    Item = 2,
    PokeChange = 3,
    Escape = 4,
    Skip = 5,
    RecPlayTimeOver = 6,
    RecPlayError = 7,
}
