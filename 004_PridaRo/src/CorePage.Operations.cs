/*
 * Renames, deletes and re-encrypts entries inside the archive open at ActiveFile.Path, working
 * directly on the file on disk. Each format uses its own library: DotNetZip and SharpZipLib for
 * ZIP, SevenZipSharp for 7z, SharpCompress with TarArchiveEditor for tar, and SqxArchiveEditor for
 * SQX. Every operation first converts paths to slash form with ToArchiveSlashPath and chooses
 * entries with IsSelectedArchivePath, so a folder path also takes in everything beneath it. Menu
 * handlers check that the format is supported, collect the selected paths, run the work and then
 * reload the listing. The field szpsw holds the archive password that the readers and writers
 * share, and the encryption-removal flow can overwrite it.
 */
using Ionic.Zip;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SevenZip;
using PridaRo.Models;
using PridaRo.Utils;
using SharpZipLib = ICSharpCode.SharpZipLib.Zip;

namespace PridaRo;

public sealed partial class CorePage
{
    /// <summary>
    /// Renames one entry or a whole folder subtree in a ZIP with DotNetZip. All new names are
    /// checked before any entry is changed, so a conflict leaves the archive untouched and the
    /// method returns silently.
    /// </summary>
    private void RenameZipEntries(string oldPath, string newPath) {
        string normalizedOldPath = ToArchiveSlashPath(oldPath);
        string normalizedNewPath = ToArchiveSlashPath(newPath);

        using ZipFile zip = ZipFile.Read(ActiveFile.Path);
        if (!string.IsNullOrEmpty(szpsw)) zip.Password = szpsw;
        zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
        // Entries are selected case-insensitively by exact match or by a "old/" prefix. With
        // oldPath "docs", this takes "docs/" and "docs/a.txt" but not "docsx.txt".
        List<ZipEntry> selectedEntries = [.. zip.Where(entry => entry is not null && IsSelectedArchivePath(entry.FileName, [normalizedOldPath]))];
        // If nothing matches, the method returns without saving, so the file is not rewritten.
        if (selectedEntries.Count == 0) return;

        HashSet<string> selectedOldPaths = new(selectedEntries
            .Select(entry => ToArchiveSlashPath(entry.FileName)),
            StringComparer.OrdinalIgnoreCase);
        // Holds every path in the archive, selected or not; the check below ignores the selected
        // ones.
        HashSet<string> existingUnrelatedPaths = new(zip
            .Where(entry => entry is not null)
            .Select(entry => ToArchiveSlashPath(entry.FileName)),
            StringComparer.OrdinalIgnoreCase);

        HashSet<string> renamedPaths = new(StringComparer.OrdinalIgnoreCase);
        foreach (ZipEntry entry in selectedEntries) {
            string renamed = GetRenamedEntryPath(entry.FileName, normalizedOldPath, normalizedNewPath);
            if (entry.IsDirectory && !renamed.EndsWith("/", StringComparison.Ordinal)) renamed += "/";
            string slashRenamed = ToArchiveSlashPath(renamed);
            // Two entries that map to the same target end the rename. For example, "Docs/" and
            // "docs/" both become "new/" under case-insensitive matching.
            if (!renamedPaths.Add(slashRenamed)) return;
            // A target is refused only when it is already held by an entry that is not being
            // renamed. Renaming "a" to "b" while an unselected "b/x.txt" exists aborts the rename.
            if (!selectedOldPaths.Contains(slashRenamed) && existingUnrelatedPaths.Contains(slashRenamed)) return;
        }

        // Second pass: the names are recomputed the same way, and the trailing slash is restored
        // so directory entries stay directories.
        foreach (ZipEntry entry in selectedEntries) {
            string renamed = GetRenamedEntryPath(entry.FileName, normalizedOldPath, normalizedNewPath);
            if (entry.IsDirectory && !renamed.EndsWith("/", StringComparison.Ordinal)) renamed += "/";

            // DotNetZip stores names inside zip; forward slash keeps archive paths portable.
            entry.FileName = renamed.Replace('\\', '/');
        }

        // Save rewrites the archive in place; the password set above lets encrypted entries be
        // carried over.
        zip.Save();
    }

    /// <summary>
    /// Renames a 7z subtree by building a map from entry index to new name, then letting
    /// SevenZipCompressor.ModifyArchive apply it in one step.
    /// </summary>
    private void RenameSevenZipEntries(string oldPath, string newPath) {
        string normalizedOldPath = ToArchiveSlashPath(oldPath);
        string normalizedNewPath = ToArchiveSlashPath(newPath);
        Dictionary<int, string> renameMap = [];
        HashSet<string> selectedOldPaths = new(StringComparer.OrdinalIgnoreCase);
        HashSet<string> existingUnrelatedPaths = new(StringComparer.OrdinalIgnoreCase);
        // The native 7z library path must be set before the extractor is constructed.
        SevenZipExtractor.SetLibraryPath(FileUtils.GetSevenZipLibs("RenameSevenZipEntries"));
        // The extractor is only used to list entries and is disposed before the archive is
        // modified.
        using (SevenZipExtractor extractor = string.IsNullOrEmpty(szpsw)
            ? new SevenZipExtractor(ActiveFile.Path)
            : new SevenZipExtractor(ActiveFile.Path, szpsw)) {
            foreach (ArchiveFileInfo entry in extractor.ArchiveFileData) {
                existingUnrelatedPaths.Add(ToArchiveSlashPath(entry.FileName));
                if (!IsSelectedArchivePath(entry.FileName, [normalizedOldPath])) continue;

                // Names are keyed by entry index, which is what ModifyArchive uses to identify
                // entries.
                renameMap.Add(entry.Index, GetRenamedEntryPath(entry.FileName, normalizedOldPath, normalizedNewPath));
                selectedOldPaths.Add(ToArchiveSlashPath(entry.FileName));
            }
        }

        if (renameMap.Count == 0) return;

        // Same conflict rule as the ZIP path: a target already held by an unselected entry aborts
        // the rename without writing anything.
        foreach (string renamedPath in renameMap.Values.Select(ToArchiveSlashPath)) {
            if (!selectedOldPaths.Contains(renamedPath) && existingUnrelatedPaths.Contains(renamedPath)) return;
        }

        SevenZipCompressor compressor = new();
        // A null password is passed when szpsw is empty, so no password is applied.
        compressor.ModifyArchive(ActiveFile.Path, renameMap, string.IsNullOrEmpty(szpsw) ? null : szpsw);
    }

    /// <summary>
    /// Renames a tar subtree by extracting the selected files, deleting the old subtree and adding
    /// the extracted files back under their new names.
    /// </summary>
    private void RenameTarEntries(string oldPath, string newPath) {
        string normalizedOldPath = ToArchiveSlashPath(oldPath);
        string normalizedNewPath = ToArchiveSlashPath(newPath);
        // A fresh GUID folder keeps concurrent or leftover renames from sharing temp files.
        string tempDirectory = Path.Combine(FileUtils.GetZGTempFolder(), "tar-rename", Guid.NewGuid().ToString("N"));
        Dictionary<string, string> files = new(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> directories = new(StringComparer.OrdinalIgnoreCase);
        List<string> selectedOldPaths = [];

        try {
            Directory.CreateDirectory(tempDirectory);
            using (SharpCompress.Archives.IArchive archive = OpenTarArchive(ActiveFile.Path)) {
                if (archive is null) return;
                foreach (SharpCompress.Archives.IArchiveEntry entry in archive.Entries) {
                    // The tar key is normalised before matching, so the old path and the renamed
                    // path are both in slash form without leading or trailing slashes.
                    string oldEntryPath = ToArchiveSlashPath(entry.Key);
                    if (!IsSelectedArchivePath(oldEntryPath, [normalizedOldPath])) continue;

                    string renamedPath = GetRenamedEntryPath(oldEntryPath, normalizedOldPath, normalizedNewPath);
                    selectedOldPaths.Add(oldEntryPath);
                    if (entry.IsDirectory) {
                        // Directories carry no data; they are recorded with the temp folder as
                        // their source path.
                        directories[renamedPath] = tempDirectory;
                        continue;
                    }

                    // Each file is extracted under a random name, so entries with the same file
                    // name in different folders cannot collide.
                    string extractedPath = Path.Combine(tempDirectory, Guid.NewGuid().ToString("N"));
                    using (Stream entryStream = entry.OpenEntryStream())
                    using (FileStream output = File.Create(extractedPath)) entryStream.CopyTo(output);
                    // The entry's modification time is copied onto the temp file before it is
                    // added back to the archive.
                    if (entry.LastModifiedTime.HasValue) File.SetLastWriteTime(extractedPath, entry.LastModifiedTime.Value);
                    files[renamedPath] = extractedPath;
                }

                // No selected entries means no change; the finally block still removes the temp
                // folder.
                if (selectedOldPaths.Count == 0) return;
                // Runs before anything is deleted, so a refused target leaves the archive as it
                // was.
                EnsureTarTargetsDoNotExist(files.Keys.Concat(directories.Keys), selectedOldPaths);
                // The archive is closed before its file is rewritten below.
                archive.Dispose();
                // The old subtree is removed first, then the renamed copies are appended from the
                // temp files.
                TarArchiveEditor.DeleteEntries(ActiveFile.Path, [normalizedOldPath]);
                TarArchiveEditor.AddOrUpdateEntries(ActiveFile.Path, files, directories);
            }
        } finally {
            // Cleanup failures are swallowed so they cannot hide the result or the exception of
            // the rename itself.
            try {
                if (Directory.Exists(tempDirectory)) Directory.Delete(tempDirectory, recursive: true);
            } catch { }
        }
    }

    private void RenameSqxEntries(string oldPath, string newPath) {
        SqxArchiveEditor.RenameEntries(ActiveFile.Path, oldPath, newPath, 2);
    }

    /// <summary>
    /// Maps an entry name from under oldPath to the same place under newPath. The entry must equal
    /// oldPath or lie beneath it, because the tail is cut at oldPath's length. Example:
    /// "docs/a.txt" with old "docs" and new "notes" gives "notes" + "/a.txt" = "notes/a.txt".
    /// </summary>
    private static string GetRenamedEntryPath(string entryName, string oldPath, string newPath) {
        string normalizedEntryName = ToArchiveSlashPath(entryName);
        string normalizedOldPath = ToArchiveSlashPath(oldPath);
        string normalizedNewPath = ToArchiveSlashPath(newPath);

        // An exact match becomes newPath itself; a trailing slash or backslash on the original
        // name is kept as "/". So "docs/" gives "notes/".
        if (normalizedEntryName.Equals(normalizedOldPath, StringComparison.OrdinalIgnoreCase)) {
            return entryName.EndsWith("/") || entryName.EndsWith("\\") ? normalizedNewPath + "/" : normalizedNewPath;
        }

        return normalizedNewPath + normalizedEntryName[normalizedOldPath.Length..];
    }

    /// <summary>
    /// Deletes the entries selected in lv1 after checking that the open archive allows changes.
    /// </summary>
    private async void mnuDelete_Click(object sender, RoutedEventArgs e) {
        List<ArcEntry> selectedEntries = [.. lv1.SelectedItems.OfType<ArcEntry>().Where(entry => entry is not null)];
        if (selectedEntries.Count == 0) return;

        if (!CanAdd || IsObfuscationActive || !IsDeleteSupportedArchive()) {
            await ShowMessage(StringUtils.GetResString("mnuDeleteUnsupportedArchiveMessage"), "", UtilsCommon.MsgType.warn);
            return;
        }

        // The current folder filter is captured before deletion so the listing can be reloaded at
        // the same place.
        string reloadPath = PathFilter ?? string.Empty;
        List<string> selectedArchivePaths = GetSelectedArchivePaths(selectedEntries);
        await DeleteSelectedMutableZipEntriesAsync(selectedArchivePaths, selectedEntries.Count, reloadPath);
    }

    private async void mnuTvDelete_Click(object sender, RoutedEventArgs e) {
        // The node the context menu opened on is preferred over the tree selection; the root node
        // at depth 0 is never deleted.
        TreeViewNode? node = treeContextNode ?? tv1.SelectedNode;
        if (node is null || node.Depth == 0) return;

        if (!CanAdd || IsObfuscationActive || !IsDeleteSupportedArchive()) {
            await ShowMessage(StringUtils.GetResString("mnuDeleteUnsupportedArchiveMessage"), "", UtilsCommon.MsgType.warn);
            return;
        }

        string deletedFolderPath = NormalizeArchivePath(GetNodePath(node, false));
        if (string.IsNullOrWhiteSpace(deletedFolderPath)) return;
        // Computed before deleting, while the folder still exists, so the view can step out of a
        // folder that is about to disappear.
        string reloadPath = GetReloadPathAfterTreeFolderDelete(deletedFolderPath);

        await DeleteSelectedMutableZipEntriesAsync(
            [ToArchiveSlashPath(deletedFolderPath)],
            selectedCount: 1,
            reloadPath);
    }

    /// <summary>
    /// Asks for confirmation, choosing the singular or plural message from selectedCount. Only the
    /// primary button deletes; afterwards the listing is reloaded at reloadPath.
    /// </summary>
    private async Task ConfirmAndDeleteArchivePathsAsync(List<string> selectedArchivePaths, string reloadPath, int selectedCount) {
        ContentDialogResult result = await ShowMessage(
            StringUtils.GetResString(selectedCount == 1 ? "MainMenuDelete1" : "MainMenuDeleteM"),
            " ",
            UtilsCommon.MsgType.confirm);
        if (result != ContentDialogResult.Primary) return;

        await DeleteArchivePathsAsync(selectedArchivePaths);
        await ReloadCurrentArchiveContentsAsync(reloadPath);
    }

    /// <summary>
    /// Calcola il path su cui ricaricare il pannello content dopo l'eliminazione di una cartella
    /// selezionata dal treeview. Se la cartella eliminata è quella visualizzata o la contiene,
    /// si torna alla cartella padre di quella eliminata; altrimenti il filtro corrente resta invariato.
    /// </summary>
    private string GetReloadPathAfterTreeFolderDelete(string deletedFolderPath) {
        string current = NormalizeArchivePath(PathFilter ?? string.Empty);
        string deleted = NormalizeArchivePath(deletedFolderPath);

        // With no filter set, the view is already at the archive root and stays there.
        if (string.IsNullOrWhiteSpace(current)) return string.Empty;

        // Cartella eliminata coincide con il filtro corrente o lo contiene → torniamo al padre.
        if (current.Equals(deleted, StringComparison.OrdinalIgnoreCase)
            || current.StartsWith($"{deleted}{Path.DirectorySeparatorChar}", StringComparison.OrdinalIgnoreCase)) {
            // Example: with "a/b" deleted while viewing "a/b/c", the listing goes back to "a".
            return NormalizeArchivePath(Path.GetDirectoryName(deleted) ?? string.Empty);
        }

        // Filtro corrente non correlato alla cartella eliminata → lo manteniamo.
        return current;
    }

    /// <summary>
    /// Delete supports ZIP, 7z and tar. Rename below adds SQX to these.
    /// </summary>
    private bool IsDeleteSupportedArchive() {
        string extension = Path.GetExtension(ActiveFile?.Path ?? string.Empty);
        return FileUtils.IsZipType(extension)
            || FileUtils.Is7zType(extension)
            || IsTarArchivePath(ActiveFile?.Path);
    }

    private bool IsRenameSupportedArchive() {
        string extension = Path.GetExtension(ActiveFile?.Path ?? string.Empty);
        return FileUtils.IsZipType(extension)
            || FileUtils.Is7zType(extension)
            || IsTarArchivePath(ActiveFile?.Path)
            || FileUtils.IsSqxType(extension);
    }

    /// <summary>
    /// Turns the selected rows into slash paths without a trailing "/". Empty names are dropped,
    /// and duplicates are removed case-insensitively.
    /// </summary>
    private static List<string> GetSelectedArchivePaths(IEnumerable<ArcEntry> selectedEntries) {
        return [.. selectedEntries
            .Where(entry => entry is not null)
            .Select(entry => ToArchiveSlashPath(entry.FileFullFileName ?? string.Empty).TrimEnd('/'))
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Distinct(StringComparer.OrdinalIgnoreCase)];
    }

    /// <summary>
    /// Converts both platform separators to '/' and trims slashes at both ends. On Windows,
    /// "\\a\\b\\" becomes "a/b"; null becomes "".
    /// </summary>
    private static string ToArchiveSlashPath(string path) => (path ?? string.Empty)
        .Replace(Path.DirectorySeparatorChar, '/')
        .Replace(Path.AltDirectorySeparatorChar, '/')
        .Trim('/');

    /// <summary>
    /// Returns true when the entry equals any selected path or lies under it. The "/" added to the
    /// prefix stops "docs" from matching "docs2/x".
    /// </summary>
    private static bool IsSelectedArchivePath(string entryName, IEnumerable<string> selectedArchivePaths) {
        string normalizedEntryName = ToArchiveSlashPath(entryName);
        foreach (string selectedPath in selectedArchivePaths) {
            string normalizedSelectedPath = ToArchiveSlashPath(selectedPath);
            if (normalizedEntryName.Equals(normalizedSelectedPath, StringComparison.OrdinalIgnoreCase)
                || normalizedEntryName.StartsWith(normalizedSelectedPath + "/", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Opens the active archive with SharpZipLib and applies szpsw when one is set. The caller owns
    /// the returned ZipFile and must dispose it.
    /// </summary>
    private SharpZipLib.ZipFile OpenActiveSharpZip() {
        SharpZipLib.ZipFile zip = new SharpZipLib.ZipFile(ActiveFile.Path);
        if (!string.IsNullOrEmpty(szpsw)) zip.Password = szpsw;
        return zip;
    }

    /// <summary>
    /// Rebuilds the active ZIP through a temp file. For each source entry, the callback returns
    /// zero or more output names: zero drops the entry, and several write the same data more than
    /// once.
    /// </summary>
    private void RewriteActiveZipEntries(Func<SharpZipLib.ZipEntry, IEnumerable<string>> getOutputNames) {
        string archivePath = ActiveFile.Path;
        // The temp file sits next to the archive, named from the archive name plus a GUID.
        string tempPath = Path.Combine(
            Path.GetDirectoryName(archivePath) ?? string.Empty,
            $"{Path.GetFileNameWithoutExtension(archivePath)}.{Guid.NewGuid():N}.tmp.zip");

        try {
            using (SharpZipLib.ZipFile sourceZip = new SharpZipLib.ZipFile(archivePath)) {
                if (!string.IsNullOrEmpty(szpsw)) sourceZip.Password = szpsw;

                using FileStream target = File.Create(tempPath);
                using SharpZipLib.ZipOutputStream output = new SharpZipLib.ZipOutputStream(target);
                output.SetLevel(6);
                // When szpsw is set, every entry is written encrypted with it, whatever its state
                // in the source.
                if (!string.IsNullOrEmpty(szpsw)) output.Password = szpsw;
                if (!string.IsNullOrEmpty(sourceZip.ZipFileComment)) output.SetComment(sourceZip.ZipFileComment);

                foreach (SharpZipLib.ZipEntry sourceEntry in sourceZip) {
                    IEnumerable<string> outputNames = getOutputNames(sourceEntry) ?? [];
                    foreach (string rawOutputName in outputNames) {
                        string outputName = ToArchiveSlashPath(rawOutputName);
                        // Names that normalise to empty are skipped, because an entry cannot be
                        // written without a name.
                        if (string.IsNullOrWhiteSpace(outputName)) continue;

                        // Directory entries get exactly one trailing slash so readers still treat
                        // them as folders.
                        if (sourceEntry.IsDirectory) outputName = outputName.TrimEnd('/') + "/";
                        SharpZipLib.ZipEntry outputEntry = new SharpZipLib.ZipEntry(outputName) {
                            DateTime = sourceEntry.DateTime,
                            ExternalFileAttributes = sourceEntry.ExternalFileAttributes,
                            HostSystem = sourceEntry.HostSystem,
                            IsUnicodeText = true,
                        };

                        output.PutNextEntry(outputEntry);
                        if (!sourceEntry.IsDirectory) {
                            using Stream input = sourceZip.GetInputStream(sourceEntry);
                            input.CopyTo(output);
                        }
                        output.CloseEntry();
                    }
                }
            }

            // The copy runs only after the using blocks have closed and finished the temp ZIP. Any
            // failure before this point leaves the original archive unchanged.
            File.Copy(tempPath, archivePath, overwrite: true);
        } finally {
            try {
                if (File.Exists(tempPath)) File.Delete(tempPath);
            } catch { }
        }
    }

    /// <summary>
    /// Deletes the selected entries and their subtrees with SharpZipLib's update mode, holding the
    /// file open exclusively.
    /// </summary>
    private void DeleteZipEntries(IEnumerable<string> selectedArchivePaths) {
        List<string> selectedPaths = [.. selectedArchivePaths];
        List<string> entriesToDelete = [];
        using (FileStream archiveStream = new FileStream(ActiveFile.Path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        using (SharpZipLib.ZipFile zip = new SharpZipLib.ZipFile(archiveStream)) {
            // Names are collected before BeginUpdate so the archive is not changed while it is
            // being enumerated.
            foreach (SharpZipLib.ZipEntry? entry in zip) {
                if (entry is null || !IsSelectedArchivePath(entry.Name, selectedPaths)) continue;
                entriesToDelete.Add(entry.Name);
            }

            if (entriesToDelete.Count == 0) return;

            zip.BeginUpdate();
            // Each name is looked up again inside the update, case-insensitively, and skipped if
            // it is no longer found.
            foreach (string entryName in entriesToDelete) DeleteZipEntryIfExists(zip, entryName);
            // CommitUpdate writes all deletions at once.
            zip.CommitUpdate();
        }
    }

    private static void DeleteZipEntryIfExists(SharpZipLib.ZipFile zip, string entryName) {
        if (string.IsNullOrWhiteSpace(entryName)) return;
        int entryIndex = zip.FindEntry(entryName, true);
        if (entryIndex >= 0) zip.Delete(zip[entryIndex]);
    }

    /// <summary>
    /// Encrypts the selected ZIP entries with the algorithm named in the menu item's Tag. An
    /// unknown tag falls back to AES-256.
    /// </summary>
    private async void mnuEncryptZipEntry_Click(object sender, RoutedEventArgs e) {
        if (IsExtractionBlockedByZipBomb) return;
        if (sender is not MenuFlyoutItem item || item.Tag is not string algorithm) return;

        List<string> selectedArchivePaths = GetSelectedFileArchivePaths();
        if (selectedArchivePaths.Count == 0) return;

        // The dialog is titled with the single selected path, or with the archive name when
        // several entries are selected.
        ZipEntryPasswordResult passwordResult = await AskZipEntryPasswordAsync(selectedArchivePaths.Count == 1 ? selectedArchivePaths[0] : ActiveFile.Name, confirmPassword: true);
        if (passwordResult.Cancel || string.IsNullOrEmpty(passwordResult.Password)) return;

        try {
            EncryptionAlgorithm encryption = algorithm switch {
                "PkZip" => EncryptionAlgorithm.PkzipWeak,
                "AES128" => EncryptionAlgorithm.WinZipAes128,
                "AES256" => EncryptionAlgorithm.WinZipAes256,
                _ => EncryptionAlgorithm.WinZipAes256,
            };
            // The rewrite runs off the UI thread, and any exception from it is shown as an error
            // message.
            await Task.Run(() => RewriteZipEntriesEncryption(selectedArchivePaths, passwordResult.Password, encryption));
            await ReloadCurrentArchiveContentsAsync(PathFilter);
        } catch (Exception ex) {
            await ShowMessage(ex.Message, "", UtilsCommon.MsgType.err);
        }
    }

    private async void mnuRemoveZipEntryEncryption_Click(object sender, RoutedEventArgs e) {
        if (IsExtractionBlockedByZipBomb) return;

        // Only entries that are actually encrypted are sent, so removal is a no-op for plain
        // files.
        List<string> selectedArchivePaths = GetSelectedEncryptedFileArchivePaths();
        if (selectedArchivePaths.Count == 0) return;

        try {
            if (await RemoveZipEntriesEncryptionAsync(selectedArchivePaths)) {
                await ReloadCurrentArchiveContentsAsync(PathFilter);
            }
        } catch (Exception ex) {
            await ShowMessage(ex.Message, "", UtilsCommon.MsgType.err);
        }
    }

    private List<string> GetSelectedFileArchivePaths() {
        return GetTopLevelArchivePaths(GetSelectedArchivePaths(lv1.SelectedItems.OfType<ArcEntry>()));
    }

    /// <summary>
    /// Expands the selection to individual encrypted file entries. Folders contribute their
    /// encrypted files, and directory entries themselves are left out.
    /// </summary>
    private List<string> GetSelectedEncryptedFileArchivePaths() {
        List<string> selectedPaths = GetSelectedFileArchivePaths();
        if (selectedPaths.Count == 0) return selectedPaths;

        using SharpZipLib.ZipFile zip = OpenActiveSharpZip();
        return [.. zip.Cast<SharpZipLib.ZipEntry>()
            .Where(entry => entry is not null && !entry.IsDirectory && entry.IsCrypted && IsSelectedArchivePath(entry.Name, selectedPaths))
            .Select(entry => ToArchiveSlashPath(entry.Name))
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Distinct(StringComparer.OrdinalIgnoreCase)];
    }

    /// <summary>
    /// Returns a previously saved password without showing a dialog when one is stored. Otherwise
    /// it asks on the UI thread and saves the answer unless the user skipped or chose apply-to-all.
    /// </summary>
    private async Task<ZipEntryPasswordResult> AskZipEntryPasswordAsync(
        string entryName,
        bool confirmPassword = false,
        bool applyPasswordToAll = false,
        bool passwordForZipEntryEncryptionRemoval = false) {
        string cachedPassword = _obfuscatePWD;
        if (!string.IsNullOrEmpty(cachedPassword)) {
            return new(cancel: false, skip: false, password: cachedPassword, applyToAll: false);
        }

        // ConfigureAwait(false) means the code after this await may continue off the UI thread.
        ZipEntryPasswordResult result = await AskZipEntryPasswordOnUiAsync(entryName, applyPasswordToAll).ConfigureAwait(false);
        if (!string.IsNullOrEmpty(result.Password) && !result.Skip && !result.ApplyToAll) {
            SaveObfuscatePassword(result.Password);
        }
        return result;
    }

    /// <summary>
    /// Shows the password dialog through the DispatcherQueue and bridges its result back through a
    /// TaskCompletionSource, so it can be awaited from any thread.
    /// </summary>
    private Task<ZipEntryPasswordResult> AskZipEntryPasswordOnUiAsync(string entryName, bool applyPasswordToAll) {
        TaskCompletionSource<ZipEntryPasswordResult> completion = new();
        DispatcherQueue.TryEnqueue(async () => {
            try {
                PridaRo.Dialogs.dlgAskPassword dialog = new() {
                    XamlRoot = Content.XamlRoot,
                    aFile = entryName,
                    InitialApplyPasswordToAll = applyPasswordToAll
                };

                while (true) {
                    // Opening and closing are always reported in pairs; the finally block sends
                    // the closed notice even if ShowAsync throws.
                    DialogPopupStateService.NotifyDialogOpening();
                    ContentDialogResult result;
                    try {
                        result = await dialog.ShowAsync();
                    } finally {
                        DialogPopupStateService.NotifyDialogClosed();
                    }

                    if (result != ContentDialogResult.Primary) {
                        completion.SetResult(new(cancel: true, skip: false, password: null, applyToAll: false));
                        return;
                    }

                    string password = dialog.pwd.Password ?? string.Empty;
                    if (!string.IsNullOrEmpty(password)) {
                        completion.SetResult(new(cancel: false, skip: false, password: password, applyToAll: applyPasswordToAll));
                        return;
                    }

                    // An empty password counts as a cancel unless apply-to-all is on; in that case
                    // the loop shows the dialog again.
                    if (!applyPasswordToAll) {
                        completion.SetResult(new(cancel: true, skip: false, password: null, applyToAll: false));
                        return;
                    }
                }
            } catch (Exception ex) {
                completion.SetException(ex);
            }
        });

        return completion.Task;
    }

    /// <summary>
    /// Decrypts the selected entries one at a time and asks for a password as needed. It returns
    /// false on cancel, on an empty password or on any error other than a bad password.
    /// </summary>
    private async Task<bool> RemoveZipEntriesEncryptionAsync(List<string> selectedArchivePaths) {
        string? passwordForOperation = szpsw;
        bool applyPasswordToAll = false;
        // Starts with szpsw when it is set, so the first entry is tried without a prompt.
        bool hasPasswordForCurrentEntry = !string.IsNullOrEmpty(passwordForOperation);

        foreach (string archivePath in selectedArchivePaths) {
            while (true) {
                if (!hasPasswordForCurrentEntry) {
                    ZipEntryPasswordResult passwordResult = await AskZipEntryPasswordAsync(
                        archivePath,
                        confirmPassword: false,
                        applyPasswordToAll: applyPasswordToAll,
                        passwordForZipEntryEncryptionRemoval: true);
                    if (passwordResult.Cancel) return false;
                    if (passwordResult.Skip) break;
                    if (string.IsNullOrEmpty(passwordResult.Password)) return false;

                    passwordForOperation = passwordResult.Password;
                    // An accepted password also becomes szpsw, which RewriteZipEntriesEncryption
                    // uses to read the entries.
                    szpsw = passwordForOperation;
                    applyPasswordToAll = passwordResult.ApplyToAll;
                }

                Exception? error = await TryRewriteZipEntriesEncryptionAsync(
                    [archivePath],
                    null,
                    EncryptionAlgorithm.None,
                    encryptedOnly: true);

                if (error is null) {
                    // The password is reused for the next entry only under apply-to-all; otherwise
                    // the next entry prompts again.
                    hasPasswordForCurrentEntry = applyPasswordToAll;
                    break;
                }

                if (error is not BadPasswordException) {
                    await ShowMessage(error.Message, "", UtilsCommon.MsgType.err);
                    return false;
                }

                // A bad password loops back to the prompt for the same entry instead of failing
                // the whole operation.
                hasPasswordForCurrentEntry = false;
            }
        }

        return true;
    }

    /// <summary>
    /// Runs the rewrite on a worker thread and returns its exception instead of throwing, so the
    /// caller can tell a bad password from other failures.
    /// </summary>
    private async Task<Exception?> TryRewriteZipEntriesEncryptionAsync(
        IEnumerable<string> selectedArchivePaths,
        string? newPassword,
        EncryptionAlgorithm encryption,
        bool encryptedOnly = false) {
        return await Task.Run(() => {
            try {
                RewriteZipEntriesEncryption(selectedArchivePaths, newPassword, encryption, encryptedOnly);
                return null;
            } catch (Exception ex) {
                return ex;
            }
        });
    }

    /// <summary>
    /// Re-encrypts entries by extracting each one, removing it and adding it back with the new
    /// encryption. EncryptionAlgorithm.None with a null password removes the encryption.
    /// </summary>
    private void RewriteZipEntriesEncryption(
        IEnumerable<string> selectedArchivePaths,
        string? newPassword,
        EncryptionAlgorithm encryption,
        bool encryptedOnly = false) {
        List<string> selectedPaths = GetTopLevelArchivePaths(selectedArchivePaths.Select(ToArchiveSlashPath));
        List<string> tempFiles = [];

        try {
            using ZipFile zip = ZipFile.Read(ActiveFile.Path);
            if (!string.IsNullOrEmpty(szpsw)) zip.Password = szpsw;

            List<ZipEntry> entriesToRewrite = [..
                zip.Where(entry => entry is not null
                        && entry.Source == ZipEntrySource.ZipFile
                        && (!encryptedOnly || entry.Encryption != EncryptionAlgorithm.None)
                        && IsSelectedArchivePath(entry.FileName, selectedPaths))
            ];

            foreach (ZipEntry zipEntry in entriesToRewrite) {
                // The extension is kept on the temp file, which is written to the CurrentSession
                // folder.
                string tempFile = Path.Combine(CurrentSession, Guid.NewGuid().ToString("N") + Path.GetExtension(zipEntry.FileName));
                tempFiles.Add(tempFile);

                using (FileStream output = File.Create(tempFile)) {
                    if (!string.IsNullOrEmpty(szpsw)) zipEntry.Password = szpsw;
                    zipEntry.Extract(output);
                }

                string entryName = zipEntry.FileName;
                // The time is clamped to the range a ZIP date field can store.
                DateTime modified = NormalizeZipDateTime(zipEntry.ModifiedTime);
                zip.RemoveEntry(zipEntry);
                // The file is added at the root and then given the entry's original full name and
                // modification time.
                ZipEntry newEntry = zip.AddFile(tempFile, "");
                newEntry.FileName = entryName;
                newEntry.ModifiedTime = modified;
                newEntry.Encryption = encryption;
                newEntry.Password = encryption == EncryptionAlgorithm.None ? null : newPassword;
            }

            zip.Save();
        } finally {
            // Temp files are deleted only after Save, because the entries added to the archive
            // still refer to them until then.
            foreach (string tempFile in tempFiles) {
                try {
                    if (File.Exists(tempFile)) File.Delete(tempFile);
                } catch { }
            }
        }
    }

    /// <summary>
    /// Clamps a time to the ZIP DOS date range, 1980-01-01 to 2107-12-31 23:59:58. The end second
    /// is even because DOS times have two-second resolution.
    /// </summary>
    private static DateTime NormalizeZipDateTime(DateTime dateTime) {
        DateTime min = new(1980, 1, 1, 0, 0, 0, DateTimeKind.Local);
        DateTime max = new(2107, 12, 31, 23, 59, 58, DateTimeKind.Local);
        if (dateTime < min) return min;
        if (dateTime > max) return max;
        return dateTime;
    }
}
