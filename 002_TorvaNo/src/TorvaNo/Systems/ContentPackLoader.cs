/*
 * Outside the editor, mounts content.pck from beside the executable into the resource file system;
 * if the pack is missing or fails to load, it shows an alert and quits with exit code 1.
 */
using Godot;
using GC = Godot.Collections;

namespace TorvaNo.Systems;

public partial class ContentPackLoader : Node
{
	private const string ContentPackFilename = "content.pck";

	public override void _Ready()
	{
		// Editor runs skip the pack entirely.
		if (OS.HasFeature("editor"))
		{
			return;
		}

		// The path is resolved from the executable's folder, not the working directory.
		string path = OS.GetExecutablePath().GetBaseDir().PathJoin(ContentPackFilename);

		if (!FileAccess.FileExists(path))
		{
			GD.PrintErr($"ContentPackLoader: {ContentPackFilename} not found at {path}");
			OS.Alert(
				$"{ContentPackFilename} is missing!\nEnsure it is in the same folder as the game executable.",
				"Missing Content"
			);
			// Quit does not stop this method, so the return is still needed.
			GetTree().Quit(1);
			return;
		}

		// This returns false when the pack cannot be mounted.
		if (!ProjectSettings.LoadResourcePack(path))
		{
			GD.PrintErr($"ContentPackLoader: Failed to load {ContentPackFilename}");
			OS.Alert(
				$"Failed to load {ContentPackFilename}!\nThe file may be corrupted.",
				"Content Error"
			);
			GetTree().Quit(1);
			return;
		}

		GD.Print($"ContentPackLoader: Loaded {ContentPackFilename}");
	}
}
