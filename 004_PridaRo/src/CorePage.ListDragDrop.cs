/*
 * Adds files dropped onto the archive list to the open archive, lets list items be dragged out as
 * real files, and rebuilds the archive view when the contents change. An incoming drop passes
 * lv1_DragOver and CanAcceptDroppedItems, then reaches AddDroppedItemsToCurrentArchive, which the
 * public Add methods also call. MarkArchiveContentsChanged only sets a flag;
 * ReloadArchiveContentsIfNeededAsync later uses it to rebuild the per-format indexes, the tree and
 * the list. An outgoing drag registers a StorageItems provider that extracts entries under the
 * temp "drop" folder only when the target asks for data, sharing per-entry tasks through
 * dragExtractionCache, and lv1.AllowDrop is switched off until the drag ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.Storage.Pickers;
using SevenZip;
using DiscUtils;
using DiscUtils.Iso9660;
using MimeKit;
using Vanara.PInvoke;
using WinRT.Interop;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using DispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue;
using Localization = PridaRo.Utils.StringUtils;
using Rect = Windows.Foundation.Rect;
using StackPanel = Microsoft.UI.Xaml.Controls.StackPanel;
namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        private void lv1_DragOver(object sender, DragEventArgs e)
        {
            // Drags that IsTreeViewExtractionDrag flags are refused and marked handled before any
            // other check runs.
            if (IsTreeViewExtractionDrag(e.DataView))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
                return;
            }

            // Copy is offered only when every condition in CanAcceptDroppedItems holds; the
            // caption names the action the drop will take.
            if (CanAcceptDroppedItems(e.DataView))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
                e.DragUIOverride.Caption = "Add to archive";
                e.Handled = true;
            }
            else
            {
                // Handled, so the window's work panel does not accept what the list refuses.
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
            }
        }

        private async void lv1_Drop(object sender, DragEventArgs e)
        {
            // Set before the await: an async void handler returns to the event source at its first
            // await, so setting Handled afterwards would come too late.
            e.Handled = true;
            await AddDroppedItemsToCurrentArchive(e.DataView);
        }

        /// <summary>
        /// All conditions must hold: a non-null view that carries storage items, a drag that is not
        /// a tree-view extraction drag, an open archive, no zip-bomb block, CanAdd set, and
        /// FileUtils.CanDoAdd accepting the archive name.
        /// </summary>
        private bool CanAcceptDroppedItems(Windows.ApplicationModel.DataTransfer.DataPackageView dataView)
        {
            return dataView != null &&
                   !IsTreeViewExtractionDrag(dataView) &&
                   dataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems) &&
                   ActiveFile != null &&
                   !IsExtractionBlockedByZipBomb &&
                   CanAdd &&
                   FileUtils.CanDoAdd(ActiveFile.Name);
        }

        private async Task AddDroppedItemsToCurrentArchive(Windows.ApplicationModel.DataTransfer.DataPackageView dataView, string archiveTargetPath = null)
        {
            if (dataView == null)
                return;

            // The items are filtered to IStorageItem and passed on to the list overload, together
            // with the optional folder inside the archive.
            var storageItems = await dataView.GetStorageItemsAsync();
            await AddDroppedItemsToCurrentArchive(storageItems.OfType<Windows.Storage.IStorageItem>().ToList(), archiveTargetPath);
        }

        public Task AddFilesToCurrentArchiveAsync()
        {
            if (IsExtractionBlockedByZipBomb || !CanAdd || ActiveFile == null)
            {
                return Task.CompletedTask;
            }

            // The null is cast so that the call binds to the list overload rather than the
            // DataPackageView one.
            return AddDroppedItemsToCurrentArchive((IReadOnlyList<Windows.Storage.IStorageItem>)null, null);
        }

        public Task AddStorageItemsToCurrentArchiveAsync(IReadOnlyList<Windows.Storage.IStorageItem> storageItems, string archiveTargetPath = null)
        {
            // Checks the same gate as CanAcceptDroppedItems, minus the data-view checks; a null or
            // empty list returns a completed task and adds nothing.
            if (storageItems == null || storageItems.Count == 0 ||
                ActiveFile == null ||
                IsExtractionBlockedByZipBomb ||
                !CanAdd ||
                !FileUtils.CanDoAdd(ActiveFile.Name))
            {
                return Task.CompletedTask;
            }

            return AddDroppedItemsToCurrentArchive(storageItems, archiveTargetPath);
        }

        /// <summary>
        /// ActiveFile is dereferenced without a check, so an archive must be open. The format is
        /// picked by the tar path test first, then by extension: zip, 7z, sqx; any other format
        /// goes through ReadArchive. Afterwards the tree and list are rebuilt and targetPath is
        /// selected again.
        /// </summary>
        public async Task ReloadCurrentArchiveContentsAsync(string targetPath)
        {
            // A null target counts as the root. The trailing slash is removed first, so "docs\"
            // and "docs" select the same node.
            string normalizedTargetPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(targetPath ?? string.Empty));
            // The drag caches are cleared along with the indexes, so files extracted from the old
            // contents are not handed out for a changed archive.
            ClearArchiveViewState();

            string extension = Path.GetExtension(ActiveFile.Path);

            if (IsTarArchivePath(ActiveFile.Path))
            {
                UsingZip = false;
                UsingIso = false;
                UsingCab = false;
                UsingTar = true;
                SetSevenZipSolidArchive(false);

                // When OpenTarArchive yields null, the method returns with the view state already
                // cleared and the tree and list left as they were.
                using var archive = OpenTarArchive(ActiveFile.Path);
                if (archive is null)
                    return;

                var entries = archive.Entries.ToList();
                UpdateHeaderInfo(entries.Count);
                BuildTarNavigationIndex(entries, ActiveFile.Path);
            }
            else if (FileUtils.IsZipType(extension))
            {
                UsingZip = true;
                UsingTar = false;
                SetSevenZipSolidArchive(false);
                using var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(ActiveFile.Path);
                UpdateHeaderInfo(zipFile.Count);
                BuildZipNavigationIndex(zipFile, IsObfuscationActive ? mDeobfuscationList : null);
            }
            else if (FileUtils.Is7zType(extension))
            {
                UsingZip = false;
                UsingTar = false;
                // The library path must be set before the extractor is built; the password
                // overload is used only when szpsw is non-empty.
                SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));
                using var sevenZipExtractor = string.IsNullOrEmpty(szpsw)
                    ? new SevenZipExtractor(ActiveFile.Path)
                    : new SevenZipExtractor(ActiveFile.Path, szpsw);

                // A solid archive turns off the packed-size and ratio sort commands through
                // SetSevenZipSolidArchive.
                SetSevenZipSolidArchive(sevenZipExtractor.IsSolid);
                UpdateHeaderInfo(sevenZipExtractor.ArchiveFileData.Count);
                // The stats are reset before UpdateSevenZipStatsFromEntries fills them again from
                // the entries.
                cArcStats = new ArcStats();
                BuildSevenZipNavigationIndex(sevenZipExtractor.ArchiveFileData);
                UpdateSevenZipStatsFromEntries(sevenZipExtractor.ArchiveFileData, sevenZipExtractor.ArchiveFileData.Count);
            }
            else if (FileUtils.IsSqxType(extension))
            {

                UsingZip = false;
                UsingIso = false;
                UsingCab = false;
                UsingTar = false;
                SetSevenZipSolidArchive(false);
                // The sqx index is built straight from the file path, with nested-archive state
                // and all format flags reset beforehand.
                ClearNestedArchiveState();
                BuildSqxNavigationIndex(ActiveFile.Path);
            }
            else
            {
                // The other kinds (ISO, CAB, WIM, disk images ...) have no index of their own to
                // rebuild here: the page reads the archive again.
                await ReadArchive(ActiveFile);
                // Returning here skips the tree, list and breadcrumb rebuild below.
                return;
            }

            // Runs only after one of the four format-specific builders above.
            BuildFolderChildrenIndex();

            rootNode = new TreeViewNode
            {
                Content = Path.GetFileName(ActiveFile.Path)
            };

            dWait = new dlgWait { XamlRoot = Content.XamlRoot, TitleText = Localization.GetResString("waitScanningArchive") };
            // ShowAsync is not awaited, so the wait dialog stays open while the tree is populated
            // and is closed by Hide right after.
            dWait.ShowAsync();
            await PopulateTreeView(rootNode, DirList);
            dWait.Hide();
            // The old root is removed only after population. With an empty DirList no root is
            // added, which makes selectedNode null below.
            tv1.RootNodes.Clear();

            if (DirList.Count < 1)
            {
                tv1.Visibility = Visibility.Collapsed;
                splitter1.Visibility = Visibility.Collapsed;
            }
            else
            {
                tv1.RootNodes.Add(rootNode);

                tv1.Visibility = Visibility.Visible;
                splitter1.Visibility = Visibility.Visible;
                // The root is expanded only when it has children, so a root without children shows
                // no open arrow.
                rootNode.IsExpanded = rootNode.HasChildren;
            }

            var selectedNode = tv1.RootNodes.Count == 0
                                   ? null
                                   : SelectTreeNode(normalizedTargetPath);

            // A null node is passed through when the tree has no root.
            await ShowDataByNode(selectedNode, IsObfuscationActive);

            // Breadcrumb, history and sort are applied after the list is filled, so the sort acts
            // on the new entries.
            SetBreadCrumb(normalizedTargetPath);
            RegisterBreadcrumbHistory(normalizedTargetPath);
            ApplyCurrentArchiveSort();
        }

        public void MarkArchiveContentsChanged()
        {
            // The reload is deferred; ReloadArchiveContentsIfNeededAsync carries it out.
            NeedsArchiveReload = true;
        }

        public async Task ReloadArchiveContentsIfNeededAsync()
        {
            if (!NeedsArchiveReload)
                return;

            // The flag is cleared only after the reload finishes; if the reload throws, the flag
            // stays set and the next call tries again.
            await ReloadCurrentArchiveContentsAsync(PathFilter);
            NeedsArchiveReload = false;
        }

        /// <summary>
        /// Resets every per-archive index and cache, including the drag folder indexes and
        /// extraction tasks, and clears the solid flag.
        /// </summary>
        private void ClearArchiveViewState()
        {
            ArcEntries.Clear();
            DirList.Clear();
            SetSevenZipSolidArchive(false);
            zipFolderIndex.Clear();
            tarFolderIndex.Clear();
            sevenZipFolderIndex.Clear();
            folderChildrenIndex.Clear();
            archiveFolderViewCache.Clear();
            dragFolderFileIndex.Clear();
            dragFolderDirectoryIndex.Clear();
            dragExtractionCache.Clear();
        }

        /// <summary>
        /// True only for a solid archive that is neither zip nor ISO, so those two formats never
        /// hide the size columns even with the flag set.
        /// </summary>
        private bool ShouldHideSevenZipSolidSizeColumns =>
            !UsingZip && !UsingIso && isSevenZipSolidArchive;

        private void SetSevenZipSolidArchive(bool isSolid)
        {
            isSevenZipSolidArchive = isSolid;
            UpdateSevenZipSolidColumnCommands();
        }

        private void UpdateSevenZipSolidColumnCommands()
        {
            // Each menu item is null-checked, so a missing item is simply skipped.
            bool isSevenZipSizeCommandEnabled = !ShouldHideSevenZipSolidSizeColumns;

            if (mnuSbSortByPackedSize != null)
            {
                mnuSbSortByPackedSize.IsEnabled = isSevenZipSizeCommandEnabled;
            }

            if (mnuSbSortByRatio != null)
            {
                mnuSbSortByRatio.IsEnabled = isSevenZipSizeCommandEnabled;
            }
        }

        /// <summary>
        /// Timer callback that empties the temp "drop" folder, subfolders recursively first and
        /// then loose files. The timer is stopped only when every delete succeeds. On any
        /// exception, such as a file still in use, the error is swallowed and the timer keeps
        /// running, so a repeating timer tries again on its next tick.
        /// </summary>
        public static async void CheckAndDeleteFolder(Object source, ElapsedEventArgs e)
        {
            var folderPath = Path.Combine(FileUtils.GetZGTempFolder(), "drop");

            try
            {
                string[] dirs = Directory.GetDirectories(folderPath);
                foreach (var s in dirs)
                {
                    Directory.Delete(s, true);
                }

                string[] files = Directory.GetFiles(folderPath);
                foreach (var s in files)
                {
                    File.Delete(s);
                }
                ((System.Timers.Timer)source).Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fires when the user starts dragging item(s) from the ListView.
        /// Sets up StandardDataFormats.StorageItems for the drop target.
        /// </summary>
        private void Lv1_DragItemsStarting(object sender, DragItemsStartingEventArgs e)
        {
            // Under a zip-bomb block the drag is cancelled before any drag state is set.
            if (IsExtractionBlockedByZipBomb)
            {
                e.Cancel = true;
                RestoreListViewDropTargetAfterDrag();
                return;
            }

            var dragEntries = e.Items
                .OfType<ArcEntry>()
                .ToList();
            // Stored before the try, so the catch below can turn the feedback off for the same
            // entries.
            activeDragEntries = dragEntries;
            SetDragVisualFeedback(activeDragEntries, true);
            // Drops onto lv1 are turned off so items dragged out of the list cannot land back on
            // it as additions; every cancel path below restores the setting.
            DisableListViewDropTargetDuringDrag();

            try
            {
                // A drag with no ArcEntry items is cancelled.
                if (dragEntries.Count == 0)
                {
                    e.Cancel = true;
                    RestoreListViewDropTargetAfterDrag();
                    return;
                }

                e.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
                // The title shows the file name for a single item and generic text for several.
                e.Data.Properties.Title = dragEntries.Count == 1 ? dragEntries[0]?.Filename : "Archive items";
                e.Data.Properties.Description = Localization.GetResString("tbExtractToolTip") ?? "Extract";

                // Nothing is extracted yet; the provider below does the work only when a target
                // asks for the data.
                SetDraggedStorageItemsProvider(e.Data, dragEntries);
            }
            catch
            {
                SetDragVisualFeedback(activeDragEntries, false);
                activeDragEntries.Clear();
                RestoreListViewDropTargetAfterDrag();
                e.Cancel = true;
            }

        }

        private void SetDraggedStorageItemsProvider(Windows.ApplicationModel.DataTransfer.DataPackage data, List<ArcEntry> dragEntries)
        {
            // Lazy makes extraction run once per drag even if the target asks for data several
            // times. Task.Run keeps it off the UI thread. Files go through the shared cache; each
            // folder gets a numbered subfolder of a fresh GUID folder, numbered by how many paths
            // succeeded so far. For entries [a.txt, docs] it is drop\<guid>\1\docs.
            var preparedPaths = new Lazy<Task<List<string>>>(() => Task.Run(async () =>
            {
                var dragFolder = Path.Combine(FileUtils.GetZGTempFolder(), "drop", Guid.NewGuid().ToString("N"));
                var paths = new List<string>();

                foreach (var entry in dragEntries)
                {
                    if (entry == null)
                        continue;

                    string extractedPath = entry.IsDirectory
                        ? await EnsureDragFolderExtractedAsync(entry, Path.Combine(dragFolder, paths.Count.ToString(), entry.Filename)).ConfigureAwait(false)
                        : await EnsureDragEntryExtractedAsync(entry).ConfigureAwait(false);

                    // Blank results are dropped, so an entry that yields no path is left out
                    // instead of failing the whole drag.
                    if (!string.IsNullOrWhiteSpace(extractedPath))
                    {
                        paths.Add(extractedPath);
                    }
                }

                return paths;
            }));

            // Each request receives the same Lazy, so repeated requests await one preparation
            // task.
            data.SetDataProvider(
                Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems,
                request => ProvideDraggedStorageItems(request, preparedPaths));
        }

        private async void ProvideDraggedStorageItems(
            Windows.ApplicationModel.DataTransfer.DataProviderRequest request,
            Lazy<Task<List<string>>> preparedPaths)
        {
            // The deferral keeps the request open across the awaits. The finally completes it on
            // every path, including the early returns.
            var deferral = request.GetDeferral();
            try
            {
                var paths = await preparedPaths.Value.ConfigureAwait(false);
                // Paths are checked again on disk because CheckAndDeleteFolder may have emptied
                // the drop folder since they were prepared.
                var existingPaths = paths
                    .Where(path => !string.IsNullOrWhiteSpace(path) && (File.Exists(path) || Directory.Exists(path)))
                    .ToList();

                // With no path left the request stays without data, so the target drops nothing.
                if (existingPaths.Count == 0)
                    return;

                // A single file is passed as a StorageFile; a single folder goes through the list
                // below as a StorageFolder.
                if (existingPaths.Count == 1 && File.Exists(existingPaths[0]))
                {
                    var storageFile = await Windows.Storage.StorageFile
                        .GetFileFromPathAsync(existingPaths[0])
                        .AsTask()
                        .ConfigureAwait(false);
                    request.SetData(storageFile);
                    return;
                }

                var storageItems = new List<Windows.Storage.IStorageItem>();
                foreach (var path in existingPaths)
                {
                    Windows.Storage.IStorageItem storageItem = Directory.Exists(path)
                        ? await Windows.Storage.StorageFolder.GetFolderFromPathAsync(path).AsTask().ConfigureAwait(false)
                        : await Windows.Storage.StorageFile.GetFileFromPathAsync(path).AsTask().ConfigureAwait(false);

                    storageItems.Add(storageItem);
                }

                request.SetData(storageItems);
            }
            catch (Exception ex)
            {
                // This async void handler may resume off the UI thread, so the error is queued to
                // the dispatcher.
                DispatcherQueue.TryEnqueue(() =>
                    ShowInfoBar(StringUtils.GetResString("commonError"), ex.Message, InfoBarSeverity.Error, true));
            }
            finally
            {
                deferral.Complete();
            }
        }

        /// <summary>
        /// Returns the file entries that need preparing and are not already usable. An entry is
        /// skipped when its cached file is valid or its cache task has completed successfully. A
        /// task that is still running or has faulted leaves the entry pending.
        /// </summary>
        private List<ArcEntry> GetPendingLargeDragExtractionEntries(IEnumerable<ArcEntry> entries)
        {
            var pending = new List<ArcEntry>();

            foreach (var entry in entries
                         .Where(entry => entry != null && !entry.IsDirectory && ShouldPrepareDragEntryBeforeDrop(entry)))
            {
                string cachedPath = GetDragExtractionCachePath(entry);
                if (IsCachedDragFileValid(entry, cachedPath))
                    continue;

                string key = GetDragExtractionCacheKey(entry);
                if (dragExtractionCache.TryGetValue(key, out var task) && task.IsCompletedSuccessfully)
                    continue;

                pending.Add(entry);
            }

            return pending;
        }

        private bool ShouldPrepareDragEntryBeforeDrop(ArcEntry entry)
        {
            if (entry == null || entry.IsDirectory)
                return false;

            // An entry qualifies by size, at or above dragPreparationThresholdBytes, or by a high
            // compression ratio.
            return entry.FileOrigSize >= dragPreparationThresholdBytes ||
                   IsHighCompressionRatioDragEntry(entry);
        }

        private static bool IsHighCompressionRatioDragEntry(ArcEntry entry)
        {
            // Only ratios strictly between 0 and 100 count. With a threshold of 90, a ratio of 95
            // qualifies, while 100 and 0 never do.
            return entry.FileRatio > 0 &&
                   entry.FileRatio < 100 &&
                   entry.FileRatio >= DragPreparationCompressionRatioThreshold;
        }

        /// <summary>
        /// Extracts all entries in parallel through the shared cache, with info bars before and
        /// after. Success or failure, the finally ends the drag state: feedback off, entries
        /// cleared, list drop setting restored.
        /// </summary>
        private async Task PrepareDragEntriesAsync(List<ArcEntry> entries)
        {
            try
            {
                ShowInfoBar(
                    Localization.GetResString("localizedMessageE1017A98BCD0"),
                    Localization.GetResString("localizedMessage0D9F1FDA917B"),
                    InfoBarSeverity.Informational,
                    true);

                await Task.WhenAll(entries.Select(EnsureDragEntryExtractedAsync));

                ShowInfoBar(
                    Localization.GetResString("localizedMessage626A6AFDBF83"),
                    Localization.GetResString("localizedMessage50A03D335821"),
                    InfoBarSeverity.Success,
                    true);
            }
            catch (Exception ex)
            {
                ShowInfoBar(
                    Localization.GetResString("localizedMessageC2A1B90EB2F0"),
                    ex.Message,
                    InfoBarSeverity.Error,
                    true);
            }
            finally
            {
                SetDragVisualFeedback(activeDragEntries, false);
                activeDragEntries.Clear();
                RestoreListViewDropTargetAfterDrag();
            }
        }

        private void DisableListViewDropTargetDuringDrag()
        {
            // The prior value is saved so the restore brings back what was there, rather than
            // forcing true.
            lv1AllowDropBeforeDrag = lv1.AllowDrop;
            lv1.AllowDrop = false;
        }

        private void RestoreListViewDropTargetAfterDrag()
        {
            lv1.AllowDrop = lv1AllowDropBeforeDrag;
        }

        private void PrefetchLargeDragEntries(IEnumerable<ArcEntry> entries)
        {
            // Sqx archives are never prefetched.
            if (FileUtils.IsSqxType(System.IO.Path.GetExtension(ActiveFile?.Path ?? string.Empty)))
                return;

            var pending = GetPendingLargeDragExtractionEntries(entries).ToList();

            // Each call takes a new generation. A prefetch hides the overlay on completion only if
            // no newer call has started since. Example: call A takes 1 and call B takes 2; when A
            // finishes, 1 ≠ 2 and the overlay stays until B finishes.
            int generation = Interlocked.Increment(ref dragPrefetchGeneration);
            if (pending.Count == 0)
            {
                SetDragPrefetchOverlay(false);
                return;
            }

            SetDragPrefetchOverlay(true);
            // Started without awaiting; per-entry errors are swallowed inside, and the overlay is
            // cleared in its finally.
            _ = PrefetchLargeDragEntriesAsync(pending, generation);
        }

        private async Task PrefetchLargeDragEntriesAsync(List<ArcEntry> entries, int generation)
        {
            try
            {
                await Task.WhenAll(entries.Select(async entry =>
                {
                    // The semaphore caps how many extractions run at once.
                    await dragPrefetchSemaphore.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // A failed extraction is ignored here, so
                        // GetPendingLargeDragExtractionEntries can pick the entry up again later.
                        await EnsureDragEntryExtractedAsync(entry).ConfigureAwait(false);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        dragPrefetchSemaphore.Release();
                    }
                })).ConfigureAwait(false);
            }
            finally
            {
                if (generation == Volatile.Read(ref dragPrefetchGeneration))
                {
                    // After ConfigureAwait(false) this can run off the UI thread, so the overlay
                    // change is queued to the dispatcher.
                    DispatcherQueue.TryEnqueue(() => SetDragPrefetchOverlay(false));
                }
            }
        }

        /// <summary>
        /// While the overlay is visible, the tree, list and splitter are disabled. Without a
        /// message, a resource string is shown; with no panel, nothing happens.
        /// </summary>
        private void SetDragPrefetchOverlay(bool isVisible, string? message = null)
        {
            if (pnlLoadingData == null)
                return;

            pnlLoadingData.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            LoadingRing.IsActive = isVisible;
            LoadingDataText.Text = message ?? Localization.GetResString("localizedMessageB94E11A8B1C4");
            tv1.IsEnabled = !isVisible;
            lv1.IsEnabled = !isVisible;
            splitter1.IsEnabled = !isVisible;
        }

        /// <summary>
        /// Files only: folders and null give a null result. GetOrAdd hands every caller with the
        /// same key one shared task, and the cache lives until ClearArchiveViewState runs.
        /// </summary>
        private Task<string?> EnsureDragEntryExtractedAsync(ArcEntry? entry)
        {
            if (entry == null || entry.IsDirectory)
                return Task.FromResult<string?>(null);

            string key = GetDragExtractionCacheKey(entry);
            return dragExtractionCache.GetOrAdd(key, _ => ExtractDragEntryToCacheAsync(entry));
        }

        private async Task<string?> EnsureDragFolderExtractedAsync(ArcEntry folderEntry, string? destinationFolder = null)
        {
            // The archive folder path comes from FileFullFileName, or else from Filepath plus
            // Filename, with trailing separators trimmed so it matches the folder index keys.
            string folderPath = NormalizeArchivePath(folderEntry.FileFullFileName ?? Path.Combine(folderEntry.Filepath ?? string.Empty, folderEntry.Filename ?? string.Empty))
                .TrimEnd('\\', '/');
            string destFolder = destinationFolder ?? GetDragExtractionFolderCachePath(folderEntry);
            // Children whose relative path would land outside destFolder, such as one starting
            // "..\..", are dropped before anything is written.
            var childFiles = GetDragFolderChildFileEntries(folderPath)
                .Where(entry => IsPathInsideFolder(destFolder, Path.Combine(destFolder, GetRelativeDragFolderChildPath(folderPath, entry))))
                .ToList();

            // An existing folder is reused when every child file checks valid; an empty child list
            // also passes, so an existing folder is returned as it is.
            if (Directory.Exists(destFolder) && childFiles.All(entry =>
                    IsCachedDragFileValid(entry, Path.Combine(destFolder, GetRelativeDragFolderChildPath(folderPath, entry)))))
            {
                return destFolder;
            }

            Directory.CreateDirectory(destFolder);
            // Directories are created from the directory index first, so empty folders appear too;
            // any that fall outside destFolder are skipped.
            foreach (string childDirectoryPath in GetDragFolderChildDirectoryPaths(folderPath))
            {
                string childDirectory = Path.Combine(destFolder, GetRelativeArchivePath(folderPath, childDirectoryPath));
                if (!IsPathInsideFolder(destFolder, childDirectory))
                    continue;

                Directory.CreateDirectory(childDirectory);
            }

            foreach (var entry in childFiles)
            {
                string relativePath = GetRelativeDragFolderChildPath(folderPath, entry);
                string destFile = Path.Combine(destFolder, relativePath);
                // Files are extracted one after another, each to its path relative to the archive
                // folder.
                await ExtractDragEntryToFile(entry, destFile).ConfigureAwait(false);
            }

            return destFolder;
        }

        private static bool IsPathInsideFolder(string baseFolder, string candidatePath)
        {
            // Both paths are made absolute first. A relative result of "..", one starting with
            // ".." plus a separator, or a rooted one (another drive) means outside. Example: base
            // C:\t with candidate C:\t\a\..\..\x gives "..\x", so false; the base itself gives
            // ".", so true.
            string relative = Path.GetRelativePath(Path.GetFullPath(baseFolder), Path.GetFullPath(candidatePath));
            return relative != ".." &&
                   !relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal) &&
                   !relative.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal) &&
                   !Path.IsPathRooted(relative);
        }

        private List<ArcEntry> GetDragFolderChildFileEntries(string folderPath)
        {
            string folderIndexKey = NormalizeArchiveFolderKey(folderPath);
            // The stored list itself is returned, not a copy; a missing key gives a new empty
            // list.
            return dragFolderFileIndex.TryGetValue(folderIndexKey, out var entries)
                ? entries
                : new List<ArcEntry>();
        }

        private List<string> GetDragFolderChildDirectoryPaths(string folderPath)
        {
            string folderIndexKey = NormalizeArchiveFolderKey(folderPath);
            return dragFolderDirectoryIndex.TryGetValue(folderIndexKey, out var paths)
                ? paths
                : new List<string>();
        }

        /// <summary>
        /// Strips the folder prefix case-insensitively. With folder "docs", child "docs\sub\a.txt"
        /// gives "sub\a.txt". A child outside the folder, or an empty folder, gives only the file
        /// name: "x\b.txt" gives "b.txt".
        /// </summary>
        private static string GetRelativeArchivePath(string folderPath, string childPath)
        {
            string normalizedFolder = NormalizeArchivePath(folderPath).TrimStart('\\', '/').TrimEnd('\\', '/');
            string normalizedChild = NormalizeArchivePath(childPath).TrimStart('\\', '/');

            if (!string.IsNullOrEmpty(normalizedFolder) &&
                normalizedChild.StartsWith(normalizedFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return normalizedChild.Substring(normalizedFolder.Length + 1);
            }

            return Path.GetFileName(normalizedChild);
        }

        private ArcEntry CreateDragEntryFromZipEntry(ICSharpCode.SharpZipLib.Zip.ZipEntry entry)
        {
            // Zip names use '/', so they are turned into the platform separator before being split
            // into file name and directory.
            string normalizedName = entry.Name.Replace('/', Path.DirectorySeparatorChar);
            return new ArcEntry(
                null,
                Path.GetFileName(normalizedName),
                Path.GetDirectoryName(normalizedName),
                entry.CompressedSize,
                string.Empty,
                entry.Size,
                string.Empty,
                FileUtils.GetRatio(entry.CompressedSize, entry.Size),
                string.Empty,
                entry.DateTime,
                string.Empty,
                string.Empty,
                string.Empty,
                false,
                entry.IsCrypted,
                entry.CompressionMethod.ToString(),
                false,
                string.Empty,
                entry.Crc.ToString("X8"),
                normalizedName);
        }

        private ArcEntry CreateDragEntryFromSevenZipEntry(SevenZip.ArchiveFileInfo entry)
        {
            string normalizedName = GetSevenZipEntryDisplayPath(entry);

            // Sizes are converted from ulong through FileUtils.UlongToLong; the ratio is computed
            // from the unconverted values.
            return new ArcEntry(
                null,
                Path.GetFileName(normalizedName),
                Path.GetDirectoryName(normalizedName),
                FileUtils.UlongToLong(entry.PackedSize),
                string.Empty,
                FileUtils.UlongToLong(entry.Size),
                string.Empty,
                FileUtils.GetRatio(entry.PackedSize, entry.Size),
                string.Empty,
                entry.LastWriteTime,
                string.Empty,
                string.Empty,
                string.Empty,
                false,
                entry.Encrypted,
                entry.Method,
                false,
                string.Empty,
                entry.Crc.ToString("X8"),
                normalizedName);
        }

        private string GetSevenZipEntryDisplayPath(SevenZip.ArchiveFileInfo entry)
        {
            string normalized = entry.FileName;
            normalized = string.IsNullOrWhiteSpace(normalized)
                ? string.Empty
                : normalized.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);

            // A blank name, or the name "???", falls back to a name derived from the archive file.
            if (!string.IsNullOrWhiteSpace(normalized) && normalized != "???")
                return normalized;

            return GetSingleStreamArchiveDisplayName();
        }

        private string GetSingleStreamArchiveDisplayName()
        {
            string archiveFileName = ActiveFile?.Name ?? string.Empty;
            string extension = Path.GetExtension(archiveFileName);

            // For .gz, .bz2 and .z (case-insensitive), the last extension is removed:
            // "notes.txt.gz" gives "notes.txt". Other names are kept whole, and a missing name
            // gives "data".
            if (extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".bz2", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".z", StringComparison.OrdinalIgnoreCase))
            {
                string inferredName = Path.GetFileNameWithoutExtension(archiveFileName);
                if (!string.IsNullOrWhiteSpace(inferredName))
                    return inferredName;
            }

            return string.IsNullOrWhiteSpace(archiveFileName) ? "data" : archiveFileName;
        }

        private ArcEntry CreateDragEntryFromCabEntry(Microsoft.Deployment.Compression.Cab.CabFileInfo entry)
        {
            string normalizedName = GetCabEntryArchivePath(entry);
            long length = entry.Length;

            // Packed and unpacked size are both the entry length, the ratio is 0 and the method is
            // fixed as "MSZIP".
            return new ArcEntry(
                null,
                Path.GetFileName(normalizedName),
                Path.GetDirectoryName(normalizedName),
                length,
                string.Empty,
                length,
                string.Empty,
                0,
                string.Empty,
                entry.LastWriteTime,
                string.Empty,
                string.Empty,
                string.Empty,
                false,
                false,
                "MSZIP",
                false,
                string.Empty,
                string.Empty,
                normalizedName,
                "Windows");
        }

        private static string GetCabEntryArchivePath(Microsoft.Deployment.Compression.Cab.CabFileInfo entry)
        {
            if (entry is null)
                return string.Empty;

            string name = entry.Name ?? string.Empty;
            string folder = entry.Path ?? string.Empty;
            // A blank folder gives just the name. Separators are unified and trimmed at both ends,
            // so "\sub\a.txt" becomes "sub\a.txt".
            string combined = string.IsNullOrWhiteSpace(folder) ? name : Path.Combine(folder, name);
            return combined.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
        }

        private static string GetCabEntryOpenName(Microsoft.Deployment.Compression.Cab.CabFileInfo entry)
        {
            // Always uses backslashes, whatever the platform separator is.
            return GetCabEntryArchivePath(entry).Replace('/', '\\').Replace(Path.DirectorySeparatorChar, '\\');
        }

        private ArcEntry CreateIsoBootEntry(IsoBootImage image)
        {
            // The entry takes the ISO file's own write time, and its packed and unpacked sizes are
            // both the image length; platform value 0xEF is labelled "UEFI", any other "BIOS".
            var fileInfo = File.GetLastWriteTime(ActiveFile.Path);
            string sizeText = FileUtils.FormatSize(image.Length, sSuffixes, pSuffixes);
            return new ArcEntry(
                GetCachedFileIcon(image.Path),
                Path.GetFileName(image.Path),
                Path.GetDirectoryName(image.Path),
                image.Length,
                sizeText,
                image.Length,
                sizeText,
                0,
                "0%",
                fileInfo,
                fileInfo.ToString(),
                "R",
                Localization.GetResString("isoBootImageVirtual"),
                false,
                false,
                "El Torito",
                false,
                "",
                "",
                image.Path,
                image.Platform == 0xEF ? "UEFI" : "BIOS");
        }



    }
}
