/*
 * Finds Vivaldi profiles under the local user data folder and copies one to or from a zip archive
 * on disk. FindProfiles reads the profile list from the Local State JSON, then adds any Default or
 * "Profile ..." folders it missed, and returns VivaldiProfileInfo records. CreateBackupAsync walks
 * a chosen profile folder with EnumerateProfileFiles and writes a JSON manifest and the remaining
 * files under data/profile/ into a temporary zip, reporting progress as it goes. Only after that
 * does it move the zip over the target path and write a restore script. RestoreBackupAsync takes a
 * manifest and extracts the archive's data entries back into a profile folder under the same root.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace PridaRo.Utils
{
    /// <summary>
    /// Describes one profile found by FindProfiles; FolderPath is the full path of its folder under
    /// the user data root.
    /// </summary>
    internal sealed class VivaldiProfileInfo
    {
        public string Name { get; init; }
        public string UserName { get; init; }
        public string FolderPath { get; init; }
        /// <summary>
        /// Trailing separators are trimmed first, so both "...\Profile 1" and "...\Profile 1\" give
        /// "Profile 1".
        /// </summary>
        public string FolderName => Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        public bool IsDefault { get; init; }

        /// <summary>
        /// Shows UserName beside Name only when it adds something. Name "Work" with UserName
        /// "personal" gives "Work — personal", while a blank UserName, or one equal to Name
        /// ignoring case, gives just "Work".
        /// </summary>
        public override string ToString()
        {
            var label = string.IsNullOrWhiteSpace(UserName)
                || string.Equals(UserName, Name, StringComparison.OrdinalIgnoreCase)
                ? Name
                : $"{Name} — {UserName}";
            // Vivaldi's Default profile is not always the one shown first: make it unambiguous.
            return IsDefault ? $"{label} (default)" : label;
        }
    }

    // Local disk-to-disk transfer of a Vivaldi profile folder, no cloud/download involved.
    internal static class VivaldiBackupService
    {
        /// <summary>
        /// Matched by folder name alone, ignoring case, at any depth inside the profile; a user
        /// folder that shares one of these names is skipped as well.
        /// </summary>
        private static readonly HashSet<string> ExcludedDirectoryNames = new(StringComparer.OrdinalIgnoreCase)
        {
            // Regenerable or lifecycle data, not user profile state.
            "Cache", "Code Cache", "GPUCache", "DawnCache", "GrShaderCache", "ShaderCache",
            "VideoDecodeStats", "Crashpad", "BrowserMetrics"
        };

        /// <summary>
        /// Profiles from Local State come first. Each is keyed in profile.info_cache by its folder
        /// name and kept only if that folder exists; its display name is user_name when not blank,
        /// else name, else the key. A missing root gives an empty list, and malformed Local State
        /// JSON throws from JObject.Parse. The result lists the Default profile first, then the
        /// rest by Name.
        /// </summary>
        public static IReadOnlyList<VivaldiProfileInfo> FindProfiles()
        {
            var root = GetUserDataRoot();
            var profiles = new List<VivaldiProfileInfo>();
            var localState = Path.Combine(root, "Local State");

            if (File.Exists(localState) &&
                    JObject.Parse(File.ReadAllText(localState)).SelectToken("profile.info_cache") is JObject cache)
            {
                foreach (var property in cache.Properties())
                {
                    var profilePath = Path.Combine(root, property.Name);
                    if (!Directory.Exists(profilePath))
                    {
                        continue;
                    }

                    var userName = property.Value.Value<string>("user_name");
                    profiles.Add(new VivaldiProfileInfo
                    {
                        Name = !string.IsNullOrWhiteSpace(userName) ? userName : property.Value.Value<string>("name") ?? property.Name,
                        UserName = userName,
                        FolderPath = profilePath,
                        IsDefault = string.Equals(property.Name, "Default", StringComparison.OrdinalIgnoreCase)
                    });
                }
            }

            // Fall back for installations that lack Local State metadata.
            if (Directory.Exists(root))
            {
                foreach (var directory in Directory.EnumerateDirectories(root))
                {
                    var folder = Path.GetFileName(directory);
                    // The fallback adds only Default and "Profile ..." folders that are not
                    // already listed. Paths are compared ignoring case, and both sides are built
                    // as root plus folder name, so a profile listed in Local State is not added
                    // twice.
                    if ((string.Equals(folder, "Default", StringComparison.OrdinalIgnoreCase) ||
                            folder.StartsWith("Profile ", StringComparison.OrdinalIgnoreCase)) &&
                        !profiles.Any(p => string.Equals(p.FolderPath, directory, StringComparison.OrdinalIgnoreCase)))
                    {
                        profiles.Add(new VivaldiProfileInfo
                        {
                            Name = ReadProfileName(directory) ?? folder,
                            FolderPath = directory,
                            IsDefault = string.Equals(folder, "Default", StringComparison.OrdinalIgnoreCase)
                        });
                    }
                }
            }

            // Sorting descending on IsDefault puts true before false, so Default leads and the
            // others follow by Name.
            return profiles.OrderByDescending(p => p.IsDefault).ThenBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Runs on the thread pool and builds the archive at archivePath plus ".zgbackup.tmp", so
        /// an existing archive is replaced only after a complete copy. Any exception removes the
        /// temporary file and is rethrown. When ProfileBackupControl.ShouldContinue returns false,
        /// the copy stops and the method returns before the move; finally then deletes the partial
        /// file and leaves archivePath as it was.
        /// </summary>
        public static Task CreateBackupAsync(VivaldiProfileInfo profile, string archivePath, BackupRestoreScript restoreScript,
                                             IProgress<ProfileBackupProgress> progress = null)
        {
            return Task.Run(() =>
            {
                var tempPath = archivePath + ".zgbackup.tmp";
                try
                {
                    progress?.Report(new ProfileBackupProgress { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });
                    // The file list is fixed here and the sizes are summed once for the
                    // percentage; files that grow during the copy can push processedBytes past
                    // totalBytes, which Math.Min caps at 100.
                    var sourceFiles = EnumerateProfileFiles(profile.FolderPath).ToList();
                    var totalBytes = sourceFiles.Sum(file => new FileInfo(file).Length);
                    long processedBytes = 0;
                    int processedFiles = 0;
                    int lastPercentage = -1;

                    if (File.Exists(tempPath))
                    {
                        // Any leftover temp file from an earlier run is removed first, because
                        // FileMode.CreateNew below throws if the file already exists.
                        File.Delete(tempPath);
                    }

                    using (var output = new FileStream(tempPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                    using (var archive = new ZipArchive(output, ZipArchiveMode.Create, false, System.Text.Encoding.UTF8))
                    {
                        // RestoreScript records the file name that ProfileRestoreScriptWriter
                        // gives for this archive and script choice; the script itself is written
                        // only after the move.
                        var manifest = new ElmeNexBackupManifest
                        {
                            Application = "Vivaldi",
                            ProfileName = profile.Name,
                            ProfileFolder = profile.FolderName,
                            CreatedUtc = DateTime.UtcNow,
                            RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
                        };
                        WriteTextEntry(archive, "elmenex-backup.json", JsonConvert.SerializeObject(manifest, Formatting.Indented));

                        foreach (var sourcePath in sourceFiles)
                        {
                            // Entry names use forward slashes: a source file
                            // "...\Default\Extensions\x\manifest.json" becomes
                            // "data/profile/Extensions/x/manifest.json".
                            var relativePath = Path.GetRelativePath(profile.FolderPath, sourcePath).Replace('\\', '/');
                            var entry = archive.CreateEntry("data/profile/" + relativePath, CompressionLevel.Optimal);
                            var lastWrite = File.GetLastWriteTime(sourcePath);
                            // Zip entry times cannot be earlier than 1980 and LastWriteTime
                            // rejects them, so older files get the 1980 value instead.
                            entry.LastWriteTime = lastWrite.Year >= 1980 ? new DateTimeOffset(lastWrite) : new DateTimeOffset(new DateTime(1980, 1, 1));
                            using var destination = entry.Open();
                            // Sharing Read, Write and Delete lets the file be opened even while
                            // another process holds it open for writing; the 128 KiB buffer and
                            // SequentialScan stream each file in chunks.
                            using var source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, 128 * 1024, FileOptions.SequentialScan);
                            var buffer = new byte[128 * 1024];
                            int read;
                            long currentFileBytes = 0;
                            // ShouldContinue is checked before every chunk, so a stop takes effect
                            // within one 128 KiB read.
                            while (ProfileBackupControl.ShouldContinue(progress) &&
                                   (read = source.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                destination.Write(buffer, 0, read);
                                processedBytes += read;
                                currentFileBytes += read;
                                // A report is sent only when the whole percent changes. With
                                // totalBytes 1,000,000, the first full chunk of 131,072 bytes
                                // gives 13, and the next report waits for 14. CurrentBytes and
                                // TotalBytes describe the current file.
                                var percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : 0;
                                if (percentage != lastPercentage)
                                {
                                    lastPercentage = percentage;
                                    progress?.Report(new ProfileBackupProgress
                                    {
                                        Percentage = percentage,
                                        ProcessedFiles = processedFiles,
                                        TotalFiles = sourceFiles.Count,
                                        CurrentFile = relativePath,
                                        CurrentBytes = currentFileBytes,
                                        TotalBytes = source.Length
                                    });
                                }
                            }
                            processedFiles++;
                            // After each file a report is sent whatever the percentage. When every
                            // file is empty (totalBytes 0), the percent follows the file count, so
                            // 2 of 3 gives 66.
                            progress?.Report(new ProfileBackupProgress
                            {
                                Percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) :
                                    (sourceFiles.Count == 0 ? 100 : processedFiles * 100 / sourceFiles.Count),
                                ProcessedFiles = processedFiles,
                                TotalFiles = sourceFiles.Count,
                                CurrentFile = relativePath,
                                CurrentBytes = source.Length,
                                TotalBytes = source.Length
                            });
                        }
                    }
                    // The final 100 percent report is sent even after a stop, before the check
                    // below decides whether to keep the archive.
                    progress?.Report(new ProfileBackupProgress { Percentage = 100, ProcessedFiles = sourceFiles.Count, TotalFiles = sourceFiles.Count, CurrentFile = StringUtils.GetResString("backupProgressCompleted") });
                    if (!ProfileBackupControl.ShouldContinue(progress))
                    {
                        return;
                    }
                    // Overwrites any existing archive at archivePath; the restore script is
                    // written only once the archive is in place.
                    File.Move(tempPath, archivePath, true);
                    ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Vivaldi", "vivaldi", profile.FolderName);
                }
                catch
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                    throw;
                }
                finally
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
            });
        }

        /// <summary>
        /// Returns without doing anything when the manifest is null or belongs to another
        /// application. ProfileFolder must be a single folder name: a value such as "..\Default" or
        /// "a/b" differs from its own Path.GetFileName and is refused, as are "." and "..".
        /// Existing files in the target are overwritten, and files not in the archive are left as
        /// they are.
        /// </summary>
        public static Task RestoreBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
        {
            return Task.Run(() =>
            {
                if (manifest == null || !string.Equals(manifest.Application, "Vivaldi", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                var folderName = Path.GetFileName(manifest.ProfileFolder);
                if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder ||
                    folderName == "." || folderName == "..")
                {
                    return;
                }
                var targetRoot = Path.GetFullPath(Path.Combine(GetUserDataRoot(), folderName));
                Directory.CreateDirectory(targetRoot);
                // DataPath is normalized to a prefix with one trailing slash: "data/profile" and
                // "/data\profile/" both give "data/profile/". Entries are matched against it
                // ignoring case.
                var prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";
                using var archive = ZipFile.OpenRead(archivePath);
                foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                {
                    var relativePath = entry.FullName[prefix.Length..].Replace('/', Path.DirectorySeparatorChar);
                    // The entry for the prefix folder itself leaves an empty relative path and is
                    // skipped.
                    if (string.IsNullOrWhiteSpace(relativePath))
                    {
                        continue;
                    }
                    var path = Path.GetFullPath(Path.Combine(targetRoot, relativePath));
                    // Each resolved path must lie inside targetRoot, so an entry such as
                    // "data/profile/../../x" that resolves outside it is skipped rather than
                    // written.
                    if (!path.StartsWith(targetRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Names ending in "/" are directory entries; they only create the folder.
                    if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                    File.SetLastWriteTime(path, entry.LastWriteTime.LocalDateTime);
                }
            });
        }

        // Recurses manually so reparse points and well known regenerable directories are skipped.
        private static IEnumerable<string> EnumerateProfileFiles(string root)
        {
            // An explicit stack gives depth-first order without recursion. Files are yielded
            // lazily, so a directory is read only when the caller iterates that far, and its
            // subdirectories are pushed before its own files are yielded.
            var pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var directory = pending.Pop();
                foreach (var subDirectory in Directory.EnumerateDirectories(directory))
                {
                    // Reparse points such as junctions and symbolic links are not followed, so a
                    // link back up the tree cannot loop or pull in files from outside the profile.
                    var attributes = File.GetAttributes(subDirectory);
                    if ((attributes & FileAttributes.ReparsePoint) != 0 ||
                        ExcludedDirectoryNames.Contains(Path.GetFileName(subDirectory)))
                    {
                        continue;
                    }
                    pending.Push(subDirectory);
                }
                foreach (var file in Directory.EnumerateFiles(directory))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Reads profile.name from the folder's Preferences JSON; a missing file, a missing key, or
        /// any read or parse error gives null, so the caller falls back to the folder name.
        /// </summary>
        private static string ReadProfileName(string path)
        {
            try
            {
                var preferences = Path.Combine(path, "Preferences");
                return File.Exists(preferences) ? JObject.Parse(File.ReadAllText(preferences)).SelectToken("profile.name")?.Value<string>() : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The Windows location of Vivaldi's user data, %LOCALAPPDATA%\Vivaldi\User Data, which
        /// both discovery and restore use.
        /// </summary>
        private static string GetUserDataRoot()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Vivaldi", "User Data");
        }

        /// <summary>
        /// Writes UTF-8 without a byte-order mark. Disposing the writer closes the entry, which
        /// must happen before an archive in Create mode can open its next entry.
        /// </summary>
        private static void WriteTextEntry(ZipArchive archive, string name, string content)
        {
            using var writer = new StreamWriter(archive.CreateEntry(name, CompressionLevel.Optimal).Open(), new System.Text.UTF8Encoding(false));
            writer.Write(content);
        }

        private static string BuildPowerShellRestoreScript(string folder) => @"# ElmeNex X - Vivaldi profile restore
$ErrorActionPreference = 'Stop'
if (Get-Process vivaldi -ErrorAction SilentlyContinue) { Write-Error 'Close Vivaldi before restoring the profile.' }
$source = Join-Path $PSScriptRoot 'data\profile'
$target = Join-Path (Join-Path $env:LOCALAPPDATA 'Vivaldi\User Data') '" + folder + @"'
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
Write-Host 'Vivaldi profile restored to:' $target
";

        private static string BuildBashRestoreScript(string folder) => @"#!/usr/bin/env bash
set -euo pipefail
if pgrep -x vivaldi-bin >/dev/null 2>&1 || pgrep -x vivaldi >/dev/null 2>&1; then echo 'Close Vivaldi before restoring the profile.' >&2; exit 1; fi
script_dir=""$(cd ""$(dirname ""${BASH_SOURCE[0]}"")"" && pwd)""
case ""$(uname -s)"" in
  Darwin) user_data=""$HOME/Library/Application Support/Vivaldi"" ;;
  MINGW*|MSYS*|CYGWIN*) user_data=""$LOCALAPPDATA/Vivaldi/User Data"" ;;
  *) user_data=""${XDG_CONFIG_HOME:-$HOME/.config}/vivaldi"" ;;
esac
target=""$user_data/" + folder + @"""
mkdir -p ""$target""
cp -a ""$script_dir/data/profile/."" ""$target/""
printf 'Vivaldi profile restored to: %s\n' ""$target""
";
    }
}
