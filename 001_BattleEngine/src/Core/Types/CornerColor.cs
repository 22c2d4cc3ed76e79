/*
 * Four corner colours numbered 0..3, starting with Blue.
 */
namespace BattleEngine.Core.Types
{
    public enum CornerColor : int
    {
        Blue = 0,
        Yellow,
        Green,
        Red,
    }
}
