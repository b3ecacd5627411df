/*
 * Finds browser profile folders under the roaming application data folder, packs one into a zip
 * archive and extracts such an archive back. FindProfiles and ReadProfileName turn each "Opera
 * "-prefixed folder that holds a Preferences file into an OperaProfileInfo, with the default
 * profile first. CreateBackupAsync walks the profile with EnumerateProfileFiles, skipping cache
 * folders and reparse points. It writes a JSON manifest and then every file under data/profile/
 * into a temporary archive while reporting progress, moves the archive into place and has
 * ProfileRestoreScriptWriter write a restore script. RestoreBackupAsync extracts the entries under
 * the manifest's data path into the profile folder the manifest names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PridaRo.Utils;

/// <summary>
/// FolderPath must be set before FolderName is read. FolderName trims trailing separators and takes
/// the last segment, so a path ending in "Opera Stable\" gives "Opera Stable".
/// </summary>
internal sealed class OperaProfileInfo
{
    public string Name { get; set; } = null!;
    public string UserName { get; set; } = null!;
    public string FolderPath { get; set; } = null!;
    public string FolderName => Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
    public bool IsDefault { get; set; }

    /// <summary>
    /// Shows Name alone when UserName is blank or equals Name ignoring case; otherwise it joins
    /// both with a dash. " (default)" is appended for the default profile. FindProfiles does not
    /// set UserName, so its profiles show just Name.
    /// </summary>
    public override string ToString()
    {
        var displayName = string.IsNullOrWhiteSpace(UserName) || string.Equals(UserName, Name, StringComparison.OrdinalIgnoreCase)
            ? Name
            : $"{Name} — {UserName}";
        return IsDefault ? $"{displayName} (default)" : displayName;
    }
}

/// <summary>
/// Creates and restores Opera profile backups.
/// </summary>
internal static class OperaBackupService
{
    /// <summary>
    /// Any folder with one of these names, compared ignoring case, is skipped at every depth during
    /// backup, together with its whole subtree.
    /// </summary>
    private static readonly HashSet<string> ExcludedDirectoryNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Cache", "Code Cache", "GPUCache", "DawnCache", "GrShaderCache", "ShaderCache",
        "VideoDecodeStats", "Crashpad", "BrowserMetrics"
    };

    /// <summary>
    /// Returns an empty list when the data root is missing. A folder counts only when its name
    /// starts with "Opera " and it contains a Preferences file. The display name appends the
    /// profile name read from that file when there is one. The descending sort on IsDefault puts
    /// "Opera Stable" first, because true sorts after false; the rest follow by Name.
    /// </summary>
    public static IReadOnlyList<OperaProfileInfo> FindProfiles()
    {
        var root = GetUserDataRoot();
        var profiles = new List<OperaProfileInfo>();
        if (!Directory.Exists(root)) return profiles;

        foreach (var directory in Directory.EnumerateDirectories(root))
        {
            var folderName = Path.GetFileName(directory);
            if (!folderName.StartsWith("Opera ", StringComparison.OrdinalIgnoreCase)) continue;
            if (!File.Exists(Path.Combine(directory, "Preferences"))) continue;

            var accountName = ReadProfileName(directory);
            profiles.Add(new OperaProfileInfo
            {
                Name = string.IsNullOrWhiteSpace(accountName) ? folderName : $"{folderName} — {accountName}",
                FolderPath = directory,
                IsDefault = string.Equals(folderName, "Opera Stable", StringComparison.OrdinalIgnoreCase)
            });
        }
        return profiles.OrderByDescending(p => p.IsDefault).ThenBy(p => p.Name).ToList();
    }

    /// <summary>
    /// Reads profile.name from the Preferences JSON. A missing file, unreadable or malformed JSON,
    /// or an absent or non-string token all yield null.
    /// </summary>
    private static string? ReadProfileName(string path)
    {
        try
        {
            var preferencesPath = Path.Combine(path, "Preferences");
            if (!File.Exists(preferencesPath)) return null;

            var preferences = JObject.Parse(File.ReadAllText(preferencesPath));
            return preferences.SelectToken("profile.name")?.Value<string>();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Both discovery and restore resolve profile folders against this root.
    /// </summary>
    private static string GetUserDataRoot() => 
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Opera Software");

    /// <summary>
    /// Writes a complete profile archive and platform-specific restore scripts.
    /// </summary>
    public static Task CreateBackupAsync(
        OperaProfileInfo profile,
        string archivePath,
        BackupRestoreScript restoreScript,
        IProgress<ProfileBackupProgress>? progress = null)
    {
        // All work runs on a pool thread. The archive is written to archivePath plus a temporary
        // suffix and moved over archivePath only after completion, so an existing archive is
        // replaced only by a finished one.
        return Task.Run(() => {
            var tempArchivePath = archivePath + ".zgbackup.tmp";
            try
            {
                progress?.Report(new ProfileBackupProgress { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });
                var files = EnumerateProfileFiles(profile.FolderPath).ToList();
                // Sizes are read once, up front, and totalBytes drives the percentage; files that
                // grow during the copy could push the ratio past 100, hence the Math.Min cap. A
                // file removed between listing and sizing makes FileInfo.Length throw, which ends
                // the backup through the catch below.
                var totalBytes = files.Sum(file => new FileInfo(file).Length);
                long processedBytes = 0;
                var processedFiles = 0;
                var lastPercentage = -1;

                // A leftover temp file is removed first because FileMode.CreateNew fails when the
                // file exists.
                if (File.Exists(tempArchivePath)) File.Delete(tempArchivePath);
                using (var output = new FileStream(tempArchivePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create, false, Encoding.UTF8))
                {
                    // RestoreScript stores whatever ProfileRestoreScriptWriter.GetFileName returns
                    // for the final archive path and the chosen script kind.
                    var manifest = new ElmeNexBackupManifest
                    {
                        Application = "Opera",
                        ProfileName = profile.Name,
                        ProfileFolder = profile.FolderName,
                        CreatedUtc = DateTime.UtcNow,
                        RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
                    };
                    // The manifest is the first entry, written before any profile data.
                    WriteTextEntry(zip, "elmenex-backup.json", JsonConvert.SerializeObject(manifest, Formatting.Indented));

                    foreach (var filePath in files)
                    {
                        // Entry names use forward slashes under data/profile/; for example, "Local
                        // Storage\x.log" in the profile becomes "data/profile/Local
                        // Storage/x.log".
                        var relativePath = Path.GetRelativePath(profile.FolderPath, filePath).Replace('\\', '/');
                        var archiveEntry = zip.CreateEntry("data/profile/" + relativePath, CompressionLevel.Optimal);
                        var lastWriteTime = File.GetLastWriteTime(filePath);
                        // Zip entries cannot carry times before 1980, and ZipArchiveEntry throws
                        // for them, so older times are clamped to 1 January 1980.
                        archiveEntry.LastWriteTime = lastWriteTime.Year < 1980
                            ? new DateTimeOffset(new DateTime(1980, 1, 1))
                            : new DateTimeOffset(lastWriteTime);

                        // The source is opened with read, write and delete sharing, so files
                        // another process holds open that way can still be read. Data is copied in
                        // 128 KiB chunks (1 << 17).
                        using (var entryStream = archiveEntry.Open())
                        using (var input = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 1 << 17, FileOptions.SequentialScan))
                        {
                            var buffer = new byte[1 << 17];
                            int read;
                            long currentFileBytes = 0;
                            // ShouldContinue is asked before each chunk. Once it returns false,
                            // this file's copy stops, and the same check after the zip is closed
                            // skips the move, so the finally block deletes the partial archive.
                            while (ProfileBackupControl.ShouldContinue(progress) && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                entryStream.Write(buffer, 0, read);
                                processedBytes += read;
                                currentFileBytes += read;
                                // Progress is reported only when the whole-number percentage
                                // changes. For example, totalBytes 400 and processedBytes 100 give
                                // 25; with totalBytes 0 it stays 0.
                                var percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : 0;
                                if (percentage != lastPercentage)
                                {
                                    lastPercentage = percentage;
                                    progress?.Report(new ProfileBackupProgress { Percentage = percentage, ProcessedFiles = processedFiles, TotalFiles = files.Count, CurrentFile = relativePath, CurrentBytes = currentFileBytes, TotalBytes = input.Length });
                                }
                            }
                            processedFiles++;
                            // When totalBytes is 0, the per-file report falls back to a file
                            // count: with 4 empty files, finishing the first gives 1 × 100 / 4 =
                            // 25.
                            progress?.Report(new ProfileBackupProgress { Percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : files.Count == 0 ? 100 : processedFiles * 100 / files.Count, ProcessedFiles = processedFiles, TotalFiles = files.Count, CurrentFile = relativePath, CurrentBytes = input.Length, TotalBytes = input.Length });
                        }
                    }
                }
                progress?.Report(new ProfileBackupProgress { Percentage = 100, ProcessedFiles = files.Count, TotalFiles = files.Count, CurrentFile = StringUtils.GetResString("backupProgressCompleted") });
                if (!ProfileBackupControl.ShouldContinue(progress)) return;
                // Move with overwrite replaces any existing archive. The restore script is written
                // only after the archive is in place.
                File.Move(tempArchivePath, archivePath, true);
                ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Opera", "opera", profile.FolderName);
            }
            catch
            {
                if (File.Exists(tempArchivePath)) File.Delete(tempArchivePath);
                throw;
            }
            finally
            {
                // The catch already deletes and rethrows; this delete also covers the early return
                // above, so no temp file is left behind on any path.
                if (File.Exists(tempArchivePath)) File.Delete(tempArchivePath);
            }
        });
    }

    /// <summary>
    /// Does nothing unless the manifest's Application is "Opera", ignoring case. ProfileFolder must
    /// be a bare folder name: anything with a separator, or "." or "..", is rejected, so the target
    /// stays directly under the data root.
    /// </summary>
    public static Task RestoreBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
    {
        return Task.Run(() => {
            if (manifest == null || !string.Equals(manifest.Application, "Opera", StringComparison.OrdinalIgnoreCase)) return;
            var folderName = Path.GetFileName(manifest.ProfileFolder);
            if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder || folderName == "." || folderName == "..") return;
            var target = Path.GetFullPath(Path.Combine(GetUserDataRoot(), folderName));
            Directory.CreateDirectory(target);
            // DataPath is normalized to forward slashes with one trailing slash; "/data/profile"
            // and "data\profile" both become "data/profile/". Only entries under that prefix are
            // extracted.
            var prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";
            using var archive = ZipFile.OpenRead(archivePath);
            foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                // An entry equal to the prefix itself leaves an empty remainder and is skipped.
                var relativePath = entry.FullName.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar);
                if (string.IsNullOrWhiteSpace(relativePath)) continue;
                var destination = Path.GetFullPath(Path.Combine(target, relativePath));
                // Entries that would resolve outside the target, such as names with "..", are
                // skipped. Adding a separator keeps a sibling like "Opera Stable2" from passing as
                // inside "Opera Stable".
                if (!destination.StartsWith(target + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) continue;
                // Names ending in "/" are directory entries. Files overwrite any existing file and
                // get the archive's write time converted to local time.
                if (entry.FullName.EndsWith("/", StringComparison.Ordinal)) Directory.CreateDirectory(destination);
                else { Directory.CreateDirectory(Path.GetDirectoryName(destination)!); entry.ExtractToFile(destination, true); File.SetLastWriteTime(destination, entry.LastWriteTime.LocalDateTime); }
            }
        });
    }

    /// <summary>
    /// Walks the tree depth-first with an explicit stack and yields each folder's files lazily,
    /// including the root's own files, in no sorted order. Errors such as access denied therefore
    /// surface while the caller enumerates, which here is during ToList in CreateBackupAsync.
    /// </summary>
    private static IEnumerable<string> EnumerateProfileFiles(string root)
    {
        var pending = new Stack<string>();
        pending.Push(root);
        while (pending.Count > 0)
        {
            var current = pending.Pop();
            foreach (var directory in Directory.EnumerateDirectories(current))
            {
                // Never follow links and skip disposable Opera caches.
                if ((File.GetAttributes(directory) & FileAttributes.ReparsePoint) != 0) continue;
                if (!ExcludedDirectoryNames.Contains(Path.GetFileName(directory))) pending.Push(directory);
            }
            foreach (var file in Directory.EnumerateFiles(current)) yield return file;
        }
    }

    /// <summary>
    /// Writes UTF-8 without a byte-order mark. Disposing the writer and then the stream completes
    /// this entry before the next one is created, which Create mode requires because only one entry
    /// can be open at a time.
    /// </summary>
    private static void WriteTextEntry(ZipArchive archive, string name, string content)
    {
        using var stream = archive.CreateEntry(name, CompressionLevel.Optimal).Open();
        using var writer = new StreamWriter(stream, new UTF8Encoding(false));
        writer.Write(content);
    }

    private static string BuildPowerShellRestoreScript(string folder) => @"# ElmeNex X - Opera profile restore
$ErrorActionPreference = 'Stop'
if (Get-Process opera -ErrorAction SilentlyContinue) { Write-Error 'Close Opera before restoring the profile.' }
$source = Join-Path $PSScriptRoot 'data\profile'
$target = Join-Path (Join-Path $env:APPDATA 'Opera Software') '" + folder + @"'
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
Write-Host 'Opera profile restored to:' $target
";

    private static string BuildBashRestoreScript(string folder) => @"#!/usr/bin/env bash
set -euo pipefail
if pgrep -x opera >/dev/null 2>&1 || pgrep -x opera >/dev/null 2>&1; then echo 'Close Opera before restoring the profile.' >&2; exit 1; fi
script_dir=""$(cd ""$(dirname ""${BASH_SOURCE[0]}"")"" && pwd)""
case ""$(uname -s)"" in
  Darwin) user_data=""$HOME/Library/Application Support/com.operasoftware.Opera"" ;;
  MINGW*|MSYS*|CYGWIN*) user_data=""$APPDATA/Opera Software"" ;;
  *) user_data=""${XDG_CONFIG_HOME:-$HOME/.config}/opera"" ;;
esac
target=""$user_data/" + folder + @"""
mkdir -p ""$target""
cp -a ""$script_dir/data/profile/."" ""$target/""
printf 'Opera profile restored to: %s\n' ""$target""
";
}
