using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Models;
using PridaRo.Utils;
using SevenZip;

namespace PridaRo;

// Members the page's pieces call and no piece declares, written from their callers.
public sealed partial class CorePage
{
    /// <summary>The password answered for ZIP entry encryption, reused for the next entries.</summary>
    private string _obfuscatePWD;

    private void SaveObfuscatePassword(string password) => _obfuscatePWD = password;

    /// <summary>
    /// The owner of pickers and message dialogs: the MainWindow, or on a page without one (the
    /// contents window) the window showing the page.
    /// </summary>
    private IntPtr OwnerWindowHandle => mWindow is null
        ? Microsoft.UI.Win32Interop.GetWindowFromWindowId(Content.XamlRoot.ContentIslandEnvironment.AppWindowId)
        : WinRT.Interop.WindowNative.GetWindowHandle(mWindow);

    /// <summary>
    /// ShowMessage by kind. A confirmation carries Yes (primary) and No buttons, so the caller
    /// reads Primary as yes.
    /// </summary>
    private async Task<ContentDialogResult> ShowMessage(string mTitle, string mMessage, UtilsCommon.MsgType mType)
    {
        if (mType != UtilsCommon.MsgType.confirm)
            return await ShowMessage(mTitle, mMessage, (int)mType);

        PridaRo.Dialogs.dlgMessage dialog = new()
        {
            XamlRoot = Content.XamlRoot,
            mTitle = mTitle,
            mMessage = mMessage,
            PrimaryButtonText = StringUtils.GetResString("commonYes"),
            CloseButtonText = StringUtils.GetResString("commonNo"),
            DefaultButton = ContentDialogButton.Primary
        };
        return await dialog.ShowAsync();
    }

    /// <summary>The status bar's text.</summary>
    private void UpdateStatusMessage(string message) => sbStatusText.Text = message;

    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

    /// <summary>
    /// A Win32 message box (type as MB_*), owned by the main window unless an owner window handle
    /// is given; returns the pressed button's ID (6 = Yes).
    /// </summary>
    private int MessageBox(IntPtr? owner, string text, uint type) =>
        MessageBoxW(owner ?? (mWindow is null ? IntPtr.Zero : WinRT.Interop.WindowNative.GetWindowHandle(mWindow)),
            text, StringUtils.GetResString("temporaryPreviewUpdateTitle"), type);

    // ── Edit in place: a previewed entry's temporary copy written back into the archive ──

    /// <summary>
    /// Remembers a temporary copy handed to a viewer or editor: its content fingerprint, the
    /// archive entry it came from, and a watcher that offers the write-back when it changes.
    /// </summary>
    private void TrackTemporaryExtractedFile(string temporaryPath, string fingerprint, string archiveEntryPath)
    {
        tmpExtractedFiles ??= new Dictionary<string, string>();
        tmpExtractedArchiveEntries ??= new Dictionary<string, string>();
        tmpExtractedFiles[temporaryPath] = fingerprint;
        tmpExtractedArchiveEntries[temporaryPath] = archiveEntryPath;
        StartTemporaryPreviewWatcher(temporaryPath);
    }

    /// <summary>
    /// The archive entry a tracked temporary copy goes back to, and its file name; false with a
    /// message when the copy is not known to come from this archive.
    /// </summary>
    private bool TryGetModifiedTemporaryPreviewInfo(string temporaryPath, out string? destinationPath,
        out string? destinationFileName, out string? errorMessage)
    {
        destinationPath = null;
        destinationFileName = null;
        errorMessage = null;
        if (tmpExtractedArchiveEntries == null
            || !tmpExtractedArchiveEntries.TryGetValue(temporaryPath, out string? entryPath)
            || string.IsNullOrWhiteSpace(entryPath))
        {
            errorMessage = string.Format(StringUtils.GetResString("temporaryArchiveUpdateErrorMessage"), Path.GetFileName(temporaryPath));
            return false;
        }

        destinationPath = entryPath;
        destinationFileName = Path.GetFileName(entryPath.Replace('/', '\\'));
        return true;
    }

    /// <summary>Reads the archive again after a write, staying in the folder shown (or at the root).</summary>
    private async void refreshZipArchive(bool keepFolder = true) =>
        await ReloadCurrentArchiveContentsAsync(keepFolder ? PathFilter ?? string.Empty : string.Empty);

    private Task RefreshActiveArchiveAfterTemporaryUpdateAsync() =>
        ReloadCurrentArchiveContentsAsync(PathFilter ?? string.Empty);

    private void ReportNonExistentArchivePath(string archivePath) =>
        ShowInfoBar(StringUtils.GetResString("temporaryArchiveUpdateErrorTitle"),
            StringUtils.GetResString("mainFileNotFoundMessage") + " " + archivePath, InfoBarSeverity.Error);

    /// <summary>
    /// The edited files are laid out at their entry paths in a staging folder, which
    /// SqxArchiveEditor layers over the archive's contents (same-named entries replaced).
    /// </summary>
    private static void UpdateFilesInSqx(string archivePath, IEnumerable<ModifiedTemporaryFile> updatedFiles)
    {
        string stagingFolder = Path.Combine(Path.GetTempPath(), "ElmeNexSqx-" + Guid.NewGuid().ToString("N"));
        try
        {
            foreach (ModifiedTemporaryFile file in updatedFiles)
            {
                string target = Path.Combine(stagingFolder, file.ArchiveEntryName.Replace('/', '\\').TrimStart('\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                File.Copy(file.TemporaryPath, target, true);
            }

            SqxArchiveEditor.AddOrUpdateFromFolder(archivePath, stagingFolder, 2);
        }
        finally
        {
            if (Directory.Exists(stagingFolder))
                Directory.Delete(stagingFolder, true);
        }
    }

    /// <summary>
    /// ZIP archives are rewritten by the program's own ZIP writer (UpdateFileInZip); other formats
    /// go through the 7-Zip library (SevenZipUpdateFileInZip).
    /// </summary>
    private bool CanUseNativeSevenZip() => UsingZip;

    /// <summary>
    /// Replaces (or adds) one entry of the archive with the 7-Zip library, reporting its progress.
    /// </summary>
    private static void SevenZipUpdateFileInZip(string archivePath, string entryPath, string sourceFile, IProgress<int> progress)
    {
        SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("SevenZipUpdateFileInZip"));
        SevenZipCompressor compressor = new()
        {
            CompressionMode = CompressionMode.Append,
            ArchiveFormat = FileUtils.IsZipType(archivePath) ? OutArchiveFormat.Zip : OutArchiveFormat.SevenZip
        };
        compressor.Compressing += (_, e) => progress?.Report(e.PercentDone);
        compressor.CompressFileDictionary(new Dictionary<string, string> { [entryPath.Replace('/', '\\')] = sourceFile }, archivePath);
    }

    /// <summary>Deletes the archive paths with the writer of the open archive's format.</summary>
    private Task DeleteArchivePathsAsync(List<string> selectedArchivePaths) => Task.Run(() =>
    {
        string extension = Path.GetExtension(ActiveFile.Path);
        if (FileUtils.IsZipType(extension))
            DeleteZipEntries(selectedArchivePaths);
        else if (FileUtils.Is7zType(extension))
            DeleteSevenZipEntries(selectedArchivePaths);
        else if (IsTarArchivePath(ActiveFile.Path))
            DeleteTarEntries(selectedArchivePaths);
    });

    // ── Add: dropped, pasted or picked files and folders written into the open archive ──

    /// <summary>
    /// Adds the items under the archive folder archiveTargetPath (the folder shown when null);
    /// with no items the user picks files. Folders keep their inner structure. Same-named
    /// entries are replaced. The listing is read again afterwards at the target folder.
    /// </summary>
    private async Task AddDroppedItemsToCurrentArchive(IReadOnlyList<Windows.Storage.IStorageItem> storageItems, string archiveTargetPath)
    {
        storageItems ??= await FileUtils.OpenFileDialogMultipleWinUI3(new[] { "*" },
            Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary, Windows.Storage.Pickers.PickerViewMode.List);
        if (storageItems == null || storageItems.Count == 0 || ActiveFile == null)
            return;

        string target = NormalizeArchivePath(archiveTargetPath ?? PathFilter ?? string.Empty);
        Dictionary<string, string> files = new(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> directories = new(StringComparer.OrdinalIgnoreCase);
        foreach (Windows.Storage.IStorageItem item in storageItems)
        {
            string entryPath = CombineArchivePath(target, item.Name);
            if (Directory.Exists(item.Path))
            {
                directories[entryPath] = item.Path;
                foreach (string dir in Directory.EnumerateDirectories(item.Path, "*", SearchOption.AllDirectories))
                    directories[CombineArchivePath(entryPath, Path.GetRelativePath(item.Path, dir))] = dir;
                foreach (string file in Directory.EnumerateFiles(item.Path, "*", SearchOption.AllDirectories))
                    files[CombineArchivePath(entryPath, Path.GetRelativePath(item.Path, file))] = file;
            }
            else if (File.Exists(item.Path))
            {
                files[entryPath] = item.Path;
            }
        }

        await AddEntriesToActiveArchiveAsync(files, directories, target);
    }

    /// <summary>
    /// Writes the files and folders (archive path = path on disk) into the open archive with the
    /// writer of its format, then reads the listing again at the target folder.
    /// </summary>
    private async Task AddEntriesToActiveArchiveAsync(Dictionary<string, string> files, Dictionary<string, string> directories, string target)
    {
        SetDragPrefetchOverlay(true);
        try
        {
            string archivePath = ActiveFile.Path;
            string extension = Path.GetExtension(archivePath);
            if (FileUtils.IsZipType(extension))
                await Task.Run(() =>
                {
                    using Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(archivePath);
                    zip.UseZip64WhenSaving = Ionic.Zip.Zip64Option.AsNecessary;
                    foreach (string directory in directories.Keys)
                        if (!zip.ContainsEntry(ToArchiveSlashPath(directory) + "/"))
                            zip.AddDirectoryByName(ToArchiveSlashPath(directory));
                    foreach (KeyValuePair<string, string> file in files)
                        zip.UpdateFile(file.Value, Path.GetDirectoryName(file.Key) ?? string.Empty);
                    zip.Save();
                });
            else if (FileUtils.Is7zType(extension))
                await Task.Run(() =>
                {
                    SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("AddDroppedItemsToCurrentArchive"));
                    new SevenZipCompressor { CompressionMode = CompressionMode.Append, ArchiveFormat = OutArchiveFormat.SevenZip }
                        .CompressFileDictionary(files, archivePath);
                });
            else if (IsTarArchivePath(archivePath))
                await Task.Run(() => TarArchiveEditor.AddOrUpdateEntries(archivePath, files, directories));
            else if (IsActiveSqxArchive())
                await Task.Run(() => UpdateFilesInSqx(archivePath, files.Select(file => new ModifiedTemporaryFile(file.Value, file.Key))));
            else
            {
                ShowInfoBar(StringUtils.GetResString("addFilesUnavailableTitle"), StringUtils.GetResString("addFilesUnavailableMessage"), InfoBarSeverity.Error);
                return;
            }
        }
        catch (Exception ex)
        {
            await ShowMessage(ex.Message, "", 3);
            return;
        }
        finally
        {
            SetDragPrefetchOverlay(false);
        }

        await ReloadCurrentArchiveContentsAsync(target);
    }

    // ── Share and copy to another archive ──

    /// <summary>True when another tab holds an open archive the selection can be copied to.</summary>
    private bool CanCopyToAnotherOpenArchive() =>
        mWindow?.mruTabEntries?.Any(tab => !string.IsNullOrWhiteSpace(tab.tabArcPath)
            && !string.Equals(tab.tabArcPath, ActiveFile?.Path, StringComparison.OrdinalIgnoreCase)) == true;

    /// <summary>The selected file entries (no folders); none while extraction is blocked.</summary>
    private List<ArcEntry> GetExtractableSelectedEntries()
    {
        if (IsExtractionBlockedByZipBomb || !CanExtract)
            return new List<ArcEntry>();
        return lv1.SelectedItems.OfType<ArcEntry>().Where(entry => !entry.IsDirectory).ToList();
    }

    /// <summary>
    /// Extracts the entries to the session's temporary folder and hands the files to the
    /// Windows share sheet.
    /// </summary>
    private async Task ShareExtractedFilesAsync(List<ArcEntry> entries, string title)
    {
        List<Windows.Storage.IStorageItem> items = new();
        foreach (ArcEntry entry in entries)
        {
            string path = await ExtractFileToTemp(string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName);
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                items.Add(await Windows.Storage.StorageFile.GetFileFromPathAsync(path));
        }

        mWindow?.ShareStorageItems(items, title);
    }

    // ── Tree and list events Connect wires ──

    /// <summary>
    /// A drop on a tree folder: entries dragged inside the archive move there; files from outside
    /// are added to that folder.
    /// </summary>
    private async void tv1_Drop(object sender, DragEventArgs e)
    {
        TreeViewNode? targetNode = FindTreeViewNodeFromDragEvent(e);
        if (CanMoveDraggedArchiveEntriesToTreeNode(targetNode, out string targetFolderPath))
        {
            e.Handled = true;
            await MoveDraggedArchiveEntriesToFolderAsync(targetFolderPath);
        }
        else if (CanAcceptExternalItemsOnTreeNode(e.DataView, targetNode))
        {
            e.Handled = true;
            await AddDroppedItemsToCurrentArchive(e.DataView, GetArchivePathFromTreeNode(targetNode!));
        }
    }

    /// <summary>
    /// Rows realised while scrolling get the current list typography and columns, and mailbox
    /// rows their status icon bindings.
    /// </summary>
    private void lv1_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        if (args.InRecycleQueue)
            return;
        // Mailbox rows (lvMailboxMessageTemplate) carry the reply and forward status icons.
        if (args.ItemContainer?.ContentTemplateRoot is FrameworkElement row
            && row.FindName("EmailRepliedToAllIcon") is FontIcon repliedToAllIcon
            && row.FindName("EmailForwardedIcon") is FontIcon forwardedIcon)
            BindEmailReplyStatusIcons(repliedToAllIcon, forwardedIcon);
        RefreshClassicListTypography();
        RefreshDefaultListDetailsTypography();
    }

    // ── File list exports ──

    private void AddExportFileListColumnIfEnabled(List<ArchiveFileListPdfColumn> columns, bool enabled, string title,
        Func<ArchiveFileListPdfEntry, string?> valueSelector)
    {
        if (enabled)
            columns.Add(new ArchiveFileListPdfColumn { Title = title, ValueSelector = entry => valueSelector(entry) ?? string.Empty });
    }

    private void AddExportFileListColumnIfEnabled(List<ArchiveFileListExcelColumn> columns, bool enabled, string title,
        Func<ArchiveFileListPdfEntry, object?> valueSelector)
    {
        if (enabled)
            columns.Add(new ArchiveFileListExcelColumn { Title = title, ValueSelector = valueSelector });
    }

    /// <summary>The written file opens in its default program, and a bar names it.</summary>
    private async Task ShowFileOpenedInfoBarAsync(string filePath)
    {
        ShowInfoBar(StringUtils.GetResString("exportFileListCompletedTitle"),
            string.Format(StringUtils.GetResString("exportFileListCompletedMessage"), Path.GetFileName(filePath)),
            InfoBarSeverity.Success);
        await Windows.System.Launcher.LaunchFileAsync(await Windows.Storage.StorageFile.GetFileFromPathAsync(filePath));
    }

    /// <summary>The workbook: the archive details lines, then the file list in the view's columns.</summary>
    private void ExportFileListXlsx(string outputPath, string archiveName, List<ArchiveFileListPdfEntry> entries,
        string[] archiveDetails, IProgress<int> progress)
    {
        File.WriteAllBytes(outputPath, ArchiveFileListExcelExport.CreateWorkbook(GetExportFileListExcelColumns(), entries, archiveDetails));
        progress?.Report(100);
    }

    private void ExportFileListHtml(string outputPath, string archiveName, string headerText, string archiveSha256,
        List<ArchiveFileListPdfEntry> entries) =>
        ArchiveFileListHtmlExporter.Export(outputPath, new ArchiveFileListHtmlData
        {
            ArchiveName = archiveName,
            HeaderText = headerText,
            Sha256 = archiveSha256,
            FolderRootName = archiveName,
            Entries = entries,
            Columns = GetExportFileListHtmlColumns()
        });

    // ── Run a setup inside the archive ──

    private static Task ShowInstallerProgressAsync(ContentDialog dialog) => dialog.ShowAsync().AsTask();

    /// <summary>
    /// Removes every setup staging folder ("setup-*") under the program's temporary folder: the
    /// pending extractions of installs, this one and any an earlier run left behind.
    /// </summary>
    private static void CleanupPendingExtractionsRoot()
    {
        string root = FileUtils.GetZGTempFolder();
        if (!Directory.Exists(root))
            return;
        foreach (string staging in Directory.EnumerateDirectories(root, "setup-*"))
            Directory.Delete(staging, true);
    }

    /// <summary>The zip files the user picks (none when the picker is cancelled).</summary>
    private async Task<List<Windows.Storage.StorageFile>> SelectZipFile() =>
        await FileUtils.OpenFileDialogMultipleWinUI3(new[] { ".zip" },
            Windows.Storage.Pickers.PickerLocationId.Desktop, Windows.Storage.Pickers.PickerViewMode.List)
        ?? new List<Windows.Storage.StorageFile>();

    /// <summary>
    /// The list's row template in the default (not classic) view: folders open on a tap, files on
    /// a double tap (CorePage.xaml's lvFolderTemplate and lvFileTemplate).
    /// </summary>
    public sealed class ArchiveEntryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate FileTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item) =>
            item is ArcEntry { IsDirectory: true } ? FolderTemplate : FileTemplate;

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) =>
            SelectTemplateCore(item);
    }
}
