/*
 * Handles the work done after a compression or ISO build finishes, along with several main-window
 * menu and tab handlers. The post-compression path takes a parcel and can delete its source files
 * and folders first. It then reduces the parcel's options and paths to one call that runs up to
 * four steps in a fixed order: write a log, write a path list, start a system shutdown, exit the
 * app. A completion toast appears only while the window is minimized, and invoking it or any app
 * notification restores the window through the dispatcher queue. The rest fills the extract-to
 * submenus with recent paths, maps menu tags to known folders for extraction, switches backdrops,
 * builds a 7z archive from in-memory copies of storage items, and closes or reloads tabs.
 */
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Win32;
using Microsoft.Windows.AppNotifications;
using SevenZip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using PridaRo.Utils;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.VisualUtils;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Deletes a parcel's sources, taking plain path lists first and storage objects only as a
        /// fallback. Each delete failure is swallowed so that one locked or missing item does not
        /// stop the rest. No real awaiting happens here, so the work is already done by the time
        /// the returned task is seen.
        /// </summary>
        private static async Task DeleteCompressionSourcesAsync(CompressionParcel parcel)
        {
            if (parcel == null)
            {
                return;
            }

            // One case-insensitive set serves both loops, so a path listed as a file and again as
            // a folder is handled only by the file loop. For example, "C:\A\x.txt" followed by
            // "c:\a\X.TXT" deletes once and skips the second.
            var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // When cFilePaths is null or empty, the Path of each non-null entry in cFiles is used
            // instead; when cFiles is also null, the sequence is empty and nothing is deleted.
            IEnumerable<string> filePaths = parcel.cFilePaths != null && parcel.cFilePaths.Count > 0
                ? parcel.cFilePaths
                : parcel.cFiles?.Where(file => file != null).Select(file => file.Path) ?? Enumerable.Empty<string>();

            IEnumerable<string> folderPaths = parcel.cFolderPaths != null && parcel.cFolderPaths.Count > 0
                ? parcel.cFolderPaths
                : parcel.cFolders?.Where(folder => folder != null).Select(folder => folder.Path) ?? Enumerable.Empty<string>();

            foreach (var filePath in filePaths)
            {
                // HashSet.Add returns false for a path already seen, so blank and repeated paths
                // are skipped before any disk access.
                if (string.IsNullOrWhiteSpace(filePath) || !paths.Add(filePath))
                {
                    continue;
                }

                try
                {
                    // File.Exists is false for a directory, so a folder path placed in the file
                    // list is not deleted by this loop.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch
                {
                    // Ignore file removal issues
                }
            }

            // Folders are removed after files, so a listed file inside a listed folder is gone
            // before the recursive folder delete runs.
            foreach (var folderPath in folderPaths)
            {
                if (string.IsNullOrWhiteSpace(folderPath) || !paths.Add(folderPath))
                {
                    continue;
                }

                try
                {
                    if (Directory.Exists(folderPath))
                    {
                        // The recursive flag removes all nested content; without it,
                        // Directory.Delete throws on a non-empty folder and the catch would leave
                        // the folder in place.
                        Directory.Delete(folderPath, true);
                    }
                }
                catch
                {
                    // Ignore folder removal issues
                }
            }

            // Awaiting a completed task only satisfies the async signature, because the deletion
            // above runs synchronously.
            await Task.CompletedTask;
        }

        /// <summary>
        /// The runtime type of each storage item chooses the delete call: StorageFile goes to
        /// File.Delete and StorageFolder goes to recursive Directory.Delete. Items of any other
        /// type are skipped, as are null, blank and case-insensitive duplicate paths.
        /// </summary>
        private static async Task DeleteCompressionSourcesAsync(IReadOnlyList<IStorageItem> storageItems)
        {
            if (storageItems == null)
            {
                return;
            }

            var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in storageItems)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.Path) || !paths.Add(item.Path))
                {
                    continue;
                }

                try
                {
                    if (item is StorageFile && File.Exists(item.Path))
                    {
                        File.Delete(item.Path);
                    }
                    else if (item is StorageFolder && Directory.Exists(item.Path))
                    {
                        Directory.Delete(item.Path, true);
                    }
                }
                catch
                {
                    // Ignore deletion errors.
                }
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Deletion runs before the finish actions, so the list and log are written after the
        /// sources are gone. A non-empty storageItems list takes priority over the parcel's own
        /// paths for deletion only; the log and list always use the parcel's paths.
        /// </summary>
        private async Task HandlePostCompressionOptionsAsync(CompressionParcel parcel, IReadOnlyList<IStorageItem> storageItems = null)
        {
            if (parcel == null)
            {
                return;
            }

            if (parcel.cDeleteOriginalFiles)
            {
                if (storageItems != null && storageItems.Count > 0)
                {
                    await DeleteCompressionSourcesAsync(storageItems);
                }
                else
                {
                    await DeleteCompressionSourcesAsync(parcel);
                }
            }

            var quit = parcel.cQuitElmeNex;
            var shutdown = parcel.cShutdownSystem;
            var logCompression = parcel.cLogCompression;
            var exportList = parcel.cExportListFiles;
            var sessionFolder = parcel.cSessionFolder;
            // Falls back from cArchivePath to cArchive's path and then to an empty string, so the
            // log line never receives null.
            var archivePath = parcel.cArchivePath ?? parcel.cArchive?.Path ?? string.Empty;
            // Same path-first fallback as the delete helper, but materialized with ToList for the
            // IReadOnlyList parameter; the result is null only when both sources are null, and the
            // finish actions count null as 0 entries.
            var files = parcel.cFilePaths != null && parcel.cFilePaths.Count > 0
                ? parcel.cFilePaths
                : parcel.cFiles?.Where(file => file != null).Select(file => file.Path).ToList();
            var folders = parcel.cFolderPaths != null && parcel.cFolderPaths.Count > 0
                ? parcel.cFolderPaths
                : parcel.cFolders?.Where(folder => folder != null).Select(folder => folder.Path).ToList();

            await RunAdvancedFinishActionsAsync(
                quit,
                shutdown,
                logCompression,
                exportList,
                sessionFolder,
                archivePath,
                files,
                folders);
        }

        /// <summary>
        /// ISO variant: sources are deleted only when a non-empty storageItems list is passed,
        /// because there is no fallback to the parcel's own path lists here.
        /// </summary>
        private async Task HandlePostCompressionOptionsAsync(IsoCreationParcel parcel, IReadOnlyList<IStorageItem> storageItems = null)
        {
            if (parcel == null)
            {
                return;
            }

            if (parcel.DeleteOriginalFiles && storageItems != null && storageItems.Count > 0)
            {
                await DeleteCompressionSourcesAsync(storageItems);
            }

            var quit = parcel.QuitElmeNex;
            var shutdown = parcel.ShutdownSystem;
            var logCompression = parcel.LogCompression;
            var exportList = parcel.ExportListFiles;
            var sessionFolder = parcel.SessionFolder;
            // The created ISO file's path takes the archive path's place in the log.
            var archivePath = parcel.IsoFile?.Path ?? string.Empty;
            var files = parcel.Files?.Where(file => file != null).Select(file => file.Path).ToList();
            // Merges FolderPaths with the paths of non-null Folders and drops case-insensitive
            // duplicates, keeping the first spelling. For example, ["C:\Data"] plus a folder at
            // "c:\data" gives one entry, "C:\Data". FolderPaths and Folders are used without null
            // checks, so both must be non-null.
            var folders = parcel.FolderPaths
                .Concat(parcel.Folders.Where(folder => folder != null).Select(folder => folder.Path))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            await RunAdvancedFinishActionsAsync(
                quit,
                shutdown,
                logCompression,
                exportList,
                sessionFolder,
                archivePath,
                files,
                folders);
        }

        /// <summary>
        /// The steps run in a fixed order of log, list, shutdown, quit, so both files are written
        /// before the machine or the app goes down. The log, list and shutdown steps each catch
        /// their own errors, so a failed write never prevents the later steps.
        /// </summary>
        private async Task RunAdvancedFinishActionsAsync(
            bool quit,
            bool shutdown,
            bool logCompression,
            bool exportList,
            string sessionFolder,
            string archivePath,
            IReadOnlyList<string> files,
            IReadOnlyList<string> folders)
        {
            if (logCompression)
            {
                try
                {
                    // A blank session folder falls back to FileUtils.GetZGTempSessionFolder for
                    // the log.
                    var targetFolder = string.IsNullOrWhiteSpace(sessionFolder)
                        ? FileUtils.GetZGTempSessionFolder()
                        : sessionFolder;
                    // The fixed file name means WriteAllLinesAsync replaces the previous log in
                    // that folder instead of appending to it.
                    var logPath = Path.Combine(targetFolder, "compression.log");
                    // Four lines: the archive path, the file and folder counts with null lists
                    // counted as 0, and the local completion time.
                    var lines = new List<string>
                    {
                        RF("mainCompressionLogArchive", archivePath),
                        RF("mainCompressionLogFiles", files?.Count ?? 0),
                        RF("mainCompressionLogFolders", folders?.Count ?? 0),
                        RF("mainCompressionLogCompleted", DateTime.Now)
                    };

                    await File.WriteAllLinesAsync(logPath, lines);
                }
                catch
                {
                    // Ignore log writing errors.
                }
            }

            if (exportList)
            {
                try
                {
                    // Uses the same folder choice as the log, so both files end up side by side.
                    var listFolder = string.IsNullOrWhiteSpace(sessionFolder)
                        ? FileUtils.GetZGTempSessionFolder()
                        : sessionFolder;
                    var listPath = Path.Combine(listFolder, "files-list.txt");
                    var entries = new List<string>();

                    // Files come first and then folders, one path per line, with blank entries
                    // dropped. For example, files ["a.txt", ""] and folders ["Docs"] write two
                    // lines, "a.txt" and "Docs".
                    foreach (var filePath in files ?? Array.Empty<string>())
                    {
                        if (string.IsNullOrWhiteSpace(filePath))
                        {
                            continue;
                        }
                        entries.Add(filePath);
                    }

                    foreach (var folderPath in folders ?? Array.Empty<string>())
                    {
                        if (string.IsNullOrWhiteSpace(folderPath))
                        {
                            continue;
                        }
                        entries.Add(folderPath);
                    }

                    await File.WriteAllLinesAsync(listPath, entries);
                }
                catch
                {
                    // Ignore list writing errors.
                }
            }

            if (shutdown)
            {
                try
                {
                    // Runs the Windows shutdown command with /s and a zero-second delay; no shell
                    // and no window are used. The process is only started, not waited on, so the
                    // quit step below still runs.
                    Process.Start(new ProcessStartInfo("shutdown", "/s /t 0")
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false
                    });
                }
                catch
                {
                    // Ignore if shutdown fails.
                }
            }

            if (quit)
            {
                // Exits the application; the following completed-task await adds no further work.
                Application.Current.Exit();
                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Does nothing while the window is not minimized. The toast's activation callback goes
        /// through DispatcherQueue so that the restore runs on the window's UI thread.
        /// </summary>
        public void ShowCompressionCompletedToastIfMinimized()
        {
            if (!IsMainWindowMinimized())
            {
                return;
            }

            var title = R("dlgComprProgressCompletedTitle");
            var message = R("dlgComprProgressCompletedMessage");

            DesktopToastHelper.TryShowToast(
                title,
                message,
                () => DispatcherQueue.TryEnqueue(RestoreMainWindowToForeground),
                "compression-completed",
                "compression");
        }

        /// <summary>
        /// Safe to call repeatedly: once registration has succeeded it returns true at once. The
        /// handler is attached before Register; if registration throws it is detached again, so a
        /// later retry does not attach it twice, and false is returned.
        /// </summary>
        private bool InitializeAppNotificationManager()
        {
            if (appNotificationManagerInitialized)
            {
                return true;
            }

            try
            {
                AppNotificationManager.Default.NotificationInvoked += AppNotificationManager_NotificationInvoked;
                AppNotificationManager.Default.Register();
                appNotificationManagerInitialized = true;
            }
            catch
            {
                AppNotificationManager.Default.NotificationInvoked -= AppNotificationManager_NotificationInvoked;
            }

            return appNotificationManagerInitialized;
        }

        /// <summary>
        /// Any invoked notification restores the window, marshalled onto the UI thread.
        /// </summary>
        private void AppNotificationManager_NotificationInvoked(AppNotificationManager sender, AppNotificationActivatedEventArgs args)
        {
            DispatcherQueue.TryEnqueue(RestoreMainWindowToForeground);
        }

        /// <summary>
        /// Reports minimized if either check agrees: Win32 IsIconic on a valid handle, or else an
        /// OverlappedPresenter whose state is Minimized. Any other presenter type counts as not
        /// minimized.
        /// </summary>
        private bool IsMainWindowMinimized()
        {
            var hwnd = WindowNative.GetWindowHandle(this);
            if (hwnd != IntPtr.Zero && IsIconic(hwnd))
            {
                return true;
            }

            return AppWindow?.Presenter is OverlappedPresenter presenter && presenter.State == OverlappedPresenterState.Minimized;
        }

        /// <summary>
        /// Restores through WinUIEx first and then through Win32 calls on the handle. Setting
        /// HWND_TOPMOST and then HWND_NOTOPMOST raises the window above the others and then clears
        /// the always-on-top flag, leaving it at the top of the z-order without pinning it there;
        /// SWP_NOSIZE and SWP_NOMOVE keep its bounds. Activate runs last to give it focus.
        /// </summary>
        public void RestoreMainWindowToForeground()
        {
            this.Restore();
            this.BringToFront();

            var hwnd = WindowNative.GetWindowHandle(this);
            if (hwnd != IntPtr.Zero)
            {
                ShowWindow(hwnd, SW_RESTORE);
                BringWindowToTop(hwnd);
                SetForegroundWindow(hwnd);
                SetWindowPos(hwnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
                SetWindowPos(hwnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            }

            this.Activate();
        }

        /// <summary>
        /// Both submenus keep their first seven fixed items; everything from index 7 onward is
        /// removed first, so reopening the menu does not pile up duplicate recent-path entries.
        /// Item 6 is hidden unless at least one path follows it. Each submenu must hold at least
        /// seven items or the indexing throws.
        /// </summary>
        public async Task BuildExtractMenu()
        {
            while (mnuExtrAllFilesTo.Items.Count > 7)
                mnuExtrAllFilesTo.Items.RemoveAt(7);
            while (mnuExtrSelFilesTo.Items.Count > 7)
                mnuExtrSelFilesTo.Items.RemoveAt(7);

            mnuExtrAllFilesTo.Items[6].Visibility = Visibility.Collapsed;
            mnuExtrSelFilesTo.Items[6].Visibility = Visibility.Collapsed;
            // The number of recent paths requested comes from prefs.AdvancedMruPathsLimit.
            var paths = await DbUtils.GetMruPaths(prefs.AdvancedMruPathsLimit);

            if (paths != null)
            {
                // On an empty list the method returns with item 6 still collapsed; a null result
                // skips the block with the same outcome.
                if (paths.Count <= 0) return;

                mnuExtrAllFilesTo.Items[6].Visibility = Visibility.Visible;
                mnuExtrSelFilesTo.Items[6].Visibility = Visibility.Visible;

                foreach (var path in paths)
                {
                    // The label shows only the last path segment. For example, "C:\Users\Me\Out"
                    // becomes "(...)\Out", while a path ending in a separator gives an empty last
                    // part and the label "(...)\".
                    var parts = path.Split(Path.DirectorySeparatorChar);

                    var menuItemText = $"(...){Path.DirectorySeparatorChar}{parts.Last()}";

                    // Each path gets two separate items because an item can sit in only one menu.
                    // Tag carries the full path that the click handler uses as the destination,
                    // and the tooltip shows that full path.
                    var mnu1 = new MenuFlyoutItem
                    {
                        Text = menuItemText,
                        Tag = path,
                        Icon = new FontIcon { Glyph = "\uE8B7" }
                    };
                    mnu1.Click += mnuExtrAllItems_Click;
                    ToolTipService.SetToolTip(mnu1, new ToolTip { Content = path });
                    mnuExtrAllFilesTo.Items.Add(mnu1);

                    var mnu2 = new MenuFlyoutItem
                    {
                        Text = menuItemText,
                        Tag = path,
                        Icon = new FontIcon { Glyph = "\uE8B7" }
                    };
                    mnu2.Click += MnuExtractSelItem_Click;
                    ToolTipService.SetToolTip(mnu2, new ToolTip { Content = path });
                    mnuExtrSelFilesTo.Items.Add(mnu2);
                }
            }
        }

        /// <summary>
        /// A Tag that starts with "mnu" is mapped to a known folder; any other Tag is used as the
        /// destination path itself. An unknown "mnu" tag leaves dest empty, and extraction still
        /// starts with that empty value. Tag must be non-null for the ToString call.
        /// </summary>
        private void MnuExtractSelItem_Click(object sender, RoutedEventArgs e)
        {
            MenuFlyoutItem item = sender as MenuFlyoutItem;

            string dest = "";

            if (item.Tag.ToString().StartsWith("mnu"))
            {
                switch (item.Tag as string)
                {
                    case "mnuDesktop":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        break;
                    case "mnuDownloads":
                        dest = GetDownloadsPath();
                        break;
                    case "mnuDocuments":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                        break;
                    case "mnuPictures":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                        break;
                    case "mnuMusic":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                        break;
                    case "mnuVideo":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                dest = item.Tag.ToString();
            }

            //extract the selected items of the current tab to the selected path
            var tabpage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            // Extracts only the selected entries of the current tab, with the second argument
            // false.
            tabpage.BeginExtraction(CorePage.cpExtractionMode.cExModeSelected, false, dest);

            return;
        }

        /// <summary>
        /// Rebuilds the recent-path entries on each opening so they reflect the current list.
        /// </summary>
        private void mnuExtrSelFilesTo_Opening(object sender, object e)
        {
            BuildExtractMenu();
        }

        /// <summary>
        /// Uses the same tag-to-folder mapping as the selected-items handler, but extracts every
        /// entry of the tab and passes an extra true argument.
        /// </summary>
        private void mnuExtrAllItems_Click(object sender, RoutedEventArgs e)
        {
            MenuFlyoutItem item = sender as MenuFlyoutItem;

            string dest = "";

            if (item.Tag.ToString().StartsWith("mnu"))
            {
                switch (item.Tag as string)
                {
                    case "mnuDesktop":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        break;
                    case "mnuDownloads":
                        dest = GetDownloadsPath();
                        break;
                    case "mnuDocuments":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                        break;
                    case "mnuPictures":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                        break;
                    case "mnuMusic":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                        break;
                    case "mnuVideo":
                        dest = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                dest = item.Tag.ToString();
            }

            //extract all items of the current tab to the selected path
            var tabpage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            tabpage.BeginExtraction(CorePage.cpExtractionMode.cExModeAll, false, dest, true);
        }

        /// <summary>
        /// The four backdrop handlers apply a backdrop and store its index in prefs: Mica 0,
        /// MicaAlt 1, DesktopAcrylic 2, None 3. That numbering must stay in step with whatever
        /// reads AppearanceWindowBackdrop.
        /// </summary>
        private void mnuBdMica_Click(object sender, RoutedEventArgs e)
        {
            TrySetSystemBackdrop(this, BackdropType.bdMica);
            prefs.AppearanceWindowBackdrop = 0;
        }

        private void mnuBdMicaAlt_Click(object sender, RoutedEventArgs e)
        {
            TrySetSystemBackdrop(this, BackdropType.bdMicaAlt);
            prefs.AppearanceWindowBackdrop = 1;
        }

        private void mnuBdAcrylic_Click(object sender, RoutedEventArgs e)
        {
            TrySetSystemBackdrop(this, BackdropType.bdDesktopAcrylic);
            prefs.AppearanceWindowBackdrop = 2;
        }

        private void mnuBdDefault_Click(object sender, RoutedEventArgs e)
        {
            TrySetSystemBackdrop(this, BackdropType.bdNone);
            prefs.AppearanceWindowBackdrop = 3;
        }

        private async void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            // The handler is async only by signature; DoHelpAbout is called without awaiting.
            DoHelpAbout();
        }

        /// <summary>
        /// Every file is read fully into a MemoryStream and keyed by its relative entry name, and
        /// then all streams are compressed in one pass with LZMA at the Ultra level. Memory use
        /// therefore grows with the total size of the inputs. File.Create replaces any existing
        /// file at archivePath.
        /// </summary>
        public async Task Create7zFromStorageItemsAsync(List<IStorageItem> items, string archivePath)
        {
            var compressor = new SevenZipCompressor
            {
                CompressionMethod = CompressionMethod.Lzma,
                CompressionLevel = CompressionLevel.Ultra
            };

            var streamDict = new Dictionary<string, Stream>();

            foreach (var item in items)
            {
                // An empty starting path makes each top-level item's own name the root of its
                // entries.
                await AddItemRecursiveAsync(item, streamDict, "");
            }

            // Create the actual 7z file on disk
            using (var fs = File.Create(archivePath))
            {
                // The FileStream is closed when the using block ends, after the whole dictionary
                // has been written.
                compressor.CompressStreamDictionary(streamDict, fs);
            }

            // Important: clean up the memory streams
            foreach (var kvp in streamDict)
            {
                // The memory streams are released only after compression has finished, because the
                // compressor reads them during the call above.
                kvp.Value.Dispose();
            }
        }

        /// <summary>
        /// Files become dictionary entries; folders recurse into their children with the folder's
        /// name appended to the path. For example, folder "Docs" holding "Sub\b.txt" yields the
        /// entry "Docs\Sub\b.txt". Empty folders add no entry, and items of other types are
        /// ignored.
        /// </summary>
        private async Task AddItemRecursiveAsync(IStorageItem item, Dictionary<string, System.IO.Stream> dict, string relativePath)
        {
            if (item is Windows.Storage.StorageFile file)
            {
                // A file that cannot be read stops the archive build with the read error.
                using (var stream = await file.OpenStreamForReadAsync())
                {
                    var memoryStream = new MemoryStream();
                    await stream.CopyToAsync(memoryStream);
                    // Rewinds the copy so the compressor reads from the first byte and not from
                    // the end left by CopyToAsync.
                    memoryStream.Position = 0;
                    // Entry names are relative paths built from folder names; two items that
                    // resolve to the same name make Add throw, and that exception is passed on
                    // to the caller.
                    dict.Add(Path.Combine(relativePath, file.Name), memoryStream);
                }
            }
            else if (item is Windows.Storage.StorageFolder folder)
            {
                var contents = await folder.GetItemsAsync();
                foreach (var child in contents)
                {
                    await AddItemRecursiveAsync(child, dict, Path.Combine(relativePath, folder.Name));
                }
            }
        }

        /// <summary>
        /// Does nothing when no page belongs to the selected tab.
        /// </summary>
        private async void mnuRemoveMacOsMetadata_Click(object sender, RoutedEventArgs e)
        {
            var currentPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            if (currentPage == null)
                return;

            await currentPage.RemoveMacOsMetadataFromZipAsync();
        }

        /// <summary>
        /// Shown only when the startup cleanup reclaimed a positive number of bytes; the byte count
        /// is formatted by FileUtils.FormatSize with the window's suffix tables and placed into the
        /// message text.
        /// </summary>
        private void ShowStartupCleanupInfoBar()
        {
            var recoveredBytes = App.StartupCleanupBytes;
            if (recoveredBytes <= 0)
            {
                return;
            }

            ibStartupCleanupInfoBar.Title = R("startupCleanupInfoBarTitle");
            ibStartupCleanupInfoBar.Message = string.Format(
                R("startupCleanupInfoBarMessage"),
                FileUtils.FormatSize(recoveredBytes, sSuffixes, pSuffixes));
            ibStartupCleanupInfoBar.Severity = Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational;

            // Opened through OpenInfoBarWithTimeout, not opened directly.
            OpenInfoBarWithTimeout(ibStartupCleanupInfoBar);
        }

        /// <summary>
        /// Finds the first tab whose StorageFile tag path matches arcName case-insensitively; tabs
        /// without a StorageFile tag are skipped. The visible tab reloads now with its current
        /// filter, while a hidden tab is only marked as changed. The loop stops at the first match
        /// even when that tab's content is not a CorePage.
        /// </summary>
        public async Task ReloadTabPageOfAsync(string arcName)
        {
            foreach (TabViewItem currentTab in tab1.TabItems)
            {
                var currentArchive = currentTab.Tag as StorageFile;
                if (currentArchive == null || !string.Equals(currentArchive.Path, arcName, StringComparison.OrdinalIgnoreCase))
                    continue;

                var tabpage = currentTab.Content as CorePage;
                if (tabpage != null)
                {
                    // Refresh the page if it is currently visible.
                    // This reloads the archive content immediately after the nested operation.
                    if (ReferenceEquals(tab1.SelectedItem, currentTab))
                    {
                        await tabpage.ReloadCurrentArchiveContentsAsync(tabpage.PathFilter);
                    }
                    else
                    {
                        tabpage.MarkArchiveContentsChanged();
                    }
                }

                break;
            }

            return;
        }

        /// <summary>
        /// Removes the first recent-tab entry whose tabArcPath equals the closing tab's Name,
        /// compared case-sensitively. The break is required because continuing a foreach after
        /// Remove throws when the enumerator moves again.
        /// </summary>
        private void tab1_TabCloseRequested(TabView sender, TabViewTabCloseRequestedEventArgs args)
        {
            foreach (var item in mruTabEntries)
            {
                if (args.Tab.Name == item.tabArcPath)
                {
                    mruTabEntries.Remove(item);
                    break;
                }
            }
        }

        private void WindowEx_ZOrderChanged(object sender, ZOrderInfo e)
        {
            if (tab1.TabItems.Count > 0)
            {
                var currentPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

                return;
            }
        }

        private void lvHomeMru_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Requires a selected tab whose Tag is a StorageFile, or the cast throws. The steps are:
        /// record the event with the file path, run the page operation, suffix the tab header onto
        /// the display name, clear tabArchiveName, then reload the contents with an empty filter so
        /// the new entry names appear.
        /// </summary>
        private async void mnuObfuscateZip_Click(object sender, RoutedEventArgs e)
        {
            var currentFile = (StorageFile)(tab1.SelectedItem as TabViewItem).Tag;

            TrackEvent("mnuObfuscateZip_Click",
                "Entry",
                new Dictionary<string, string> { { "currentFile", currentFile.Path } }
            );

            GetCurrentCorePage().DoObfuscateZip();
            (tab1.SelectedItem as TabViewItem).Header = currentFile.DisplayName + " (filenames obfuscated)";
            tabArchiveName = "";
            await GetCurrentCorePage().ReloadCurrentArchiveContentsAsync(string.Empty);
        }

        /// <summary>
        /// Skips the test-and-repair step when no page belongs to the selected tab.
        /// </summary>
        private async void mnuTestRepairZip_Click(object sender, RoutedEventArgs e)
        {
            var currentPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            if (currentPage != null)
                await currentPage.TestAndRepairZipAsync();
        }

        /// <summary>
        /// Skips the nested-archive dialog when no page belongs to the selected tab.
        /// </summary>
        private async void mnuShowNestedArchives_Click(object sender, RoutedEventArgs e)
        {
            var currentPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            if (currentPage != null)
                await currentPage.ShowNestedArchivesDialogAsync();
        }

        /// <summary>
        /// CloseCurrentTab is synchronous; the async modifier has no effect here.
        /// </summary>
        private async void mnuBtnCloseCurrent_Click(object sender, RoutedEventArgs e)
        {
            CloseCurrentTab();
        }

        private async void mnuBtnCloseAllTabs_Click(object sender, RoutedEventArgs e)
        {
            await CloseAllTabsAsync();
        }

        private async void mnuBtnCloseOtherTabs_Click(object sender, RoutedEventArgs e)
        {
            if (tab1.SelectedItem is TabViewItem selectedTab)
            {
                // Create a copy of the items to avoid modifying collection while iterating
                var tabsToClose = tab1.TabItems
                    .OfType<TabViewItem>()
                    .Where(tab => tab != selectedTab)
                    .ToList();

                foreach (var tab in tabsToClose)
                {
                    // Each chain is closed and awaited before the next begins, so the tab closes
                    // never overlap; nothing is closed when no tab is selected.
                    await CloseNestedTabChainAsync(tab);                            
                }
            }
        }

        private void mnuBtnCloseOpotions_Opening(object sender, object e)
        {
            // Refreshes the close items' state on each opening so it matches the current tabs.
            UpdateCloseMenuState();
        }
    }
}
