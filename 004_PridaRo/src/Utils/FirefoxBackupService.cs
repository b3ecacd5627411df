/*
 * Finds Firefox profiles, packs one into a ZIP archive together with a JSON manifest, reads that
 * manifest back, and unpacks an archive into Firefox's Profiles folder. FindProfiles merges the
 * profile sections of profiles.ini with folders found under Profiles. CreateBackupAsync writes the
 * manifest entry first, then each profile file under ProfileDataPath, into a temporary file that
 * replaces the target only if copying was not stopped. TryReadManifestAsync accepts an archive
 * only when its manifest names the expected format and version 1. RestoreFirefoxBackupAsync
 * extracts the entries under the manifest's data path, then appends a profiles.ini section if none
 * points to that folder yet.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO.Compression;
using System.Text.Encodings.Web;

namespace PridaRo.Utils;

// Backs up Firefox profiles into ZIP archives that carry a manifest used to
// recognise and restore them later.
internal static class FirefoxBackupService {
    /// <summary>
    /// Stored at the archive root; TryReadManifestAsync looks it up case-insensitively.
    /// </summary>
    public const string ManifestEntryName = "elmenex-backup.json";
    public const string BackupFormat = "com.elmenex.backup";
    /// <summary>
    /// Each profile file is stored as data/profile/&lt;path relative to the profile folder&gt;.
    /// </summary>
    public const string ProfileDataPath = "data/profile";

    /// <summary>
    /// Returns an empty list when neither profiles.ini nor the Profiles folder exists; otherwise
    /// the default profile comes first, then the rest by name.
    /// </summary>
    public static IReadOnlyList<FirefoxProfileInfo> FindProfiles() {
        string root = GetFirefoxRoot();
        string iniPath = Path.Combine(root, "profiles.ini");
        List<FirefoxProfileInfo> profiles = [];
        if (File.Exists(iniPath)) {
            foreach (KeyValuePair<string, Dictionary<string, string>> section in ReadIni(iniPath)) {
                // Sections such as [General] or [Install...] are skipped because they do not start
                // with "Profile" or carry no Path.
                if (!section.Key.StartsWith("Profile", StringComparison.OrdinalIgnoreCase) || !section.Value.TryGetValue("Path", out string? rawPath)) {
                    continue;
                }

                // A missing IsRelative counts as relative; when present, only "1" does, so
                // "IsRelative=0" keeps Path as an absolute folder.
                bool relative = !section.Value.TryGetValue("IsRelative", out string? relativeValue) || relativeValue == "1";
                // Path=Profiles/abc.default becomes <root>\Profiles\abc.default; GetFullPath
                // normalises it so the comparison with enumerated folders below can match.
                string folder = relative ? Path.GetFullPath(Path.Combine(root, rawPath.Replace('/', Path.DirectorySeparatorChar))) : rawPath;
                // Entries pointing at folders that no longer exist are dropped.
                if (!Directory.Exists(folder)) {
                    continue;
                }
                section.Value.TryGetValue("Name", out string? name);
                section.Value.TryGetValue("Default", out string? defaultValue);
                // A blank or missing Name falls back to the folder's own name.
                profiles.Add(new FirefoxProfileInfo {
                    Name = string.IsNullOrWhiteSpace(name) ? Path.GetFileName(folder) : name,
                    FolderPath = folder,
                    IsDefault = defaultValue == "1"
                });
            }
        }

        // Profile folders that are not referenced by profiles.ini are listed as well.
        string profilesRoot = Path.Combine(root, "Profiles");
        if (Directory.Exists(profilesRoot)) {
            foreach (string directory in Directory.EnumerateDirectories(profilesRoot)) {
                // Case-insensitive match against folders already taken from profiles.ini, so a
                // profile listed there is not added twice.
                if (!profiles.Any(profile => string.Equals(profile.FolderPath, directory, StringComparison.OrdinalIgnoreCase))) {
                    profiles.Add(new FirefoxProfileInfo {
                        Name = Path.GetFileName(directory),
                        FolderPath = directory
                    });
                }
            }
        }
        // Sorting a bool descending puts true, the default profile, first.
        return profiles.OrderByDescending(profile => profile.IsDefault).ThenBy(profile => profile.Name).ToList();
    }

    /// <summary>
    /// Writes to archivePath plus ".zgbackup.tmp" and moves it over archivePath only at the end, so
    /// a failed run does not replace an existing archive.
    /// </summary>
    public static Task CreateBackupAsync(FirefoxProfileInfo profile, string archivePath, BackupRestoreScript restoreScript, IProgress<ProfileBackupProgress>? progress = null) {
        return Task.Run(() => {
            string temporaryArchive = archivePath + ".zgbackup.tmp";
            try {
                progress?.Report(new ProfileBackupProgress { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });
                // The file list and total size are fixed here; if files grow during the copy,
                // Math.Min keeps the percentage at most 100.
                List<string> files = Directory.EnumerateFiles(profile.FolderPath, "*", SearchOption.AllDirectories).ToList();
                long totalBytes = files.Sum(file => new FileInfo(file).Length);
                long processedBytes = 0;
                int processedFiles = 0;
                int lastPercentage = -1;

                // A leftover temporary file must go, because FileMode.CreateNew below throws if
                // the file already exists.
                if (File.Exists(temporaryArchive)) {
                    File.Delete(temporaryArchive);
                }

                using (FileStream stream = new(temporaryArchive, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (ZipArchive archive = new(stream, ZipArchiveMode.Create, false, Encoding.UTF8)) {
                    // ProfileFolder records the folder name that restore later uses as the target
                    // folder under Profiles.
                    ElmeNexBackupManifest manifest = new() {
                        Application = "Firefox",
                        ProfileName = profile.Name,
                        ProfileFolder = profile.FolderName,
                        CreatedUtc = DateTime.UtcNow,
                        RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
                    };
                    WriteTextEntry(archive, ManifestEntryName, JsonConvert.SerializeObject(manifest, Formatting.Indented));

                    foreach (string file in files) {
                        // ZIP entry names use forward slashes, so Windows separators are
                        // converted.
                        string relativePath = Path.GetRelativePath(profile.FolderPath, file).Replace('\\', '/');
                        ZipArchiveEntry entry = archive.CreateEntry($"{ProfileDataPath}/{relativePath}", CompressionLevel.Optimal);
                        DateTime written = File.GetLastWriteTime(file);
                        // ZIP timestamps cannot hold dates before 1980, so older write times are
                        // clamped to 1 January 1980.
                        entry.LastWriteTime = written.Year < 1980 ? new DateTimeOffset(new DateTime(1980, 1, 1)) : new DateTimeOffset(written);

                        using Stream output = entry.Open();
                        using FileStream input = new(file, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, 128 * 1024, FileOptions.SequentialScan);
                        byte[] buffer = new byte[128 * 1024];
                        int read;
                        long fileBytes = 0;
                        // ShouldContinue is checked before each 128 KiB read; once it returns
                        // false, the rest of the file and all later files are not copied.
                        while (ProfileBackupControl.ShouldContinue(progress) && (read = input.Read(buffer, 0, buffer.Length)) > 0) {
                            output.Write(buffer, 0, read);
                            processedBytes += read;
                            fileBytes += read;
                            // Percentage of all profile bytes, e.g. 300 of 1200 bytes gives 25; a
                            // report is sent only when that integer changes.
                            int percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : 0;
                            if (percentage != lastPercentage) {
                                lastPercentage = percentage;
                                progress?.Report(new ProfileBackupProgress {
                                    Percentage = percentage,
                                    ProcessedFiles = processedFiles,
                                    TotalFiles = files.Count,
                                    CurrentFile = relativePath,
                                    CurrentBytes = fileBytes,
                                    TotalBytes = input.Length
                                });
                            }
                        }
                        processedFiles++;
                        // When every file is empty (totalBytes 0), progress counts files instead:
                        // 3 of 4 gives 75, and no files gives 100.
                        progress?.Report(new ProfileBackupProgress {
                            Percentage = totalBytes > 0 ? (int)Math.Min(100, processedBytes * 100 / totalBytes) : (files.Count == 0 ? 100 : processedFiles * 100 / files.Count),
                            ProcessedFiles = processedFiles,
                            TotalFiles = files.Count,
                            CurrentFile = relativePath,
                            CurrentBytes = input.Length,
                            TotalBytes = input.Length
                        });
                    }
                }

                progress?.Report(new ProfileBackupProgress {
                    Percentage = 100,
                    ProcessedFiles = files.Count,
                    TotalFiles = files.Count,
                    CurrentFile = StringUtils.GetResString("backupProgressCompleted")
                });
                // After a stop the temporary archive is not moved; the finally block deletes it,
                // and any existing file at archivePath is kept.
                if (!ProfileBackupControl.ShouldContinue(progress)) {
                    return;
                }
                // The restore script is written only once the archive is in its final place.
                File.Move(temporaryArchive, archivePath, true);
                ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Firefox", "firefox", profile.FolderName);
            }
            catch {
                // A partial temporary archive is removed before the exception is passed on.
                if (File.Exists(temporaryArchive)) {
                    File.Delete(temporaryArchive);
                }
                throw;
            }
            finally {
                // Also runs after the early return on a stop, which is how a cancelled archive is
                // removed.
                if (File.Exists(temporaryArchive)) {
                    File.Delete(temporaryArchive);
                }
            }
        });
    }

    /// <summary>
    /// Yields null instead of throwing for a missing file, a non-.zip extension, an unreadable
    /// archive, bad JSON, or a format or version that does not match.
    /// </summary>
    public static Task<ElmeNexBackupManifest?> TryReadManifestAsync(string archivePath) {
        return Task.Run(() => {
            // Only existing ZIP archives can hold a backup manifest.
            if (!File.Exists(archivePath) || !string.Equals(Path.GetExtension(archivePath), ".zip", StringComparison.OrdinalIgnoreCase)) {
                return null;
            }
            try {
                using ZipArchive archive = ZipFile.OpenRead(archivePath);
                ZipArchiveEntry? entry = archive.Entries.FirstOrDefault(item => string.Equals(item.FullName, ManifestEntryName, StringComparison.OrdinalIgnoreCase));
                if (entry is null) {
                    return null;
                }

                using StreamReader reader = new(entry.Open(), Encoding.UTF8, true);
                ElmeNexBackupManifest? manifest = JsonConvert.DeserializeObject<ElmeNexBackupManifest>(reader.ReadToEnd());
                // Both the format string and FormatVersion 1 must match.
                return manifest?.Format == BackupFormat && manifest.FormatVersion == 1 ? manifest : null;
            }
            catch (JsonException) { return null; }
            catch (InvalidDataException) { return null; }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        });
    }

    public static Task RestoreFirefoxBackupAsync(string archivePath, ElmeNexBackupManifest manifest) {
        return Task.Run(() => {
            // Manifests for other applications are ignored without error.
            if (manifest is null || !string.Equals(manifest.Application, "Firefox", StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            string folderName = Path.GetFileName(manifest.ProfileFolder);
            // ProfileFolder must be a bare folder name: "abc.default" passes, while "x/abc" fails
            // because GetFileName returns "abc"; "." and ".." are rejected as well.
            if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder || folderName.Trim() is "." or "..") {
                return;
            }
            string firefoxRoot = GetFirefoxRoot();
            string targetRoot = Path.GetFullPath(Path.Combine(firefoxRoot, "Profiles", folderName));
            // The target folder is created before extraction, even if no entry is extracted later.
            Directory.CreateDirectory(targetRoot);
            // The data path is normalised to exactly one trailing slash, so "/data/profile"
            // becomes "data/profile/".
            string prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";
            using ZipArchive archive = ZipFile.OpenRead(archivePath);
            int restored = 0;
            foreach (ZipArchiveEntry entry in archive.Entries.Where(item => item.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))) {
                // Strips the prefix and turns the remaining ZIP path into a local relative path.
                string relativePath = entry.FullName[prefix.Length..].Replace('/', Path.DirectorySeparatorChar);
                // An entry equal to the prefix itself leaves an empty path and is skipped.
                if (string.IsNullOrWhiteSpace(relativePath)) {
                    continue;
                }
                string output = Path.GetFullPath(Path.Combine(targetRoot, relativePath));
                // Entries whose resolved path falls outside targetRoot, for example through "..",
                // are skipped.
                if (!output.StartsWith(targetRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                // Names ending in "/" are directory entries and only create a folder.
                if (entry.FullName.EndsWith("/", StringComparison.Ordinal)) {
                    Directory.CreateDirectory(output);
                } else {
                    Directory.CreateDirectory(Path.GetDirectoryName(output)!);
                    // Existing files are overwritten, and each file gets the timestamp stored in
                    // its entry.
                    entry.ExtractToFile(output, true);
                    File.SetLastWriteTime(output, entry.LastWriteTime.LocalDateTime);
                    restored++;
                }
            }
            // A manifest without any data entry is rejected without changing
            // Firefox's profile registry.
            if (restored == 0) {
                // Registration runs only after at least one file was restored.
                return;
            }
            EnsureProfileRegistered(firefoxRoot, folderName, manifest.ProfileName);
        });
    }


    private static string GetFirefoxRoot() {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox");
    }


    /// <summary>
    /// Adds a section only if no existing Path equals "Profiles/&lt;folder&gt;" after backslashes
    /// become forward slashes, compared case-insensitively.
    /// </summary>
    private static void EnsureProfileRegistered(string firefoxRoot, string folderName, string profileName) {
        Directory.CreateDirectory(firefoxRoot);
        string iniPath = Path.Combine(firefoxRoot, "profiles.ini");
        string relativePath = "Profiles/" + folderName;
        if (File.Exists(iniPath) && ReadIni(iniPath).Values.Any(values => values.TryGetValue("Path", out string? value) && string.Equals(value.Replace('\\', '/'), relativePath, StringComparison.OrdinalIgnoreCase))) {
            return;
        }
        int index = 0;
        string current = File.Exists(iniPath) ? File.ReadAllText(iniPath) : string.Empty;
        // Takes the first unused index by searching the text: with [Profile0] and [Profile1]
        // present, the new section is [Profile2].
        while (current.IndexOf($"[Profile{index}]", StringComparison.OrdinalIgnoreCase) >= 0) {
            index++;
        }

        StringBuilder text = new();
        // Adds a line break when the file does not end with one, so the new header starts on its
        // own line.
        if (!string.IsNullOrEmpty(current) && !current.EndsWith("\n", StringComparison.Ordinal)) {
            text.AppendLine();
        }
        text.AppendLine($"[Profile{index}]");
        text.AppendLine($"Name={profileName ?? folderName}");
        text.AppendLine("IsRelative=1");
        text.AppendLine($"Path={relativePath}");
        // Appends as UTF-8 without a BOM, leaving the existing content unchanged.
        File.AppendAllText(iniPath, text.ToString(), new UTF8Encoding(false));
    }

    /// <summary>
    /// Lines before the first section are ignored; a repeated section name replaces the earlier
    /// one, and a repeated key keeps the last value.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> ReadIni(string path) {
        Dictionary<string, Dictionary<string, string>> sections = new(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string>? current = null;
        // Firefox profile registries are line-oriented, so a single pass over
        // the lines is sufficient.
        foreach (string raw in File.ReadLines(path)) {
            string line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]")) {
                current = new(StringComparer.OrdinalIgnoreCase);
                sections[line[1..^1]] = current;
            } else if (current != null && !line.StartsWith("#") && !line.StartsWith(";") && line.Contains('=')) {
                int index = line.IndexOf('=');
                // Splits at the first '=' only, so values may themselves contain '='.
                current[line[..index].Trim()] = line[(index + 1)..].Trim();
            }
        }
        return sections;
    }

    /// <summary>
    /// Disposing the writer flushes the text and closes the entry stream before another entry is
    /// created.
    /// </summary>
    private static void WriteTextEntry(ZipArchive archive, string name, string content) {
        using StreamWriter writer = new(archive.CreateEntry(name, CompressionLevel.Optimal).Open(), new UTF8Encoding(false));
        writer.Write(content);
    }


}
