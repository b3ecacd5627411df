/*
 * Handles double-tap opening of list entries, the WIM manifest viewer, and renaming, copying and
 * moving entries inside zip, 7z and tar archives. Copy and move reduce the selection to top-level
 * paths and let the user pick a destination folder taken from the folder tree. Each path is
 * checked, the copy for the archive's format runs on a background thread, and a move then deletes
 * the sources. Rename asks for a new name, keeps the item in its folder, runs the format's rename
 * and reloads at a path that follows the renamed folder. Archive paths are slash-separated and
 * compared case-insensitively.
 */
using CommunityToolkit.WinUI;
using DiscUtils;
using DiscUtils.Iso9660;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SevenZip;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Runtime;
using System.Runtime.Versioning;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using PridaRo.Utils;
using PridaRo.Models;
using DiscUtils.Wim;
using ICSharpCode.SharpZipLib.Zip;
using Windows.Storage;
using Windows.System;
using Windows.UI.Popups;
using static PridaRo.Utils.StringUtils;
using TextBox = Microsoft.UI.Xaml.Controls.TextBox;

namespace PridaRo;

public sealed partial class CorePage : Page
{
    /// <summary>
    /// Picks the tree root icon from the archive's extension. The extension is lowercased first, so
    /// ".ISO" also gets the disc icon. VM image types get the hard-disk icon, and every other
    /// extension falls back to the archive icon, all loaded from packaged ms-appx assets.
    /// </summary>
    private static SvgImageSource GetRootNodeIcon(string fileExtension)
    {
        var normalized = fileExtension.ToLowerInvariant();
        string iconPath;

        if (normalized == ".iso")
        {
            iconPath = "ms-appx:///Assets/svg/dvd.svg";
        }
        else if (FileUtils.IsVMType(normalized))
        {
            iconPath = "ms-appx:///Assets/svg/harddisk.svg";
        }
        else
        {
            iconPath = "ms-appx:///Assets/svg/archive.svg";
        }

        return new SvgImageSource(new Uri(iconPath));
    }

    /// <summary>
    /// Shows the manifest of the active WIM file as text. A null stream means no manifest was found
    /// and only a message is shown. Otherwise the whole stream is read into one string for the
    /// dialog. Any exception is reported by its message without awaiting the message box.
    /// </summary>
    private async void mnuWimViewManifest_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            using var ms = await GetManifestStreamFromWimFileAsync(ActiveFile.Path);
            if (ms == null)
            {
                await ShowMessage("Manifest not found in this WIM file!");
                return;
            }
            else
            {
                using StreamReader reader = new StreamReader(ms);
                await ShowMLEDialog(reader.ReadToEnd());
            }
        }
        catch (Exception ex)
        {
            _ = ShowMessage(ex.Message);
        }
    }

    private void mnuWimExtractBootCode_Click(object sender, RoutedEventArgs e)
    {
        using var fi = new FileStream(ActiveFile.Path, FileMode.Open, FileAccess.Read);
        var w = new WimFile(fi);
    }

    /// <summary>
    /// Takes the entry from the tapped element's DataContext, falling back to the list's selected
    /// item when the element carries none.
    /// </summary>
    private void ucFileData_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        HandleLv1ItemDoubleTapped(GetEntryFromElement(sender) ?? lv1.SelectedItem as ArcEntry, e);
    }

    /// <summary>
    /// Routes a double-tap by entry kind, checked in this order: folder, .eml email, code-viewer
    /// text type, nested archive, then the default preview. A null entry is ignored. The entry is
    /// selected first because the later branches pass lv1 rather than the entry itself.
    /// </summary>
    private async void HandleLv1ItemDoubleTapped(ArcEntry entry, DoubleTappedRoutedEventArgs e)
    {
        if (entry == null) return;

        lv1.SelectedItem = entry;

        if (entry.IsDirectory)
        {
            // With AdvancedSingleTap set, a folder double-tap returns before the event is marked
            // handled and does not navigate here.
            if (prefs.AdvancedSingleTap) return;

            e.Handled = true;
            // The folder path is the current PathFilter joined with the entry name, so navigation
            // goes one level deeper.
            var dirPath = CombineArchivePath(PathFilter, entry.Filename);
            NavigateToArchivePath(dirPath, true, true);
            return;
        }

        if (IsEmailEntry(entry))
        {
            e.Handled = true;
            await OpenEmailViewer(entry);
            return;
        }

        if (IsCodeViewerSupportedEntry(entry))
        {
            e.Handled = true;
            mnuPreviewText_Click(lv1, e);
            return;
        }

        e.Handled = true;
        // A nested archive opens in a child tab (lv1_DoubleTapped); other files in their program.
        if (FileUtils.IsNestedArchive(entry.Filename))
            lv1_DoubleTapped(lv1, e);
        else
            _DoPreviewDefault();
    }

    /// <summary>
    /// Returns null when sender is not a FrameworkElement or its DataContext is not an ArcEntry.
    /// </summary>
    private static ArcEntry? GetEntryFromElement(object sender)
    {
        var element = sender as FrameworkElement;
        return element?.DataContext as ArcEntry;
    }

    /// <summary>
    /// Uses Filename, or FileFullFileName when Filename is blank, and matches ".eml"
    /// case-insensitively. A null entry yields a null name, so Path.GetExtension gives null and the
    /// result is false.
    /// </summary>
    private static bool IsEmailEntry(ArcEntry entry)
    {
        var filename = entry?.Filename;
        if (string.IsNullOrWhiteSpace(filename))
            filename = entry?.FileFullFileName;
        return string.Equals(Path.GetExtension(filename), ".eml", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same name fallback as IsEmailEntry, matching ".xml" case-insensitively.
    /// </summary>
    private static bool IsXmlEntry(ArcEntry entry)
    {
        var filename = entry?.Filename;
        if (string.IsNullOrWhiteSpace(filename))
            filename = entry?.FileFullFileName;
        return string.Equals(Path.GetExtension(filename), ".xml", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Folders and null entries are never viewable. The extension comes from Filename, or
    /// FileFullFileName when Filename is blank, and is lowercased to match the list below. A name
    /// without an extension returns false.
    /// </summary>
    private static bool IsCodeViewerSupportedEntry(ArcEntry entry)
    {
        if (entry == null || entry.IsDirectory) return false;

        var ext = Path.GetExtension(string.IsNullOrWhiteSpace(entry.Filename) ? entry.FileFullFileName : entry.Filename)?.ToLowerInvariant();
        if (string.IsNullOrWhiteSpace(ext)) return false;

        return new[]
        {
            ".txt", ".log", ".ini", ".cfg", ".conf", ".md", ".csv", ".json", ".jsonc", ".xml",
            ".xaml", ".axml", ".props", ".targets", ".js", ".mjs", ".cjs", ".ts", ".htm", ".html",
            ".py", ".java", ".cs", ".csx", ".c", ".cc", ".cpp", ".cxx", ".h", ".hpp", ".php",
            ".swift", ".rb", ".go", ".kt", ".kts", ".rs", ".m", ".mm", ".css", ".scss", ".less",
            ".sql", ".ps1", ".psm1", ".sh", ".bash", ".yml", ".yaml", ".toml", ".ton"
        }.Contains(ext);
    }

    #region Navigation

    /// <summary>
    /// Reloads the archive listing at the folder currently shown (PathFilter).
    /// </summary>
    private async void bc1_RefreshRequested(object sender, EventArgs e)
    {
        await ReloadCurrentArchiveContentsAsync(PathFilter);
    }

    #endregion

    #region Zip specific methods
    #region mnuContext

    private async void mnuRename_Click(object sender, RoutedEventArgs e)
    {
        if (lv1.SelectedItems.Count != 1 || (lv1.SelectedItems[0] as ArcEntry) is not { } item)
            return;

        if (!CanAdd || IsObfuscationActive || !IsRenameSupportedArchive())
        {
            await ShowMessage(GetResString("mnuRenameUnsupportedArchiveMessage"));
            return;
        }

        var oldPath = ToArchiveSlashPath(item.FileFullFileName ?? string.Empty);
        if (string.IsNullOrWhiteSpace(oldPath)) return;

        // A list rename happens inside the shown folder, so the reload stays on PathFilter.
        // reloadRenamedPath is false so this path is kept.
        var reloadPath = PathFilter ?? string.Empty;
        await RenameArchivePathFromUserAsync(oldPath, item.Filename, reloadPath, reloadRenamedPath: false);
    }

    private async void mnuCopyToArchiveFolder_Click(object sender, RoutedEventArgs e)
    {
        await CopyOrMoveSelectedArchiveEntriesAsync(moveAfterCopy: false);
    }

    private async void mnuMoveToArchiveFolder_Click(object sender, RoutedEventArgs e)
    {
        await CopyOrMoveSelectedArchiveEntriesAsync(moveAfterCopy: true);
    }

    /// <summary>
    /// Shared by Copy and Move. Guards run before any dialog: zip-bomb block, empty selection, then
    /// capability. Delete support is required because a move removes the sources. A canceled dialog
    /// returns null, while choosing the root returns an empty string, so only null stops here.
    /// </summary>
    private async Task CopyOrMoveSelectedArchiveEntriesAsync(bool moveAfterCopy)
    {
        if (IsExtractionBlockedByZipBomb) return;

        var selectedEntries = lv1.SelectedItems.OfType<ArcEntry>().Where(entry => entry != null).ToList();
        if (selectedEntries.Count == 0) return;

        if (!CanAdd || IsObfuscationActive || !IsDeleteSupportedArchive())
        {
            await ShowMessage(GetResString("mnuRenameUnsupportedArchiveMessage"));
            return;
        }

        // GetTopLevelArchivePaths runs over the selected paths before the destination is asked
        // for, and the same list is passed to the copy and the delete.
        var selectedArchivePaths = GetTopLevelArchivePaths(GetSelectedArchivePaths(selectedEntries));
        if (selectedArchivePaths.Count == 0) return;

        var targetFolderPath = await AskArchiveDestinationFolderAsync(moveAfterCopy);
        if (targetFolderPath == null)
            return;

        targetFolderPath = ToArchiveSlashPath(targetFolderPath);

        // One invalid path stops the whole batch before anything is written, so there is no
        // partial copy from this check.
        if (selectedArchivePaths.Any(path => !CanCopyArchivePathToFolder(path, targetFolderPath)))
        {
            await ShowMessage(GetResString("mnuCopyMoveSameFolderMessage"));
            return;
        }

        try
        {
            // The format is chosen from the active file's extension, with tar recognised by
            // IsTarArchivePath. If none match, nothing is copied but the reload below still runs.
            // Each step runs through Task.Run off the UI thread and is awaited before the next
            // starts.
            var ext = Path.GetExtension(ActiveFile.Path);
            if (FileUtils.IsZipType(ext))
            {
                await Task.Run(() => {
                    CopyZipEntries(selectedArchivePaths, targetFolderPath);
                });
            }
            else if (FileUtils.Is7zType(ext))
            {
                await Task.Run(() => {
                    CopySevenZipEntries(selectedArchivePaths, targetFolderPath);
                });
            }
            else if (IsTarArchivePath(ActiveFile.Path))
            {
                await Task.Run(() => {
                    CopyTarEntries(selectedArchivePaths, targetFolderPath);
                });
            }

            // Deletion runs only after the copy step finished without an exception. A failed copy
            // never loses the sources. A name clash in the copy step throws, so the delete does
            // not run.
            if (moveAfterCopy)
            {
                if (FileUtils.IsZipType(ext))
                {
                    await Task.Run(() => {
                        DeleteZipEntries(selectedArchivePaths); });
                }
                else if (FileUtils.Is7zType(ext))
                {
                    await Task.Run(() => {
                        DeleteSevenZipEntries(selectedArchivePaths); });
                }
                else if (IsTarArchivePath(ActiveFile.Path))
                {
                    await Task.Run(() => {
                        DeleteTarEntries(selectedArchivePaths); });
                }
            }

            // The listing reloads at the destination folder, so the user sees the copied items.
            await ReloadCurrentArchiveContentsAsync(targetFolderPath);
        }
        catch (Exception ex)
        {
            // Copy, delete and reload failures all end here and are shown with the exception's
            // message inserted into a resource string.
            await ShowMessage(string.Format(GetResString("mnuCopyMoveErrorMessage"), ex.Message), "", 3);
        }
    }

    /// <summary>
    /// Builds a combo box of folder choices with the root preselected (index 0). It returns the
    /// chosen folder's path, or null when the dialog is not confirmed with the primary button.
    /// </summary>
    private async Task<string?> AskArchiveDestinationFolderAsync(bool isMove)
    {
        var choices = GetArchiveFolderChoices();

        var comboBox = new ComboBox
        {
            ItemsSource = choices.ToList(),
            SelectedIndex = 0,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = GetResString(isMove ? "mnuMoveToArchiveFolder" : "mnuCopyToArchiveFolder"),
            PrimaryButtonText = GetResString("diaButtonOK"),
            SecondaryButtonText = GetResString("diaButtonCancel"),
            DefaultButton = ContentDialogButton.Primary,
            Content = new StackPanel
            {
                Spacing = 12,
                Children =
                {
                    new TextBlock { Text = GetResString("mnuCopyMoveChooseFolderMessage") },
                    comboBox
                }
            }
        };

        var result = await dialog.ShowAsync();
        if (result != ContentDialogResult.Primary || comboBox.SelectedItem is not ArchiveFolderChoice choice)
            return null;

        return choice.Path;
    }

    /// <summary>
    /// The root entry always comes first with an empty path. The tree's folders follow,
    /// de-duplicated and sorted case-insensitively. With no tree loaded (rootNode null), only the
    /// root is offered.
    /// </summary>
    private List<ArchiveFolderChoice> GetArchiveFolderChoices()
    {
        var choices = new List<ArchiveFolderChoice>
        {
            new(GetArchiveRootDisplayName(), string.Empty)
        };

        var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (rootNode != null)
            CollectArchiveFolderChoices(rootNode, paths);

        foreach (var path in paths.OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
            choices.Add(new ArchiveFolderChoice(GetArchiveFolderDisplayPath(path), path));

        return choices;
    }

    /// <summary>
    /// The root is displayed as a single backslash, matching how GetArchiveFolderDisplayPath shows
    /// folders with the platform separator.
    /// </summary>
    private static string GetArchiveRootDisplayName() => "\\";

    /// <summary>
    /// Turns a slash path into a display path. For example, "docs/img" shows as "docs\img" on
    /// Windows. An empty or blank path shows as the root.
    /// </summary>
    private static string GetArchiveFolderDisplayPath(string path)
    {
        var normalized = ToArchiveSlashPath(path);
        return string.IsNullOrWhiteSpace(normalized)
            ? GetArchiveRootDisplayName()
            : normalized.Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// Walks the tree depth-first and records every descendant's slash path. A node whose path is
    /// blank is skipped but its children are still visited.
    /// </summary>
    private void CollectArchiveFolderChoices(TreeViewNode node, HashSet<string> paths)
    {
        foreach (var child in node.Children)
        {
            var path = ToArchiveSlashPath(GetNodePath(child));
            if (!string.IsNullOrWhiteSpace(path))
                paths.Add(path);

            CollectArchiveFolderChoices(child, paths);
        }
    }

    /// <summary>
    /// Rejects a blank source, a copy into the folder the source already sits in, and a copy into
    /// the source itself or anything under it. For example, source "docs/a" to target "docs" fails
    /// as the same folder, "docs/a/sub" fails as inside itself, and "other" passes. The trailing
    /// "/" keeps "docs/ab" from counting as inside "docs/a".
    /// </summary>
    private static bool CanCopyArchivePathToFolder(string sourcePath, string targetFolderPath)
    {
        var source = ToArchiveSlashPath(sourcePath);
        var target = ToArchiveSlashPath(targetFolderPath);

        if (string.IsNullOrWhiteSpace(source))
            return false;

        var sourceParent = GetArchiveParentPath(source);
        if (sourceParent.Equals(target, StringComparison.OrdinalIgnoreCase))
            return false;

        if (target.Equals(source, StringComparison.OrdinalIgnoreCase)
            || target.StartsWith(source + "/", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs in two phases. In the first, the zip is opened only to find entries at or under a
    /// selected path and to check every target name. A target is rejected when it repeats within
    /// the batch or already exists in the zip, and that throws before anything is written. In the
    /// second, the zip handle is disposed and the archive is rewritten.
    /// </summary>
    private void CopyZipEntries(IEnumerable<string> selectedArchivePaths, string targetFolderPath)
    {
        var selectedPaths = selectedArchivePaths.Select(ToArchiveSlashPath).ToList();
        var normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);

        List<ZipEntry> sourceEntries;
        using (var zipFile = OpenActiveSharpZip())
        {
            sourceEntries = zipFile.Cast<ZipEntry>()
                .Where(entry => entry != null && IsSelectedArchivePath(entry.Name, selectedPaths))
                .ToList();

            if (sourceEntries.Count == 0)
                return;

            var targetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in sourceEntries)
            {
                var sourcePath = FindSelectedSourcePath(entry.Name, selectedPaths);
                var targetPath = GetCopiedEntryPath(entry.Name, sourcePath, normalizedTargetFolderPath);
                // HashSet.Add returns false on a repeat, so two sources mapping to one target also
                // throw.
                if (!targetNames.Add(targetPath) || zipFile.GetEntry(targetPath) != null)
                    throw new IOException("An entry with the same name already exists: " + targetPath);
            }
        }

        var entriesToCopyNames = sourceEntries
            .Select(entry => ToArchiveSlashPath(entry.Name))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // For each existing entry the callback returns its own name, plus the copied name when the
        // entry is one of the sources, so sources stay where they were.
        RewriteActiveZipEntries(entry =>
        {
            var names = new List<string> { entry.Name };
            if (entriesToCopyNames.Contains(ToArchiveSlashPath(entry.Name)))
            {
                var sourcePath = FindSelectedSourcePath(entry.Name, selectedPaths);
                names.Add(GetCopiedEntryPath(entry.Name, sourcePath, normalizedTargetFolderPath));
            }

            return names;
        });
    }

    /// <summary>
    /// Works through a fresh GUID-named work folder under the temp folder. Selected entries are
    /// extracted into "extract", laid out again under their target paths in "stage", and then
    /// "stage" is appended to the archive. The finally block removes the work folder even on the
    /// early return.
    /// </summary>
    private void CopySevenZipEntries(IEnumerable<string> selectedArchivePaths, string targetFolderPath)
    {
        var selectedPaths = selectedArchivePaths.Select(ToArchiveSlashPath).ToList();
        var normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);
        var workFolder = Path.Combine(FileUtils.GetZGTempFolder(), "archive-copy", Guid.NewGuid().ToString("N"));
        var extractFolder = Path.Combine(workFolder, "extract");
        var stageFolder = Path.Combine(workFolder, "stage");

        try
        {
            Directory.CreateDirectory(extractFolder);
            Directory.CreateDirectory(stageFolder);

            var selectedEntryNames = new List<string>();
            SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("CopySevenZipEntries"));
            // The password overload is used only when szpsw is set.
            using (var extractor = string.IsNullOrEmpty(szpsw)
                ? new SevenZipExtractor(ActiveFile.Path)
                : new SevenZipExtractor(ActiveFile.Path, szpsw))
            {
                foreach (var item in extractor.ArchiveFileData)
                {
                    if (IsSelectedArchivePath(item.FileName, selectedPaths))
                        selectedEntryNames.Add(item.FileName);
                }

                if (selectedEntryNames.Count == 0)
                    return;

                extractor.ExtractFiles(extractFolder, selectedEntryNames.ToArray());
            }

            foreach (var entryName in selectedEntryNames)
            {
                var sourcePath = FindSelectedSourcePath(entryName, selectedPaths);
                var targetEntryPath = GetCopiedEntryPath(entryName, sourcePath, normalizedTargetFolderPath);
                // Entry names use "/", so they are converted to the platform separator to find the
                // extracted copy.
                var localSourcePath = Path.Combine(extractFolder, entryName.Replace('/', Path.DirectorySeparatorChar));
                var localTargetPath = Path.Combine(stageFolder, targetEntryPath.Replace('/', Path.DirectorySeparatorChar));

                if (Directory.Exists(localSourcePath))
                {
                    Directory.CreateDirectory(localTargetPath);
                }
                else if (File.Exists(localSourcePath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localTargetPath));
                    // overwrite is false, so two entries mapping to the same staged path throw
                    // IOException instead of one replacing the other.
                    File.Copy(localSourcePath, localTargetPath, false);
                }
            }

            AddSevenZipEntries(stageFolder);
        }
        finally
        {
            // Cleanup errors are swallowed so a failed delete of temp files does not hide the
            // copy's own result or exception.
            try
            {
                if (Directory.Exists(workFolder))
                    Directory.Delete(workFolder, true);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Extracts each selected file entry to a GUID-named temp file, so entries with equal names
    /// cannot collide on disk. The file keeps the entry's modified time when it has one. Files map
    /// target path to temp file; folders map target path to the temp folder. Both maps are
    /// case-insensitive, so a later entry with the same target key replaces an earlier one. The
    /// targets are checked against the archive before TarArchiveEditor writes anything.
    /// </summary>
    private void CopyTarEntries(IEnumerable<string> selectedArchivePaths, string targetFolderPath)
    {
        var selectedPaths = selectedArchivePaths.Select(ToArchiveSlashPath).ToList();
        var normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);
        var tempFolder = Path.Combine(FileUtils.GetZGTempFolder(), "tar-copy", Guid.NewGuid().ToString("N"));
        var filesToAdd = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var directoriesToAdd = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        try
        {
            Directory.CreateDirectory(tempFolder);

            // The using declaration disposes the archive when the try block ends, before the
            // finally deletes the temp folder. A null archive returns with nothing written.
            using var archive = OpenTarArchive(ActiveFile.Path);
            if (archive == null)
                return;

            foreach (var entry in archive.Entries)
            {
                var entryName = ToArchiveSlashPath(entry.Key);
                if (!IsSelectedArchivePath(entryName, selectedPaths))
                    continue;

                var sourcePath = FindSelectedSourcePath(entryName, selectedPaths);
                var targetPath = GetCopiedEntryPath(entryName, sourcePath, normalizedTargetFolderPath);
                if (entry.IsDirectory)
                {
                    directoriesToAdd[targetPath] = tempFolder;
                    continue;
                }

                var outputPath = Path.Combine(tempFolder, Guid.NewGuid().ToString("N"));
                using (var entryStream = entry.OpenEntryStream())
                using (var outputStream = File.Create(outputPath))
                {
                    entryStream.CopyTo(outputStream);
                }

                if (entry.LastModifiedTime.HasValue)
                    File.SetLastWriteTime(outputPath, entry.LastModifiedTime.Value);

                filesToAdd[targetPath] = outputPath;
            }

            if (filesToAdd.Count == 0 && directoriesToAdd.Count == 0)
                return;

            EnsureTarTargetsDoNotExist(filesToAdd.Keys.Concat(directoriesToAdd.Keys));
            TarArchiveEditor.AddOrUpdateEntries(ActiveFile.Path, filesToAdd, directoriesToAdd);
        }
        finally
        {
            try
            {
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder, true);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Appends the files found under sourceFolder to the active 7z archive. Keys are slash paths
    /// relative to the folder, so "stage/out/a.txt" is stored as "out/a.txt". Only files are
    /// enumerated, so folders appear in the archive only through the files they contain. The
    /// password is passed only when szpsw is set.
    /// </summary>
    private void AddSevenZipEntries(string sourceFolder)
    {
        SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("AddSevenZipEntries"));
        var compressor = new SevenZipCompressor
        {
            CompressionMode = CompressionMode.Append,
            DirectoryStructure = true,
            PreserveDirectoryRoot = false
        };

        var filesToAdd = Directory.EnumerateFiles(sourceFolder, "*", SearchOption.AllDirectories)
            .ToDictionary(path => ToArchiveSlashPath(Path.GetRelativePath(sourceFolder, path)), path => path, StringComparer.OrdinalIgnoreCase);

        if (filesToAdd.Count == 0)
            return;

        compressor.CompressFileDictionary(filesToAdd, ActiveFile.Path, string.IsNullOrEmpty(szpsw) ? null : szpsw);
    }

    /// <summary>
    /// Returns the selected path that equals the entry name or is one of its ancestor folders,
    /// preferring the longest. For entry "docs/a/b.txt" with "docs" and "docs/a" selected, the
    /// result is "docs/a". It returns null when nothing matches.
    /// </summary>
    private static string? FindSelectedSourcePath(string entryName, IEnumerable<string> selectedArchivePaths)
    {
        var normalizedEntryName = ToArchiveSlashPath(entryName);
        return selectedArchivePaths
            .Select(ToArchiveSlashPath)
            .Where(path => normalizedEntryName.Equals(path, StringComparison.OrdinalIgnoreCase)
                || normalizedEntryName.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(path => path.Length)
            .FirstOrDefault();
    }

    /// <summary>
    /// Keeps the last part of the source path and re-roots the entry beneath the target folder. For
    /// entry "docs/a/b.txt", source "docs/a" (name "a" from GetArchivePathName) and target "out",
    /// the relative part is "a" + "/b.txt". The result is "out/a/b.txt", or "a/b.txt" when the
    /// target is the root.
    /// </summary>
    private static string GetCopiedEntryPath(string entryName, string? sourcePath, string targetFolderPath)
    {
        var normalizedEntryName = ToArchiveSlashPath(entryName);
        var normalizedSourcePath = ToArchiveSlashPath(sourcePath);
        var normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);
        var sourceFolderName = GetArchivePathName(normalizedSourcePath);
        var copiedRelativePath = normalizedEntryName.Equals(normalizedSourcePath, StringComparison.OrdinalIgnoreCase)
            ? sourceFolderName
            : sourceFolderName + normalizedEntryName.Substring(normalizedSourcePath.Length);

        return string.IsNullOrWhiteSpace(normalizedTargetFolderPath)
            ? copiedRelativePath
            : normalizedTargetFolderPath + "/" + copiedRelativePath;
    }

    /// <summary>
    /// Uses the right-clicked tree node if any, otherwise the selected node. Depth 0 is the archive
    /// root, which cannot be renamed.
    /// </summary>
    private async void mnuTvRename_Click(object sender, RoutedEventArgs e)
    {
        var item = treeContextNode ?? tv1.SelectedNode;
        if (item == null || item.Depth == 0) return;

        if (!CanAdd || IsObfuscationActive || !IsRenameSupportedArchive())
        {
            await ShowMessage(GetResString("mnuRenameUnsupportedArchiveMessage"));
            return;
        }

        var oldPath = ToArchiveSlashPath(GetNodePath(item));
        if (string.IsNullOrWhiteSpace(oldPath)) return;

        var currentName = item.Content?.ToString() ?? string.Empty;
        // For a tree rename, this up-front reload path is replaced by one that
        // RenameArchivePathFromUserAsync works out from the new name.
        var reloadPath = GetReloadPathAfterRename(oldPath, BuildRenamedArchivePath(oldPath, currentName));
        await RenameArchivePathFromUserAsync(oldPath, currentName, reloadPath, reloadRenamedPath: true);
    }

    /// <summary>
    /// A canceled, blank or unchanged name ends here. The comparison is ordinal, so a change in
    /// letter case alone still renames. The new path keeps the old parent folder.
    /// </summary>
    private async Task RenameArchivePathFromUserAsync(string oldPath, string currentName, string defaultReloadPath, bool reloadRenamedPath = false)
    {
        var newName = await AskRenameNameAsync(currentName);
        if (string.IsNullOrWhiteSpace(newName) || string.Equals(newName, currentName, StringComparison.Ordinal))
            return;

        var newPath = BuildRenamedArchivePath(oldPath, newName);
        // For a tree rename the reload path is recomputed from the real new path, so a view inside
        // the renamed folder moves with it.
        var reloadPath = reloadRenamedPath
            ? GetReloadPathAfterRename(oldPath, newPath)
            : defaultReloadPath;

        try
        {
            var ext = Path.GetExtension(ActiveFile.Path);
            if (FileUtils.IsZipType(ext))
                await Task.Run(() => RenameZipEntries(oldPath, newPath));
            else if (FileUtils.Is7zType(ext))
                await Task.Run(() => RenameSevenZipEntries(oldPath, newPath));
            else if (IsTarArchivePath(ActiveFile.Path))
                await Task.Run(() => RenameTarEntries(oldPath, newPath));

            await ReloadCurrentArchiveContentsAsync(reloadPath);
        }
        catch (Exception ex)
        {
            await ShowMessage(string.Format(GetResString("mnuRenameErrorMessage"), ex.Message), "", 3);
        }
    }

    /// <summary>
    /// Returns a dialog whose progress bar runs indeterminately with the primary button disabled.
    /// The bar is handed out through the out parameter so the caller can reach it.
    /// </summary>
    private ContentDialog CreateSevenZipRenameProgressDialog(out ProgressBar progressBar)
    {
        progressBar = new ProgressBar
        {
            IsIndeterminate = true,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = GetResString("mnuRenameSevenZipProgressTitle"),
            IsPrimaryButtonEnabled = false,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Content = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Spacing = 12,
                Children =
                {
                    new TextBlock
                    {
                        Text = GetResString("mnuRenameSevenZipProgressMessage"),
                        TextWrapping = TextWrapping.Wrap
                    },
                    progressBar
                }
            }
        };

        return dialog;
    }

    /// <summary>
    /// The text box starts with the current name and selects it all on focus, so typing replaces
    /// it. Close is the default button. The method returns the typed text only when OK is chosen
    /// and null otherwise.
    /// </summary>
    private async Task<string?> AskRenameNameAsync(string currentName)
    {
        var inputBox = new TextBox
        {
            Text = currentName,
            PlaceholderText = GetResString("diaFileRenameNewName"),
            MinWidth = 360
        };
        inputBox.GotFocus += (_, _) => inputBox.SelectAll();

        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = GetResString("mnuRename"),
            PrimaryButtonText = GetResString("diaButtonOK"),
            CloseButtonText = GetResString("diaButtonCancel"),
            DefaultButton = ContentDialogButton.Close,
            Content = new StackPanel
            {
                Spacing = 12,
                Children =
                {
                    new TextBlock { Text = GetResString("diaFileRenamePrompt") },
                    inputBox
                }
            }
        };

        var result = await dialog.ShowAsync();
        return result == ContentDialogResult.Primary ? inputBox.Text : null;
    }

    /// <summary>
    /// Keeps the item in its folder. "docs/a.txt" renamed to "b.txt" gives "docs/b.txt", and a root
    /// item "a.txt" gives "b.txt". The outer ToArchiveSlashPath is needed because
    /// Path.GetDirectoryName can return backslashes on Windows.
    /// </summary>
    private static string BuildRenamedArchivePath(string oldPath, string newName)
    {
        var oldFolder = ToArchiveSlashPath(Path.GetDirectoryName(ToArchiveSlashPath(oldPath)) ?? string.Empty);
        return string.IsNullOrWhiteSpace(oldFolder) ? newName : oldFolder + "/" + newName;
    }

    /// <summary>
    /// Returns the folder to show after a rename. The root stays the root and an unrelated folder
    /// stays put. A view on or inside the renamed folder follows it: showing "docs/a/sub" while
    /// renaming "docs/a" to "docs/b" gives "docs/b/sub".
    /// </summary>
    private string GetReloadPathAfterRename(string oldPath, string newPath)
    {
        var currentFolder = ToArchiveSlashPath(PathFilter ?? string.Empty);
        var normalizedOldPath = ToArchiveSlashPath(oldPath);
        var normalizedNewPath = ToArchiveSlashPath(newPath);
        if (string.IsNullOrWhiteSpace(currentFolder)) return string.Empty;

        if (currentFolder.Equals(normalizedOldPath, StringComparison.OrdinalIgnoreCase))
            return normalizedNewPath;

        if (currentFolder.StartsWith(normalizedOldPath + "/", StringComparison.OrdinalIgnoreCase))
            return normalizedNewPath + currentFolder.Substring(normalizedOldPath.Length);

        return currentFolder;
    }
    #endregion
    #endregion
}
