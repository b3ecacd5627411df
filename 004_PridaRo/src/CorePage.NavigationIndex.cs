/*
 * Builds the folder lookup tables that the archive browser uses to list and drag entries from ZIP,
 * CAB, 7z and disc-image sources, and fills the summary statistics for 7z and ISO. Each
 * navigation-index builder first resets the nested-archive state and the shared folder and drag
 * indexes. It then walks the entries once, turns each path into a folder key, and files the entry
 * under that folder and under every ancestor folder for dragging. It also gathers every ancestor
 * folder into DirList, then derives the directory drag index from DirList and refreshes the
 * nested-archive indicators. BuildFolderChildrenIndex turns DirList into a parent-to-children map,
 * which AddIndexedFolderEntries reads to produce folder rows, so DirList must be filled before
 * either runs.
 */
using System.Security.Principal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.UI.Xaml.Media.Imaging;
using SevenZip;
using PridaRo.Utils;
using Microsoft.UI.Xaml;
using static PridaRo.Utils.FileUtils;
using PridaRo.Models;
using Microsoft.UI.Xaml.Controls;
using Path = System.IO.Path;
using WinRT.Interop;
using Windows.Storage.Pickers;

using WinRT;
using MimeKit;
using SharpCompress.Archives;
using Microsoft.Web.WebView2.Core;
using System.Net.Sockets;
using System.Drawing;
using System.Reflection.Metadata;


namespace PridaRo;

public sealed partial class CorePage
{
    /// <summary>
    /// Returns how many entries end in .ttf or .otf. The check runs before the directory test, so a
    /// directory whose name ends that way is counted too.
    /// </summary>
    private int BuildZipNavigationIndex(
        ZipFile zipFile,
        Dictionary<string, string> deobfuscationList = null)
    {
        // Each index this method fills is reset first, so entries from a previously opened archive
        // cannot show up in the new view.
        ClearNestedArchiveState();
        zipFolderIndex.Clear();
        dragFolderFileIndex.Clear();
        dragFolderDirectoryIndex.Clear();
        DirList.Clear();

        // The set is case-insensitive, so "Docs" and "docs" produce a single folder.
        var directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var fontCount = 0;

        foreach (ZipEntry entry in zipFile)
        {
            if (entry == null)
            {
                continue;
            }

            // For example, "a/b/c.txt" becomes "a\b\c.txt" on Windows. A directory entry "a/b/"
            // loses its trailing separator and becomes "a\b".
            var entryPath = entry.Name.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
            if (deobfuscationList != null)
            {
                // TryGetValue writes to entryPath even when the key is missing. A path absent from
                // the list therefore becomes null, and the next check skips that entry.
                deobfuscationList.TryGetValue(entryPath, out entryPath);
            }

            if (string.IsNullOrEmpty(entryPath))
            {
                continue;
            }

            if (entryPath.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ||
                entryPath.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
            {
                fontCount++;
            }

            if (entry.IsDirectory)
            {
                directories.Add(entryPath);
                continue;
            }

            // Encrypted entries are registered by name alone, without reading their content. Other
            // entries that look like nested archives are opened so their content can be checked.
            if (entry.IsCrypted)
            {
                RegisterNestedArchiveCandidate(entryPath);
            }
            else if (IsNestedZipCandidate(entryPath))
            {
                // The stream is disposed when this branch's block ends, before the entry is
                // indexed.
                using var entryStream = zipFile.GetInputStream(entry);
                RegisterNestedArchiveCandidate(entryPath, entryStream);
            }

            var folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(entryPath));
            if (!IsObfuscationActive)
            {
                AddIndexedEntry(zipFolderIndex, folder, entry);
            }
            AddDragFileEntryToAncestorFolders(folder, CreateDragEntryFromZipEntry(entry));

            // Walks up from the entry's folder. For "a\b\c.txt" it adds "a\b" and then "a",
            // stopping once the key becomes empty.
            while (!string.IsNullOrEmpty(folder))
            {
                directories.Add(folder);
                folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(folder));
            }
        }

        // Sorting with the same case-insensitive comparer gives DirList a stable order that does
        // not depend on entry order.
        DirList.AddRange(directories.OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        // This step reads DirList, so it has to run after DirList is filled.
        BuildDragFolderDirectoryIndex();
        UpdateNestedArchiveIndicators();
        return fontCount;
    }

    /// <summary>
    /// CAB entries carry no directory records here. Folders come only from the parent paths of file
    /// entries, and each nested-archive candidate is opened and read, since there is no encryption
    /// check.
    /// </summary>
    private int BuildCabNavigationIndex(IEnumerable<CabFileInfo> archiveEntries)
    {
        ClearNestedArchiveState();
        cabFolderIndex.Clear();
        dragFolderFileIndex.Clear();
        dragFolderDirectoryIndex.Clear();
        DirList.Clear();

        var directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var fontCount = 0;

        foreach (var entry in archiveEntries)
        {
            if (entry == null || string.IsNullOrEmpty(entry.Name))
            {
                continue;
            }

            // The path is trimmed at both ends, so a path made only of separators becomes empty
            // and is skipped.
            var entryPath = GetCabEntryArchivePath(entry).Trim(Path.DirectorySeparatorChar);
            if (string.IsNullOrEmpty(entryPath))
            {
                continue;
            }

            if (entryPath.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ||
                entryPath.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
            {
                fontCount++;
            }

            if (IsNestedZipCandidate(entryPath))
            {
                using var entryStream = entry.OpenRead();
                RegisterNestedArchiveCandidate(entryPath, entryStream);
            }

            var folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(entryPath));
            AddIndexedEntry(cabFolderIndex, folder, entry);
            AddDragFileEntryToAncestorFolders(folder, CreateDragEntryFromCabEntry(entry));

            while (!string.IsNullOrEmpty(folder))
            {
                directories.Add(folder);
                folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(folder));
            }
        }

        DirList.AddRange(directories.OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        BuildDragFolderDirectoryIndex();
        UpdateNestedArchiveIndicators();
        return fontCount;
    }

    /// <summary>
    /// Rebuilds only sevenZipFolderIndex and leaves the drag indexes, DirList and nested-archive
    /// state untouched. The folder key is the raw Path.GetDirectoryName result, without
    /// NormalizeArchiveFolderKey, so a top-level "x.txt" is keyed under "".
    /// </summary>
    private void BuildSevenZipFolderIndex(IEnumerable<ArchiveFileInfo> archiveEntries)
    {
        sevenZipFolderIndex.Clear();

        foreach (var entry in archiveEntries)
        {
            if (entry.IsDirectory)
            {
                continue;
            }

            var entryPath = GetSevenZipEntryDisplayPath(entry);
            // A path ending in a separator has an empty file name and is skipped.
            if (Path.GetFileName(entryPath) == string.Empty)
            {
                continue;
            }

            var folder = Path.GetDirectoryName(entryPath);
            AddIndexedEntry(sevenZipFolderIndex, folder, entry);
        }
    }
    /// <summary>
    /// Every 7z file entry is registered as a nested-archive candidate by path only, without
    /// opening a stream.
    /// </summary>
    private int BuildSevenZipNavigationIndex(IEnumerable<ArchiveFileInfo> archiveEntries)
    {
        ClearNestedArchiveState();
        sevenZipFolderIndex.Clear();
        dragFolderFileIndex.Clear();
        dragFolderDirectoryIndex.Clear();
        DirList.Clear();

        var directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var fontCount = 0;

        foreach (var entry in archiveEntries)
        {
            var entryPath = GetSevenZipEntryDisplayPath(entry);
            if (string.IsNullOrEmpty(entryPath))
            {
                continue;
            }

            if (entryPath.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ||
                entryPath.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
            {
                fontCount++;
            }

            // A directory entry goes into the directory set as-is and gets no folder or drag index
            // record of its own.
            if (entry.IsDirectory)
            {
                directories.Add(entryPath);
                continue;
            }

            RegisterNestedArchiveCandidate(entryPath);

            var folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(entryPath));
            AddIndexedEntry(sevenZipFolderIndex, folder, entry);
            AddDragFileEntryToAncestorFolders(folder, CreateDragEntryFromSevenZipEntry(entry));

            while (!string.IsNullOrEmpty(folder))
            {
                directories.Add(folder);
                folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(folder));
            }
        }

        DirList.AddRange(directories.OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        BuildDragFolderDirectoryIndex();
        UpdateNestedArchiveIndicators();
        return fontCount;
    }

    /// <summary>
    /// Aggregates per-file compression ratios, sizes and extensions into the existing cArcStats.
    /// The caller supplies the entry count instead of having it counted here. ArcSize is left as it
    /// was.
    /// </summary>
    private void UpdateSevenZipStatsFromEntries(
        IEnumerable<ArchiveFileInfo> archiveEntries,
        int entriesCount)
    {
        // minRatio starts at double.MaxValue so the first ratio always replaces it.
        double minRatio = double.MaxValue;
        double maxRatio = 0;
        double totalRatio = 0;
        var ratioCount = 0;
        long originalSize = 0;
        var extList = new List<string>();
        var extCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        foreach (var entry in archiveEntries)
        {
            if (entry.IsDirectory)
            {
                continue;
            }

            // Ratios come from FileUtils.GetRatio(packed, size). For ratios 40, 55 and 61, the
            // minimum is 40, the maximum is 61 and the average is 156 / 3 = 52.
            var ratio = FileUtils.GetRatio(entry.PackedSize, entry.Size);

            if (ratio > maxRatio)
            {
                maxRatio = ratio;
            }

            if (ratio < minRatio)
            {
                minRatio = ratio;
            }

            ratioCount++;
            totalRatio += ratio;
            originalSize += FileUtils.UlongToLong(entry.Size);

            var ext = Path.GetExtension(GetSevenZipEntryDisplayPath(entry));
            // extList keeps extensions in first-seen order using a case-sensitive IndexOf, while
            // extCounts merges them case-insensitively. So ".TXT" and ".txt" appear as two items
            // in extList but share one count.
            if (!string.IsNullOrEmpty(ext) && extList.IndexOf(ext) < 0)
            {
                extList.Add(ext);
            }

            if (!string.IsNullOrEmpty(ext))
            {
                extCounts[ext] = extCounts.TryGetValue(ext, out var current) ? current + 1 : 1;
            }
        }

        cArcStats.ArcEntriesCount = entriesCount;
        cArcStats.ArcComment = "--7Z--";
        // With no file entries, the minimum and average are reported as 0 instead of
        // double.MaxValue or the result of dividing by zero.
        cArcStats.MinRatio = ratioCount == 0 ? 0 : minRatio;
        cArcStats.AvgRatio = ratioCount == 0 ? 0 : Math.Round(totalRatio / ratioCount, 2);
        cArcStats.MaxRatio = maxRatio;
        // DirList.Count is only meaningful after the navigation index has been built.
        cArcStats.DirEntriesCount = DirList.Count;
        cArcStats.LastModified = File.GetLastWriteTime(ActiveFile.Path);
        cArcStats.ArcAttrs = FileUtils.GetStorageFileAttributes(ActiveFile.Path);
        cArcStats.ExtList = extList;
        cArcStats.ExtCounts = extCounts;
        cArcStats.EntryList = ArcEntries;
        cArcStats.TotOrigSize = originalSize;
        sbStasBtnFilesText.Text = $"{cArcStats.ArcEntriesCount:#,0}";
        sbStasBtnFoldersText.Text = $"{cArcStats.DirEntriesCount:#,0}";
        UpdateEntriesToolTip();    
    }

    /// <summary>
    /// Counts every non-blank path as an entry and sums its size, taking the size from
    /// isoBootImages when the normalized path is a boot image and from the file system otherwise.
    /// Unlike the 7z version, this replaces cArcStats with a new object whose ratios are all 0.
    /// </summary>
    private void UpdateIsoStatsFromEntries(
        IEnumerable<string> fileEntries,
        DiscUtils.DiscFileSystem fileSystem)
    {
        var entriesCount = 0;
        long originalSize = 0;
        var extList = new List<string>();
        var extCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        foreach (var filePath in fileEntries)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                continue;
            }

            entriesCount++;

            try
            {
                // If reading the size throws, the entry is still counted but adds nothing to the
                // total size.
                originalSize += isoBootImages.TryGetValue(NormalizeArchivePath(filePath), out var bootImage)
                    ? bootImage.Length
                    : fileSystem.GetFileInfo(filePath).Length;
            }
            catch
            {
                // Ignore entries whose metadata cannot be read for the summary stats.
            }

            var ext = Path.GetExtension(filePath);
            if (!string.IsNullOrEmpty(ext) && extList.IndexOf(ext) < 0)
            {
                extList.Add(ext);
            }

            if (!string.IsNullOrEmpty(ext))
            {
                extCounts[ext] = extCounts.TryGetValue(ext, out var current) ? current + 1 : 1;
            }
        }

        cArcStats = new ArcStats
        {
            ArcSize = FileUtils.GetStorageFileSizeAsync(ActiveFile),
            ArcEntriesCount = entriesCount,
            ArcComment = "--ISO--",
            MinRatio = 0,
            AvgRatio = 0,
            MaxRatio = 0,
            DirEntriesCount = DirList.Count,
            LastModified = File.GetLastWriteTime(ActiveFile.Path),
            ArcAttrs = FileUtils.GetStorageFileAttributes(ActiveFile.Path),
            ExtList = extList,
            ExtCounts = extCounts,
            EntryList = ArcEntries,
            TotOrigSize = originalSize
        };
        sbStasBtnFilesText.Text = $"{cArcStats.ArcEntriesCount:#,0}";
        sbStasBtnFoldersText.Text = $"{cArcStats.DirEntriesCount:#,0}";
        UpdateEntriesToolTip();
    }

    /// <summary>
    /// Keys entries by their string path instead of an archive entry object. This method neither
    /// clears nor fills DirList, so the directory drag index is built from whatever DirList holds
    /// when it is called.
    /// </summary>
    private void BuildIsoFolderIndex(IEnumerable<string> files)
    {
        ClearNestedArchiveState();
        isoFolderIndex.Clear();
        dragFolderFileIndex.Clear();
        dragFolderDirectoryIndex.Clear();

        foreach (var filePath in files)
        {
            // Only leading separators are trimmed. A path ending in a separator keeps that
            // separator, yields an empty file name and is skipped.
            var entryPath = filePath.Replace('/', Path.DirectorySeparatorChar)
                                    .TrimStart(Path.DirectorySeparatorChar);
            if (Path.GetFileName(entryPath) == string.Empty)
            {
                continue;
            }

            var folder = NormalizeArchiveFolderKey(Path.GetDirectoryName(entryPath));
            AddIndexedEntry(isoFolderIndex, folder, entryPath);
            AddDragFileEntryToAncestorFolders(folder, CreateDragEntryFromDiscImagePath(entryPath));
            // Every disc file is registered as a nested-archive candidate by path only.
            RegisterNestedArchiveCandidate(entryPath);
        }

        BuildDragFolderDirectoryIndex();
        UpdateNestedArchiveIndicators();
    }

    /// <summary>
    /// Maps each folder key to the names of its direct subfolders. For example, "a\b" adds "b"
    /// under "a". After all folders are added, each child list is sorted case-insensitively so
    /// folder rows appear in a stable order.
    /// </summary>
    private void BuildFolderChildrenIndex()
    {
        folderChildrenIndex.Clear();

        foreach (var directoryPath in DirList)
        {
            var normalizedPath = NormalizeArchiveFolderKey(directoryPath);
            if (string.IsNullOrEmpty(normalizedPath))
            {
                continue;
            }

            var parentPath = NormalizeArchiveFolderKey(Path.GetDirectoryName(normalizedPath));
            var childName = Path.GetFileName(normalizedPath);
            // A path whose normalized form ends without a name yields no child and is skipped.
            if (string.IsNullOrEmpty(childName))
            {
                continue;
            }

            AddIndexedEntry(folderChildrenIndex, parentPath, childName);
        }

        foreach (var childNames in folderChildrenIndex.Values)
        {
            childNames.Sort(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Files the entry under its own folder and under every ancestor. Dragging folder "a" can then
    /// collect "a\b\c.txt" without walking the tree. Top-level files, whose folder key is empty,
    /// are not added to any list.
    /// </summary>
    private void AddDragFileEntryToAncestorFolders(string folderPath, ArcEntry entry)
    {
        if (entry == null)
        {
            return;
        }

        var ancestorFolder = NormalizeArchiveFolderKey(folderPath);
        while (!string.IsNullOrEmpty(ancestorFolder))
        {
            AddIndexedEntry(dragFolderFileIndex, ancestorFolder, entry);
            ancestorFolder = NormalizeArchiveFolderKey(Path.GetDirectoryName(ancestorFolder));
        }
    }

    /// <summary>
    /// Records each directory under every strict ancestor, never under itself. For example, "a\b\c"
    /// is listed under "a\b" and under "a".
    /// </summary>
    private void BuildDragFolderDirectoryIndex()
    {
        dragFolderDirectoryIndex.Clear();

        foreach (var directoryPath in DirList
                     .Select(NormalizeArchiveFolderKey)
                     .Where(path => !string.IsNullOrEmpty(path)))
        {
            var ancestorFolder = NormalizeArchiveFolderKey(Path.GetDirectoryName(directoryPath));
            while (!string.IsNullOrEmpty(ancestorFolder))
            {
                AddIndexedEntry(dragFolderDirectoryIndex, ancestorFolder, directoryPath);
                ancestorFolder = NormalizeArchiveFolderKey(Path.GetDirectoryName(ancestorFolder));
            }
        }
    }

    /// <summary>
    /// Appends one folder row to entries for each direct child of cPath listed in
    /// folderChildrenIndex. Nothing is appended when cPath has no children.
    /// </summary>
    private void AddIndexedFolderEntries(
        string cPath,
        List<ArcEntry> entries)
    {
        if (!folderChildrenIndex.TryGetValue(NormalizeArchiveFolderKey(cPath), out var childNames))
        {
            return;
        }

        foreach (var folderName in childNames)
        {
            // The row's path combines the parent path and the child name, so opening the row
            // navigates one level down.
            var folderPath = CombineArchivePath(cPath, folderName);
            // Folder rows carry no sizes or ratios. Their timestamp is DateTime.Now, so they show
            // the time they were listed rather than any time stored in the archive.
            var directoryEntry = new ArcEntry(
                folderIcon,
                folderName,
                string.Empty,
                0,
                string.Empty,
                0,
                string.Empty,
                0,
                string.Empty,
                DateTime.Now,
                string.Empty,
                "D",
                "Folder",
                true,
                false,
                "Empty",
                false,
                "",
                "",
                folderPath,
                "",
                1f,
                "",
                "",
                0,
                0,
                0,
                "",
                "",
                0
            );
            entries.Add(directoryEntry);
        }
    }
}
