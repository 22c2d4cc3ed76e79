/*
 * Runs the scripted opening errand as flag-gated sequences. Map entry and NPC interaction are
 * matched against two fixed map coordinates and a chain of EventSystem flags, normally set in the
 * order story_visited_oak, story_got_starter, story_oak_errand, story_oak_parcel_delivered. Each
 * branch tests the flags that place it in that chain. A matching sequence shows dialog, may change
 * the party or flags, and then asks StoryManager to re-check the objective. Every dialog or screen
 * is pushed through UIManager and awaited by polling once per frame until it leaves the scene
 * tree, which needs Initialize to have captured the tree and overworld node first.
 */
using System;
using System.Threading.Tasks;
using Godot;
using TorvaNo.Overworld;
using TorvaNo.Data;
using TorvaNo.UI;
using TorvaNo.Systems;

namespace TorvaNo.Systems;

/// <summary>
/// Handles triggered story events that require multi-step interactions
/// with NPCs (e.g. Oak's parcel errand).
/// </summary>
public class StoryTrigger
{
    /// <summary>
    /// Node that ToSignal is routed through, because this class is not itself a GodotObject.
    /// </summary>
    private OverworldScene _overworld;
    /// <summary>
    /// Tree whose ProcessFrame signal paces every wait loop below.
    /// </summary>
    private SceneTree _tree;

    /// <summary>
    /// Must run before any trigger method; without it the wait loops have no tree or node to await
    /// on.
    /// </summary>
    public void Initialize(OverworldScene overworld)
    {
        _overworld = overworld;
        _tree = overworld.GetTree();
    }

    // ── Map Entry Triggers ──

    public async Task OnMapEntered(Vector2I mapCoord, string mapName)
    {
        // First time the player enters Oak's lab
        if (mapCoord == OakLab && !EventSystem.HasFlag("story_visited_oak")
            && !EventSystem.HasFlag("story_got_starter"))
            await OakLabFirstVisit();

        // Viridian Mart parcel (if player got starter but hasn't gotten parcel yet)
        if (mapCoord == ViridianMart
            && EventSystem.HasFlag("story_got_starter")
            && !EventSystem.HasFlag("story_oak_errand"))
            await ViridianMartParcel();
    }

    // ── NPC Interaction Triggers ──

    public async Task<bool> OnNpcInteract(NpcEntity npc, Vector2I mapCoord)
    {
        // Only the definition's Name is read, to recognise the professor in each branch.
        var name = npc.Definition;

        // Oak talking to player the first time (before getting starter)
        if (mapCoord == OakLab && string.Equals(name.Name, "Prof. Oak", StringComparison.OrdinalIgnoreCase)
            && !EventSystem.HasFlag("story_got_starter"))
        {
            // The selection may end without a starter, but true is still returned, so the
            // interaction counts as handled either way.
            await OakStarterSelection(npc);
            return true;
        }

        // Oak reminding the player of the errand before the parcel is picked up
        if (mapCoord == OakLab && string.Equals(name.Name, "Prof. Oak", StringComparison.OrdinalIgnoreCase)
            && EventSystem.HasFlag("story_got_starter")
            && !EventSystem.HasFlag("story_oak_errand"))
        {
            // Negating the player's facing turns the NPC toward the player: a player facing (0,
            // -1) makes the NPC face (0, 1).
            npc.FaceDirection(-GetPlayerFacing());
            await ShowDialog(new[]
            {
                "Head to Viridian City and pick up my parcel",
                "from the Poke Mart. I'm counting on you!",
            });
            return true;
        }

        // Oak receiving the parcel at his lab (returning from Mart)
        if (mapCoord == OakLab && string.Equals(name.Name, "Prof. Oak", StringComparison.OrdinalIgnoreCase)
            && EventSystem.HasFlag("story_oak_errand")
            && !EventSystem.HasFlag("story_oak_parcel_delivered"))
        {
            // Matches only after the Mart has set story_oak_errand and before delivery is
            // recorded, so this hand-in runs once.
            await OakReceiveParcel(npc);
            return true;
        }

        // No branch matched, nothing was shown, and false tells the caller the interaction was not
        // taken here.
        return false;
    }

    // ── Story Sequences ──

    private async Task OakLabFirstVisit()
    {
        // Set before the dialog is awaited, so another map-entry call while the dialog is open
        // cannot start the greeting a second time.
        EventSystem.SetFlag("story_visited_oak");

        await ShowDialog(new[]
        {
            "Ah, welcome! I've been expecting you!",
            "I am Professor Oak. I study Daldedor.",
            "The world is full of Daldedor, and there's",
            "so much we still don't know about them!",
        });
    }

    private async Task OakStarterSelection(NpcEntity npc)
    {
        npc.FaceDirection(-GetPlayerFacing());

        // Show Daldedor-style dialog before the selection screen
        await ShowDialog(new[]
        {
            "I have three Daldedor here with me.",
            "They are all eager to go on an adventure!",
            "Go ahead, choose the one you like!",
        });

        // Show the starter selection screen
        var starterScreen = new StarterSelectionScreen();
        // The selection screen is awaited the same way as a dialog box, by polling each frame
        // until it leaves the tree.
        UIManager.Instance.PushScreen(starterScreen);

        // Wait for the screen to close
        while (GodotObject.IsInstanceValid(starterScreen) && starterScreen.IsInsideTree())
        {
            await ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
        }

        // Backing out, or an invalid choice, returns before any flag is set, so talking to Oak
        // again restarts the whole selection.
        if (!starterScreen.Confirmed || starterScreen.ChosenDex < 0)
        {
            // Player backed out — Oak prompts them again
            await ShowDialog(new[] { "Take your time! Choose when you're ready." });
            return;
        }

        int dexNo = starterScreen.ChosenDex;
        // The starter is created as a wild creature at level 5; a null result also returns before
        // story_got_starter is set, so the choice can be retried.
        var starter = DaldedorFactory.CreateWild(dexNo, 5);
        if (starter == null)
        {
            GD.PrintErr($"StoryTrigger: Failed to create starter dex {dexNo}");
            return;
        }

        // The starter is both added to the party and marked caught in the player's records.
        OverworldScene.Player.Party.Add(starter);
        OverworldScene.Player.MarkCaught(dexNo);
        string name = starter.SpeciesName;

        // Confirm the chosen starter
        await ShowDialog(new[]
        {
            $"Excellent choice! {name} is a fine Daldedor!",
            $"Take good care of {name}.",
        });

        // Oak automatically asks for the favor
        EventSystem.SetFlag("story_got_starter");
        // The objective refresh below only runs after this favor dialog closes, even though
        // story_got_starter is already set.
        await ShowDialog(new[]
        {
            "Now, I have a favor to ask of you.",
            "Could you go to Viridian City and pick up",
            "a parcel for me at the Poke Mart?",
        });

        StoryManager.Instance?.CheckObjectiveChanged();
        // Refreshed after the party has changed.
        OverworldScene.RefreshFollower();
    }

    private async Task ViridianMartParcel()
    {
        await ShowDialog(new[]
        {
            "Oh, you're from Prof. Oak?",
            "His order came in! Here's the parcel.",
            "Please deliver it to him right away!",
        });

        // Setting story_oak_errand ends this Mart trigger and moves Oak's branch from the reminder
        // to the parcel hand-in.
        EventSystem.SetFlag("story_oak_errand");
        StoryManager.Instance?.CheckObjectiveChanged();
    }

    private async Task OakReceiveParcel(NpcEntity npc)
    {
        npc.FaceDirection(-GetPlayerFacing());

        await ShowDialog(new[]
        {
            "Ah, you brought the parcel! Thank you!",
            "This is exactly what I needed.",
        });

        // Delivery is recorded between the two dialogs, so later talks with Oak match no branch in
        // OnNpcInteract.
        EventSystem.SetFlag("story_oak_parcel_delivered");

        await ShowDialog(new[]
        {
            "I want you to have this — a POKeDEX!",
            "It automatically records data on Daldedor",
            "you've seen or caught. It's a hi-tech",
            "encyclopedia!",
        });

        await ShowDialog(new[]
        {
            "Now go out there and fill it up!",
            "Your goal is Pewter City to the north.",
            "Challenge Brock at the Gym to earn",
            "your first badge!",
        });

        StoryManager.Instance?.CheckObjectiveChanged();
    }

    // ── Helper Methods ──

    private async Task ShowDialog(string[] pages, string[] choices = null)
    {
        // Choices go to the two-argument DialogBox constructor; otherwise only the pages are
        // passed.
        var dlg = choices != null
            ? new DialogBox(pages, choices)
            : new DialogBox(pages);
        UIManager.Instance.PushScreen(dlg);

        // Wait for the dialog to be fully removed from the tree
        while (GodotObject.IsInstanceValid(dlg) && dlg.IsInsideTree())
        {
            // Waits one frame at a time until the box is freed or removed; IsInstanceValid is
            // checked first so a freed box is not touched.
            await ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
        }
    }

    private Vector2I GetPlayerFacing()
    {
        // Only the third element of the position tuple, the facing vector, is used.
        var (_, _, facing) = OverworldScene.GetPlayerPosition();
        return facing;
    }

    /// <summary>
    /// Forwarded to the overworld node's ToSignal.
    /// </summary>
    private SignalAwaiter ToSignal(GodotObject source, StringName signal)
    {
        return _overworld.ToSignal(source, signal);
    }

    // ── Known map coordinates ──
    private static readonly Vector2I OakLab = new Vector2I(-48, -14);
    /// <summary>
    /// Map grid coordinates compared with the mapCoord passed to both trigger methods; OakLab is
    /// declared just above.
    /// </summary>
    private static readonly Vector2I ViridianMart = new Vector2I(-50, -30);
}
