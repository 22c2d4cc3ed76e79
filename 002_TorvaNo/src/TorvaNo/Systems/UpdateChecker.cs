/*
 * Downloads a JSON manifest over HTTP and compares its build number with the running game's build
 * to report whether an update exists. The manifest is read into a private type and copied into the
 * public result. Network errors, timeouts and bad JSON are logged and return null, as does a JSON
 * null body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;
using HttpClient = System.Net.Http.HttpClient;

namespace TorvaNo.Systems;

public static class UpdateChecker
{
    /// <summary>
    /// One client is reused for every check, and a request running past five seconds throws and
    /// ends as null.
    /// </summary>
    private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    public class UpdateInfo
    {
        public bool UpdateAvailable { get; set; }
        public int LatestBuildNumber { get; set; }
        public string LauncherVersion { get; set; }
        public string MinLauncherVersion { get; set; }
    }

    public static async Task<UpdateInfo> CheckAsync()
    {
        try
        {
            const string ManifestUrl = "https://downloads.example/other/manifest.json";
            string json = await Http.GetStringAsync(ManifestUrl);
            var manifest = JsonSerializer.Deserialize<RemoteManifest>(json);
            if (manifest == null) return null;

            // The check is strictly greater, so an equal remote build reports no update; for
            // example, remote 42 against local 41 reports true.
            bool updateAvailable = manifest.BuildNumber > Data.GameConstants.AppVersion.BuildNumber;
            return new UpdateInfo
            {
                UpdateAvailable = updateAvailable,
                LatestBuildNumber = manifest.BuildNumber,
                LauncherVersion = manifest.LauncherVersion,
                MinLauncherVersion = manifest.MinLauncherVersion
            };
        }
        catch (Exception ex)
        {
            GD.Print($"UpdateChecker: Check failed (offline or timeout) — {ex.Message}");
            return null;
        }
    }

    private class RemoteManifest
    {
        /// <summary>
        /// Missing keys keep their defaults: a build number of 0, which reports no update, and null
        /// version strings.
        /// </summary>
        [JsonPropertyName("buildNumber")]
        public int BuildNumber { get; set; }
        [JsonPropertyName("launcherVersion")]
        public string LauncherVersion { get; set; }
        [JsonPropertyName("minLauncherVersion")]
        public string MinLauncherVersion { get; set; }
    }
}
