/*
 * Converts the archive or disc image open in the selected tab into another archive format, and
 * also handles the work-panel and home-panel info bars, the export menu entries and some window
 * layout. A conversion runs in this order: check the source, pick the type, choose the
 * destination, ask for the level, show the working dialog, then call ConvertArchiveAsync. That
 * method extracts into a per-run temporary folder, reading ISO images through DiscUtils with a
 * 7-Zip fallback, and then recompresses the folder with SevenZipSharp. Info bars share
 * infoBarTimeoutTimers, which holds one auto-close DispatcherTimer per InfoBar. Every info bar
 * change is queued on the window's DispatcherQueue.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using Microsoft.Windows.AppLifecycle;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using WinRT;
using WinUIEx;
using Windows.Graphics.Imaging;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI.Popups;
using System.Drawing;
using IO = System.IO;
using SevenZip;
using static PridaRo.CorePage;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;
using SevenZipExtractor = SevenZip.SevenZipExtractor;
using PathIO = System.IO.Path;
using PridaRo.Utils;
using PridaRo.Dialogs;
using ICSharpCode.SharpZipLib.Zip;
using static System.Net.Mime.MediaTypeNames;
using Windows.Security.Cryptography;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.Data.Sqlite;
using WinRT.Interop;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Shows the nested-archives menu entry only when the page passed in is the one in the
        /// selected tab. Calls from pages in background tabs are ignored, so they cannot change the
        /// menu shown for another page.
        /// </summary>
        public void RefreshNestedArchiveTools(CorePage page)
        {
            var current = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            if (current == null || current != page)
                return;

            mnuShowNestedArchives.Visibility = page.HasNestedArchives
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the same selected-tab guard. Export and share are enabled only once the page
        /// reports ArchiveLoaded, and the SFX menu state is then re-evaluated from the same page
        /// state.
        /// </summary>
        public void RefreshFileListExportAvailability(CorePage page)
        {
            var current = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (current == null || current != page)
                return;

            mnuExportFileList.IsEnabled = page.ArchiveLoaded;
            mnuShareArchive.IsEnabled = page.ArchiveLoaded;
            UpdateSfxAvailability();
        }

        /// <summary>
        /// Returns null for a missing tab item or one whose Content is not a CorePage. The
        /// try/catch also turns any exception from reading Content into null, so callers only need
        /// a null check.
        /// </summary>
        private CorePage GetCurrentCorePage(TabViewItem dItem)
        {
            if (dItem == null) return null;
            try { return dItem.Content as CorePage; } catch { return null; }
        }


        /// <summary>
        /// Each early return ends the command with no message: no page, no file on disk, an empty
        /// archive type, a cancelled save picker, or a negative (cancelled) compression level.
        /// Failures after the working dialog opens produce both an error info bar and a message
        /// box.
        /// </summary>
        private async void mnuConvertIso_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page == null)
                return;

            var sourcePath = page.ActiveFile?.Path;
            if (string.IsNullOrWhiteSpace(sourcePath) || !IO.File.Exists(sourcePath))
                return;

            // The returned type string is used both as the extension offered in the save picker
            // and as the key that picks the SevenZipSharp output format.
            var archiveType = GetConversionSevenZipArchiveType(sourcePath);
            if (string.IsNullOrWhiteSpace(archiveType))
                return;

            // The source file name is passed as the picker's file-type label, so it appears inside
            // the file-type choice text.
            var destinationFile = await PickIsoConversionDestinationAsync(sourcePath, archiveType, Path.GetFileName(sourcePath));
            if (destinationFile == null)
                return;

            var destinationPath = destinationFile.Path;

            // The level is asked before the working dialog opens: one ContentDialog at a time.
            var compressionLevel = await AskIsoSevenZipConversionOptionsAsync(archiveType);
            if (compressionLevel < 0)
                return;

            // workingDialogShown records whether ShowAsync was started, so the catch block knows
            // whether it has a dialog task to wait for.
            var workingDialog = CreateIsoConversionWorkingDialog();
            var workingDialogShown = false;
            Task<ContentDialogResult> workingDialogTask = null;

            try
            {
                // ShowAsync is started but not awaited, so the working dialog stays up while the
                // conversion runs; it is hidden when the conversion returns. The task completes
                // only when the dialog closes.
                workingDialogTask = workingDialog
                    .ShowAsync()
                    .AsTask();
                workingDialogShown = true;

                // Returns false when extraction yields nothing usable. Any exception, such as an
                // unsupported format, goes to the catch block, and the temporary folder has
                // already been removed by then.
                var convertedArchive = await ConvertArchiveAsync(
                    sourcePath,
                    destinationPath,
                    archiveType,
                    compressionLevel);
                workingDialog.Hide();

                if (!convertedArchive)
                {
                    // The save picker can leave an empty file at the destination. Only a
                    // zero-length file is removed, so a partly written archive is not deleted
                    // here.
                    DeleteEmptyArchivePlaceholder(destinationPath);
                    ShowInfoBarNotification(
                        ibWorkPanelInfoBar,
                        "archiveConversionErrorTitle",
                        "archiveConversionErrorMessage",
                        InfoBarSeverity.Error);

                    // Polls every 100 ms until the working dialog is no longer visible or its
                    // ShowAsync task has finished, so the message box is not opened while the
                    // hidden dialog still counts as the open ContentDialog.
                    while (workingDialog.Visibility == Visibility.Visible &&
                           !workingDialogTask.IsCompleted)
                    {
                        await Task.Delay(100);
                    }

                    await ShowMessageBoxNotification(
                        "archiveConversionErrorTitle",
                        "archiveConversionErrorMessage");
                    return;
                }

                // Same wait on the success path, so the success info bar appears only after the
                // working dialog has closed.
                while (workingDialog.Visibility == Visibility.Visible &&
                       !workingDialogTask.IsCompleted)
                {
                    await Task.Delay(100);
                }

                ShowArchiveConversionSuccessInfoBar(sourcePath, destinationPath);
            }
            catch (Exception ex)
            {
                // On an exception, the info bar is opened with the extra false argument, an
                // application error bar is queued, and the user also gets a message box.
                DeleteEmptyArchivePlaceholder(destinationPath);
                ShowInfoBarNotification(
                    ibWorkPanelInfoBar,
                    "archiveConversionErrorTitle",
                    "archiveConversionErrorMessage",
                    InfoBarSeverity.Error,
                    false);
                ShowApplicationError(ex);

                // If the dialog was started, it is hidden and its task awaited so it has fully
                // closed before the message box opens. If not, the generic error box is shown
                // directly.
                if (workingDialogShown)
                {
                    workingDialog.Hide();
                    await workingDialogTask;

                    await ShowMessageBoxNotification(
                        "archiveConversionErrorTitle",
                        ex.Message);
                }
                else
                    await ShowMessageBoxError(ex);
            }
        }

        /// <summary>
        /// Picks the start name and folder for the save picker. For a non-ISO source these come
        /// from the source path. For an .iso, a sibling archive-tree JSON that names
        /// SourceArchivePath supplies them instead. For example, image.iso whose tree names
        /// E:\src\pack.rar suggests "pack" in E:\src. A missing file, an empty path or unreadable
        /// JSON falls back to GetDefaultArchiveSuggestion.
        /// </summary>
        private async Task<StorageFile> PickIsoConversionDestinationAsync(string isoPath, string @extension, string fileTypeLabel)
        {
            var picker = new FileSavePicker();
            InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(this));
            string suggestedBaseName;
            string lastDirectory;

            if (!IO.Path.GetExtension(isoPath).Equals(".iso", StringComparison.OrdinalIgnoreCase))
            {
                suggestedBaseName = Path.GetFileNameWithoutExtension(isoPath);
                lastDirectory = Path.GetDirectoryName(isoPath) ?? string.Empty;
            }
            else
            {
                var mountJson = GetSiblingArchiveTreeJsonPath(isoPath);
                if (File.Exists(mountJson))
                {
                    try
                    {
                        var tree = System.Text.Json.JsonSerializer.Deserialize<MountedIsoArchiveTree>(File.ReadAllText(mountJson));
                        var sourcePath = tree?.SourceArchivePath;
                        if (!string.IsNullOrWhiteSpace(sourcePath))
                        {
                            suggestedBaseName = Path.GetFileNameWithoutExtension(sourcePath);
                            lastDirectory = Path.GetDirectoryName(sourcePath) ?? string.Empty;
                        }
                        else
                            GetDefaultArchiveSuggestion(out suggestedBaseName, out lastDirectory);
                    }
                    catch
                    {
                        GetDefaultArchiveSuggestion(out suggestedBaseName, out lastDirectory);
                    }
                }
                else
                    GetDefaultArchiveSuggestion(out suggestedBaseName, out lastDirectory);
            }

            // Both branches set the start location to Desktop; lastDirectory is only checked for
            // existence and resolved to a StorageFolder.
            if (!string.IsNullOrWhiteSpace(lastDirectory) && Directory.Exists(lastDirectory))
            {
                var lastFolder = await StorageFolder.GetFolderFromPathAsync(lastDirectory);
                if (lastFolder != null)
                    picker.SuggestedStartLocation = PickerLocationId.Desktop;
            }
            else
                picker.SuggestedStartLocation = PickerLocationId.Desktop;

            // TrimStart removes every leading dot and then exactly one is added, so "7z" and ".7z"
            // both give the filter ".7z". The label shows the extension in upper case, for example
            // "(7Z)".
            picker.FileTypeChoices.Add($"ElmeNex {fileTypeLabel} archive ({extension.ToUpperInvariant()})", new List<string> { "." + extension.TrimStart('.') });
            picker.SuggestedFileName = EnsureArchiveExtension(suggestedBaseName, extension);

            return await picker.PickSaveFileAsync();
        }

        /// <summary>
        /// Opens the work-panel bar as a success with both file names and an Open button for the
        /// new archive. It auto-closes after the shared 30-second timeout.
        /// </summary>
        private void ShowArchiveConversionSuccessInfoBar(string sourcePath, string archivePath)
        {
            ibWorkPanelInfoBar.Title = R("archiveConversionCompleted");
            ibWorkPanelInfoBar.Message = RF("archiveConversionCompletedMessage",
                Path.GetFileName(sourcePath),
                Path.GetFileName(archivePath));
            ibWorkPanelInfoBar.Severity = InfoBarSeverity.Success;
            ibWorkPanelInfoBar.ActionButton = CreateOpenConvertedArchiveButton(archivePath);
            OpenInfoBarWithTimeout(ibWorkPanelInfoBar);
        }

        /// <summary>
        /// Keeps one timer per InfoBar in infoBarTimeoutTimers. Any earlier timer for the same bar
        /// is stopped first, so an older countdown cannot close a newer message early. Each tick
        /// stops its own timer, so a bar is closed at most once per call.
        /// </summary>
        private void OpenInfoBarWithTimeout(InfoBar infoBar)
        {
            if (infoBarTimeoutTimers.TryGetValue(infoBar, out var existingTimer))
            {
                existingTimer.Stop();
            }

            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(30)
            };

            timer.Tick += (_, _) =>
            {
                timer.Stop();
                infoBar.IsOpen = false;
            };

            // Replaces the dictionary entry; the stopped timer is no longer referenced from here.
            infoBarTimeoutTimers[infoBar] = timer;

            // Display then start the timer
            infoBar.IsOpen = true;
            timer.Start();
        }

        /// <summary>
        /// Like the export handlers below, this only forwards the request to the active tab's page
        /// and does nothing when no CorePage is selected.
        /// </summary>
        private async void mnuExportFileListPdf_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListPdfAsync();
            }
        }

        private async void mnuExportFileListTxt_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListTxtAsync();
            }
        }

        private async void mnuExportFileListExcel_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListToExcelAsync();
            }
        }

        /// <summary>
        /// The XML, JSON and SQL exports share one page method and differ only in the
        /// ArchiveFileListStructuredFormat value passed.
        /// </summary>
        private async void mnuExportFileListXml_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListStructuredAsync(ArchiveFileListStructuredFormat.Xml);
            }
        }

        private async void mnuExportFileListJson_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListStructuredAsync(ArchiveFileListStructuredFormat.Json);
            }
        }

        private async void mnuExportFileListSql_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListStructuredAsync(ArchiveFileListStructuredFormat.Sql);
            }
        }

        private async void mnuExportFileListHtml_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            if (page != null)
            {
                await page.ExportFileListToHtmlAsync();
            }
        }

        /// <summary>
        /// Can be called from any thread because the work is queued on the dispatcher. The target
        /// is the work-panel bar while WorkPanel is visible, otherwise the home-panel bar. A
        /// pending auto-close is stopped first. With autoClose false the bar stays open until it is
        /// dismissed or replaced; with true it closes after 30 seconds.
        /// </summary>
        public void ShowOperationInfoBar(
            string title,
            string message,
            InfoBarSeverity severity = InfoBarSeverity.Informational,
            bool isClosable = true,
            bool autoClose = true)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                var infoBar = WorkPanel.Visibility == Visibility.Visible
                    ? ibWorkPanelInfoBar
                    : ibHomePanelInfoBar;

                if (infoBarTimeoutTimers.TryGetValue(infoBar, out var timer))
                {
                    timer.Stop();
                }

                infoBar.Title = title;
                infoBar.Message = message;
                infoBar.Severity = severity;
                infoBar.IsClosable = isClosable;
                infoBar.ActionButton = null;
                infoBar.IsOpen = true;

                if (autoClose)
                {
                    OpenInfoBarWithTimeout(infoBar);
                }
            });
        }

        /// <summary>
        /// Null exceptions and cancellations are ignored. Otherwise the exception message is
        /// formatted into the localized error text, and the bar always auto-closes after 30
        /// seconds.
        /// </summary>
        public void ShowApplicationError(Exception exception)
        {
            if (exception == null || exception is OperationCanceledException)
                return;

            DispatcherQueue.TryEnqueue(() =>
            {
                var infoBar = WorkPanel.Visibility == Visibility.Visible
                    ? ibWorkPanelInfoBar
                    : ibHomePanelInfoBar;

                infoBar.Title = GetResString("applicationUnexpectedErrorTitle");
                infoBar.Message = string.Format(GetResString("applicationUnexpectedErrorMessage"), exception.Message);
                infoBar.Severity = InfoBarSeverity.Error;
                infoBar.IsClosable = true;
                infoBar.ActionButton = null;
                OpenInfoBarWithTimeout(infoBar);
            });
        }

        /// <summary>
        /// The nullable flag selects one of three states. Null means in progress: the bar is not
        /// closable and no timer is started, so it stays until the next call. True means success
        /// and false means error; both are closable and auto-close after 30 seconds.
        /// </summary>
        public void ShowNestedArchiveSynchronization(string entryPath, bool? succeeded = null)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                if (infoBarTimeoutTimers.TryGetValue(ibWorkPanelInfoBar, out var timer))
                {
                    timer.Stop();
                }

                ibWorkPanelInfoBar.ActionButton = null;
                // A progress message cannot be dismissed by the user, while a final result can.
                ibWorkPanelInfoBar.IsClosable = succeeded.HasValue;

                if (!succeeded.HasValue)
                {
                    ibWorkPanelInfoBar.Title = GetResString("nestedSyncProgressTitle");
                    ibWorkPanelInfoBar.Message = string.Format(GetResString("nestedSyncProgressMessage"), entryPath);
                    ibWorkPanelInfoBar.Severity = InfoBarSeverity.Informational;
                    ibWorkPanelInfoBar.IsOpen = true;
                    return;
                }

                if (succeeded.Value)
                {
                    ibWorkPanelInfoBar.Title = GetResString("nestedSyncSuccessTitle");
                    ibWorkPanelInfoBar.Message = string.Format(GetResString("nestedSyncSuccessMessage"), entryPath);
                    ibWorkPanelInfoBar.Severity = InfoBarSeverity.Success;
                    OpenInfoBarWithTimeout(ibWorkPanelInfoBar);
                    return;
                }

                ibWorkPanelInfoBar.Title = GetResString("nestedSyncErrorTitle");
                ibWorkPanelInfoBar.Message = string.Format(GetResString("nestedSyncErrorMessage"), entryPath);
                ibWorkPanelInfoBar.Severity = InfoBarSeverity.Error;
                OpenInfoBarWithTimeout(ibWorkPanelInfoBar);
            });
        }

        /// <summary>
        /// The archive path is carried in the button's Tag, so one shared click handler serves
        /// every button created here.
        /// </summary>
        private Button CreateOpenConvertedArchiveButton(string archivePath)
        {
            var openButton = new Button
            {
                Content = R("mainOpenArchive"),
                Tag = archivePath
            };

            openButton.Click += OpenConvertedArchiveButton_Click;
            return openButton;
        }

        private async void OpenConvertedArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            // The property pattern accepts only a Button whose Tag is a string, and binds that
            // string as the path to open.
            if (sender is not Button { Tag: string archivePath })
                return;

            await OpenActivationPathAsync(archivePath);
        }

        /// <summary>
        /// Deletes the destination only when it exists and is zero bytes long. Any I/O error is
        /// swallowed so the caller's error message stays the one shown.
        /// </summary>
        private static void DeleteEmptyArchivePlaceholder(string archivePath)
        {
            try
            {
                if (File.Exists(archivePath) && new FileInfo(archivePath).Length == 0)
                    File.Delete(archivePath);
            }
            catch
            {
                // Keep the original conversion error as the user-facing failure.
            }
        }

        /// <summary>
        /// Asks for the level using the destination's extension without its dot. A negative answer
        /// means cancel and returns false before any extraction starts.
        /// </summary>
        private async Task<bool> ConvertArchiveWithCompressionDialogAsync(
            string sourcePath,
            StorageFile destinationFile,
            string archiveType)
        {
            int compressionLevel = await AskCompressionLevelAsync(destinationFile.FileType.TrimStart('.'));
            if (compressionLevel < 0)
                return false;

            return await ConvertArchiveAsync(sourcePath, destinationFile.Path, archiveType, compressionLevel);
        }

        /// <summary>
        /// Builds a dialog with an indeterminate progress bar mirrored to the taskbar and a
        /// localized message. No buttons are set, and the caller closes it with Hide(). XamlRoot
        /// comes from the window content, which a ContentDialog needs before it can be shown.
        /// </summary>
        private Microsoft.UI.Xaml.Controls.ContentDialog CreateIsoConversionWorkingDialog()
        {
            var content = new StackPanel
            {
                Spacing = 12
            };

            content.Children.Add(new ElmeNex.BetterProgressBar.BetterProgressBar
            {
                IsIndeterminate = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ProgressState = ElmeNex.BetterProgressBar.ProgressBarState.Indeterminate,
                ShowPercentage = false,
                SyncTaskbar = true,
                IsEnabled = true
            });

            content.Children.Add(new TextBlock
            {
                Text = StringUtils.GetResString("archiveConversionWorkingMessage"),
                TextWrapping = TextWrapping.Wrap
            });

            return new Microsoft.UI.Xaml.Controls.ContentDialog
            {
                XamlRoot = this.Content.XamlRoot,
                Title = StringUtils.GetResString("archiveConversionWorkingTitle"),
                Content = content
            };
        }

        /// <summary>
        /// Works in &lt;session&gt;\iso-conversion\&lt;32-hex-digit GUID&gt;\extract, so parallel
        /// conversions never share a folder. It extracts, deletes any existing destination, then
        /// compresses. The finally block removes the whole work folder, including any intermediate
        /// tar, on success, failure or exception.
        /// </summary>
        private async Task<bool> ConvertArchiveAsync(string sourcePath, string destinationPath, string archiveType, int compressionLevel)
        {
            var workGuid = Guid.NewGuid().ToString("N");
            var sessionRoot = FileUtils.CreateSessionFolder(out _);
            var workRoot = Path.Combine(sessionRoot, "iso-conversion", workGuid);
            var extractRoot = Path.Combine(workRoot, "extract");

            try
            {
                // A negative level is treated as cancel, even when the caller did not check it
                // first.
                if (compressionLevel < 0)
                    return false;

                var extractedArchive = await ExtractArchiveToFolderAsync(sourcePath, extractRoot);
                if (!extractedArchive)
                    return false;

                // Removes any file already at the destination, such as the empty one left by the
                // picker, so the compressor creates the archive from scratch.
                if (File.Exists(destinationPath))
                    File.Delete(destinationPath);

                // tgzip is built in two passes: the folder goes into an uncompressed tar inside
                // the work folder, then that tar is gzipped at the chosen level. For example,
                // backup.tgz uses a temporary backup.tar. data.tar.gz gives "data.tar", which
                // already ends in .tar and is kept as is.
                if (archiveType.Equals("tgzip", StringComparison.OrdinalIgnoreCase))
                {
                    var tempTarPath = Path.Combine(workRoot, Path.GetFileNameWithoutExtension(destinationPath));
                    if (!tempTarPath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase))
                        tempTarPath += ".tar";

                    // Level 0 is passed for the tar pass; CreateIsoConversionCompressor also
                    // forces no compression and the Copy method for tar.
                    await CompressFolderWithSevenZipSharpAsync(extractRoot, tempTarPath, "tar", 0);
                    await CompressFilesWithSevenZipSharpAsync(new[] { tempTarPath }, destinationPath, "gzip", compressionLevel);
                }
                else
                    await CompressFolderWithSevenZipSharpAsync(extractRoot, destinationPath, archiveType, compressionLevel);

                return true;
            }
            finally
            {
                try
                {
                    if (Directory.Exists(workRoot))
                        Directory.Delete(workRoot, recursive: true);
                }
                catch
                {
                    // Temporary conversion files are harmless if cleanup is interrupted.
                }
            }
        }

        /// <summary>
        /// Passes 1 as the second argument to AskCompressionLevelAsync and turns every negative
        /// answer into -1, so callers only test for a value below zero.
        /// </summary>
        private async Task<int> AskIsoSevenZipConversionOptionsAsync(string archiveType)
        {
            var compressionLevel = await AskCompressionLevelAsync(archiveType, 1);
            if (compressionLevel < 0)
                return -1;

            return compressionLevel;
        }

        /// <summary>
        /// DiscUtils is tried first. If it returns false (no UDF or ISO 9660 file system found),
        /// the method returns false with no fallback; only an exception switches to 7-Zip. Success
        /// then needs at least one file other than README.TXT (any letter case) at any depth.
        /// Output holding only README.TXT, or only empty folders, counts as a failure.
        /// </summary>
        private async Task<bool> ExtractIsoToFolderAsync(string isoPath, string extractRoot)
        {
            Directory.CreateDirectory(extractRoot);

            try
            {
                if (!await ExtractIsoWithDiscUtilsAsync(isoPath, extractRoot))
                    return false;
            }
            catch
            {
                SevenZipBase.SetLibraryPath(GetSevenZipLibs("ConvertIsoArchive"));
                await Task.Run(() =>
                {
                    using var extractor = new SevenZipExtractor(isoPath);
                    extractor.ExtractArchive(extractRoot);
                });
            }

            var hasRealContent = Directory.EnumerateFiles(extractRoot, "*", SearchOption.AllDirectories)
                .Any(path => !Path.GetFileName(path).Equals("README.TXT", StringComparison.OrdinalIgnoreCase));

            if (!hasRealContent)
                return false;

            return true;
        }

        /// <summary>
        /// Non-ISO sources go straight to 7-Zip with the "ConvertArchive" library path. Here any
        /// extracted file or directory counts as success, unlike the stricter ISO check.
        /// </summary>
        private async Task<bool> ExtractArchiveToFolderAsync(string sourcePath, string extractRoot)
        {
            if (IsISOType(sourcePath))
                return await ExtractIsoToFolderAsync(sourcePath, extractRoot);

            Directory.CreateDirectory(extractRoot);
            SevenZipBase.SetLibraryPath(GetSevenZipLibs("ConvertArchive"));
            await Task.Run(() =>
            {
                using var extractor = new SevenZipExtractor(sourcePath);
                extractor.ExtractArchive(extractRoot);
            });

            return Directory.EnumerateFiles(extractRoot, "*", SearchOption.AllDirectories).Any()
                || Directory.EnumerateDirectories(extractRoot, "*", SearchOption.AllDirectories).Any();
        }

        /// <summary>
        /// Runs on the thread pool. All directories are created first and recorded for later. Files
        /// are then copied, each target is closed, and metadata is applied afterwards so the final
        /// write cannot overwrite the copied timestamps.
        /// </summary>
        private static Task<bool> ExtractIsoWithDiscUtilsAsync(string isoPath, string extractRoot)
        {
            return Task.Run(() =>
            {
                using var isoStream = File.OpenRead(isoPath);
                using var fileSystem = OpenIsoFileSystem(isoStream);
                if (fileSystem == null)
                    return false;

                var directoriesForTimestamps = new List<(string SourcePath, string DestinationPath)>();

                foreach (var directory in fileSystem.GetDirectories("", "*", SearchOption.AllDirectories))
                {
                    // Entries that would resolve outside extractRoot, or to the root itself, come
                    // back null and are skipped.
                    var destinationDirectory = GetIsoEntryDestinationPath(extractRoot, directory);
                    if (destinationDirectory == null)
                        continue;

                    Directory.CreateDirectory(destinationDirectory);
                    directoriesForTimestamps.Add((directory, destinationDirectory));
                }

                foreach (var file in fileSystem.GetFiles("", "*", SearchOption.AllDirectories))
                {
                    var destinationFile = GetIsoEntryDestinationPath(extractRoot, file);
                    if (destinationFile == null)
                        continue;

                    Directory.CreateDirectory(Path.GetDirectoryName(destinationFile)!);

                    using var source = fileSystem.OpenFile(file, FileMode.Open, FileAccess.Read);
                    using var target = File.Create(destinationFile);
                    source.CopyTo(target);
                    target.Close();

                    PreserveIsoEntryMetadata(fileSystem, file, destinationFile);
                }

                // Directory times are applied only after all files exist, because adding entries
                // changes a folder's last-write time. Sorting by longest source path handles
                // children before parents, for example "a\b\c" before "a\b".
                foreach (var (sourcePath, destinationPath) in directoriesForTimestamps
                    .OrderByDescending(entry => entry.SourcePath.Length))
                {
                    PreserveIsoEntryMetadata(fileSystem, sourcePath, destinationPath);
                }

                return true;
            });
        }

        /// <summary>
        /// Does nothing unless the dictionary passed in is a concrete Dictionary. For each file
        /// entry in the zip, it records the entry's DateTime under the full path it would have
        /// below extractRoot, and a later entry with the same path overwrites the earlier one.
        /// Directory entries and null entries are skipped.
        /// </summary>
        private static void PreserveZipTimestampsForCab(
            string zipPath,
            string extractRoot,
            IReadOnlyDictionary<string, DateTime> timestamps)
        {
            if (timestamps is not Dictionary<string, DateTime> mutableTimestamps)
                return;

            using var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipPath);
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile)
            {
                if (entry == null || !entry.IsFile)
                    continue;

                var destinationPath = Path.GetFullPath(Path.Combine(extractRoot, NormalizeIsoEntryPath(entry.Name)));
                mutableTimestamps[destinationPath] = entry.DateTime;
            }
        }

        /// <summary>
        /// Creation time, last-write time and attributes each sit in their own try block, so one
        /// failure does not skip the others. Times before the year 1601 are skipped because Windows
        /// file times cannot represent them.
        /// </summary>
        private static void PreserveIsoEntryMetadata(DiscUtils.DiscFileSystem fileSystem, string sourcePath, string destinationPath)
        {
            try
            {
                var creationTime = fileSystem.GetCreationTimeUtc(sourcePath);
                if (creationTime.Year >= 1601)
                    File.SetCreationTimeUtc(destinationPath, creationTime);
            }
            catch
            {
                // ISO creation time is optional; the archive remains usable without it.
            }

            try
            {
                var lastWriteTime = fileSystem.GetLastWriteTimeUtc(sourcePath);
                if (lastWriteTime.Year >= 1601)
                    File.SetLastWriteTimeUtc(destinationPath, lastWriteTime);
            }
            catch
            {
                // ISO modification time is optional; keep the extracted file usable.
            }

            try
            {
                File.SetAttributes(destinationPath, fileSystem.GetAttributes(sourcePath));
            }
            catch
            {
                // ISO attributes are optional and vary between UDF, ISO 9660, and CAB representations.
            }
        }

        /// <summary>
        /// The stream is rewound before each Detect call and before building a reader, since Detect
        /// reads from it. UDF is tried before ISO 9660, so an image that has both is read as UDF.
        /// ISO 9660 is opened with Joliet names. Null means neither format was found.
        /// </summary>
        private static DiscUtils.DiscFileSystem OpenIsoFileSystem(Stream isoStream)
        {
            isoStream.Position = 0;
            if (DiscUtils.Udf.UdfReader.Detect(isoStream))
            {
                isoStream.Position = 0;
                return new DiscUtils.Udf.UdfReader(isoStream);
            }

            isoStream.Position = 0;
            if (DiscUtils.Iso9660.CDReader.Detect(isoStream))
            {
                isoStream.Position = 0;
                return new DiscUtils.Iso9660.CDReader(isoStream, joliet: true);
            }

            return null;
        }

        /// <summary>
        /// Resolves the entry under the root and accepts it only if the full path starts with the
        /// root plus a separator, compared case-insensitively. With root C:\w\extract, the entry
        /// "..\x" resolves to C:\w\x and is rejected. An empty entry resolves to the root itself,
        /// which lacks the trailing separator, so it is rejected too.
        /// </summary>
        private static string GetIsoEntryDestinationPath(string extractRoot, string entryPath)
        {
            var rootPath = Path.GetFullPath(extractRoot);
            var destinationPath = Path.GetFullPath(Path.Combine(rootPath, NormalizeIsoEntryPath(entryPath)));
            var rootWithSeparator = Path.EndsInDirectorySeparator(rootPath)
                ? rootPath
                : rootPath + Path.DirectorySeparatorChar;

            return destinationPath.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase)
                ? destinationPath
                : null;
        }

        /// <summary>
        /// Converts forward slashes and strips leading separators so Path.Combine does not treat
        /// the entry as rooted and discard extractRoot. For example, "/docs/a.txt" becomes
        /// "docs\a.txt".
        /// </summary>
        private static string NormalizeIsoEntryPath(string entryPath)
        {
            return entryPath
                .Replace('/', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Compresses the whole folder on the thread pool with a compressor built for this call.
        /// </summary>
        private static Task CompressFolderWithSevenZipSharpAsync(string sourceFolder, string destinationPath, string archiveType, int compressionLevel)
        {
            return Task.Run(() =>
            {
                var compressor = CreateIsoConversionCompressor(archiveType, compressionLevel);
                compressor.CompressDirectory(sourceFolder, destinationPath);
            });
        }

        /// <summary>
        /// Same as above, but compresses an explicit list of files; the tgzip route uses it for its
        /// single tar file.
        /// </summary>
        private static Task CompressFilesWithSevenZipSharpAsync(string[] sourceFiles, string destinationPath, string archiveType, int compressionLevel)
        {
            return Task.Run(() =>
            {
                var compressor = CreateIsoConversionCompressor(archiveType, compressionLevel);
                compressor.CompressFiles(destinationPath, sourceFiles);
            });
        }

        /// <summary>
        /// Sets the 7-Zip library path before each compressor is created. DirectoryStructure is on
        /// and PreserveDirectoryRoot is off, so entries keep their subfolders relative to the
        /// source folder. Tar output is always stored uncompressed, whatever level was requested.
        /// </summary>
        private static SevenZipCompressor CreateIsoConversionCompressor(string archiveType, int compressionLevel)
        {
            SevenZipBase.SetLibraryPath(GetSevenZipLibs("ConvertIsoArchive"));

            var compressor = new SevenZipCompressor
            {
                ArchiveFormat = GetSevenZipOutputFormat(archiveType),
                CompressionLevel = GetSevenZipCompressionLevel(compressionLevel),
                CompressionMode = SevenZip.CompressionMode.Create,
                DirectoryStructure = true,
                PreserveDirectoryRoot = false
            };

            if (archiveType.Equals("tar", StringComparison.OrdinalIgnoreCase))
            {
                compressor.CompressionLevel = SevenZip.CompressionLevel.None;
                compressor.CompressionMethod = SevenZip.CompressionMethod.Copy;
            }

            return compressor;
        }

        /// <summary>
        /// Matches type names case-insensitively. tgzip maps to GZip because GZip is the outer
        /// layer of its two passes. Any other name throws NotSupportedException with a localized
        /// message, which reaches the conversion command's catch block.
        /// </summary>
        private static SevenZip.OutArchiveFormat GetSevenZipOutputFormat(string archiveType)
        {
            return archiveType.ToLowerInvariant() switch
            {
                "7z" => SevenZip.OutArchiveFormat.SevenZip,
                "zip" => SevenZip.OutArchiveFormat.Zip,
                "gz" or "gzip" => SevenZip.OutArchiveFormat.GZip,
                "tgzip" => SevenZip.OutArchiveFormat.GZip,
                "bz2" or "bzip2" => SevenZip.OutArchiveFormat.BZip2,
                "tar" => SevenZip.OutArchiveFormat.Tar,
                "xz" => SevenZip.OutArchiveFormat.XZ,
                _ => throw new NotSupportedException(RF("mainUnsupportedConversionFormat", archiveType))
            };
        }

        /// <summary>
        /// Maps the numeric level to SevenZipSharp's enum. Zero or below gives None, 1 gives Fast,
        /// 2–3 Low, 4–5 Normal, 6–7 High, and 8 or above Ultra. For example, 5 gives Normal and 9
        /// gives Ultra.
        /// </summary>
        internal static SevenZip.CompressionLevel GetSevenZipCompressionLevel(int compressionLevel)
        {
            return compressionLevel switch
            {
                <= 0 => SevenZip.CompressionLevel.None,
                1 => SevenZip.CompressionLevel.Fast,
                <= 3 => SevenZip.CompressionLevel.Low,
                <= 5 => SevenZip.CompressionLevel.Normal,
                <= 7 => SevenZip.CompressionLevel.High,
                _ => SevenZip.CompressionLevel.Ultra
            };
        }

        private async void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Opens the options view with false as its argument.
            ShowOptions(false);
        }

        /// <summary>
        /// SizeChanged can fire before the toolbar controls exist, so nothing is done until
        /// btnSettings is set. The layout is then recomputed from the width available for the new
        /// window size.
        /// </summary>
        private void Window_SizeChanged(object sender, WindowSizeChangedEventArgs args)
        {
            if (btnSettings == null)
                return;

            double availableWidth = GetToolbarAvailableWidth(args.Size.Width);
            UpdateToolbarLayout(availableWidth);
        }


    }

}
