/*
 * Finds local Google Chrome profiles, backs a chosen profile up into a zip archive and restores a
 * profile from one. FindProfiles merges the profiles listed in Chrome's Local State with Default
 * and "Profile " folders found on disk. CreateBackupAsync walks the profile folder with
 * EnumerateProfileFiles, writes a JSON manifest entry and then every file under data/profile/, and
 * reports progress along the way. It replaces the target archive only once the temporary one is
 * complete. RestoreBackupAsync copies the entries under the manifest's data path into a
 * single-name folder under the same User Data root that GetUserDataRoot gives the other methods.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PridaRo.Utils;

internal static class ChromeBackupService
{
    /// <summary>
    /// Folder names skipped at any depth during backup, compared case-insensitively; they name
    /// cache, crash and metrics folders.
    /// </summary>
    private static readonly HashSet<string> ExcludedDirectoryNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "Cache",
        "Code Cache",
        "GPUCache",
        "DawnCache",
        "GrShaderCache",
        "ShaderCache",
        "VideoDecodeStats",
        "Crashpad",
        "BrowserMetrics"
    };

    /// <summary>
    /// Returns the Default profile first, then the rest sorted by display name. A folder listed in
    /// Local State wins over the same folder found by the disk scan, so each folder appears once.
    /// </summary>
    public static IReadOnlyList<ChromeProfileInfo> FindProfiles()
    {
        string userDataRoot = GetUserDataRoot();
        List<ChromeProfileInfo> profiles = new();
        string localState = Path.Combine(userDataRoot, "Local State");
        if (File.Exists(localState))
        {
            // Each property of profile.info_cache is keyed by the profile's folder name; a missing
            // section or a non-object value leaves only the disk scan.
            JObject? cache = JObject.Parse(File.ReadAllText(localState)).SelectToken("profile.info_cache") as JObject;
            if (cache is not null)
            {
                foreach (JProperty profile in cache.Properties())
                {
                    string folder = Path.Combine(userDataRoot, profile.Name);
                    // Entries whose folder no longer exists are dropped.
                    if (!Directory.Exists(folder))
                    {
                        continue;
                    }

                    // The display name prefers a non-blank user_name, then the stored name, then
                    // the folder name; for example a blank user_name with name "Work" shows
                    // "Work".
                    string? userName = profile.Value.Value<string>("user_name");
                    profiles.Add(new ChromeProfileInfo
                    {
                        Name = string.IsNullOrWhiteSpace(userName) ? profile.Value.Value<string>("name") ?? profile.Name : userName,
                        UserName = userName,
                        FolderPath = folder,
                        IsDefault = string.Equals(profile.Name, "Default", StringComparison.OrdinalIgnoreCase)
                    });
                }
            }
        }

        if (Directory.Exists(userDataRoot))
        {
            foreach (string directory in Directory.EnumerateDirectories(userDataRoot))
            {
                string folderName = Path.GetFileName(directory);
                // Only Default and folders named like "Profile 3" count as profiles; other User
                // Data folders are ignored.
                if (!(string.Equals(folderName, "Default", StringComparison.OrdinalIgnoreCase) ||
                      folderName.StartsWith("Profile ", StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // Folders already added from Local State are skipped, matched case-insensitively
                // by full path; new ones take their name from their own Preferences file or fall
                // back to the folder name.
                if (!profiles.Any(profile => string.Equals(profile.FolderPath, directory, StringComparison.OrdinalIgnoreCase)))
                {
                    profiles.Add(new ChromeProfileInfo
                    {
                        Name = ReadProfileName(directory) ?? folderName,
                        FolderPath = directory,
                        IsDefault = string.Equals(folderName, "Default", StringComparison.OrdinalIgnoreCase)
                    });
                }
            }
        }

        // OrderByDescending on the bool puts IsDefault true ahead of false.
        return profiles.OrderByDescending(p => p.IsDefault).ThenBy(p => p.Name).ToList();
    }

    /// <summary>
    /// Work runs on a thread-pool task. Any exception is caught, the temp archive is deleted and
    /// the exception is rethrown, so the returned task faults when the backup fails.
    /// </summary>
    public static Task CreateBackupAsync(ChromeProfileInfo profile, string archivePath, BackupRestoreScript restoreScript, IProgress<ProfileBackupProgress>? progress = null)
    {
        return Task.Run(() =>
        {
            // The archive is built under a side name and moved over archivePath only at the end,
            // so a failed or stopped run leaves any existing archive untouched; catch and finally
            // both remove this file.
            string tempArchive = archivePath + ".zgbackup.tmp";
            try
            {
                progress?.Report(new ProfileBackupProgress { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });
                // The file list and total size are fixed here, before any copying; ToList also
                // runs the lazy directory walk to completion.
                List<string> files = EnumerateProfileFiles(profile.FolderPath).ToList();
                long totalBytes = files.Sum(file => new FileInfo(file).Length);
                long processedBytes = 0;
                int processedFiles = 0;
                // -1 matches no real percentage, so the first chunk always reports.
                int lastReportedPercentage = -1;
                // A leftover temp file from an earlier run is removed because FileMode.CreateNew
                // throws when the file exists.
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }

                using (FileStream output = new(tempArchive, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (ZipArchive archive = new(output, ZipArchiveMode.Create, leaveOpen: false, Encoding.UTF8))
                {
                    ElmeNexBackupManifest manifest = new()
                    {
                        Application = "Google Chrome",
                        ProfileName = profile.Name,
                        ProfileFolder = profile.FolderName,
                        CreatedUtc = DateTime.UtcNow,
                        RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
                    };
                    // The manifest is the first entry; RestoreScript records the script file name
                    // derived from archivePath.
                    WriteTextEntry(archive, "elmenex-backup.json", JsonConvert.SerializeObject(manifest, Formatting.Indented));

                    foreach (string file in files)
                    {
                        // Zip entry names use forward slashes, so a file at
                        // Default\Network\Cookies becomes data/profile/Network/Cookies.
                        string relative = Path.GetRelativePath(profile.FolderPath, file).Replace('\\', '/');
                        ZipArchiveEntry entry = archive.CreateEntry("data/profile/" + relative, CompressionLevel.Optimal);
                        DateTime lastWrite = File.GetLastWriteTime(file);
                        // Zip timestamps cannot hold years before 1980, so older write times are
                        // replaced by the earliest time the format can store.
                        entry.LastWriteTime = lastWrite.Year < 1980 ? new DateTimeOffset(new DateTime(1980, 1, 1)) : new DateTimeOffset(lastWrite);
                        using Stream destination = entry.Open();
                        using FileStream source = new(file, FileMode.Open, FileAccess.Read,
                            FileShare.ReadWrite | FileShare.Delete, 131072, FileOptions.SequentialScan);
                        // The source is opened with ReadWrite and Delete sharing so files another
                        // process still holds open for writing can be read; copying goes through a
                        // 128 KiB buffer, the same size as the stream's buffer.
                        byte[] buffer = new byte[131072];
                        int read;
                        long currentBytes = 0;
                        // ShouldContinue is asked before every read; once it returns false this
                        // file stops mid-copy, every later file gets an entry with no data, and
                        // the check after the archive closes discards the whole temp archive.
                        while (ProfileBackupControl.ShouldContinue(progress) &&
                               (read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            destination.Write(buffer, 0, read);
                            processedBytes += read;
                            currentBytes += read;
                            // The percentage covers all bytes of the run, e.g. 750 of 1000 bytes
                            // gives 75; Math.Min caps it at 100 if files grew after their sizes
                            // were summed, and a zero total keeps it at 0 here.
                            int percentage = totalBytes > 0
                                ? (int)Math.Min(100, processedBytes * 100 / totalBytes)
                                : 0;
                            // A report goes out only when the whole-number percentage changes,
                            // since lastReportedPercentage spans all files; CurrentBytes and
                            // TotalBytes describe the current file only.
                            if (percentage != lastReportedPercentage)
                            {
                                lastReportedPercentage = percentage;
                                progress?.Report(new ProfileBackupProgress
                                {
                                    Percentage = percentage,
                                    ProcessedFiles = processedFiles,
                                    TotalFiles = files.Count,
                                    CurrentFile = relative,
                                    CurrentBytes = currentBytes,
                                    TotalBytes = source.Length
                                });
                            }
                        }

                        // The report after each file falls back to a file-count percentage when
                        // every file is empty, e.g. 3 of 4 files gives 75.
                        processedFiles++;
                        progress?.Report(new ProfileBackupProgress
                        {
                            Percentage = totalBytes > 0
                                ? (int)Math.Min(100, processedBytes * 100 / totalBytes)
                                : files.Count == 0 ? 100 : processedFiles * 100 / files.Count,
                            ProcessedFiles = processedFiles,
                            TotalFiles = files.Count,
                            CurrentFile = relative,
                            CurrentBytes = source.Length,
                            TotalBytes = source.Length
                        });
                    }
                }
                // This completion report is sent after the archive is closed, even when the run
                // was stopped.
                progress?.Report(new ProfileBackupProgress
                {
                    Percentage = 100,
                    ProcessedFiles = files.Count,
                    TotalFiles = files.Count,
                    CurrentFile = StringUtils.GetResString("backupProgressCompleted")
                });
                // A stopped run returns here without moving the archive; finally then deletes the
                // temp file.
                if (!ProfileBackupControl.ShouldContinue(progress))
                {
                    return;
                }

                // Overwrite is allowed, replacing an earlier archive at the same path; the restore
                // script is written only after the archive is in place.
                File.Move(tempArchive, archivePath, true);
                ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Google Chrome", "chrome", profile.FolderName);
            }
            catch
            {
                // The temp archive is removed before the exception is rethrown.
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }

                throw;
            }
            finally
            {
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }
            }
        });
    }

    /// <summary>
    /// Does nothing when the manifest is null or names another application. Extracted files
    /// overwrite existing ones, and files already in the folder but absent from the archive stay in
    /// place.
    /// </summary>
    public static Task RestoreBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
    {
        return Task.Run(() =>
        {
            if (manifest is null || !string.Equals(manifest.Application, "Google Chrome", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // ProfileFolder must be one path component that GetFileName returns unchanged:
            // "Profile 1" passes, while "..\Profile 1" yields "Profile 1", differs and is
            // rejected, as are "." and "..".
            string folderName = Path.GetFileName(manifest.ProfileFolder);
            if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder || folderName == "." || folderName == "..")
            {
                return;
            }

            // The target is always a direct child of the User Data root, created if missing.
            string target = Path.GetFullPath(Path.Combine(GetUserDataRoot(), folderName));
            Directory.CreateDirectory(target);
            // DataPath is normalized to a prefix with one trailing slash, so "/data/profile"
            // becomes "data/profile/".
            string prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";
            using ZipArchive archive = ZipFile.OpenRead(archivePath);
            int restored = 0;
            foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                string relative = entry.FullName.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar);
                // The entry for the prefix folder itself has an empty remainder and is skipped.
                if (string.IsNullOrWhiteSpace(relative))
                {
                    continue;
                }

                string destination = Path.GetFullPath(Path.Combine(target, relative));
                // Entries whose resolved path falls outside the target folder, such as names
                // containing "..", are skipped.
                if (!destination.StartsWith(target + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Zip names ending in '/' are directory entries with no content to extract.
                if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                {
                    Directory.CreateDirectory(destination);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                entry.ExtractToFile(destination, true);
                // The zip's write time is restored, converted to local time.
                File.SetLastWriteTime(destination, entry.LastWriteTime.LocalDateTime);
                restored++;
            }
        });
    }

    /// <summary>
    /// Walks depth-first with an explicit stack and yields files lazily; each directory's files are
    /// yielded after its subfolders are queued. Subfolders that are reparse points, such as
    /// junctions or symbolic links, are not entered, and excluded names are skipped at every level.
    /// </summary>
    private static IEnumerable<string> EnumerateProfileFiles(string root)
    {
        Stack<string> pending = new();
        pending.Push(root);
        while (pending.Count > 0)
        {
            string directory = pending.Pop();
            foreach (string child in Directory.EnumerateDirectories(directory))
            {
                if ((File.GetAttributes(child) & FileAttributes.ReparsePoint) != 0 ||
                    ExcludedDirectoryNames.Contains(Path.GetFileName(child)))
                {
                    continue;
                }

                pending.Push(child);
            }

            foreach (string file in Directory.EnumerateFiles(directory))
            {
                yield return file;
            }
        }
    }

    /// <summary>
    /// Reads profile.name from the folder's Preferences JSON; a missing file, unreadable or
    /// malformed JSON, or a missing key gives null, so the caller falls back to the folder name.
    /// </summary>
    private static string? ReadProfileName(string path)
    {
        try
        {
            string preferences = Path.Combine(path, "Preferences");
            return File.Exists(preferences) ? JObject.Parse(File.ReadAllText(preferences)).SelectToken("profile.name")?.Value<string>() : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Chrome's per-user data folder under Local Application Data; profile discovery and restore
    /// both resolve paths from it.
    /// </summary>
    private static string GetUserDataRoot()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data");
    }

    /// <summary>
    /// Writes the text as UTF-8 without a byte order mark into a new entry; disposing the writer
    /// closes the entry stream.
    /// </summary>
    private static void WriteTextEntry(ZipArchive archive, string name, string content)
    {
        using StreamWriter writer = new(archive.CreateEntry(name, CompressionLevel.Optimal).Open(), new UTF8Encoding(false));
        writer.Write(content);
    }

    /// <summary>
    /// Builds a PowerShell script that copies the data\profile folder beside the script into the
    /// named User Data folder. Because $ErrorActionPreference is Stop, the Write-Error raised while
    /// a chrome process runs ends the script before copying. The folder name is inserted verbatim
    /// between single quotes.
    /// </summary>
    private static string BuildPowerShellRestoreScript(string folder)
    {
        return @"# ElmeNex X - Google Chrome profile restore
$ErrorActionPreference = 'Stop'
if (Get-Process chrome -ErrorAction SilentlyContinue) { Write-Error 'Close Google Chrome before restoring the profile.' }
$source = Join-Path $PSScriptRoot 'data\profile'
$target = Join-Path (Join-Path $env:LOCALAPPDATA 'Google\Chrome\User Data') '" + folder + @"'
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
Write-Host 'Google Chrome profile restored to:' $target
";
    }

    /// <summary>
    /// Builds the bash counterpart, which picks the user data folder from uname for macOS, Windows
    /// POSIX shells and other systems, exits if a chrome process is running, and copies with cp -a
    /// so attributes and hidden files come along.
    /// </summary>
    private static string BuildBashRestoreScript(string folder)
    {
        return @"#!/usr/bin/env bash
set -euo pipefail
if pgrep -x chrome >/dev/null 2>&1 || pgrep -x google-chrome >/dev/null 2>&1; then echo 'Close Google Chrome before restoring the profile.' >&2; exit 1; fi
script_dir=""$(cd ""$(dirname ""${BASH_SOURCE[0]}"")"" && pwd)""
case ""$(uname -s)"" in
  Darwin) user_data=""$HOME/Library/Application Support/Google/Chrome"" ;;
  MINGW*|MSYS*|CYGWIN*) user_data=""$LOCALAPPDATA/Google/Chrome/User Data"" ;;
  *) user_data=""${XDG_CONFIG_HOME:-$HOME/.config}/google-chrome"" ;;
esac
target=""$user_data/" + folder + @"""
mkdir -p ""$target""
cp -a ""$script_dir/data/profile/."" ""$target/""
printf 'Google Chrome profile restored to: %s\n' ""$target""
";
    }
}
