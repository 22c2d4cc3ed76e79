// =====================================================
// DialogueScript.cs - Scenario dialogues scriptes (format data)
// Permet de définir des séquences complètes de dialogue (un PNJ qui parle,
// le joueur réplique, choix A/B, retours de jeu) de manière data-driven.
// =====================================================

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorvaNo.Data
{
    /// <summary>Racine du fichier JSON : toutes les scènes scriptées disponibles.</summary>
    public class DialogueScriptFile
    {
        /// <summary>
        /// The dictionary key comes from the JSON, independent of each script's own Id field, so
        /// the two may differ.
        /// </summary>
        [JsonPropertyName("scripts")]
        public Dictionary<string, DialogueScript> Scripts { get; set; } = new();
    }

    /// <summary>Une scène scriptée complète (ouverture, dialogues, choix, fermeture).</summary>
    public class DialogueScript
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = null!;

        [JsonPropertyName("name")]
        public string Name { get; set; } = null!;

        /// <summary>
        /// Steps are kept in list order, and that order is the order the scene plays in.
        /// </summary>
        [JsonPropertyName("steps")]
        public List<ScriptStep> Steps { get; set; } = new();
    }
}
