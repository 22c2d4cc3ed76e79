using System;
using System.Collections.Generic;
using System.Text.Json;
using Godot;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.Systems;

/// <summary>
/// Tracks the player's story objective via quest chains.
/// Each quest has multiple sequential steps with dynamic objectives.
/// </summary>
public class StoryManager
{
    /// <summary>
    /// The last StoryManager to call Initialize replaces this static instance, and story triggers
    /// use it to refresh the objective.
    /// </summary>
    public static StoryManager Instance { get; private set; }

    private List<QuestDefinition> _quests = new();
    private string _lastObjective = "";

    /// <summary>Fires when the current objective changes (step completed).</summary>
    public event Action<string> ObjectiveChanged;

    public void Initialize()
    {
        Instance = this;
        LoadQuests("res://data/story_quests.json");
        // The starting objective is saved here so the first CheckObjectiveChanged call only raises
        // the event when a flag has really moved things on.
        _lastObjective = GetCurrentObjective() ?? "";
    }

    /// <summary>Returns the objective text for the first incomplete step, or null if all quests are complete.</summary>
    public string GetCurrentObjective()
    {
        // Quests are gone through in file order, and the first step without its flag wins, so the
        // file order sets which quest counts as current.
        foreach (var quest in _quests)
        {
            foreach (var step in quest.Steps)
            {
                if (!EventSystem.HasFlag(step.Flag))
                    return step.Objective;
            }
        }
        return null;
    }

    /// <summary>Returns the description of the first incomplete step, or null.</summary>
    public string GetCurrentDescription()
    {
        foreach (var quest in _quests)
        {
            foreach (var step in quest.Steps)
            {
                if (!EventSystem.HasFlag(step.Flag))
                    return step.Description;
            }
        }
        return null;
    }

    /// <summary>Returns all quests that are not fully completed, with their current objective and progress.</summary>
    public List<(string Name, string Region, string Objective, int CurrentStep, int TotalSteps)> GetActiveQuests()
    {
        var result = new List<(string, string, string, int, int)>();
        foreach (var quest in _quests)
        {
            int completed = 0;
            string firstIncomplete = null;
            foreach (var step in quest.Steps)
            {
                // Completed steps are counted wherever they sit, so with steps done out of order
                // the count can be ahead of the current step's position.
                if (EventSystem.HasFlag(step.Flag))
                    completed++;
                else if (firstIncomplete == null)
                    firstIncomplete = step.Objective;
            }
            // Quest is listed while it still has an incomplete step
            if (firstIncomplete != null)
                result.Add((quest.Name, quest.Region, firstIncomplete, completed, quest.Steps.Count));
        }
        return result;
    }

    /// <summary>Returns the counts for a specific quest chain (completed/total).</summary>
    public (int Completed, int Total) GetQuestProgress(string questId)
    {
        foreach (var quest in _quests)
        {
            if (quest.Id != questId) continue;
            int completed = 0;
            foreach (var step in quest.Steps)
                if (EventSystem.HasFlag(step.Flag)) completed++;
            return (completed, quest.Steps.Count);
        }
        return (0, 0);
    }

    /// <summary>Call after any flag is set to check if the objective changed.</summary>
    public void CheckObjectiveChanged()
    {
        // Null (all quests done) becomes "", so finishing the last step fires ObjectiveChanged
        // once, with an empty string.
        var current = GetCurrentObjective() ?? "";
        // The event fires only when the text changes, so two steps in a row that share the same
        // objective text raise no event.
        if (current != _lastObjective)
        {
            _lastObjective = current;
            ObjectiveChanged?.Invoke(current);
        }
    }

    /// <summary>Returns true if the player hasn't started the game yet.</summary>
    public bool IsNewGame => !EventSystem.HasFlag("story_got_starter");

    /// <summary>Returns all quests loaded from the story_quests.json file.</summary>
    public IReadOnlyList<QuestDefinition> AllQuests => _quests;

    /// <summary>Returns the quests of the given region.</summary>
    public List<QuestDefinition> GetQuestsForRegion(string region)
    {
        var result = new List<QuestDefinition>();
        foreach (var quest in _quests)
        {
            if (string.Equals(quest.Region, region, StringComparison.OrdinalIgnoreCase))
                result.Add(quest);
        }
        return result;
    }

    /// <summary>Returns all steps for a quest with their completion status.</summary>
    public List<(string Objective, string Description, bool Completed, bool IsCurrent)> GetQuestStepDetails(string questId)
    {
        var result = new List<(string, string, bool, bool)>();
        bool foundCurrent = false;
        // Only the first quest with a matching id is used, and at most one step is marked current:
        // the earliest one not yet done.
        foreach (var quest in _quests)
        {
            if (quest.Id != questId) continue;
            foreach (var step in quest.Steps)
            {
                bool done = EventSystem.HasFlag(step.Flag);
                bool isCurrent = !done && !foundCurrent;
                if (isCurrent) foundCurrent = true;
                result.Add((step.Objective, step.Description, done, isCurrent));
            }
            break;
        }
        return result;
    }

    /// <summary>Returns the percentage of completed steps across all quests.</summary>
    public float GetOverallCompletionPercent()
    {
        int total = 0;
        int completed = 0;
        foreach (var quest in _quests)
        {
            foreach (var step in quest.Steps)
            {
                total++;
                if (EventSystem.HasFlag(step.Flag)) completed++;
            }
        }
        // For example, 3 of 12 steps done gives 25; with no steps loaded it returns 0 rather than
        // dividing by zero.
        return total > 0 ? (float)completed / total * 100f : 0f;
    }

    private void LoadQuests(string path)
    {
        if (!FileAccess.FileExists(path))
        {
            GD.PrintErr($"StoryManager: Quest file not found: {path}");
            return;
        }
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file == null) return;
        var json = file.GetAsText();
        try
        {
            var data = JsonSerializer.Deserialize<StoryQuestFile>(json);
            // When parsing fails or gives no quests, the list stays empty, and the manager then
            // reports no objective.
            if (data?.Quests != null) _quests = data.Quests;
            GD.Print($"StoryManager: Loaded {_quests.Count} quest chains");
        }
        catch (Exception e)
        {
            GD.PrintErr($"StoryManager: Failed to parse quests: {e.Message}");
        }
    }
}
