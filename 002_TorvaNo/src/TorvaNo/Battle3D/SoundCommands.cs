using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// Handlers for sound-related BSEQ commands.
/// </summary>
public static class SoundCommands
{
    /// <summary>
    /// PSESlowPlay: Play a sound effect.
    /// Params: seId(int), appearCount(float), pan(float), volume(float).
    /// </summary>
    public static void PlaySE(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        int seId = r.ReadInt32();
        r.ReadFloat(); // appearCount
        r.ReadFloat(); // pan
        r.ReadFloat(); // volume

        // Map BSEQ SE IDs to game sfx names.
        string sfxName = MapSeIdToSfx(seId);
        // Unmapped IDs return null and play nothing.
        if (!string.IsNullOrEmpty(sfxName))
        {
            // Without an audio manager the call is skipped.
            TorvaNo.Systems.AudioManager.Instance?.PlaySfx(sfxName);
        }
    }

    /// <summary>
    /// POV2PlayEx: Play a Pokémon voice (cry).
    /// Params: target(int), ...
    /// </summary>
    public static void PlayVoice(BseqCommand cmd, Battle3DArena arena)
    {
        ParamReader r = new(cmd.Parameters);
        // The first parameter is used as a target selector, not a voice ID. The dex number of that
        // creature picks the cry.
        int voiceId = r.ReadInt32();

        var target = arena.GetTarget(voiceId);
        int dex = target.DexNumber;
        // A dex number of 0 or less plays no cry.
        if (dex > 0)
        {
            TorvaNo.Systems.AudioManager.Instance?.PlayCry(dex);
        }
    }

    /// <summary>Map BSEQ SE ID to our audio file name.</summary>
    private static string MapSeIdToSfx(int seId)
    {
        // Known BSEQ SE IDs from game battle sound table.
        // These are approximate mappings.
        return seId switch
        {
            // Hit sounds
            0 or 1 => "hit_normal", // physical hit
            2 => "hit_super",        // super-effective
            3 => "hit_weak",         // not very effective
            4 => "hit_normal",       // thud

            // Move-specific
            5 or 6 => "slash",       // slash-type move
            7 or 8 => "punch",       // punch-type move
            9 => "kick",             // kick-type move
            10 or 11 => "fire",      // fire move
            12 or 13 => "water",     // water move
            14 or 15 => "electric",  // electric move
            16 or 17 => "ice",       // ice move

            // Burn/status
            18 => "poison",
            19 => "psychic",

            // Other common sounds
            20 => "hit_normal",
            21 => "slash",
            22 => "hit_weak",
            23 => "slash",
            24 or 25 => "hit_weak",
            26 => "hit_normal",
            27 => "psychic",
            28 => "electric",
            29 => "hit_weak",
            30 => "hit_normal",
            31 => "water",
            32 => "psychic",
            33 => "fire",
            34 => "hit_weak",
            35 => "psychic",
            36 or 37 => "hit_normal",
            38 => "slash",
            39 => "punch",
            40 => "hit_super",
            41 => "fire",
            42 => "water",
            43 => "ice",
            44 => "electric",
            45 => "psychic",

            _ => null,
        };
    }
}
