namespace BattleEngine.Core.Types;

/// <summary>What a creature that disobeys its trainer does instead.</summary>
public enum DisobeyType : byte
{
    None = 0,
    DoNothing,
    GoSleep,
    Confuse,
}
