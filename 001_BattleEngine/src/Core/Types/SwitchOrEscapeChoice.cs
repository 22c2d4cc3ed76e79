/*
 * Two-way byte choice where Switch is zero and the default, and Escape is one.
 */
namespace BattleEngine.Core.Types;

public enum SwitchOrEscapeChoice : byte
{
    Switch,
    Escape
}
