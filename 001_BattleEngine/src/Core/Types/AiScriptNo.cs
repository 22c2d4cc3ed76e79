/*
 * Numbers the AI scripts 0..6, and Count (7) doubles as Null. The Min and Max aliases bound the
 * move, item and switch groups inclusively.
 */
namespace BattleEngine.Core.Types
{
    public enum AiScriptNo
    {
        MoveBasic = 0,
        MoveStrong,
        MoveExpert,
        MoveDouble,
        MoveAllowance,

        ItemBasic,

        SwitchBasic,

        Count,          // 7
        Null = Count,
        MoveMin = MoveBasic,
        MoveMax = MoveAllowance,
        ItemMin = ItemBasic,
        ItemMax = ItemBasic,
        SwitchMin = SwitchBasic,
        SwitchMax = SwitchBasic,
    }
}
