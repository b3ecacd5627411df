/*
 * Backs up and restores Thunderbird mail profiles as zip archives. FindProfiles merges the
 * profiles listed in profiles.ini with any folders found under Profiles. CreateBackupAsync writes
 * a JSON manifest and then every profile file under data/profile/ into a temporary archive, and
 * moves that archive to its final name only if the run was not stopped. TryReadManifestAsync
 * returns a manifest only for a .zip whose format tag and version match.
 * RestoreThunderbirdBackupAsync extracts the data entries into Profiles/<folder> and appends a
 * profiles.ini section when that path is not already listed.
 */
using System.IO.Compression;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace PridaRo.Utils;

/// <summary>
/// Stateless: each method works from the paths it is given and from the roaming application-data
/// folder, so callers can run them in any order.
/// </summary>
internal static class ThunderbirdBackupService
{
    /// <summary>
    /// The manifest sits at the archive root, and TryReadManifestAsync finds it there by a
    /// case-insensitive full-name match.
    /// </summary>
    public const string ManifestEntryName = "elmenex-backup.json";
    public const string BackupFormat = "com.elmenex.backup";
    /// <summary>
    /// This matches the "data/profile/" prefix hard-coded in CreateBackupAsync, so backups made
    /// here restore when the manifest's DataPath carries this value.
    /// </summary>
    public const string ProfileDataPath = "data/profile";

    public static IReadOnlyList<ThunderbirdProfileInfo> FindProfiles()
    {
        var roamingRoot = GetThunderbirdRoot();
        var profilesIni = Path.Combine(roamingRoot, "profiles.ini");
        var profiles = new List<ThunderbirdProfileInfo>();

        if (File.Exists(profilesIni))
        {
            foreach (var section in ReadIni(profilesIni))
            {
                // Only sections whose name starts with "Profile" and that have a Path key count,
                // so sections such as [General] or [Install…] are skipped.
                if (!section.Key.StartsWith("Profile", StringComparison.OrdinalIgnoreCase) ||
                    !section.Value.TryGetValue("Path", out var path))
                {
                    continue;
                }

                // A missing IsRelative key counts as relative; only an explicit value other than
                // "1" makes Path absolute.
                var isRelative = !section.Value.TryGetValue("IsRelative", out var relative) || relative == "1";
                var folder = isRelative
                    ? Path.GetFullPath(Path.Combine(roamingRoot, path.Replace('/', Path.DirectorySeparatorChar)))
                    : path;
                var name = section.Value.TryGetValue("Name", out var value) ? value : null;
                // Entries whose folder no longer exists are dropped rather than listed as broken
                // profiles.
                if (Directory.Exists(folder))
                {
                    profiles.Add(new ThunderbirdProfileInfo
                    {
                        Name = string.IsNullOrWhiteSpace(name) ? Path.GetFileName(folder) : name,
                        FolderPath = folder,
                        IsDefault = section.Value.TryGetValue("Default", out var defaultValue) && defaultValue == "1"
                    });
                }
            }
        }

        var profilesDirectory = Path.Combine(roamingRoot, "Profiles");
        if (Directory.Exists(profilesDirectory))
        {
            foreach (var directory in Directory.EnumerateDirectories(profilesDirectory))
            {
                // Folders already found through profiles.ini are skipped by a case-insensitive
                // path match, so each folder appears once; unlisted folders get their directory
                // name and are never default.
                if (!profiles.Any(profile => string.Equals(profile.FolderPath, directory, StringComparison.OrdinalIgnoreCase)))
                {
                    profiles.Add(new ThunderbirdProfileInfo
                    {
                        Name = Path.GetFileName(directory),
                        FolderPath = directory
                    });
                }
            }
        }

        // The default profile comes first, then the rest sort by name; false sorts below true
        // under OrderByDescending.
        return profiles.OrderByDescending(profile => profile.IsDefault).ThenBy(profile => profile.Name).ToList();
    }

    public static Task CreateBackupAsync(ThunderbirdProfileInfo profile, string archivePath, BackupRestoreScript restoreScript, IProgress<ProfileBackupProgress>? progress = null)
    {
        return Task.Run(() =>
        {
            // Build the archive in a temporary file and move it into place only
            // after restore scripts and verification can no longer fail. This
            // prevents a cancelled/interrupted profile clone from looking like a
            // valid backup on the next run.
            var temporaryArchivePath = archivePath + ".zgbackup.tmp";
            try
            {
                progress?.Report(new ProfileBackupProgress { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });

                var files = Directory.EnumerateFiles(profile.FolderPath, "*", SearchOption.AllDirectories).ToList();
                // Sizes are summed up front so percentages can be based on bytes; a file removed
                // between enumeration and this call makes FileInfo.Length throw, and the catch
                // below deletes the partial archive.
                var totalBytes = files.Sum(file => new FileInfo(file).Length);
                long processedBytes = 0;
                var processedFiles = 0;
                var lastPct = -1;
                // A leftover temporary file from an earlier run is removed, since
                // FileMode.CreateNew would otherwise fail.
                if (File.Exists(temporaryArchivePath))
                {
                    File.Delete(temporaryArchivePath);
                }

                using (var fileStream = new FileStream(temporaryArchivePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create, false, Encoding.UTF8))
                {
                    var manifest = new ElmeNexBackupManifest
                    {
                        Application = "Thunderbird",
                        ProfileName = profile.Name,
                        ProfileFolder = profile.FolderName,
                        CreatedUtc = DateTime.UtcNow,
                        RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
                    };
                    // The manifest is the first entry written; it names the restore script file
                    // that is produced after the archive is moved into place.
                    WriteTextEntry(archive, ManifestEntryName, JsonConvert.SerializeObject(manifest, Formatting.Indented));

                    foreach (var file in files)
                    {
                        var relative = Path.GetRelativePath(profile.FolderPath, file).Replace('\\', '/');
                        var entry = archive.CreateEntry($"data/profile/{relative}", CompressionLevel.Optimal);
                        var lastWrite = File.GetLastWriteTime(file);
                        // Zip timestamps cannot hold dates before 1980, and ZipArchiveEntry
                        // rejects them, so older files are stamped 1 Jan 1980.
                        entry.LastWriteTime = lastWrite.Year < 1980 ? new DateTimeOffset(new DateTime(1980, 1, 1)) : new DateTimeOffset(lastWrite);

                        using var input = entry.Open();
                        // The sharing flags let the copy read files that another process still
                        // holds open for writing or deletion.
                        using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, 128 * 1024, FileOptions.SequentialScan);
                        var buffer = new byte[128 * 1024];
                        int read;
                        long currentFileBytes = 0;
                        // ShouldContinue is checked before each 128 KiB read; when it returns
                        // false the loop ends, the file's entry stays short, and the outer loop
                        // still opens each remaining file.
                        while (ProfileBackupControl.ShouldContinue(progress) && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            input.Write(buffer, 0, read);
                            processedBytes += read;
                            currentFileBytes += read;
                            // Example: 5,000 of 20,000 bytes done gives 5,000*100/20,000 = 25. A
                            // report goes out only when the whole-number percentage changes, which
                            // keeps large files from flooding the progress handler.
                            var pct = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : 0;
                            if (pct != lastPct)
                            {
                                lastPct = pct;
                                progress?.Report(new ProfileBackupProgress
                                {
                                    Percentage = pct,
                                    ProcessedFiles = processedFiles,
                                    TotalFiles = files.Count,
                                    CurrentFile = relative,
                                    CurrentBytes = currentFileBytes,
                                    TotalBytes = source.Length
                                });
                            }
                        }

                        processedFiles++;
                        progress?.Report(new ProfileBackupProgress
                        {
                            Percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : files.Count == 0 ? 100 : processedFiles * 100 / files.Count,
                            ProcessedFiles = processedFiles,
                            TotalFiles = files.Count,
                            CurrentFile = relative,
                            CurrentBytes = source.Length,
                            TotalBytes = source.Length
                        });
                    }
                }

                progress?.Report(new ProfileBackupProgress { Percentage = 100, ProcessedFiles = files.Count, TotalFiles = files.Count, CurrentFile = StringUtils.GetResString("backupProgressCompleted") });
                // A stop during copying skips the move, so the finally block deletes the temporary
                // archive and no file with the final name is left.
                if (!ProfileBackupControl.ShouldContinue(progress))
                {
                    return;
                }

                // Overwriting is allowed, so an existing backup with the same name is replaced
                // only after a full copy exists.
                File.Move(temporaryArchivePath, archivePath, true);
                // The restore script is written only after the archive is in place, so it never
                // points to a missing archive.
                ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Thunderbird", "thunderbird", profile.FolderName);
            }
            catch
            {
                // Deleting here before rethrowing means the caller never sees a leftover temporary
                // file; the finally block repeats the check for the success and stop paths.
                if (File.Exists(temporaryArchivePath))
                {
                    File.Delete(temporaryArchivePath);
                }
                throw;
            }
            finally
            {
                if (File.Exists(temporaryArchivePath))
                {
                    File.Delete(temporaryArchivePath);
                }
            }
        });
    }

    public static Task<ElmeNexBackupManifest?> TryReadManifestAsync(string archivePath)
    {
        return Task.Run<ElmeNexBackupManifest?>(() =>
        {
            // Anything that is not an existing .zip file is rejected before it is opened.
            if (!File.Exists(archivePath) || !string.Equals(Path.GetExtension(archivePath), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            try
            {
                using var archive = ZipFile.OpenRead(archivePath);
                var entry = archive.Entries.FirstOrDefault(item => string.Equals(item.FullName, ManifestEntryName, StringComparison.OrdinalIgnoreCase));
                if (entry is null)
                {
                    return null;
                }
                using var reader = new StreamReader(entry.Open(), Encoding.UTF8, true);
                var manifest = JsonConvert.DeserializeObject<ElmeNexBackupManifest>(reader.ReadToEnd());
                // Only a manifest with the expected format tag and version 1 is accepted; null
                // from JSON deserialization or any other version yields null.
                return manifest?.Format == BackupFormat && manifest.FormatVersion == 1 ? manifest : null;
            }
            catch (InvalidDataException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        });
    }

    public static Task RestoreThunderbirdBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
    {
        return Task.Run(() =>
        {
            // Manifests for any other application are ignored without error.
            if (manifest is null || !string.Equals(manifest.Application, "Thunderbird", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The profile folder must be a single trusted directory name from
            // elmenex-backup.json, never an arbitrary archive path.
            var folderName = Path.GetFileName(manifest.ProfileFolder);
            // Example: ProfileFolder "a/b" gives GetFileName "b", which differs from the input, so
            // the restore stops before any directory is created.
            if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder || folderName == "." || folderName == "..")
            {
                return;
            }

            var root = GetThunderbirdRoot();
            var target = Path.GetFullPath(Path.Combine(root, "Profiles", folderName));
            // The target folder is created before extraction, so it exists even if no entries turn
            // out to match.
            Directory.CreateDirectory(target);
            // Example: DataPath "/data/profile/" becomes "data/profile/", and the trailing slash
            // keeps a sibling such as "data/profile2/x" from matching.
            var prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";

            using var archive = ZipFile.OpenRead(archivePath);
            var restored = 0;
            foreach (var entry in archive.Entries.Where(item => item.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                // Removing the prefix leaves the profile-relative path; the entry for the prefix
                // directory itself becomes empty and is skipped.
                var entryPath = entry.FullName[prefix.Length..].Replace('/', Path.DirectorySeparatorChar);
                if (string.IsNullOrWhiteSpace(entryPath))
                {
                    continue;
                }

                var destination = Path.GetFullPath(Path.Combine(target, entryPath));
                // Requiring the target plus a separator as the prefix rejects entries that resolve
                // outside the profile folder (for example through "..") and entries that resolve
                // to the folder itself.
                if (!destination.StartsWith(target + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Zip entries ending in "/" are directory markers; they create the folder but are
                // not counted as restored files.
                if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                {
                    Directory.CreateDirectory(destination);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                entry.ExtractToFile(destination, true);
                // The archived timestamp is restored on each extracted file.
                File.SetLastWriteTime(destination, entry.LastWriteTime.LocalDateTime);
                restored++;
            }

            // profiles.ini is left untouched when no file was extracted.
            if (restored == 0)
            {
                return;
            }

            EnsureProfileRegistered(root, folderName, manifest.ProfileName);
        });
    }

    private static string GetThunderbirdRoot() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Thunderbird");

    /// <summary>
    /// Appends a section to profiles.ini only when no existing section already has an equivalent
    /// Path, so repeated restores of one folder register it once.
    /// </summary>
    private static void EnsureProfileRegistered(string thunderbirdRoot, string folderName, string profileName)
    {
        Directory.CreateDirectory(thunderbirdRoot);
        var profilesIni = Path.Combine(thunderbirdRoot, "profiles.ini");
        var relativePath = $"Profiles/{folderName}";
        var existing = File.Exists(profilesIni) ? ReadIni(profilesIni) : new Dictionary<string, Dictionary<string, string>>();
        // Backslashes in existing Path values are normalised to forward slashes before the
        // case-insensitive comparison.
        if (existing.Values.Any(values => values.TryGetValue("Path", out var value) && string.Equals(value.Replace('\\', '/'), relativePath, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }
        var nextIndex = 0;
        var existingText = File.Exists(profilesIni) ? File.ReadAllText(profilesIni) : string.Empty;
        while (existingText.IndexOf($"[Profile{nextIndex}]", StringComparison.OrdinalIgnoreCase) >= 0) nextIndex++;
        var builder = new StringBuilder();
        // A newline is added when the file lacks a final one, so the new header starts on its own
        // line.
        if (!string.IsNullOrEmpty(existingText) && !existingText.EndsWith("\n", StringComparison.Ordinal)) builder.AppendLine();
        builder.AppendLine($"[Profile{nextIndex}]");
        // When the manifest has no profile name, the folder name is used instead.
        builder.AppendLine($"Name={profileName ?? folderName}");
        builder.AppendLine("IsRelative=1");
        builder.AppendLine($"Path={relativePath}");
        // The section is written as UTF-8 without a byte-order mark.
        File.AppendAllText(profilesIni, builder.ToString(), new UTF8Encoding(false));
    }

    /// <summary>
    /// Minimal INI reader: section names and keys are case-insensitive, a repeated section or key
    /// keeps the last one, lines before the first header and comment lines are ignored, and a value
    /// keeps any later '=' because the split is at the first one.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> ReadIni(string path)
    {
        var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string>? current = null;
        foreach (var raw in File.ReadLines(path))
        {
            var line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections[line[1..^1]] = current;
                continue;
            }
            if (current is null || line.StartsWith("#") || line.StartsWith(";") || !line.Contains('='))
            {
                continue;
            }
            var equal = line.IndexOf('=');
            current[line[..equal].Trim()] = line[(equal + 1)..].Trim();
        }
        return sections;
    }

    private static void WriteTextEntry(ZipArchive archive, string name, string content)
    {
        var entry = archive.CreateEntry(name, CompressionLevel.Optimal);
        // UTF-8 without a byte-order mark keeps the manifest readable by parsers that reject a
        // BOM.
        using var stream = new StreamWriter(entry.Open(), new UTF8Encoding(false));
        stream.Write(content);
    }

    /// <summary>
    /// In this $$ raw string only {{folderName}} is interpolated, and the single braces stay
    /// literal PowerShell. The script refuses to run while the mail client is running, copies
    /// data\profile next to the script into Profiles\&lt;folder&gt;, and registers it with the
    /// highest existing [ProfileN] index plus one.
    /// </summary>
    private static string BuildPowerShellRestoreScript(string folderName) => $$"""
# ElmeNex X - Thunderbird profile restore
$ErrorActionPreference = 'Stop'
if (Get-Process thunderbird -ErrorAction SilentlyContinue) { Write-Error 'Close Thunderbird before restoring the profile.' }
$source = Join-Path $PSScriptRoot 'data\profile'
$thunderbirdRoot = Join-Path $env:APPDATA 'Mozilla\Thunderbird'
$target = Join-Path $thunderbirdRoot 'Profiles\{{folderName}}'
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
$ini = Join-Path $thunderbirdRoot 'profiles.ini'
$relativePath = 'Profiles/{{folderName}}'
$iniText = if (Test-Path $ini) { Get-Content $ini -Raw } else { '' }
if ($iniText -notmatch ('(?im)^Path=' + [regex]::Escape($relativePath) + '$')) {
  $indexes = [regex]::Matches($iniText, '(?im)^\[Profile(\d+)\]$') | ForEach-Object { [int]$_.Groups[1].Value }
  $nextIndex = if ($indexes) { ($indexes | Measure-Object -Maximum).Maximum + 1 } else { 0 }
  Add-Content -Path $ini -Encoding utf8 -Value "`n[Profile$nextIndex]`nName={{folderName}}`nIsRelative=1`nPath=$relativePath"
}
Write-Host 'Thunderbird profile restored to:' $target
""";

    /// <summary>
    /// On macOS and Windows shells the profile path is Profiles/&lt;folder&gt;; on other systems it
    /// is the folder name alone under XDG_CONFIG_HOME or ~/.mozilla. Like EnsureProfileRegistered,
    /// it picks the first unused section index and skips registration when a matching Path line
    /// already exists.
    /// </summary>
    private static string BuildBashRestoreScript(string folderName) => $$"""
#!/usr/bin/env bash
set -euo pipefail
if pgrep -x thunderbird >/dev/null 2>&1; then echo 'Close Thunderbird before restoring the profile.' >&2; exit 1; fi
script_dir="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
case "$(uname -s)" in
  Darwin) thunderbird_root="$HOME/Library/Application Support/Thunderbird"; relative_path="Profiles/{{folderName}}" ;;
  MINGW*|MSYS*|CYGWIN*) thunderbird_root="$APPDATA/Mozilla/Thunderbird"; relative_path="Profiles/{{folderName}}" ;;
  *) thunderbird_root="${XDG_CONFIG_HOME:-$HOME/.mozilla}/thunderbird"; relative_path="{{folderName}}" ;;
esac
target="$thunderbird_root/$relative_path"
mkdir -p "$target"
cp -a "$script_dir/data/profile/." "$target/"
ini="$thunderbird_root/profiles.ini"
touch "$ini"
if ! grep -Fqi "Path=$relative_path" "$ini"; then
  next_index=0
  while grep -Fqi "[Profile$next_index]" "$ini"; do next_index=$((next_index + 1)); done
  printf '\n[Profile%s]\nName=%s\nIsRelative=1\nPath=%s\n' "$next_index" '{{folderName}}' "$relative_path" >> "$ini"
fi
printf 'Thunderbird profile restored to: %s\n' "$target"
""";
}
