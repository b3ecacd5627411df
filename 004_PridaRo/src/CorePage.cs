/*
 * Extracts single archive entries to temporary files for drag-and-drop and for hash comparison,
 * picking a backend from the active archive's type: SQX, ZIP through SharpZipLib, disc images
 * through DiscUtils or the boot catalog, CAB, and 7-Zip for the rest. Drag extractions land in a
 * cache under the temp folder, keyed by the archive's last-write stamp and a hash of the entry's
 * identity, so a repeated drag reuses a file whose length still matches. Hash-comparison
 * extractions go to a throwaway GUID folder instead. Every extraction reads ActiveFile and szpsw,
 * so those must describe the current archive before any call. Other helpers expand dragged
 * folders, dim dragged icons, size a drag threshold from CPU and RAM, and refresh header labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Win32;
using SevenZip;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class CorePage
{
    /// <summary>
    /// Builds an entry for a path dragged out of a disc image. Paths listed in isoBootImages get
    /// their dedicated boot entry instead. For other paths only the name, folder and full path come
    /// from the path; the other fields are fixed empty, zero or false values, and the date is the
    /// current time.
    /// </summary>
    private ArcEntry CreateDragEntryFromDiscImagePath(string path)
    {
        if (isoBootImages.TryGetValue(NormalizeArchivePath(path), out IsoBootImage? bootImage))
            return CreateIsoBootEntry(bootImage);

        // Forward slashes become the platform separator so GetFileName and GetDirectoryName split
        // correctly. For example, on Windows "boot/img/a.bin" gives the name "a.bin" and the
        // folder "boot\img".
        string normalizedPath = path.Replace('/', Path.DirectorySeparatorChar);
        return new ArcEntry(
            null,
            Path.GetFileName(normalizedPath),
            Path.GetDirectoryName(normalizedPath),
            0L,
            string.Empty,
            0L,
            string.Empty,
            0d,
            string.Empty,
            DateTime.Now,
            string.Empty,
            string.Empty,
            string.Empty,
            false,
            false,
            string.Empty,
            false,
            string.Empty,
            string.Empty,
            normalizedPath,
            string.Empty,
            1f,
            "",
            "",
            0,
            0,
            0,
            "",
            "",
            0);
    }

    /// <summary>
    /// Works like GetDragExtractionCachePath, using the same stamp and key folders, but the last
    /// segment is the folder's own name, or "Folder" when that name is blank.
    /// </summary>
    private string GetDragExtractionFolderCachePath(ArcEntry entry)
    {
        string archiveStamp = GetDragExtractionArchiveStamp();
        // string.GetHashCode is randomized per process in .NET, so this hex key, and therefore the
        // cache location, stays stable only within one run.
        string entryKey = Math.Abs(GetDragExtractionCacheKey(entry).GetHashCode()).ToString("X");
        string folderName = string.IsNullOrWhiteSpace(entry.Filename) ? "Folder" : entry.Filename;

        return Path.Combine(
            FileUtils.GetZGTempFolder(),
            "drop-cache",
            archiveStamp,
            entryKey,
            folderName);
    }

    /// <summary>
    /// Returns a child's path relative to a dragged folder. For example, folder "docs" and child
    /// "docs\a\b.txt" give "a\b.txt" on Windows. A child outside the folder, or an empty folder
    /// path, falls back to the child's bare file name.
    /// </summary>
    private string GetRelativeDragFolderChildPath(string folderPath, ArcEntry childEntry)
    {
        // Leading separators are trimmed from both paths so rooted and unrooted forms compare
        // equal. The folder's trailing separator is trimmed so the prefix test appends exactly
        // one.
        var childPath = NormalizeArchivePath(childEntry.FileFullFileName ?? childEntry.Filename).TrimStart('\\', '/');
        var normalizedFolderPath = NormalizeArchivePath(folderPath).TrimStart('\\', '/').TrimEnd('\\', '/');

        if (!string.IsNullOrEmpty(normalizedFolderPath) &&
            childPath.StartsWith($"{normalizedFolderPath}{Path.DirectorySeparatorChar}", StringComparison.OrdinalIgnoreCase))
        {
            // Skips the folder prefix and the single separator that follows it.
            return childPath[(normalizedFolderPath.Length + 1)..];
        }

        return childEntry.Filename;
    }

    /// <summary>
    /// Returns the cache path, or an empty string only while extraction is blocked. A backend that
    /// finds nothing returns early, so no file exists at the returned path.
    /// </summary>
    private async Task<string> ExtractDragEntryToCacheAsync(ArcEntry entry)
    {
        if (IsExtractionBlockedByZipBomb)
            return String.Empty;

        var destFile = GetDragExtractionCachePath(entry);
        // A cached file whose length matches is returned without reading the archive again.
        if (IsCachedDragFileValid(entry, destFile))
            return destFile;

        await ExtractDragEntryToFile(entry, destFile).ConfigureAwait(false);
        return destFile;
    }

    /// <summary>
    /// Each call extracts into a fresh GUID folder, so concurrent comparisons never share a file.
    /// On success the caller gets the "content" file and is left with its folder. When nothing was
    /// produced, the folder is removed and null is returned.
    /// </summary>
    public async Task<string?> ExtractEntryForHashComparisonAsync(ArcEntry? entry)
    {
        if (entry is null || entry.IsDirectory)
            return null;

        var tempRoot = Path.Combine(FileUtils.GetZGTempFolder(), "hash-comparison", Guid.NewGuid().ToString("N"));
        var destFile = Path.Combine(tempRoot, "content");
        Directory.CreateDirectory(tempRoot);

        try
        {
            await ExtractDragEntryToFile(entry, destFile);
            if (File.Exists(destFile))
                return destFile;

            Directory.Delete(tempRoot, true);
            return null;
        }
        catch
        {
            // Removes the unique folder before rethrowing, so a failed extraction leaves nothing
            // behind.
            if (Directory.Exists(tempRoot))
                Directory.Delete(tempRoot, true);
            throw;
        }
    }

    /// <summary>
    /// Chooses a backend in a fixed order: SQX extension, then UsingZip, then the disc-image flag
    /// or an ISO name, then UsingCab, then 7-Zip. Directories, macOS metadata entries and a
    /// zip-bomb block produce no file. Blocking work runs on the thread pool.
    /// </summary>
    private async Task ExtractDragEntryToFile(ArcEntry entry, string destFile)
    {
        if (IsExtractionBlockedByZipBomb)
            return;
        if (entry is null || entry.IsDirectory)
            return;
        if (IsMacOsMetadataEntry(entry.FileFullFileName ?? entry.Filename))
            return;

        // For SQX, the whole archive is unpacked into a sibling temp folder and only the wanted
        // file is moved out. The finally block deletes that folder whether or not the file was
        // found.
        if (FileUtils.IsSqxType(Path.GetExtension(ActiveFile?.Path ?? String.Empty)))
        {
            await Task.Run(() =>
            {
                string tempRoot = Path.Combine(Path.GetDirectoryName(destFile), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempRoot);

                try
                {
                    SqxExtractor.ExtractArchive(ActiveFile.Path, tempRoot, "");

                    string relative = entry.FileFullFileName ?? entry.Filename;
                    string candidate = Path.Combine(tempRoot, relative.Replace('/', Path.DirectorySeparatorChar));

                    // If the expected path leaves the temp folder or is missing, the first file
                    // beneath it with the same file name is used instead.
                    if (!IsPathInsideFolder(tempRoot, candidate) || !File.Exists(candidate))
                    {
                        candidate = Directory.EnumerateFiles(tempRoot, Path.GetFileName(relative), SearchOption.AllDirectories).FirstOrDefault();
                    }

                    if (String.IsNullOrEmpty(candidate) || !File.Exists(candidate))
                        return;

                    Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                    // The move overwrites any stale file already at the destination.
                    File.Move(candidate, destFile, true);
                }
                finally
                {
                    if (Directory.Exists(tempRoot))
                        Directory.Delete(tempRoot, true);
                }
            })
            .ConfigureAwait(false);

            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(destFile));

        if (UsingZip)
        {
            await Task.Run(() =>
            {
                // The archive is opened fresh for each extraction, and the password is applied
                // only when one is set.
                using var zip = new ZipFile(ActiveFile.Path);
                if (!string.IsNullOrEmpty(szpsw))
                    zip.Password = szpsw;

                ZipEntry? zipEntry = ResolveZipEntry(zip, entry);
                if (zipEntry is null)
                    return;

                // An encrypted entry is skipped when no password is available.
                if (zipEntry.IsCrypted && string.IsNullOrEmpty(szpsw))
                    return;

                // Data is written to a unique ".partial" file and renamed at the end. The
                // destination and the cache length check therefore never see a half-written file.
                string temporaryPath = destFile + "." + Guid.NewGuid().ToString("N") + ".partial";

                try
                {
                    using (var src = zip.GetInputStream(zipEntry))
                    using (var dst = new FileStream(
                        temporaryPath,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read, 1024 * 1024))
                    {
                        src.CopyTo(dst, 1024 * 1024);
                    }

                    File.Move(temporaryPath, destFile, true);
                }
                catch (ZipException) when (zipEntry.IsCrypted)
                {
                    TryDeleteDragTemporaryFile(temporaryPath);
                }
                catch (IOException)
                {
                    TryDeleteDragTemporaryFile(temporaryPath);
                }
            })
            .ConfigureAwait(false);

            return;
        }

        // Disc images are recognized by either the page flag or the file name's ISO type.
        if (UsingIso || FileUtils.IsISOType(ActiveFile.Name))
        {
            await Task.Run(() => ExtractDiscImageEntryToFile(entry, destFile))
                .ConfigureAwait(false);

            return;
        }

        if (UsingCab)
        {
            await Task.Run(() => ExtractCabEntryToFile(entry, destFile))
                .ConfigureAwait(false);

            return;
        }

        // The 7-Zip route extracts into a GUID-named sibling folder and then moves the result to
        // destFile.
        await Task.Run(() =>
        {
            string tempRoot = Path.Combine(Path.GetDirectoryName(destFile), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempRoot);
            // SevenZipSharp must know where its native library is before an extractor is
            // constructed.
            SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("DragDropExtraction"));

            using var extractor = string.IsNullOrEmpty(szpsw)
                ? new SevenZipExtractor(ActiveFile.Path)
                : new SevenZipExtractor(ActiveFile.Path, szpsw);

            string relative = entry.FileFullFileName ?? entry.Filename;

            // .gz, .bz2 and .z archives hold a single stream, so the whole archive is extracted
            // instead of requesting the entry by name.
            if (IsSingleStreamArchive(ActiveFile?.Name))
                extractor.ExtractArchive(tempRoot);
            else
                extractor.ExtractFiles(tempRoot, relative);

            string candidate = Path.Combine(tempRoot, relative);

            // A single-stream output may be named differently from the entry, so the first file
            // anywhere in the folder is taken. The same fallback applies when the expected path
            // leaves the folder.
            if (!IsPathInsideFolder(tempRoot, candidate) || !File.Exists(candidate))
            {
                candidate = Directory.EnumerateFiles(tempRoot, "*", SearchOption.AllDirectories).FirstOrDefault();
            }

            if (String.IsNullOrEmpty(candidate) || !File.Exists(candidate))
                return;

            File.Move(candidate, destFile, true);
            // The temp folder is deleted only after the move has succeeded.
            Directory.Delete(tempRoot, true);
        })
        .ConfigureAwait(false);
    }

    /// <summary>
    /// Cleanup is best effort: I/O and permission errors are ignored so cleanup never replaces the
    /// extraction's own outcome.
    /// </summary>
    private static void TryDeleteDragTemporaryFile(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// Matches on the extension alone, ignoring case. A null name or a name without an extension
    /// yields false.
    /// </summary>
    private static bool IsSingleStreamArchive(string? archiveName)
    {
        string ext = Path.GetExtension(archiveName ?? String.Empty);
        return ext.Equals(".gz", StringComparison.OrdinalIgnoreCase)
            || ext.Equals(".bz2", StringComparison.OrdinalIgnoreCase)
            || ext.Equals(".z", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The entry name is resolved against the cabinet first; an unresolved name or a null stream
    /// produces no output. Data is copied straight into destFile with 1 MiB buffers, without a
    /// partial file.
    /// </summary>
    private void ExtractCabEntryToFile(ArcEntry entry, string destFile)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(destFile)!);
        var cabInfo = new CabInfo(ActiveFile!.Path);
        var entryName = ResolveCabEntryName(cabInfo, entry.FileFullFileName ?? entry.Filename);
        if (string.IsNullOrWhiteSpace(entryName))
            return;

        using Stream? source = cabInfo.OpenRead(entryName);
        if (source is null)
            return;

        using var destination = new FileStream(
            destFile,
            FileMode.Create,
            FileAccess.Write,
            FileShare.Read,
            1024 * 1024);
        source.CopyTo(destination, 1024 * 1024);
    }

    /// <summary>
    /// First tries an exact lookup with forward slashes, the separator ZIP names use. It then scans
    /// every file entry and compares normalized names, ignoring case. Null, blank and macOS
    /// metadata names give null.
    /// </summary>
    private static ZipEntry? ResolveZipEntry(ZipFile zip, ArcEntry entry)
    {
        if (zip is null || entry is null)
            return null;

        string? expectedName = entry.FileFullFileName ?? entry.Filename;
        if (String.IsNullOrWhiteSpace(expectedName))
            return null;
        if (IsMacOsMetadataEntry(expectedName))
            return null;

        ZipEntry? directEntry = zip.GetEntry(expectedName.Replace('\\', '/'));
        if (directEntry is not null)
            return directEntry;

        string normalizedExpectedName = NormalizeArchivePath(expectedName);

        foreach (ZipEntry candidateEntry in zip)
        {
            if (candidateEntry is null || candidateEntry.IsDirectory)
                continue;
            if (NormalizeArchivePath(candidateEntry.Name)
                .Equals(normalizedExpectedName, StringComparison.OrdinalIgnoreCase))
                return candidateEntry;
        }

        return null;
    }

    /// <summary>
    /// True only for non-directory entries of a disc image whose original size is below
    /// dragPreparationThresholdBytes.
    /// </summary>
    private bool ShouldExtractDragEntryImmediately(ArcEntry entry)
    {
        if (entry is null || entry.IsDirectory)
            return false;

        return (UsingIso || FileUtils.IsISOType(ActiveFile.Name)) &&
            entry.FileOrigSize < dragPreparationThresholdBytes;
    }

    /// <summary>
    /// Opens the image read-only. Boot-catalog images are copied through IsoBootCatalog; everything
    /// else goes through the detected DiscUtils file system. An undetected file system or an
    /// unresolved path produces no output.
    /// </summary>
    private void ExtractDiscImageEntryToFile(ArcEntry entry, string destFile)
    {
        string entryName = entry.FileFullFileName ?? entry.Filename;

        using var image = File.OpenRead(ActiveFile!.Path);
        if (isoBootImages.TryGetValue(NormalizeArchivePath(entryName), out IsoBootImage? bootImage))
        {
            using Stream bootSource = IsoBootCatalog.OpenImage(image, bootImage);
            using var bootOutput = File.Create(destFile);
            bootSource.CopyTo(bootOutput);
            return;
        }

        using DiscUtils.DiscFileSystem? fs = TryDetectFileSystem(image);
        if (fs is null)
            return;

        string resolvedImagePath = GetExistingDiscImagePath(fs, entryName);
        if (String.IsNullOrEmpty(resolvedImagePath))
            return;

        using Stream source = fs.OpenFile(resolvedImagePath, FileMode.Open, FileAccess.Read);
        using var output = new FileStream(destFile, FileMode.Create, FileAccess.Write, FileShare.Read, 1024 * 1024);
        source.CopyTo(output, 1024 * 1024);
    }

    /// <summary>
    /// Tries the name in several spellings: as given, normalized, without a leading separator, with
    /// all forward or all back slashes, and rooted with each separator. Duplicates are dropped
    /// ignoring case, and the first spelling the file system reports as existing wins. For example,
    /// on Windows "\EFI\BOOT\x.efi" also yields "EFI\BOOT\x.efi", "EFI/BOOT/x.efi" and
    /// "/EFI/BOOT/x.efi".
    /// </summary>
    private string GetExistingDiscImagePath(DiscUtils.DiscFileSystem fileSystem, string? entryName)
    {
        if (String.IsNullOrWhiteSpace(entryName))
            return null;

        string normalizedPath = NormalizeArchivePath(entryName);
        string normalizedRelativePath = normalizedPath.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string slashPath = normalizedRelativePath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string backslashPath = normalizedRelativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

        string[] candidates =
        [
            entryName,
            normalizedPath,
            normalizedRelativePath,
            slashPath,
            backslashPath,
            $"{Path.DirectorySeparatorChar}{backslashPath}",
            $"{Path.AltDirectorySeparatorChar}{slashPath}"
        ];

        return candidates
            .Where(candidate => !string.IsNullOrWhiteSpace(candidate))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .FirstOrDefault(candidate => fileSystem.FileExists(candidate));
    }

    /// <summary>
    /// Joins the archive path, its last-write ticks, the entry path, the entry size and the entry
    /// date. A change in any of them gives a different key and so a fresh cache folder.
    /// </summary>
    private string GetDragExtractionCacheKey(ArcEntry entry)
    {
        string archiveStamp = File.GetLastWriteTimeUtc(ActiveFile.Path).Ticks.ToString();
        string entryName = entry.FileFullFileName ?? entry.Filename;

        return string.Join("|",
            ActiveFile.Path,
            archiveStamp,
            entryName,
            entry.FileOrigSize.ToString(),
            entry.FileDateTime.Ticks.ToString());
    }

    private string GetDragExtractionCachePath(ArcEntry entry)
    {
        string archiveStamp = GetDragExtractionArchiveStamp();
        string entryKey = Math.Abs(GetDragExtractionCacheKey(entry).GetHashCode()).ToString("X");
        // Keeps the entry's own file name so the dropped file carries the right name.
        string cacheFileName = entry.Filename;

        return Path.Combine(
            Path.Combine(FileUtils.GetZGTempFolder(), "drop-cache", archiveStamp, entryKey),
            cacheFileName);
    }

    /// <summary>
    /// Hex of the archive's last-write UTC ticks, so rewriting the archive moves its cache into a
    /// new folder.
    /// </summary>
    private string GetDragExtractionArchiveStamp()
    {
        return File.GetLastWriteTimeUtc(ActiveFile.Path).Ticks.ToString("X");
    }

    /// <summary>
    /// Deletes only the cache folder for the active archive's current stamp. Any error is
    /// swallowed.
    /// </summary>
    private void ClearDragExtractionCacheFolder()
    {
        try
        {
            if (ActiveFile is null || string.IsNullOrWhiteSpace(ActiveFile.Path))
                return;

            string archiveStamp = GetDragExtractionArchiveStamp();
            string archiveCacheFolder = Path.Combine(FileUtils.GetZGTempFolder(), "drop-cache", archiveStamp);
            if (Directory.Exists(archiveCacheFolder))
                Directory.Delete(archiveCacheFolder, recursive: true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// A size of zero or less counts as unknown, so existence alone is enough. Otherwise the file's
    /// length must equal the original size.
    /// </summary>
    private bool IsCachedDragFileValid(ArcEntry entry, string path)
    {
        if (!File.Exists(path))
            return false;

        if (entry.FileOrigSize <= 0)
            return true;

        var fileInfo = new FileInfo(path);
        return fileInfo.Length == entry.FileOrigSize;
    }

    /// <summary>
    /// Takes the smaller of a processor tier and a memory tier. For example, 8 logical processors
    /// give 100 and 16 GiB of RAM gives 150, so the limit is 100 MiB, which is 104,857,600 bytes.
    /// </summary>
    private static long GetDragPreparationThresholdBytes()
    {
        int logicalProcessors = Math.Max(1, Environment.ProcessorCount);
        string processorName = GetProcessorName();
        long logicalMemoryBytes = GetInstalledPhysicalMemoryBytes();

        int logicalProcessorThresholdMiB = logicalProcessors switch
        {
            <= 4 => 50,
            <= 8 => 100,
            <= 12 => 150,
            <= 16 => 250,
            _ => 400
        };

        // Memory of zero or less means it could not be read, so the processor tier decides alone.
        int logicalMemoryThresholdMiB = logicalMemoryBytes switch
        {
            <= 0 => logicalProcessorThresholdMiB,
            < 8L * 1024 * 1024 * 1024 => 50,
            < 16L * 1024 * 1024 * 1024 => 100,
            < 32L * 1024 * 1024 * 1024 => 150,
            < 64L * 1024 * 1024 * 1024 => 250,
            _ => 400
        };

        int limitMiB = Math.Min(logicalProcessorThresholdMiB, logicalMemoryThresholdMiB);
        // A matching i3 caps the limit at 50 MiB regardless of the other tiers.
        if (IsOlderIntelCoreI3(processorName))
            limitMiB = Math.Min(limitMiB, 50);

        return limitMiB * 1024L * 1024L;
    }

    private static long GetInstalledPhysicalMemoryBytes()
    {
        try
        {
            // Any failure returns 0, which the threshold treats as unknown memory.
            return FileUtils.UlongToLong(new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory);
        }
        catch
        {
            return 0;
        }
    }

    private static string GetProcessorName()
    {
        try
        {
            // Reads the first processor's name from the registry. A missing key or value, or any
            // error, gives an empty string, which never matches the i3 test.
            using var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
            return key?.GetValue("ProcessorNameString")?.ToString() ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    private static bool IsOlderIntelCoreI3(string cpuName)
    {
        if (string.IsNullOrWhiteSpace(cpuName))
            return false;

        // Takes the first 4 or 5 digits after "i3-", and the generation is the model number
        // divided by 1000. For example, "Core(TM) i3-4130" gives 4 and matches, while "i3-10100"
        // gives 10 and does not.
        Match match = Regex.Match(cpuName, @"Core\(TM\)\s+i3-(\d{4,5})", RegexOptions.IgnoreCase);
        if (!match.Success || !int.TryParse(match.Groups[1].Value, out int modelNumber))
            return false;

        int generation = modelNumber / 1000;
        return generation <= 4;
    }

    private void SetDragVisualFeedback(IEnumerable<ArcEntry> entries, bool isDragging)
    {
        // Dragged icons are dimmed to 0.45 and restored to 1.0 afterwards; null entries are
        // skipped.
        float opacity = isDragging ? 0.45f : 1.0f;
        foreach (var entry in entries.Where(entry => entry is not null))
            entry.IconOpacity = opacity;
    }

    /// <summary>
    /// Expands each selected folder into every file entry beneath it so the drag carries the
    /// folder's contents. Each folder entry stays in the result ahead of its children. Selections
    /// without folders, or with no entry list available, are returned unchanged.
    /// </summary>
    private IEnumerable<ArcEntry> GetVirtualDragEntries(IEnumerable<ArcEntry> selectedEntries)
    {
        var selected = selectedEntries.Where(entry => entry is not null).ToList();
        if (selected.Count == 0)
            return selected;

        // cArcStats.EntryList is preferred, with ArcEntries as the fallback.
        var archiveEntries = cArcStats?.EntryList ?? ArcEntries;
        if (archiveEntries is null)
            return selected;

        if (selected.All(entry => !entry.IsDirectory))
            return selected;

        var result = new List<ArcEntry>();

        foreach (var entry in selected)
        {
            if (!entry.IsDirectory)
            {
                result.Add(entry);
                continue;
            }

            result.Add(entry);

            // Uses the full name, or joins the path and name when the full name is missing.
            // Trimming the trailing separator lets the prefix test append exactly one, which also
            // keeps "docs2\x" from matching the folder "docs".
            string folderPath = entry.FileFullFileName ?? Path.Combine(entry.Filepath ?? string.Empty, entry.Filename ?? string.Empty);
            folderPath = NormalizeArchivePath(folderPath).TrimEnd('\\', '/');

            var children = archiveEntries
                .Where(candidate => candidate is not null && !candidate.IsDirectory)
                .Where(candidate =>
                {
                    string candidatePath = NormalizeArchivePath(candidate.FileFullFileName ?? String.Empty);

                    return candidatePath.StartsWith($"{folderPath}{Path.DirectorySeparatorChar}", StringComparison.OrdinalIgnoreCase);
                });

            result.AddRange(children);
        }

        // Distinct drops repeated entries, such as a file selected alongside its own folder.
        return result.Distinct().ToList();
    }

    /// <summary>
    /// Fills the type, size and count labels from the archive file on disk. Only a count above 1
    /// uses the plural resource; 0 and 1 use the singular.
    /// </summary>
    public void UpdateHeaderInfo(long fCount)
    {
        FileInfo fInfo = new(ActiveFile.Path);
        long lSize = fInfo.Length;

        cpHeaderFileInfoType.Text = ActiveFile.DisplayType + " | ";
        cpHeaderFileInfoSize.Text = FileUtils.FormatSize(lSize, sSuffixes, pSuffixes) + " | ";
        UpdateArchiveSizeStatus(lSize);

        string sFileLabel = string.Empty;

        if (fCount > 1)
        {
            sFileLabel = StringUtils.GetResString("commonFilePlural");
        }
        else
        {
            sFileLabel = StringUtils.GetResString("commonFileSingular");
        }

        cpHeaderFileInfoCount.Text = fCount.ToString() + " " + sFileLabel;
    }
}
