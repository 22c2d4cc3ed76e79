using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorvaNo.Launcher;

/// <summary>launcher_config.json beside the launcher.</summary>
public class LauncherConfig
{
    [JsonPropertyName("updateUrl")]
    public string? UpdateUrl { get; set; }
}

/// <summary>local_manifest.json: the build installed in the game folder.</summary>
public class LocalManifest
{
    [JsonPropertyName("buildNumber")]
    public int BuildNumber { get; set; }

    [JsonPropertyName("updatedAt")]
    public string? UpdatedAt { get; set; }
}

/// <summary>manifest.json on the update server: the latest build and its files.</summary>
public class RemoteManifest
{
    [JsonPropertyName("buildNumber")]
    public int BuildNumber { get; set; }

    [JsonPropertyName("launcherBuildNumber")]
    public int LauncherBuildNumber { get; set; }

    [JsonPropertyName("files")]
    public List<ManifestFileEntry> Files { get; set; } = new();
}

public class ManifestFileEntry
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";

    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = "";
}

/// <summary>patch_manifest.json inside patches/patch_A_to_B.zip.</summary>
public class PatchManifestData
{
    [JsonPropertyName("added")]
    public List<string> Added { get; set; } = new();

    [JsonPropertyName("changed")]
    public List<string> Changed { get; set; } = new();

    [JsonPropertyName("deleted")]
    public List<string> Deleted { get; set; } = new();
}
