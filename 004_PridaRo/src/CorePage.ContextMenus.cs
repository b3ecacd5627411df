/*
 * Builds the context menus for the archive's item list and folder tree, and carries out their
 * edit, extract and name-scrambling actions on the open archive (ActiveFile). Each Opening handler
 * recomputes item enablement from shared page state: CanExtract, CanAdd, the zip-bomb block, the
 * scrambled-names flag and the current selection. Click handlers then pass work to shared helpers
 * such as BeginExtraction, RewriteActiveZipEntries and ReadZip. The 7-Zip and tar delete helpers
 * turn selected display paths into archive entries before changing the file in place. The
 * scrambling actions rewrite zip entry names and reload the listing afterwards.
 */
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI.Helpers;
using DiscUtils.Iso9660;
using ICSharpCode.SharpZipLib.Zip;
using MimeKit;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using SevenZip;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.Json;
using Vanara.PInvoke;
using Windows.Storage.Pickers;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class CorePage : Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Deletes the selected entries from a 7-Zip-readable archive in two passes. First a
        /// read-only extractor collects the matching entry indexes. It is disposed before the
        /// archive is modified in place.
        /// </summary>
        void DeleteSevenZipEntries(IEnumerable<string> selectedArchivePaths)
        {
            // With SevenZipSharp's ModifyArchive, an index mapped to a null new name marks that
            // entry for deletion. Keys come from distinct archive indexes, so Add never meets a
            // duplicate.
            var indexesToDelete = new Dictionary<int, string>();

            // The native 7-Zip library path must be set before any extractor or compressor is
            // created.
            SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("DeleteSevenZipEntries"));

            // The stored password (szpsw) is used only when it is non-empty, both for reading and
            // for rewriting.
            using (var extractor = string.IsNullOrEmpty(szpsw)
                        ? new SevenZipExtractor(ActiveFile.Path)
                        : new SevenZipExtractor(ActiveFile.Path, szpsw))
            {
                foreach (var arch_file in extractor.ArchiveFileData)
                {
                    if (IsSelectedArchivePath(arch_file.FileName, selectedArchivePaths))
                    {
                        indexesToDelete.Add(arch_file.Index, null);
                    }
                }
            }

            // Nothing matched the selection, so the archive is left untouched and no rewrite
            // happens.
            if (indexesToDelete.Count == 0)
            {
                return;
            }

            var compressor = new SevenZipCompressor();
            compressor.ModifyArchive(ActiveFile.Path, indexesToDelete,
                string.IsNullOrEmpty(szpsw) ? null : szpsw);
        }

        /// <summary>
        /// Tar entries are matched by slash-separated paths, so each selected path is normalised
        /// with ToArchiveSlashPath before deletion.
        /// </summary>
        void DeleteTarEntries(IEnumerable<string> selectedArchivePaths)
        {
            TarArchiveEditor.DeleteEntries(ActiveFile.Path,
                selectedArchivePaths.Select(ToArchiveSlashPath));
        }

        /// <summary>
        /// Throws an IOException if any target path already names an entry in the tar archive.
        /// Matching ignores case, and paths in ignoredExistingPaths are skipped. For example,
        /// renaming "a.txt" to "A.txt" with "a.txt" ignored passes, because the only clash is the
        /// entry being renamed.
        /// </summary>
        void EnsureTarTargetsDoNotExist(IEnumerable<string> targetPaths,
            IEnumerable<string> ignoredExistingPaths = null)
        {
            // Blank or whitespace target paths are dropped, so they can never report a clash.
            var targets = targetPaths
                .Select(ToArchiveSlashPath)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            var ignoredExistingEntries = (ignoredExistingPaths ?? Enumerable.Empty<string>())
                .Select(ToArchiveSlashPath)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            using var archive = OpenTarArchive(ActiveFile.Path);
            // If the tar archive cannot be opened, the check passes silently instead of throwing.
            if (archive == null)
            {
                return;
            }

            foreach (var entry in archive.Entries)
            {
                var path = ToArchiveSlashPath(entry.Key);
                if (targets.Contains(path) && !ignoredExistingEntries.Contains(path))
                {
                    throw new IOException($"An entry with the path '{path}' already exists in the archive.");
                }
            }
        }

        /// <summary>
        /// Recomputes every item-list menu entry each time the flyout opens. Extraction, sharing,
        /// preview and transfer items all require that the zip-bomb block is not active.
        /// </summary>
        private async void lvItemsFlyout_Opening(object sender, object e)
        {
            var payloadActionsAllowed = !IsExtractionBlockedByZipBomb;
            mnuExtract.IsEnabled = CanExtract && payloadActionsAllowed;
            mnuExtractTo.IsEnabled = CanExtract && payloadActionsAllowed;

            // Share needs extraction to be allowed, an archive type FileUtils can extract, and at
            // least one ArcEntry among the selected items.
            var hasExtractableSelection = CanExtract
                && payloadActionsAllowed
                && FileUtils.CanDoExtract(ActiveFile?.Name ?? string.Empty)
                && lv1.SelectedItems.Count > 0
                && lv1.SelectedItems.OfType<ArcEntry>().Any();
            mnuShareSelected.Visibility = hasExtractableSelection
                ? Microsoft.UI.Xaml.Visibility.Visible
                : Microsoft.UI.Xaml.Visibility.Collapsed;
            mnuShareSelected.IsEnabled = hasExtractableSelection;

            // Properties: single selection only (file or folder)
            var singleEntry = lv1.SelectedItems.Count == 1
                ? lv1.SelectedItems[0] as ArcEntry : null;
            bool singleIsFile = singleEntry != null && !singleEntry.IsDirectory;
            bool singleIsDir  = singleEntry is { IsDirectory: true };
            mnuFileProperties.Visibility   = singleIsFile ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            mnuFileProperties.IsEnabled    = singleIsFile;
            mnuFolderProperties.Visibility = singleIsDir  ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            mnuFolderProperties.IsEnabled  = singleIsDir;

            // Items set below this await are updated only after the recent-destinations submenu
            // has been filled.
            await PopulateDirectExtractionMruAsync(mnuExtractToMru, mnuExtractTo_Click);

            var dataPackageView = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
            if (dataPackageView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems) && CanAdd)
                mnuPasteFiles.IsEnabled = true;
            else
                mnuPasteFiles.IsEnabled = false;

            // Rename needs editable, unscrambled names in a supported format, and exactly one
            // selected item.
            if (IsObfuscationActive || !CanAdd || !IsRenameSupportedArchive())
                mnuRename.IsEnabled = false;
            else if (lv1.SelectedItems.Count == 1)
                mnuRename.IsEnabled = true;
            else
                mnuRename.IsEnabled = false;

            mnuDelete.IsEnabled = !IsObfuscationActive && CanAdd && IsDeleteSupportedArchive()
                && lv1.SelectedItems.Count > 0;
            // Encryption state is read only for zip archives in an editable state. In every other
            // case an empty state is used, which hides both encryption items.
            var zipEncryptionState = payloadActionsAllowed && !IsObfuscationActive
                && CanAdd && ActiveFile != null
                && FileUtils.IsZipType(ActiveFile.Name)
                ? GetSelectedZipEncryptionState(GetSelectedFileArchivePaths())
                : new ZipSelectionEncryptionState();
            var hasZipEntrySelection = zipEncryptionState.FileCount > 0;
            var hasEncryptedZipEntry = zipEncryptionState.EncryptedFileCount > 0;
            // Encrypting is offered only when no selected file is encrypted. Removing is offered
            // when at least one is. With 3 selected files and 1 encrypted, Encrypt is hidden and
            // Remove is shown.
            var canEncryptZipEntries = hasZipEntrySelection
                && zipEncryptionState.EncryptedFileCount == 0;
            mnuEncryptZipEntry.IsEnabled = canEncryptZipEntries;
            mnuEncryptZipEntry.Visibility = canEncryptZipEntries
                ? Microsoft.UI.Xaml.Visibility.Visible
                : Microsoft.UI.Xaml.Visibility.Collapsed;
            mnuRemoveZipEntryEncryption.IsEnabled = hasEncryptedZipEntry;
            mnuRemoveZipEntryEncryption.Visibility = hasEncryptedZipEntry
                ? Microsoft.UI.Xaml.Visibility.Visible
                : Microsoft.UI.Xaml.Visibility.Collapsed;

            // Transfer items to other archives: require a selection in an editable, non-obfuscated archive
            bool canTransfer = payloadActionsAllowed && !IsObfuscationActive && CanAdd && IsDeleteSupportedArchive()
                && lv1.SelectedItems.Count > 0;
            mnuCopyToArchiveFolder.IsEnabled = canTransfer;
            mnuMoveToArchiveFolder.IsEnabled = canTransfer;
            // Copy (not move) items to other open archive windows
            mnuCopyToArchive.IsEnabled = payloadActionsAllowed && lv1.SelectedItems.Count > 0
                && CanCopyToAnotherOpenArchive();

            // Preview: single selection, and not a folder
            mnuPreview.IsEnabled = payloadActionsAllowed && lv1.SelectedItems.Count == 1
                && lv1.SelectedItems[0] is ArcEntry previewEntry
                && !previewEntry.IsDirectory;
        }

        /// <summary>
        /// Shares only the selected entries that can be extracted. An empty result does nothing.
        /// </summary>
        private async void mnuShareSelected_Click(object sender, RoutedEventArgs e)
        {
            var entries = GetExtractableSelectedEntries();
            if (entries.Count == 0)
            {
                return;
            }

            await ShareExtractedFilesAsync(entries,
                StringUtils.GetResString("localizedMessage1250599CF52"));
        }

        private async void mnuFileProperties_Click(object sender, RoutedEventArgs e)
        {
            // The folder properties item comes here too (one entry, file or folder).
            if (lv1.SelectedItem is not ArcEntry) return;
            // Both the file and folder properties items reach this call. It works on the current
            // selection.
            await ShowSelectedEntryPropertiesAsync();
        }

        /// <summary>
        /// Counts the selected non-directory zip entries and how many of them are encrypted. Only
        /// entries matched by IsSelectedArchivePath against the top-level selected paths are
        /// counted.
        /// </summary>
        private ZipSelectionEncryptionState GetSelectedZipEncryptionState(IEnumerable<string> selectedArchivePaths)
        {
            var selectedFiles = GetTopLevelArchivePaths(selectedArchivePaths);
            // An empty selection returns zero counts without opening the zip.
            if (selectedFiles.Count == 0)
            {
                return new ZipSelectionEncryptionState();
            }

            var state = new ZipSelectionEncryptionState();
            using var zip = OpenActiveSharpZip();
            foreach (ZipEntry entry in zip)
            {
                if (entry == null || entry.IsDirectory || !IsSelectedArchivePath(entry.Name, selectedFiles))
                {
                    continue;
                }

                state.FileCount++;
                if (entry.IsCrypted)
                {
                    state.EncryptedFileCount++;
                }
            }

            return state;
        }

        /// <summary>
        /// Prefers the right-clicked node (treeContextNode) over the tree's selected node. Depth 0
        /// is the root, so actions on the archive root are excluded.
        /// </summary>
        private async void tvItemsFlyout_Opening(object sender, object e)
        {
            var node = treeContextNode ?? tv1.SelectedNode;
            var hasFolder = node != null && node.Depth > 0;

            mnuTvExtract.IsEnabled   = hasFolder && CanExtract && !IsExtractionBlockedByZipBomb;
            // Extract To mirrors the Extract item's enablement, so it follows the same folder and
            // zip-bomb checks.
            mnuTvExtractTo.IsEnabled = mnuTvExtract.IsEnabled;
            await PopulateDirectExtractionMruAsync(mnuTvExtractToMru, mnuTvExtractTo_Click);

            var canRename = hasFolder && !IsObfuscationActive && CanAdd && IsRenameSupportedArchive();
            mnuTvRename.IsEnabled = canRename;

            mnuTvDelete.IsEnabled = hasFolder && !IsObfuscationActive && CanAdd && IsDeleteSupportedArchive();
        }

        private void mnuTvExtract_Click(object sender, RoutedEventArgs e)
        {
            var node = treeContextNode ?? tv1.SelectedNode;
            // The same node choice as the flyout, with the root or no node ignored.
            if (node == null || node.Depth <= 0) return;
            BeginExtraction(cpExtractionMode.cExModeFolder, true, string.Empty, true, GetNodePath(node));
        }

        private void mnuTvExtractTo_Click(object sender, RoutedEventArgs e)
        {
            var node = treeContextNode ?? tv1.SelectedNode;
            if (node == null || node.Depth <= 0) return;
            // The destination comes from the clicked recent-destination item's Tag. It is then
            // resolved, and a blank result cancels the extraction.
            if (sender is not MenuFlyoutItem { Tag: string destination }) return;
            destination = GetDirectExtractionDestination(destination);
            if (string.IsNullOrWhiteSpace(destination)) return;
            BeginExtraction(cpExtractionMode.cExModeFolder, false, destination, true, GetNodePath(node));
        }

        private void mnuExtract_Click(object sender, RoutedEventArgs e)
        {
            // Extracts the whole archive. No destination or folder path is given.
            BeginExtraction(cpExtractionMode.cExModeAll, true, "", true, "");
        }

        /// <summary>
        /// Restores original entry names in the open zip from the stored name lookup, then clears
        /// the scrambled state and reloads. Names are looked up with backslash keys and written
        /// back with forward slashes. Entries without a lookup match keep their current name.
        /// </summary>
        private void mnuZipRemoveObfuscation_Click(object sender, RoutedEventArgs e)
        {
            ReleaseChannel.RequireFinalFeature();
            RewriteActiveZipEntries(entry =>
            {
                var key = entry.Name.Replace('/', '\\');
                return new[] { mDeobfuscationList.TryGetValue(key, out var originalName) ? originalName.Replace('\\', '/') : entry.Name };
            });
            IsObfuscationActive = false;

            FileUtils.DoUnobfuscateZip(ActiveFile.Path);

            CanAdd = FileUtils.CanDoAdd(ActiveFile.Name);

            // Clears the listing and tree source before ReadZip rebuilds them, so entries from
            // before the rename are not kept.
            DirList.Clear();
            ArcEntries.Clear();
            tv1.ItemsSource = null;

            ReadZip(false);

            ShowInfoBar(StringUtils.GetResString("localizedMessageC3C1AD7D07BB"),
                StringUtils.GetResString("localizedMessage468E94E833EC"),
                InfoBarSeverity.Success, true, "", "");
        }

        private void mnuObfuscationToolsMenu_Opening(object sender, object e)
        {
            // Restore is available only when a name list file (DeObFile) has been recorded.
            if (DeObFile != "")
            {
                mnuZipRemoveObfuscation.IsEnabled = true;
            }
            else
            {
                mnuZipRemoveObfuscation.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lets the user pick zip files and restores names in each one that FileUtils reports as
        /// scrambled. Each file is restored with the DeObFile list, after its own confirmation
        /// dialog.
        /// </summary>
        private async void mnuZipDeobfuscateFileNames_Click(object sender, RoutedEventArgs e)
        {
            ReleaseChannel.RequireFinalFeature();
            var selectedFiles = await SelectZipFile();

            if (!selectedFiles.Any())
            {
                return;
            }

            // Each obfuscated zip is restored after a Yes to the menu's question, naming the file.
            foreach (var file in selectedFiles)
            {
                if (FileUtils.IsZipObfuscated(file.Path)
                    && await ShowMessage(mnuZipDeobfuscateFileNames.Text, file.Path, UtilsCommon.MsgType.confirm) == ContentDialogResult.Primary)
                {
                    FileUtils.UnObfuscateFile(DeObFile, file.Path);
                }
            }
        }

        /// <summary>
        /// Replaces every entry name in the active zip with a generated one and records a map from
        /// old path to new path. mDoStrict is passed to the file-name generator. mExportList writes
        /// the map beside the archive.
        /// </summary>
        public void DoObfuscateZip(bool mDoStrict = false, bool mExportList = false)
        {
            ReleaseChannel.RequireFinalFeature();
            // Files that are not zip archives return early, unchanged.
            if (!ArchiveObfuscation.IsZip(ActiveFile?.Path))
            {
                return;
            }

            Dictionary<string, string> obfuscationList = new();
            RewriteActiveZipEntries(entry =>
            {
                var entryPath = entry.Name.Replace('/', '\\');
                // Directory entries take the rewritten form of their full path. File entries get a
                // rewritten parent folder combined with a rewritten file name.
                var parentPath = entry.IsDirectory
                    ? FileUtils.ObfuscatePath(entryPath)
                    : FileUtils.ObfuscatePath(Path.GetDirectoryName(entryPath));
                string newPath = entry.IsDirectory
                    ? FileUtils.ObfuscateFileName(Path.GetFileName(entryPath), mDoStrict) is var _ ? parentPath : parentPath
                    : Path.Combine(parentPath, FileUtils.ObfuscateFileName(Path.GetFileName(entryPath), mDoStrict));
                // Add throws if two entries give the same backslash path, which stops the rewrite.
                obfuscationList.Add(entryPath, newPath);
                return new[] { newPath.Replace('\\', '/') };
            });

            if (mExportList)
            {
                FileUtils.WriteObfuscatedFilesList(obfuscationList, ActiveFile.Path);
            }

            // The zip is marked after the entry rewrite and any export, and is then reloaded into
            // the view.
            FileUtils.DoObfuscateZip(ActiveFile.Path);
            ReadZip(false);
        }

        private async void mnuPasteFiles_Click(object sender, RoutedEventArgs e)
        {
            // Adds the file items currently on the clipboard to the open archive, filtered through
            // PathFilter.
            await AddDroppedItemsToCurrentArchive(Windows.ApplicationModel.DataTransfer.Clipboard.GetContent(), PathFilter);
        }
    }
}
