/*
 * Picks which speech indices an NPC uses by testing its conditional dialog entries in order
 * against live game state. GetSpeechIndices calls EvaluateCondition on each entry.
 * EvaluateCondition splits compound strings and recurses, then checks one key:value test against
 * EventSystem flags and badges, the player's bag and party, or StoryManager quest progress.
 * Nothing is cached, so every call reads the current state.
 */
#nullable disable
using System;
using System.Linq;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

/// <summary>
/// Evaluates NPC dialog conditions (flags, badges, items, party, quests) to pick
/// which speech an NPC uses.
/// </summary>
public static class DialogConditionEvaluator
{
    /// <summary>
    /// Returns the speech_indices array for this NPC, resolving conditional
    /// dialog entries in order. First matching condition wins; falls through
    /// to the default speech_indices if nothing matches.
    /// </summary>
    public static int[] GetSpeechIndices(NpcDefinition def)
    {
        if (def.ConditionalDialog != null)
        {
            foreach (var cond in def.ConditionalDialog)
            {
                // An entry with a null or empty condition never matches, because EvaluateCondition
                // returns false for it.
                if (EvaluateCondition(cond.Condition))
                    return cond.SpeechIndices;
            }
        }
        return def.SpeechIndices;
    }

    /// <summary>
    /// Evaluates a single condition string. Supports compound syntax:
    /// <code>
    /// "badge:3 AND flag:spoke_to_elm"
    /// "has_daldedor:Wingull OR has_daldedor:Taillow"
    /// </code>
    /// </summary>
    public static bool EvaluateCondition(string condition)
    {
        if (string.IsNullOrEmpty(condition)) return false;

        // Handle compound conditions
        if (condition.Contains(" AND "))
        {
            // AND is split before OR, so "a OR b AND c" becomes ("a OR b") AND c; OR binds tighter
            // than AND here.
            var parts = condition.Split(" AND ");
            foreach (var part in parts)
                if (!EvaluateCondition(part.Trim())) return false;
            return true;
        }
        if (condition.Contains(" OR "))
        {
            var parts = condition.Split(" OR ");
            foreach (var part in parts)
                if (EvaluateCondition(part.Trim())) return true;
            return false;
        }

        // Single condition: key:value
        bool negate = false;
        // Negation is applied only after compound splitting, so "!a AND b" negates just a; a whole
        // compound cannot be negated.
        if (condition.StartsWith('!')) { negate = true; condition = condition[1..]; }

        int colonIdx = condition.IndexOf(':');
        // This returns false before negation is applied, so "!nocolon" is also false.
        if (colonIdx < 0) return false;

        string key = condition[..colonIdx];
        // Only the first colon splits, so the value may itself contain colons.
        string value = condition[(colonIdx + 1)..];
        bool result;

        // An unknown key yields false, which a leading "!" turns into true.
        result = key switch
        {
            "flag" => EventSystem.HasFlag(value),
            "badge" => int.TryParse(value, out int minBadges) && EventSystem.TotalBadges >= minBadges,
            "item" => OverworldScene.Player?.Bag.HasItem(value) ?? false,
            "johto_badge" => int.TryParse(value, out int jBadge) && EventSystem.HasBadge(jBadge, johto: true),
            "kanto_badge" => int.TryParse(value, out int kBadge) && EventSystem.HasBadge(kBadge, johto: false),
            "party_count" => int.TryParse(value, out int minParty) && (OverworldScene.Player?.Party.Count ?? 0) >= minParty,
            "has_daldedor" => HasDaldedorInParty(value),
            "quest_step" => EventSystem.HasFlag(value),
            "quest_active" => IsQuestActive(value),
            "quest_complete" => IsQuestComplete(value),
            _ => false
        };

        return negate ? !result : result;
    }

    private static bool HasDaldedorInParty(string speciesName)
    {
        var party = OverworldScene.Player?.Party;
        if (party == null) return false;
        return party.Any(p =>
            string.Equals(p.SpeciesName, speciesName, StringComparison.OrdinalIgnoreCase));
    }

    private static bool IsQuestActive(string questId)
    {
        var story = StoryManager.Instance;
        if (story == null) return false;
        var (completed, total) = story.GetQuestProgress(questId);
        // A quest with total 0 counts as neither active nor complete; with 2 of 5 steps done it is
        // active, and with 5 of 5 it is complete.
        return total > 0 && completed < total;
    }

    private static bool IsQuestComplete(string questId)
    {
        var story = StoryManager.Instance;
        if (story == null) return false;
        var (completed, total) = story.GetQuestProgress(questId);
        return total > 0 && completed >= total;
    }
}
