namespace TorvaNo.Battle;

/// <summary>
/// AI difficulty levels for enemy behavior.
/// </summary>
public enum AiDifficulty
{
    /// <summary>
    /// Declaration order sets the values 0 to 3, so reordering changes them.
    /// </summary>
    Easy,
    Normal,
    Hard,
    Expert
}
