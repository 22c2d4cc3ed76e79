using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Data carried by Baton Pass: the stat stages and qualifying conditions that get
/// transferred from the Baton Pass user to its replacement.
///
/// Snapshots the stages and conditions that are set at the moment Baton Pass
/// executes; <see cref="ApplyTo"/> restores them onto the incoming Daldedor.
/// </summary>
public class BatonPassData
{
    public int AtkStage { get; set; }
    public int DefStage { get; set; }
    public int SpAStage { get; set; }
    public int SpDStage { get; set; }
    public int SpeStage { get; set; }
    public int AccuracyStage { get; set; }
    public int EvasionStage { get; set; }

    public bool IsConfused { get; set; }
    public int ConfusionTurns { get; set; }
    public bool IsSeeded { get; set; }
    public bool HasSubstitute { get; set; }
    public int SubstituteHp { get; set; }
    public bool FocusEnergyActive { get; set; }
    public bool HasAquaRing { get; set; }
    public bool HasIngrain { get; set; }
    public bool IsCursed { get; set; }
    /// <summary>
    /// -1 means no Perish Song count was captured; ApplyTo then leaves the incoming Daldedor's value
    /// alone.
    /// </summary>
    public int PerishSongTurns { get; set; } = -1;
    public int EmbargoTurns { get; set; }
    public bool MagicCoatActive { get; set; }

    /// <summary>
    /// Every other field overwrites the target, including zeros and false, so it must run on a
    /// freshly switched-in Daldedor; MagicCoatActive is never copied.
    /// </summary>
    public void ApplyTo(BattleDaldedor pkmn)
    {
        pkmn.AtkStage = AtkStage;
        pkmn.DefStage = DefStage;
        pkmn.SpAStage = SpAStage;
        pkmn.SpDStage = SpDStage;
        pkmn.SpeStage = SpeStage;
        pkmn.AccuracyStage = AccuracyStage;
        pkmn.EvasionStage = EvasionStage;

        pkmn.IsConfused = IsConfused;
        pkmn.ConfusionTurns = ConfusionTurns;
        pkmn.IsSeeded = IsSeeded;
        pkmn.HasSubstitute = HasSubstitute;
        pkmn.SubstituteHp = SubstituteHp;
        pkmn.FocusEnergyActive = FocusEnergyActive;
        pkmn.HasAquaRing = HasAquaRing;
        pkmn.HasIngrain = HasIngrain;
        pkmn.IsCursed = IsCursed;
        pkmn.EmbargoTurns = EmbargoTurns;
        if (PerishSongTurns >= 0) pkmn.PerishSongTurns = PerishSongTurns;
    }
}
