/*
 * Gives the archive page its drag-and-drop, context-menu and mailbox behaviour. A drag out of the
 * tree builds lightweight ArcEntry items for extraction and tags the package with
 * TreeViewExtractionDragFormat. HandleTreeViewDragOver uses that tag to tell such drags apart from
 * internal moves (driven by activeDragEntries) and from external files. Moves collapse the
 * selection to top-level paths, rename entries by archive format on a worker thread, then reload.
 * The remaining handlers fill the recent-paths submenu, delete macOS metadata from zips, handle
 * folder tap and hover, and run mailbox commands through a temporary viewer window.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Vanara.PInvoke;
using WinUIEx;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.ApplicationModel;
using PridaRo.Models;
using PridaRo.Utils;
using Microsoft.UI.Xaml;
using Microsoft.Win32;
using System.ComponentModel;
using W32 = Vanara.PInvoke;
using Windows.UI.Text;
using System.Net.Http.Json;
using System.IO.Compression;
using static System.Net.Mime.MediaTypeNames;
using System.Net.NetworkInformation;
using CommunityToolkit.WinUI.Helpers;
using Microsoft.Web.WebView2.Core;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Rebuilds the submenu from the stored recent paths, limited to
        /// prefs.AdvancedMruPathsLimit. Each item's Tag keeps the full path for clickHandler, while
        /// its text shows only the last folder. For example "C:\Data\Photos\" is trimmed to
        /// "C:\Data\Photos" and shown as "(...)\Photos" on Windows.
        /// </summary>
        private async Task PopulateDirectExtractionMruAsync(MenuFlyoutSubItem recentPathsMenu, RoutedEventHandler clickHandler)
        {
            // Clearing first keeps repeated openings from stacking duplicate items.
            recentPathsMenu.Items.Clear();

            IEnumerable<string> recentPaths = await DbUtils.GetMruPaths(prefs.AdvancedMruPathsLimit);
            // A null result is treated as an empty list.
            foreach (string? recentPath in recentPaths ?? [])
            {
                if (string.IsNullOrWhiteSpace(recentPath))
                    continue;

                // The trailing separator is trimmed because GetFileName returns an empty string
                // for a path ending in one. A root such as "C:\" still gives an empty name, so the
                // full path is shown instead.
                string folderName = Path.GetFileName(Path.TrimEndingDirectorySeparator(recentPath));
                MenuFlyoutItem menuItem = new()
                {
                    Text = string.IsNullOrWhiteSpace(folderName)
                        ? recentPath
                        : "(...)" + Path.DirectorySeparatorChar + folderName,
                    Tag = recentPath,
                    Icon = new FontIcon { Glyph = "\uE8B7" }
                };

                // The tooltip carries the full path because the item text is shortened.
                ToolTipService.SetToolTip(menuItem, new ToolTip { Content = recentPath });
                menuItem.Click += clickHandler;
                recentPathsMenu.Items.Add(menuItem);
            }

            // The submenu is disabled when no usable path was added.
            recentPathsMenu.IsEnabled = recentPathsMenu.Items.Count > 0;
        }

        /// <summary>
        /// Returns true only when metadata entries were found and deleted. It returns false when
        /// the active file is not a zip, is missing, or has nothing to remove. Names are collected
        /// while the archive is open; deletion runs afterwards on a worker thread, and ReadZip then
        /// refreshes the listing.
        /// </summary>
        public async Task<bool> RemoveMacOsMetadataFromZipAsync()
        {
            if (!UsingZip || ActiveFile is null || string.IsNullOrWhiteSpace(ActiveFile.Path) || !File.Exists(ActiveFile.Path))
                return false;

            List<string> entriesToDelete = [];
            // The using block disposes the reader before the deletion step starts.
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zipFile = OpenActiveSharpZip())
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile)
                {
                    if (entry is not null && IsMacOsMetadataEntry(entry.Name))
                        entriesToDelete.Add(entry.Name);
                }
            }

            // No rewrite or reload happens when nothing matched.
            if (entriesToDelete.Count == 0)
                return false;

            await Task.Run(() => DeleteZipEntries(entriesToDelete));
            ReadZip();
            return true;
        }

        private async void cpInfoBarLink_Click(object sender, RoutedEventArgs e)
        {
            // The link does nothing unless metadata was detected earlier. The true/false result of
            // the removal is not used here.
            if (!HasMacOsMetadata)
                return;

            await RemoveMacOsMetadataFromZipAsync();
        }

        /// <summary>
        /// Stops at the first match. It matches only a root ".DS_Store" or anything under
        /// "__MACOSX". A nested "docs/.DS_Store" on its own does not set detection, although
        /// IsMacOsMetadataEntry would delete it.
        /// </summary>
        private static bool DetectMacOsMetadata(ICSharpCode.SharpZipLib.Zip.ZipFile zipFile)
        {
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile)
            {
                if (entry is null || string.IsNullOrWhiteSpace(entry.Name))
                    continue;

                // Backslashes become forward slashes and leading slashes are dropped, so
                // "\__MACOSX\a" becomes "__MACOSX/a".
                string normalized = entry.Name.Replace('\\', '/').TrimStart('/');
                if (normalized.Equals(".DS_Store", StringComparison.OrdinalIgnoreCase)
                    || normalized.Equals("__MACOSX", StringComparison.OrdinalIgnoreCase)
                    || normalized.StartsWith("__MACOSX/", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsMacOsMetadataEntry(string entryName)
        {
            if (string.IsNullOrWhiteSpace(entryName))
                return false;

            // Same normalisation as detection, plus a suffix test. "/sub/.DS_Store" becomes
            // "sub/.DS_Store" and matches the "/.DS_Store" ending. All comparisons ignore case.
            string normalized = entryName.Replace('\\', '/').TrimStart('/');
            return normalized.Equals(".DS_Store", StringComparison.OrdinalIgnoreCase)
                || normalized.EndsWith("/.DS_Store", StringComparison.OrdinalIgnoreCase)
                || normalized.StartsWith("__MACOSX/", StringComparison.OrdinalIgnoreCase)
                || normalized.Equals("__MACOSX", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Starts an extraction drag from the tree. It is cancelled when there is no active file,
        /// extraction is not allowed or is blocked, nothing is selected, or the root node (depth 0)
        /// is among the nodes.
        /// </summary>
        private void tv1_DragItemsStarting(TreeView sender, TreeViewDragItemsStartingEventArgs args)
        {
            if (ActiveFile is null || !CanExtract || IsExtractionBlockedByZipBomb)
            {
                args.Cancel = true;
                return;
            }

            List<TreeViewNode> selectedNodes = args.Items.OfType<TreeViewNode>().ToList();
            if (selectedNodes.Count == 0 || selectedNodes.Any(node => node.Depth <= 0))
            {
                args.Cancel = true;
                return;
            }

            // Nested selections are collapsed first, so selecting "a" and "a/b.txt" drags only
            // "a". Each ArcEntry gets its filename, directory and full path from the normalised
            // path; the other arguments are zero or empty.
            List<ArcEntry> dragEntries = GetTopLevelArchivePaths(selectedNodes
                .Select(node => GetArchivePathFromTreeNode(node)))
                .Select(path => new ArcEntry(null, Path.GetFileName(NormalizeArchivePath(path)), Path.GetDirectoryName(NormalizeArchivePath(path)), 0, "", 0, "", 0, "",
                    default, "", "", "", true, false, "", false, "", "",
                    NormalizeArchivePath(path)))
                .ToList();

            if (dragEntries.Count == 0)
            {
                args.Cancel = true;
                return;
            }

            args.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
            // A single item is titled by its filename; several items use a localized resource
            // string.
            args.Data.Properties.Title = dragEntries.Count == 1
                ? dragEntries[0].Filename
                : StringUtils.GetResString("localizedMessageC3928F2BDB0C");
            args.Data.Properties.Description = StringUtils.GetResString("tbExtractToolTip") ?? "Extract";
            // This marker lets HandleTreeViewDragOver recognise the drag as one that came from
            // this tree.
            args.Data.SetData(TreeViewExtractionDragFormat, true);

            SetDraggedStorageItemsProvider(args.Data, dragEntries);
        }

        /// <summary>
        /// Returns false for a null view instead of throwing.
        /// </summary>
        public static bool IsTreeViewExtractionDrag(Windows.ApplicationModel.DataTransfer.DataPackageView dataView)
        {
            return dataView is not null && dataView.Contains(TreeViewExtractionDragFormat);
        }

        private void tv1_DragEnter(object sender, DragEventArgs e)
        {
            HandleTreeViewDragOver(e);
        }

        private void tv1_DragOver(object sender, DragEventArgs e)
        {
            HandleTreeViewDragOver(e);
        }

        /// <summary>
        /// Checks run in a fixed order: the tree's own extraction drags are refused, then an
        /// internal move is offered as Move, then external items are offered as Copy, and anything
        /// else gets None. Handled is set only in the three branches that return early.
        /// </summary>
        private void HandleTreeViewDragOver(DragEventArgs e)
        {
            if (IsTreeViewExtractionDrag(e.DataView))
            {
                // A drag that started as an extraction from this tree cannot be dropped back onto
                // it.
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
                return;
            }

            TreeViewNode? targetNode = FindTreeViewNodeFromDragEvent(e);
            if (CanMoveDraggedArchiveEntriesToTreeNode(targetNode, out _))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
                e.DragUIOverride.Caption = StringUtils.GetResString("localizedMessage664F23EDCD61");
                e.Handled = true;
                return;
            }

            if (CanAcceptExternalItemsOnTreeNode(e.DataView, targetNode))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
                e.DragUIOverride.Caption = StringUtils.GetResString("localizedMessageB5DF0E1006D5");
                e.Handled = true;
                return;
            }

            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
        }

        /// <summary>
        /// External items are accepted only while no internal entry drag is active, so an internal
        /// drag is not mistaken for an external copy.
        /// </summary>
        private bool CanAcceptExternalItemsOnTreeNode(Windows.ApplicationModel.DataTransfer.DataPackageView dataView, TreeViewNode? targetNode)
        {
            return targetNode is not null
                && !IsInternalArchiveEntryDragActive()
                && CanAcceptDroppedItems(dataView);
        }

        private string GetArchivePathFromTreeNode(TreeViewNode node)
        {
            // The root node, or a null node, maps to an empty path.
            if (node is null || node.Depth == 0)
                return string.Empty;

            string archivePath = FileUtils.RemoveTrailingSlash(GetNodePath(node, false));
            return NormalizeArchivePath(archivePath);
        }

        /// <summary>
        /// Returns false, with an empty targetFolderPath, when there is no target or no internal
        /// drag. It also fails when adding or renaming is not allowed, or on the blocking flags.
        /// Every top-level source must pass CanMoveArchivePathToFolder; a single invalid source
        /// rejects the whole drop.
        /// </summary>
        private bool CanMoveDraggedArchiveEntriesToTreeNode(
            TreeViewNode? targetNode,
            out string targetFolderPath)
        {
            targetFolderPath = string.Empty;
            if (targetNode is null ||
                !IsInternalArchiveEntryDragActive() ||
                activeDragEntries == null || activeDragEntries.Count == 0 ||
                ActiveFile is null ||
                IsExtractionBlockedByZipBomb ||
                !CanAdd ||
                IsObfuscationActive ||
                !IsRenameSupportedArchive())
            {
                return false;
            }

            // A root target (depth 0) means the archive root, written as an empty string.
            targetFolderPath = targetNode.Depth == 0
                ? string.Empty
                : ToArchiveSlashPath(GetNodePath(targetNode, false));
            // The value is copied to a local because C# lambdas cannot capture out parameters.
            string normalizedTargetFolderPath = targetFolderPath;
            var topLevelSourcePaths = GetTopLevelArchivePaths(GetSelectedArchivePaths(activeDragEntries));
            return topLevelSourcePaths.Count > 0 && topLevelSourcePaths.All(path =>
                CanMoveArchivePathToFolder(path, normalizedTargetFolderPath));
        }

        private bool IsInternalArchiveEntryDragActive()
        {
            return activeDragEntries is not null && activeDragEntries.Count > 0;
        }

        /// <summary>
        /// Rejects moves that would change nothing or that would put a folder inside itself.
        /// Comparisons ignore case. Source "a/b" to "a" is refused because "a" is already its
        /// parent. Source "a/b" to "a/b/c" is refused as a descendant, while "a/bc" passes because
        /// the test appends "/". Source "a/b" to "x" is allowed.
        /// </summary>
        private static bool CanMoveArchivePathToFolder(string sourcePath, string targetFolderPath)
        {
            string normalizedSourcePath = ToArchiveSlashPath(sourcePath);
            string normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);
            if (string.IsNullOrWhiteSpace(normalizedSourcePath))
                return false;

            if (GetArchiveParentPath(normalizedSourcePath).Equals(normalizedTargetFolderPath, StringComparison.OrdinalIgnoreCase))
                return false;

            return !normalizedTargetFolderPath.Equals(normalizedSourcePath, StringComparison.OrdinalIgnoreCase) &&
                   !normalizedTargetFolderPath.StartsWith(normalizedSourcePath + "/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Recomputes the top-level sources from activeDragEntries and renames each one under the
        /// target folder. The renamer is chosen by the archive's extension: zip, 7z or sqx. Other
        /// extensions rename nothing but still reload. Any exception is reported through the rename
        /// error message.
        /// </summary>
        private async Task MoveDraggedArchiveEntriesToFolderAsync(string targetFolderPath)
        {
            List<string> sourcePaths = GetTopLevelArchivePaths(GetSelectedArchivePaths(activeDragEntries));
            if (sourcePaths.Count == 0)
                return;

            string normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);

            try
            {
                string ext = Path.GetExtension(ActiveFile.Path);
                // Renames run one after another on a worker thread, keeping the UI responsive.
                await Task.Run(() =>
                {
                    foreach (string sourcePath in sourcePaths)
                    {
                        string targetPath = BuildMovedArchivePath(sourcePath, normalizedTargetFolderPath);
                        if (FileUtils.IsZipType(ext))
                            RenameZipEntries(sourcePath, targetPath);
                        else if (FileUtils.Is7zType(ext))
                            RenameSevenZipEntries(sourcePath, targetPath);
                        else if (FileUtils.IsSqxType(ext))
                            RenameSqxEntries(sourcePath, targetPath);
                    }
                });
                // Runs only if every rename succeeded; the target folder is passed on to the
                // reload.
                await ReloadCurrentArchiveContentsAsync(normalizedTargetFolderPath);
            }
            catch (Exception ex)
            {
                await ShowMessage(string.Format(StringUtils.GetResString("mnuRenameErrorMessage"), ex.Message), "", 3);
            }
        }

        /// <summary>
        /// Keeps the last path segment and places it under the target. "a/b/file.txt" into "x"
        /// gives "x/file.txt", and into "" (the root) gives "file.txt".
        /// </summary>
        private static string BuildMovedArchivePath(string sourcePath, string targetFolderPath)
        {
            string normalizedSourcePath = ToArchiveSlashPath(sourcePath);
            string normalizedTargetFolderPath = ToArchiveSlashPath(targetFolderPath);
            string itemName = GetArchivePathName(normalizedSourcePath);
            return string.IsNullOrWhiteSpace(normalizedTargetFolderPath)
                ? itemName
                : normalizedTargetFolderPath + "/" + itemName;
        }

        /// <summary>
        /// "a/b/c" gives "a/b", and "c" gives an empty string. A slash at index 0 also gives an
        /// empty string because of the &gt; 0 test.
        /// </summary>
        private static string GetArchiveParentPath(string archivePath)
        {
            string normalized = ToArchiveSlashPath(archivePath);
            int slashIndex = normalized.LastIndexOf('/');
            return slashIndex > 0 ? normalized[..slashIndex] : string.Empty;
        }

        /// <summary>
        /// "a/b/c" gives "c"; a path with no slash is returned whole.
        /// </summary>
        private static string GetArchivePathName(string archivePath)
        {
            string normalized = ToArchiveSlashPath(archivePath);
            int slashIndex = normalized.LastIndexOf('/');
            return slashIndex >= 0 ? normalized[(slashIndex + 1)..] : normalized;
        }

        /// <summary>
        /// Removes empty paths and case-insensitive duplicates, then sorts by slash count. This
        /// ordering puts each parent before its children, so a path is kept only if no earlier kept
        /// path contains it. Example: ["a/b/c", "a", "A/b", "d"] sorts to "a", "d", "A/b", "a/b/c";
        /// "A/b" and "a/b/c" fall under "a", leaving ["a", "d"].
        /// </summary>
        private static List<string> GetTopLevelArchivePaths(IEnumerable<string> archivePaths)
        {
            var normalized = archivePaths
                .Select(path => ToArchiveSlashPath(path))
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(path => path.Count(ch => ch == '/'))
                .ThenBy(path => path, StringComparer.OrdinalIgnoreCase)
                .ToList();

            List<string> topLevel = [];
            foreach (string path in normalized)
            {
                bool hasParent = topLevel.Any(parentPath =>
                    path.StartsWith(parentPath + "/", StringComparison.OrdinalIgnoreCase));

                if (!hasParent)
                    topLevel.Add(path);
            }

            return topLevel;
        }

        private void tv1_BringIntoViewRequested(UIElement sender, BringIntoViewRequestedEventArgs args)
        {
        }

        private void sbPathBtn_Click(object sender, RoutedEventArgs e)
        {
            // Explorer's /select switch opens the folder with the file highlighted. The path is
            // quoted so spaces survive.
            string selectedFile = "/select, \"" + ActiveFile.Path + "\"";
            Process.Start("explorer.exe", selectedFile);
        }

        private void ucFolderItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // In single-tap mode one tap opens the folder named in the grid's Tag, relative to the
            // current PathFilter.
            if (prefs.AdvancedSingleTap)
            {
                string relativePath = CombineArchivePath(PathFilter, (sender as Grid).Tag?.ToString());
                NavigateToArchivePath(relativePath, true);
            }
        }
        private void ucFolderItem_DoubleTapped(object sender, Microsoft.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
        {
            // Items bound to an ArcEntry go to the list's double-tap handler first. Plain folder
            // items navigate here only in double-tap mode, since single-tap mode already navigated
            // on Tapped.
            if ((sender as FrameworkElement)?.DataContext is ArcEntry doubleTappedEntry)
            {
                HandleLv1ItemDoubleTapped(doubleTappedEntry, e);
                return;
            }

            if (prefs.AdvancedSingleTap)
                return;

            string? fileName = (sender as FrameworkElement)?.Tag?.ToString();
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                e.Handled = true;
                string relativePath = CombineArchivePath(PathFilter, fileName);
                NavigateToArchivePath(relativePath, true);
            }
        }

        private void ucFolderItem_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Together with the next test, the underline appears only when AdvancedHotTracking and
            // AdvancedSingleTap are both on or both off.
            if (prefs.AdvancedHotTracking && !prefs.AdvancedSingleTap)
                return;

            if (!prefs.AdvancedHotTracking && prefs.AdvancedSingleTap)
                return;

            UIElement? uIElement = VisualUtils.FindChildElementByName(sender as Grid, "ucFolderItemName") as TextBlock;
            (uIElement as TextBlock).TextDecorations = TextDecorations.Underline;
        }

        private void ucFolderItem_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // The underline is cleared only when hot tracking is on; the text is read and written
            // back after the decoration is reset.
            if (prefs.AdvancedHotTracking)
            {
                UIElement? uIElement = VisualUtils.FindChildElementByName(sender as Grid, "ucFolderItemName");
                string text = ((uIElement as TextBlock)).Text;
                (uIElement as TextBlock).TextDecorations = TextDecorations.None;
                (uIElement as TextBlock).Text = text;
            }
        }

        private void lv1_RightTapped(object sender, Microsoft.UI.Xaml.Input.RightTappedRoutedEventArgs e)
        {
            ListView senderListView = (ListView)sender;
            int currentSelectionCount = senderListView.SelectedItems.Count();
            var originalItem = ((FrameworkElement)e.OriginalSource).DataContext;
            // With at most one item selected, the right-clicked item becomes the selection so the
            // menu acts on it. A larger multi-selection is kept as it is.
            if (originalItem is not null && currentSelectionCount <= 1)
            {
                senderListView.SelectedItem = originalItem;
            }
            currentSelectionCount = senderListView.SelectedItems.Count();

            var selectedEntry = originalItem as ArcEntry;

            // In mailbox mode only the mailbox menu can appear, and only for one selected file;
            // otherwise no menu is shown.
            if (IsMailboxBackupMode)
            {
                if (currentSelectionCount == 1 && selectedEntry?.IsDirectory == false)
                {
                    lvMailboxItemsFlyout.ShowAt(senderListView, e.GetPosition(senderListView));
                }

                return;
            }

            // Preview needs exactly one selected file and no zip-bomb block. Text preview also
            // needs a file type the code viewer supports.
            bool previewCommandsEnabled = !IsExtractionBlockedByZipBomb &&
                currentSelectionCount == 1 && selectedEntry?.IsDirectory == false;
            mnuPreview.IsEnabled = previewCommandsEnabled;
            mnuPreviewText.IsEnabled = previewCommandsEnabled && IsCodeViewerSupportedEntry(selectedEntry);

            lvItemsFlyout.ShowAt(senderListView, e.GetPosition(senderListView));
        }

        /// <summary>
        /// Extracts the selected message and its attachments to temp and loads them into a new
        /// EmailViewerWindow. It returns (null, null) for a directory or no selection, and shows an
        /// error bar when extraction fails. Callers own the renderer and must close it.
        /// </summary>
        private async Task<(EmailViewerWindow Renderer, string? ExtractedPath)> CreateMailboxCommandRendererAsync()
        {
            if (lv1.SelectedItem is not ArcEntry entry || entry.IsDirectory)
                return (null, null);

            // The full entry name is preferred, with the bare filename used when it is blank.
            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;
            string? extractedPath = await ExtractFileToTemp(entryPath);
            if (string.IsNullOrWhiteSpace(extractedPath) || !File.Exists(extractedPath))
            {
                ShowInfoBar(
                    StringUtils.GetResString("localizedMessageF23CEC729757"),
                    StringUtils.GetResString("localizedMessage77757F7C4AFD"),
                    InfoBarSeverity.Error);
                return (null, null);
            }

            string? extractedAttachmentsPath = await ExtractMailboxAttachmentsToTempAsync(entryPath, extractedPath);
            EmailViewerWindow renderer = new();
            await renderer.LoadEmailAsync(
                extractedPath,
                entry.Filename,
                ActiveFile?.Path,
                extractedAttachmentsPath);
            return (renderer, extractedPath);
        }

        private async void mnuMailboxSavePdf_Click(object sender, RoutedEventArgs e)
        {
            var (renderer, _) = await CreateMailboxCommandRendererAsync();
            if (renderer is null)
                return;

            try
            {
                await renderer.SaveAsPdfAsync();
            }
            finally
            {
                // The renderer is closed even if saving fails.
                renderer.Close();
            }
        }

        private async void mnuMailboxPrint_Click(object sender, RoutedEventArgs e)
        {
            var (renderer, _) = await CreateMailboxCommandRendererAsync();
            if (renderer is null)
                return;

            try
            {
                await renderer.PrintDirectAsync();
            }
            finally
            {
                // The renderer is closed even if printing fails.
                renderer.Close();
            }
        }

        private async void mnuMailboxViewSource_Click(object sender, RoutedEventArgs e)
        {
            if (lv1.SelectedItem is not ArcEntry entry || entry.IsDirectory)
                return;

            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName;
            // Unlike the renderer path, a failed extraction here returns silently with no info
            // bar.
            string? extractedPath = await ExtractFileToTemp(entryPath);
            if (string.IsNullOrWhiteSpace(extractedPath) || !File.Exists(extractedPath))
                return;

            string rawEml = await EmlSourceReader.ReadRawAsync(extractedPath);
            var source = new EmailSourceWindow(rawEml, mWindow);
            source.ActivateOwned();
        }

        private async void mnuMailboxRebuildThread_Click(object sender, RoutedEventArgs e)
        {
            // Threading needs a message id, so a selection without one only shows an informational
            // bar.
            if (lv1.SelectedItem is not ArcEntry selected || string.IsNullOrWhiteSpace(selected.EmailMessageId))
            {
                ShowInfoBar(
                    StringUtils.GetResString("localizedMessageB719FB7CE514"),
                    StringUtils.GetResString("localizedMessage32B827786710"),
                    InfoBarSeverity.Informational);
                return;
            }

            // The tree is built once to confirm the thread is not empty. The window also gets a
            // delegate to rebuild the tree later with the same selected message.
            var archiveRootNodes = await BuildEmailThreadTreeFromArchiveAsync(selected);
            if (archiveRootNodes.Count == 0)
            {
                ShowInfoBar(
                    StringUtils.GetResString("localizedMessageB719FB7CE514"),
                    StringUtils.GetResString("localizedMessageA8BF2599AC28"),
                    InfoBarSeverity.Informational);
                return;
            }

            var threadWindow = new EmailThreadWindow(
                mWindow,
                () => BuildEmailThreadTreeFromArchiveAsync(selected),
                OpenEmailViewer);
            threadWindow.ActivateOwned();
        }

        /// <summary>
        /// Scans the archive on disk for thread messages. It falls back to the messages already
        /// held in mailboxMessagesByFolder when the file is missing or the scan throws. The overlay
        /// shown during the scan is hidden in finally on every path.
        /// </summary>
        private async Task<List<TreeViewNode>> BuildEmailThreadTreeFromArchiveAsync(ArcEntry selected)
        {
            string? archivePath = ActiveFile?.Path;
            if (string.IsNullOrWhiteSpace(archivePath) || !File.Exists(archivePath))
            {
                return BuildEmailThreadTree(
                    selected,
                    mailboxMessagesByFolder.Values.SelectMany(folderMessages => folderMessages));
            }

            SetDragPrefetchOverlay(true, StringUtils.GetResString("localizedMessage82894B61D2C7"));
            // Yielding gives the UI a chance to draw the overlay before the scan begins.
            await Task.Yield();
            try
            {
                var allMessages = await Task.Run(() => ScanMailboxThreadMessagesFromArchive(archivePath));
                return BuildEmailThreadTree(selected, allMessages);
            }
            catch
            {
                return BuildEmailThreadTree(
                    selected,
                    mailboxMessagesByFolder.Values.SelectMany(folderMessages => folderMessages));
            }
            finally
            {
                SetDragPrefetchOverlay(false);
            }
        }
    }
}
