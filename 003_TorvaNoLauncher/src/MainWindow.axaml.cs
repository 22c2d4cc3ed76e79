/*
 * Drives a launcher window that brings a local game install up to the build named in a remote
 * manifest and then starts the game. When the window opens, CheckForUpdatesAsync reads an optional
 * config and the local manifest, fetches the remote manifest, and picks one path: play as is,
 * fetch a full build just to refresh the launcher, or apply a delta patch with a full-build
 * fallback. Each extracted archive entry goes through ResolveInGameDir and ExtractOrDeferSelf, so
 * a new copy of the running executable lands in a side .update file that a generated batch script
 * swaps in after this process exits. Work done off the UI thread reaches the controls through
 * Dispatcher.UIThread.Post. The local manifest is written only after SHA-256 verification passes,
 * so a failed update is tried again on the next run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Media;

namespace TorvaNo.Launcher;

public partial class MainWindow : Window
{
    /// <summary>
    /// One client is shared by the manifest fetch and every file download in this window.
    /// </summary>
    private static readonly HttpClient Http = new()
    {
        Timeout = TimeSpan.FromSeconds(60)
    };

    /// <summary>
    /// Base address for the manifest, patches and full builds; a non-empty UpdateUrl in
    /// launcher_config.json replaces it at the start of each check.
    /// </summary>
    private string _updateUrl = "https://downloads.gameupdates.example/other";
    private const string GameExe = "TorvaNoClient.exe";
    private const string LauncherExe = "TorvaNoLauncher.exe";
    private const string ManifestFile = "manifest.json";
    private const string LocalManifestFile = "local_manifest.json";
    private const string LaunchToken = "YOUR_LAUNCH_TOKEN";
    /// <summary>
    /// Compared with the remote manifest's LauncherBuildNumber to decide whether the launcher
    /// itself must be refreshed.
    /// </summary>
    private const int LauncherBuildNumber = 10;

    /// <summary>
    /// Set to the application base directory at the start of each check; all game paths are
    /// resolved against it.
    /// </summary>
    private string _gameDir = "";
    private LocalManifest? _localManifest;
    /// <summary>
    /// Held so that a new check, such as one started by Retry, cancels the run still in progress.
    /// </summary>
    private CancellationTokenSource? _cts;

    public MainWindow()
    {
        InitializeComponent();
        // The update check starts as soon as the window is shown, with no user action.
        Opened += async (_, _) => await CheckForUpdatesAsync();
    }

    private async Task CheckForUpdatesAsync()
    {
        // Cancelling first stops an earlier run before its token is replaced, so two runs do not
        // extract into the same directory together.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        var ct = _cts.Token;

        try
        {
            _gameDir = AppDomain.CurrentDomain.BaseDirectory;
            // A leftover .update file beside the executable at this point is discarded; a delete
            // failure is ignored so startup continues.
            var updateFlag = Environment.ProcessPath + ".update";
            if (File.Exists(updateFlag))
            {
                try { File.Delete(updateFlag); } catch { }
            }

            var configPath = Path.Combine(_gameDir, "launcher_config.json");
            // A missing, unreadable or malformed config is ignored and the default base address
            // stays in use.
            if (File.Exists(configPath))
            {
                try
                {
                    var configJson = await File.ReadAllTextAsync(configPath, ct);
                    var config = JsonSerializer.Deserialize<LauncherConfig>(configJson);
                    if (!string.IsNullOrEmpty(config?.UpdateUrl))
                        _updateUrl = config.UpdateUrl;
                }
                catch { }
            }

            Log("Checking for updates...");

            var localManifestPath = Path.Combine(_gameDir, LocalManifestFile);
            if (File.Exists(localManifestPath))
            {
                var json = await File.ReadAllTextAsync(localManifestPath, ct);
                _localManifest = JsonSerializer.Deserialize<LocalManifest>(json);
            }

            // A missing local manifest, or one that deserializes to null, counts as build 0, which
            // shows "Not Installed" and later asks for patch_0_to_N.
            if (_localManifest == null)
            {
                _localManifest = new LocalManifest { BuildNumber = 0 };
            }

            Dispatcher.UIThread.Post(() =>
            {
                BuildBadge.Text = _localManifest.BuildNumber > 0
                    ? $"Build #{_localManifest.BuildNumber}"
                    : "Not Installed";
                VersionLabel.Text = $"Installed: Build #{_localManifest.BuildNumber}";
            });

            var manifestUrl = _updateUrl + "/" + ManifestFile;
            string remoteJson;
            try
            {
                // Any failure other than cancellation falls back to the installed files rather
                // than blocking play.
                remoteJson = await Http.GetStringAsync(manifestUrl, ct);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Log("Cannot reach update server: " + ex.Message);
                Log("Continuing with installed version.");
                EnablePlay();
                return;
            }

            var remoteManifest = JsonSerializer.Deserialize<RemoteManifest>(remoteJson);
            if (remoteManifest == null)
            {
                Log("Invalid remote manifest.");
                EnablePlay();
                return;
            }

            Dispatcher.UIThread.Post(() =>
            {
                VersionLabel.Text = $"Installed: Build #{_localManifest.BuildNumber}  |  Latest: Build #{remoteManifest.BuildNumber}";
            });

            // A remote value of 0 or less means no launcher update; for example remote 11 against
            // the built-in 10 sets the flag, while 10 or 9 does not.
            var launcherNeedsUpdate = remoteManifest.LauncherBuildNumber > 0 && remoteManifest.LauncherBuildNumber > LauncherBuildNumber;
            if (launcherNeedsUpdate)
                Log($"Launcher update available: Build #{LauncherBuildNumber} -> Build #{remoteManifest.LauncherBuildNumber}");

            // Nothing to do only when the game build is current and the launcher is too.
            if (_localManifest.BuildNumber >= remoteManifest.BuildNumber && !launcherNeedsUpdate)
            {
                Log("Game is up to date!");
                EnablePlay();
                return;
            }

            // Game files are current but the launcher is not: the full build for the current
            // remote number is extracted again, which rewrites game files and puts the new
            // launcher into its .update file.
            if (_localManifest.BuildNumber >= remoteManifest.BuildNumber && launcherNeedsUpdate)
            {
                Log("Downloading update for launcher...");
                var fullUrl = $"{_updateUrl}/full/TorvaNo_{remoteManifest.BuildNumber}.zip";
                try
                {
                    await DownloadAndExtractFullAsync(fullUrl, remoteManifest, ct);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    Log("Launcher update failed: " + ex.Message);
                    Log("Game files are still up to date.");
                    EnablePlay();
                    return;
                }

                var exePath = Environment.ProcessPath ?? "";
                var pendingUpdate = exePath + ".update";
                // The .update file exists only if the archive held an entry whose target is the
                // running executable; without one, the game files were rewritten and play is
                // enabled.
                if (File.Exists(pendingUpdate))
                {
                    Log("Launcher updated — restarting...");
                    Dispatcher.UIThread.Post(() =>
                    {
                        ProgressLabel.Text = "Restarting launcher...";
                        PlayButton.IsEnabled = false;
                    });
                    // Waits 1.5 s, honoring cancellation, before hiding the window and handing
                    // over to the restart script.
                    await Task.Delay(1500, ct);
                    ApplyPendingLauncherUpdate();
                    return;
                }

                Log("Update complete!");
                EnablePlay();
                return;
            }

            Log($"Update available: Build #{_localManifest.BuildNumber} -> Build #{remoteManifest.BuildNumber}");

            // The patch name encodes both ends of the jump; for example installed 7 and remote 9
            // request patches/patch_7_to_9.zip.
            var patchName = $"patch_{_localManifest.BuildNumber}_to_{remoteManifest.BuildNumber}.zip";
            var patchUrl = _updateUrl + "/patches/" + patchName;
            var patchSuccess = false;

            try
            {
                Log("Downloading patch: " + patchName);
                patchSuccess = await DownloadAndApplyPatchAsync(patchUrl, remoteManifest, ct);
            }
            catch (HttpRequestException)
            {
                Log("Patch not available, downloading full build...");
            }

            if (!patchSuccess)
            {
                var fullUrl = $"{_updateUrl}/full/TorvaNo_{remoteManifest.BuildNumber}.zip";
                try
                {
                    await DownloadAndExtractFullAsync(fullUrl, remoteManifest, ct);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    Log("Full download failed: " + ex.Message);
                    ShowRetry();
                    return;
                }
            }

            Log("Verifying file integrity...");
            // Verification runs after either the patch or the full build, against the remote
            // manifest's file list.
            var verified = await VerifyIntegrityAsync(remoteManifest, ct);
            if (!verified)
            {
                Log("WARNING: Some files failed integrity check.");
                Log("The game may not work correctly.");
                // Retry and Play are both offered; the local manifest stays at the old build, so
                // the next run tries again.
                ShowRetry();
                EnablePlay();
                return;
            }
            else
            {
                Log("All files verified successfully.");
            }

            // Written only after every file verified, so the recorded build never runs ahead of
            // the files on disk.
            var newLocal = new LocalManifest
            {
                BuildNumber = remoteManifest.BuildNumber,
                UpdatedAt = DateTime.UtcNow.ToString("O")
            };
            var outJson = JsonSerializer.Serialize(newLocal, new JsonSerializerOptions { WriteIndented = true });
            await File.WriteAllTextAsync(Path.Combine(_gameDir, LocalManifestFile), outJson, ct);

            Dispatcher.UIThread.Post(() =>
            {
                BuildBadge.Text = $"Build #{remoteManifest.BuildNumber}";
                VersionLabel.Text = $"Build #{remoteManifest.BuildNumber}  |  Up to date";
            });

            Log("Update complete!");

            var launcherPath = Environment.ProcessPath ?? "";
            var pending = launcherPath + ".update";
            // Any install step may have deferred the launcher's own executable; if so, the restart
            // replaces it before the game is played.
            if (File.Exists(pending))
            {
                Log("Launcher update detected — restarting...");
                Dispatcher.UIThread.Post(() =>
                {
                    ProgressLabel.Text = "Restarting launcher...";
                    PlayButton.IsEnabled = false;
                });
                await Task.Delay(1500, ct);
                ApplyPendingLauncherUpdate();
                return;
            }

            EnablePlay();
        }
        catch (OperationCanceledException)
        {
            Log("Update cancelled.");
        }
        catch (Exception ex)
        {
            Log("Error: " + ex.Message);
            ShowRetry();

            // After an unexpected error, Play is offered only when the game executable is already
            // present.
            if (File.Exists(Path.Combine(_gameDir, GameExe)))
            {
                EnablePlay();
            }
        }
    }

    /// <summary>
    /// Downloads a delta archive to a uniquely named temp file, then applies its
    /// patch_manifest.json in order: added files from new/, changed files from changed/, then
    /// deletions. A listed file without a matching archive entry is skipped but still counted for
    /// progress. Returns true on completion; failures propagate as exceptions, and the temp file is
    /// removed in every case.
    /// </summary>
    private async Task<bool> DownloadAndApplyPatchAsync(string patchUrl, RemoteManifest manifest, CancellationToken ct)
    {
        var tempZip = Path.Combine(Path.GetTempPath(), $"em_patch_{Guid.NewGuid():N}.zip");

        try
        {
            await DownloadFileAsync(patchUrl, tempZip, ct);

            Log("Applying patch...");
            await Task.Run(() =>
            {
                using var archive = ZipFile.OpenRead(tempZip);

                var manifestEntry = archive.GetEntry("patch_manifest.json")
                    ?? throw new Exception("Invalid patch: missing patch_manifest.json");

                PatchManifestData patchData;
                using (var stream = manifestEntry.Open())
                {
                    patchData = JsonSerializer.Deserialize<PatchManifestData>(stream)
                        ?? throw new Exception("Invalid patch manifest");
                }

                // Progress spans all three lists; for example 3 added, 2 changed and 1 deleted
                // give 6 steps, so after the added files the bar reads 50%.
                var total = patchData.Added.Count + patchData.Changed.Count + patchData.Deleted.Count;
                var done = 0;

                foreach (var file in patchData.Added)
                {
                    ct.ThrowIfCancellationRequested();
                    var entry = archive.GetEntry("new/" + file);
                    if (entry != null)
                    {
                        var dest = ResolveInGameDir(file);
                        Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                        // Writes through ExtractOrDeferSelf so that a new copy of the running
                        // launcher is not written over the locked executable.
                        ExtractOrDeferSelf(entry, dest);
                    }
                    done++;
                    UpdateProgress(done, total, "Adding: " + Path.GetFileName(file));
                }

                foreach (var file in patchData.Changed)
                {
                    ct.ThrowIfCancellationRequested();
                    var entry = archive.GetEntry("changed/" + file);
                    if (entry != null)
                    {
                        var dest = ResolveInGameDir(file);
                        Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                        ExtractOrDeferSelf(entry, dest);
                    }
                    done++;
                    UpdateProgress(done, total, "Updating: " + Path.GetFileName(file));
                }

                foreach (var file in patchData.Deleted)
                {
                    ct.ThrowIfCancellationRequested();
                    var dest = ResolveInGameDir(file);
                    // A file listed for deletion that is already gone is not an error.
                    if (File.Exists(dest)) File.Delete(dest);
                    done++;
                    UpdateProgress(done, total, "Removing: " + Path.GetFileName(file));
                }

                Log($"Patch applied: {patchData.Added.Count} added, {patchData.Changed.Count} changed, {patchData.Deleted.Count} deleted");
            }, ct);

            return true;
        }
        finally
        {
            try { if (File.Exists(tempZip)) File.Delete(tempZip); } catch { }
        }
    }

    /// <summary>
    /// Downloads a complete build to a temp file and extracts every file entry into the game
    /// directory, overwriting existing files; the temp file is removed whether extraction succeeds
    /// or throws.
    /// </summary>
    private async Task DownloadAndExtractFullAsync(string url, RemoteManifest manifest, CancellationToken ct)
    {
        var tempZip = Path.Combine(Path.GetTempPath(), $"em_full_{Guid.NewGuid():N}.zip");

        try
        {
            await DownloadFileAsync(url, tempZip, ct);

            Log("Extracting full build...");
            await Task.Run(() =>
            {
                using var archive = ZipFile.OpenRead(tempZip);
                var total = archive.Entries.Count;
                var done = 0;

                foreach (var entry in archive.Entries)
                {
                    ct.ThrowIfCancellationRequested();
                    // Directory entries have an empty Name; they are skipped because folders are
                    // created from each file's own path below.
                    if (string.IsNullOrEmpty(entry.Name)) continue;

                    var dest = ResolveInGameDir(entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
                    ExtractOrDeferSelf(entry, dest);
                    done++;
                    UpdateProgress(done, total, "Extracting: " + entry.Name);
                }
                Log($"Extracted {done} files");
            }, ct);
        }
        finally
        {
            try { if (File.Exists(tempZip)) File.Delete(tempZip); } catch { }
        }
    }

    /// <summary>
    /// Streams the response to disk in 80 KB chunks instead of buffering it, and throws
    /// HttpRequestException on a non-success status. Progress is posted at most every 100 ms, and
    /// only when the server sent a positive Content-Length.
    /// </summary>
    private async Task DownloadFileAsync(string url, string destPath, CancellationToken ct)
    {
        using var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
        response.EnsureSuccessStatusCode();

        var totalBytes = response.Content.Headers.ContentLength;
        using var stream = await response.Content.ReadAsStreamAsync(ct);
        using var fileStream = File.Create(destPath);

        var buffer = new byte[81920];
        long downloaded = 0;
        var sw = System.Diagnostics.Stopwatch.StartNew();
        var lastUiUpdate = sw.ElapsedMilliseconds;
        int bytesRead;

        while ((bytesRead = await stream.ReadAsync(buffer, ct)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), ct);
            downloaded += bytesRead;

            var now = sw.ElapsedMilliseconds;
            if (totalBytes > 0 && now - lastUiUpdate >= 100)
            {
                lastUiUpdate = now;
                // For example 52,428,800 of 104,857,600 bytes gives 50% and the label "50.0 /
                // 100.0 MB".
                var pct = (double)downloaded / totalBytes.Value * 100;
                var mbps = (downloaded / 1024.0 / 1024.0) / sw.Elapsed.TotalSeconds;
                // Copies are taken so the posted callback shows the values from this moment, not
                // from a later loop pass.
                var dl = downloaded;
                var tot = totalBytes.Value;
                Dispatcher.UIThread.Post(() =>
                {
                    ProgressBar.Value = pct;
                    ProgressLabel.Text = $"{dl / 1024.0 / 1024.0:F1} / {tot / 1024.0 / 1024.0:F1} MB ({mbps:F1} MB/s)";
                });
            }
        }

        Dispatcher.UIThread.Post(() =>
        {
            ProgressBar.Value = 100;
            ProgressLabel.Text = $"Downloaded {downloaded / 1024.0 / 1024.0:F1} MB";
        });
    }

    /// <summary>
    /// Hashes every file listed in the remote manifest and compares the lowercase hex SHA-256 with
    /// the manifest value using an ordinal string compare, so the manifest hashes must also be
    /// lowercase. Missing files and mismatches are all logged before the result is returned, and
    /// the method returns true only if none failed.
    /// </summary>
    private async Task<bool> VerifyIntegrityAsync(RemoteManifest manifest, CancellationToken ct)
    {
        var total = manifest.Files.Count;
        return await Task.Run(() =>
        {
            var done = 0;
            var failed = 0;

            foreach (var entry in manifest.Files)
            {
                ct.ThrowIfCancellationRequested();

                var filePath = Path.Combine(_gameDir, entry.Path.Replace('/', Path.DirectorySeparatorChar));
                // The launcher's own new build waits in its .update file until the restart.
                if (IsOwnExecutable(filePath) && File.Exists(filePath + ".update"))
                    filePath += ".update";
                if (!File.Exists(filePath))
                {
                    Log("  MISSING: " + entry.Path);
                    failed++;
                    done++;
                    UpdateProgress(done, total, "Verifying: " + Path.GetFileName(entry.Path));
                    continue;
                }

                using var fs = File.OpenRead(filePath);
                using var sha = SHA256.Create();
                var hash = sha.ComputeHash(fs);
                var hex = Convert.ToHexString(hash).ToLowerInvariant();

                if (hex != entry.Sha256)
                {
                    Log("  MISMATCH: " + entry.Path);
                    failed++;
                }

                done++;
                UpdateProgress(done, total, "Verifying: " + Path.GetFileName(entry.Path));
            }

            return failed == 0;
        }, ct);
    }

    private void UpdateProgress(int done, int total, string message)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // A total of zero shows 0% rather than dividing by zero.
            var pct = total > 0 ? (double)done / total * 100 : 0;
            ProgressBar.Value = pct;
            ProgressLabel.Text = message;
        });
    }

    private void Log(string message)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Messages are appended, so the status box keeps the whole run's history until Retry
            // clears it.
            StatusText.Text += message + "\n";
        });
    }

    private void EnablePlay()
    {
        Dispatcher.UIThread.Post(() =>
        {
            PlayButton.IsEnabled = true;
            ProgressBar.Value = 100;
            ProgressLabel.Text = "Ready to play";
            // The accent colour marks the ready state; RetryButton_Click restores the muted
            // colour.
            ProgressLabel.Foreground = new SolidColorBrush(Color.Parse("#F1C24E"));
        });
    }

    private void ShowRetry()
    {
        Dispatcher.UIThread.Post(() =>
        {
            RetryButton.IsVisible = true;
        });
    }

    /// <summary>
    /// Turns an archive or manifest path into a full path inside the game directory, and throws
    /// InvalidDataException when the normalized result falls outside it, for example for
    /// "../x.dll".
    /// </summary>
    private string ResolveInGameDir(string relativePath)
    {
        var baseDir = Path.GetFullPath(string.IsNullOrEmpty(_gameDir) ? "." : _gameDir);
        // The trailing separator keeps a sibling folder from passing the prefix check: base
        // "C:\Game\" rejects "C:\Game2\a.dll", which a bare "C:\Game" prefix would accept.
        if (!baseDir.EndsWith(Path.DirectorySeparatorChar))
            baseDir += Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(Path.Combine(baseDir, relativePath.Replace('/', Path.DirectorySeparatorChar)));
        if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("Path is outside the game directory: " + relativePath);
        return full;
    }

    /// <summary>
    /// Case-insensitive full-path comparison with the current process's executable; any exception,
    /// such as an empty process path that GetFullPath rejects, yields false.
    /// </summary>
    private static bool IsOwnExecutable(string path)
    {
        try
        {
            var fullDest = Path.GetFullPath(path);
            var self = Path.GetFullPath(Environment.ProcessPath ?? "");
            return string.Equals(fullDest, self, StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    /// <summary>
    /// A running executable cannot be overwritten on Windows, so the launcher's own file is written
    /// to a .update sibling for ApplyPendingLauncherUpdate; every other file is overwritten in
    /// place.
    /// </summary>
    private void ExtractOrDeferSelf(ZipArchiveEntry entry, string destPath)
    {
        if (IsOwnExecutable(destPath))
        {
            var updatePath = destPath + ".update";
            entry.ExtractToFile(updatePath, true);
        }
        else
        {
            entry.ExtractToFile(destPath, true);
        }
    }

    /// <summary>
    /// Hands the swap to a batch script that waits for this process to exit, copies the .update
    /// file over the executable, deletes it, starts the new launcher and deletes itself. Returns
    /// without action when no .update file exists.
    /// </summary>
    private void ApplyPendingLauncherUpdate()
    {
        var currentExe = Environment.ProcessPath ?? "";
        var updateFile = currentExe + ".update";
        if (!File.Exists(updateFile)) return;

        Hide();

        var updateBat = Path.Combine(Path.GetTempPath(), "em_launcher_update.bat");
        var pid = Environment.ProcessId;
        var script = $"@echo off\n" +
                     $"echo Updating launcher...\n" +
                     $":wait\n" +
                     $"tasklist /fi \"PID eq {pid}\" 2>nul | find \"{pid}\" >nul\n" +
                     $"if not errorlevel 1 (\n" +
                     $"    timeout /t 1 /nobreak >nul\n" +
                     $"    goto wait\n" +
                     $")\n" +
                     $"copy /y \"{updateFile}\" \"{currentExe}\" >nul\n" +
                     $"del \"{updateFile}\" >nul\n" +
                     $"start \"\" \"{currentExe}\"\n" +
                     $"del \"%~f0\"";
        File.WriteAllText(updateBat, script);

        Process.Start(new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = $"/c \"{updateBat}\"",
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true
        });

        // Shutting down is required; while this process lives the script keeps waiting and the
        // swap never happens.
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
        {
            lifetime.Shutdown(0);
        }
        else
        {
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// Starts the game from the game directory, passing the launch token as an argument when it is
    /// non-empty, then closes the launcher. A missing content.pck only logs a warning and does not
    /// block the launch.
    /// </summary>
    private void PlayButton_Click(object? sender, RoutedEventArgs e)
    {
        var gamePath = Path.Combine(_gameDir, GameExe);
        if (!File.Exists(gamePath))
        {
            Log("Game executable not found: " + gamePath);
            return;
        }

        var pckPath = Path.Combine(_gameDir, "content.pck");
        if (!File.Exists(pckPath))
        {
            Log("WARNING: content.pck is missing! Game content may not load correctly.");
        }

        var psi = new ProcessStartInfo
        {
            FileName = gamePath,
            WorkingDirectory = _gameDir,
            UseShellExecute = true
        };

        if (!string.IsNullOrEmpty(LaunchToken))
        {
            psi.Arguments = "--launch-token=" + LaunchToken;
        }

        Process.Start(psi);

        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
            lifetime.Shutdown(0);
    }

    /// <summary>
    /// Clears the previous run's log, progress and Retry button on the UI thread before running the
    /// whole check again; CheckForUpdatesAsync cancels any run still in progress.
    /// </summary>
    private async void RetryButton_Click(object? sender, RoutedEventArgs e)
    {
        RetryButton.IsVisible = false;
        StatusText.Text = "";
        ProgressBar.Value = 0;
        ProgressLabel.Text = "";
        ProgressLabel.Foreground = new SolidColorBrush(Color.Parse("#8A93A8"));
        await CheckForUpdatesAsync();
    }
}
