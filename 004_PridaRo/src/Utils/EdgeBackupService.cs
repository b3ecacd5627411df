/*
 * Backs up and restores Microsoft Edge browser profiles as ZIP archives. FindProfiles builds the
 * profile list in two passes: first from the profile.info_cache object in Local State, then from
 * folders on disk named Default or starting with "Profile ". CreateBackupAsync walks one profile's
 * folder, skipping cache folders and links. It writes a JSON manifest and then each file under
 * data/profile/ into a temporary archive, which replaces the target only once all data is written.
 * A restore script is then written beside the archive. RestoreBackupAsync uses that manifest's
 * folder name and data path to unpack the matching entries into the user data folder.
 */
using System.IO.Compression;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PridaRo.Utils;

internal static class EdgeBackupService
{
  /// <summary>
  /// Folder names skipped at any depth by EnumerateProfileFiles, compared case-insensitively; their
  /// contents never reach the archive, so a restored profile lacks them.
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
  /// Returns profiles with Default first and the rest ordered by display name; a folder appears at
  /// most once because the disk scan skips folders already found in Local State.
  /// </summary>
  public static IReadOnlyList<EdgeProfileInfo> FindProfiles()
  {
    string userDataRoot = GetUserDataRoot();
    List<EdgeProfileInfo> profiles = [];
    string localState = Path.Combine(userDataRoot, "Local State");
    // Local State is the browser-wide JSON file whose profile.info_cache object is keyed by
    // profile folder name; cache entries whose folder no longer exists are dropped.
    if (File.Exists(localState) &&
      JObject.Parse(File.ReadAllText(localState)).SelectToken("profile.info_cache") is JObject infoCache)
    {
      foreach (JProperty property in infoCache.Properties())
      {
        string path = Path.Combine(userDataRoot, property.Name);
        if (!Directory.Exists(path))
          continue;

        string? userName = property.Value.Value<string>("user_name");
        // The display name falls back from user_name to the cache's name to the folder name, e.g.
        // an entry "Profile 2" with an empty user_name and the name "Work" shows as Work.
        profiles.Add(new() { Name = string.IsNullOrWhiteSpace(userName) ? property.Value.Value<string>("name") ?? property.Name : userName, UserName = userName, FolderPath = path, IsDefault = string.Equals(property.Name, "Default", StringComparison.OrdinalIgnoreCase) });
      }
    }

    // The second pass picks up profile folders the cache does not list, naming them from their
    // Preferences file or else the folder name; these carry no UserName.
    if (Directory.Exists(userDataRoot))
      foreach (string directory in Directory.EnumerateDirectories(userDataRoot))
      {
        string name = Path.GetFileName(directory);
        if (!IsProfileFolder(name) || profiles.Any(profile => string.Equals(profile.FolderPath, directory, StringComparison.OrdinalIgnoreCase)))
          continue;
        string? profileName = ReadProfileName(directory);
        profiles.Add(new() { Name = profileName ?? name, FolderPath = directory, IsDefault = string.Equals(name, "Default", StringComparison.OrdinalIgnoreCase) });
      }

    // OrderByDescending on a bool puts true first, so the Default folder leads.
    return profiles.OrderByDescending(profile => profile.IsDefault).ThenBy(profile => profile.Name).ToList();
  }

  /// <summary>
  /// Runs on the thread pool, and the returned task faults if reading or writing fails, after any
  /// partial temporary archive is removed. Cancellation is signalled through
  /// ProfileBackupControl.ShouldContinue on the same progress object.
  /// </summary>
  public static Task CreateBackupAsync(EdgeProfileInfo profile, string archivePath,
    BackupRestoreScript restoreScript, IProgress<ProfileBackupProgress>? progress = null)
  {
    return Task.Run(() =>
    {
      // The archive is built under a side name, so an existing file at archivePath stays intact
      // until the final move.
      string temporaryPath = archivePath + ".zgbackup.tmp";
      try
      {
        progress?.Report(new() { CurrentFile = StringUtils.GetResString("backupProgressAnalyzingProfile") });
        // The whole file list is materialized first so the byte total used for percentages is
        // known before copying starts.
        List<string> files = [.. EnumerateProfileFiles(profile.FolderPath)];
        long totalBytes = files.Sum(@file => new FileInfo(@file).Length);
        long copiedBytes = 0;
        int processed = 0;
        int lastPercentage = -1;
        // A leftover temporary file is removed first because CreateNew below refuses to open an
        // existing file.
        if (File.Exists(temporaryPath))
          File.Delete(temporaryPath);
        using (FileStream destination = new(temporaryPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
        using (var archive = new ZipArchive(destination, ZipArchiveMode.Create, false, Encoding.UTF8))
        {
          ElmeNexBackupManifest manifest = new()
          {
            Application = "Microsoft Edge",
            ProfileName = profile.Name,
            ProfileFolder = profile.FolderName,
            CreatedUtc = DateTime.UtcNow,
            RestoreScript = ProfileRestoreScriptWriter.GetFileName(archivePath, restoreScript)
          };

          // The manifest is the first entry; it records the restore script's file name and the
          // folder name that RestoreBackupAsync later uses as its target.
          WriteTextEntry(archive, "elmenex-backup.json", JsonConvert.SerializeObject(manifest, Formatting.Indented));
          foreach (string source in files)
          {
            // Entry names use forward slashes as ZIP expects, e.g. Network\Cookies becomes
            // data/profile/Network/Cookies.
            string relative = Path.GetRelativePath(profile.FolderPath, source).Replace('\\', '/');
            var entry = archive.CreateEntry("data/profile/" + relative, CompressionLevel.Optimal);
            DateTime modified = File.GetLastWriteTime(source);
            // ZIP timestamps cannot go earlier than 1980, so older modification times are clamped
            // to that year's first day.
            entry.LastWriteTime = modified.Year < 1980 ? new DateTimeOffset(new DateTime(1980, 1, 1)) : new DateTimeOffset(modified);

            using Stream input = entry.Open();
            using FileStream output = new(source, FileMode.Open, FileAccess.Read,
              FileShare.Read | FileShare.Write | FileShare.Delete, 131072, FileOptions.SequentialScan);
            // The source stream above shares read, write and delete access, so files another
            // process holds open can still be read; this buffer matches that stream's 128 KiB
            // buffer.
            byte[] buffer = new byte[131072];
            int read;
            long entryBytes = 0;
            // The loop also ends when ShouldContinue returns false, leaving the current entry
            // truncated; the archive is then discarded rather than moved.
            while (ProfileBackupControl.ShouldContinue(progress) &&
              (read = output.Read(buffer, 0, buffer.Length)) > 0)
            {
              input.Write(buffer, 0, read);
              copiedBytes += read;
              entryBytes += read;
              // Percent of all bytes, e.g. 50 of 200 bytes copied gives 25. Multiplying before
              // dividing keeps precision, and Math.Min caps the value at 100 if files grew after
              // the sizes were summed.
              int percentage = totalBytes <= 0 ? 0 : (int)Math.Min(100, copiedBytes * 100 / totalBytes);
              // Reports only when the whole percent changes, so large files do not flood the
              // progress handler.
              if (percentage != lastPercentage)
              {
                lastPercentage = percentage;
                progress?.Report(new()
                {
                  Percentage = percentage,
                  ProcessedFiles = processed,
                  TotalFiles = files.Count,
                  CurrentFile = relative,
                  CurrentBytes = entryBytes,
                  TotalBytes = output.Length
                });
              }
            }
            processed++;
            // A report after each file. When the total byte count is zero, the percentage falls
            // back to the file count, e.g. 1 of 3 empty files gives 33.
            progress?.Report(new()
            {
              Percentage = totalBytes > 0 ? (int)Math.Min(100, copiedBytes * 100 / totalBytes) :
                files.Count == 0 ? 100 : processed * 100 / files.Count,
              ProcessedFiles = processed,
              TotalFiles = files.Count,
              CurrentFile = relative,
              CurrentBytes = output.Length,
              TotalBytes = output.Length
            });
          }
        }
        // Reached after the archive is disposed, which writes the ZIP central directory and closes
        // the file so it can be moved.
        progress?.Report(new()
        {
          Percentage = 100,
          ProcessedFiles = files.Count,
          TotalFiles = files.Count,
          CurrentFile = StringUtils.GetResString("backupProgressCompleted")
        });
        // A cancelled run stops here, and the finally block deletes the temporary archive.
        if (!ProfileBackupControl.ShouldContinue(progress))
          return;
        // This overwrites any existing archive; the restore script is written only after the
        // archive is in place.
        File.Move(temporaryPath, archivePath, true);
        ProfileRestoreScriptWriter.Write(archivePath, restoreScript, "Microsoft Edge", "msedge", profile.FolderName);
      }
      catch
      {
        if (File.Exists(temporaryPath))
          File.Delete(temporaryPath);
        throw;
      }
      finally
      {
        if (File.Exists(temporaryPath))
          File.Delete(temporaryPath);
      }
    });
  }

  /// <summary>
  /// Returns without doing anything when the manifest is null or names another application. Files
  /// already in the target folder that the archive lacks are left in place, so the restore merges
  /// into the folder.
  /// </summary>
  public static Task RestoreBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
  {
    return Task.Run(() =>
    {
      if (manifest == null || !string.Equals(manifest.Application,
        "Microsoft Edge", StringComparison.OrdinalIgnoreCase))
        return;
      string folderName = Path.GetFileName(manifest.ProfileFolder);
      // The folder must be a bare name; anything with separators, "." or ".." is refused.
      if (string.IsNullOrWhiteSpace(folderName) || folderName != manifest.ProfileFolder || folderName == "." || folderName == "..")
        return;
      // The target is always a direct child of the Edge user data folder on this machine.
      string target = Path.GetFullPath(Path.Combine(GetUserDataRoot(), folderName));
      Directory.CreateDirectory(target);
      // Builds the entry prefix, e.g. a DataPath of "/data/profile" becomes "data/profile/", which
      // matches how CreateBackupAsync names entries.
      string prefix = manifest.DataPath.Trim('/').Replace('\\', '/') + "/";
      using var archive = ZipFile.OpenRead(archivePath);
      foreach (var entry in archive.Entries.Where(item =>
        item.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
      {
        // Strips the prefix and switches to the local separator; the bare prefix entry itself
        // yields an empty name and is skipped.
        string relative = entry.FullName[prefix.Length..].Replace('/', Path.DirectorySeparatorChar);
        if (string.IsNullOrWhiteSpace(relative))
          continue;
        string destination = Path.GetFullPath(Path.Combine(target, relative));
        // Entries whose resolved path leaves the target, such as names containing "..", are
        // skipped rather than failing the restore.
        if (!destination.StartsWith(target + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
          continue;
        // In ZIP, a trailing slash marks a directory entry.
        if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
          Directory.CreateDirectory(destination);
        else
        {
          Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
          // Overwrites any existing file, then applies the entry's stored time as the file's
          // modification time.
          entry.ExtractToFile(destination, true);
          File.SetLastWriteTime(destination, entry.LastWriteTime.LocalDateTime);
        }
      }
    });
  }

  /// <summary>
  /// A depth-first walk using an explicit stack, yielded lazily, so directory order follows stack
  /// pops rather than any sorting. Reparse points such as junctions and symbolic links are not
  /// followed, and excluded names are matched at every level.
  /// </summary>
  private static IEnumerable<string> EnumerateProfileFiles(string root)
  {
    Stack<string> pending = new([root]);
    while (pending.Count > 0)
    {
      string current = pending.Pop();
      foreach (string directory in Directory.EnumerateDirectories(current))
      {
        if ((File.GetAttributes(directory) & FileAttributes.ReparsePoint) != 0 ||
          ExcludedDirectoryNames.Contains(Path.GetFileName(directory)))
          continue;
        pending.Push(directory);
      }

      foreach (string file in Directory.EnumerateFiles(current))
        yield return file;
    }
  }

  /// <summary>
  /// Matches Default and any name starting with "Profile " followed by anything, ignoring case.
  /// </summary>
  private static bool IsProfileFolder(string folderName) =>
    string.Equals(folderName, "Default", StringComparison.OrdinalIgnoreCase) ||
    folderName.StartsWith("Profile ", StringComparison.OrdinalIgnoreCase);

  /// <summary>
  /// Any read or JSON error yields null, so an unreadable Preferences file just means the folder
  /// name is used.
  /// </summary>
  private static string? ReadProfileName(string profilePath)
  {
    try
    {
      string preferences = Path.Combine(profilePath, "Preferences");
      if (!File.Exists(preferences))
        return null;
      return JObject.Parse(File.ReadAllText(preferences)).SelectToken("profile.name")?.Value<string>();
    }
    catch
    {
      return null;
    }
  }

  private static string GetUserDataRoot() =>
    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
      "Microsoft", "Edge", "User Data");

  /// <summary>
  /// Writes UTF-8 without a byte order mark; disposing the writer closes the entry stream.
  /// </summary>
  private static void WriteTextEntry(ZipArchive archive, string name, string content)
  {
    var entry = archive.CreateEntry(name, CompressionLevel.Optimal);
    using var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false));
    writer.Write(content);
  }

  /// <summary>
  /// Builds a PowerShell script that stops with an error while any msedge process runs, then copies
  /// the data/profile folder next to the script into the named Edge profile folder. The $$ raw
  /// string treats {{...}} as interpolation, so PowerShell's own braces stay literal.
  /// </summary>
  private static string BuildPowerShellRestoreScript(string folderName) => $$"""
# ElmeNex X - Microsoft Edge profile restore
$ErrorActionPreference = 'Stop'
if (Get-Process msedge -ErrorAction SilentlyContinue) { Write-Error 'Close Microsoft Edge before restoring the profile.' }
$source = Join-Path $PSScriptRoot 'data\profile'
$userData = Join-Path $env:LOCALAPPDATA 'Microsoft\Edge\User Data'
$target = Join-Path $userData '{{folderName}}'
New-Item -ItemType Directory -Force -Path $target | Out-Null
Copy-Item -Path (Join-Path $source '*') -Destination $target -Recurse -Force
Write-Host 'Microsoft Edge profile restored to:' $target
Write-Host 'Start Edge with: msedge.exe --profile-directory="{{folderName}}"'

""";

  /// <summary>
  /// The Bash counterpart picks the Edge user data folder by operating system: macOS, Windows
  /// shells under MSYS or Cygwin, or the XDG config folder elsewhere. cp -a with the trailing /.
  /// copies hidden files and keeps timestamps.
  /// </summary>
  private static string BuildBashRestoreScript(string folderName) => $$"""
#!/usr/bin/env bash
set -euo pipefail
if pgrep -x msedge >/dev/null 2>&1 || pgrep -x microsoft-edge >/dev/null 2>&1; then echo 'Close Microsoft Edge before restoring the profile.' >&2; exit 1; fi
script_dir="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
case "$(uname -s)" in
  Darwin) user_data="$HOME/Library/Application Support/Microsoft Edge" ;;
  MINGW*|MSYS*|CYGWIN*) user_data="$LOCALAPPDATA/Microsoft/Edge/User Data" ;;
  *) user_data="${XDG_CONFIG_HOME:-$HOME/.config}/microsoft-edge" ;;
esac
target="$user_data/{{folderName}}"
mkdir -p "$target"
cp -a "$script_dir/data/profile/." "$target/"
printf 'Microsoft Edge profile restored to: %s\n' "$target"
printf 'Start Edge with: microsoft-edge --profile-directory="{{folderName}}"\n'

""";
}
