/*
 * Exports the file list of the open archive as an Excel workbook, an HTML page or a PDF. All three
 * methods follow the same path. They return early when nothing is loaded, take the rows from
 * GetExportFileListEntries, ask for a save path, and hash the archive on a worker thread. Then
 * they build the header text, show a wait dialog while a writer runs on the thread pool, and hide
 * the dialog in a finally block. Success ends in an info bar and a desktop toast, and any
 * exception ends in an error info bar. The PDF variant differs in its header totals and its start
 * folder.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using SharpCompress.Archives;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using PridaRo.Models;
using PridaRo.Utils;
using PridaRo.Dialogs;
using Windows.Storage;
using Windows.Storage.Pickers;
using Microsoft.UI.Text;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Excel export: the only variant that reports progress from the writer back to the wait
        /// dialog.
        /// </summary>
        public async Task ExportFileListToExcelAsync()
        {
            // Returns silently, with no picker or message, when there is no active file or the
            // archive has not finished loading.
            if (ActiveFile == null || !ArchiveLoaded)
                return;

            // Exceptions from the picker, the hashing, the header building or the writer all land
            // in the catch below and are shown as an error info bar. Nothing is rethrown to the
            // caller.
            try
            {
                // The rows are read before the first await, so they reflect the list as it stands
                // when the export is requested.
                var excelEntries = GetExportFileListEntries();
                // Offers one filter group holding only .xlsx and suggests the archive name without
                // its extension plus "-file-list.xlsx"; for example, "backup.zip" suggests
                // "backup-file-list.xlsx".
                var outputPath = await FileUtils.SaveFilePath(
                    new List<Tuple<string, List<string>>>
                    {
                        new Tuple<string, List<string>>(
                            StringUtils.GetResString("exportFileListSave"),
                            new List<string> { ".xlsx" })
                    },
                    PickerLocationId.Downloads,
                    Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list.xlsx",
                    ".xlsx",
                    StringUtils.GetResString("exportFileListSave"));

                // A cancelled picker yields an empty or null path, and the export then ends
                // without any message.
                if (string.IsNullOrWhiteSpace(outputPath))
                    return;

                var archiveFile = new FileInfo(ActiveFile.Path);
                // The whole archive is read for the hash on a thread pool thread. This happens
                // before the wait dialog is shown, so a large archive is hashed with no dialog on
                // screen.
                var archiveSha256 = await Task.Run(() => GetFileSha256(ActiveFile.Path));
                // The files line counts every exported row, while the PDF export counts only rows
                // that are not folders. The folder count tries cArcStats, then DirList, then 0.
                // "#,0" adds culture group separators, so 12345 prints as "12,345" under en-US.
                var archiveDetails = new[]
                {
                    $"{StringUtils.GetResString("exportFileListArchiveName")}: {ActiveFile.Name}",
                    $"{StringUtils.GetResString("exportFileListFiles")}: {excelEntries.Count:#,0}",
                    $"{StringUtils.GetResString("exportFileListFolders")}: {cArcStats?.DirEntriesCount ?? DirList?.Count ?? 0:#,0}",
                    $"{StringUtils.GetResString("exportFileListArchiveSize")}: {FileUtils.FormatSize(archiveFile.Length, sSuffixes, pSuffixes)} ({archiveFile.Length:#,0} bytes)",
                    $"{StringUtils.GetResString("exportFileListCreationDate")}: {archiveFile.CreationTime:G}",
                    $"SHA-256: {archiveSha256}"
                };

                var exportWait = new dlgWait
                {
                    XamlRoot = this.Content.XamlRoot,
                    TitleText = StringUtils.GetResString("exportFileListExcelWriting")
                };
                // Progress<int> posts each report to the synchronization context captured at
                // construction, so reports raised by the worker call SetProgress on the thread
                // that built this object.
                var exportProgress = new Progress<int>(value => exportWait.SetProgress(value, false));

                exportWait.SetProgress(100, true);
                exportWait.SetMessage(StringUtils.GetResString("exportFileListExcelWriting"));

                // The show task is discarded rather than awaited, so the export starts while the
                // dialog is open. Awaiting it would wait for the dialog to close. The finally
                // block closes it.
                _ = exportWait.ShowAsync();

                try
                {
                    // Any exception from the writer reaches the outer catch only after the finally
                    // block has hidden the dialog.
                    await Task.Run(() => ExportFileListXlsx(
                        outputPath,
                        ActiveFile.Name,
                        excelEntries,
                        archiveDetails,
                        exportProgress));
                }
                finally
                {
                    // Close the modal explicitly even if something throws between dialogs/export.
                    exportWait.Hide();
                }

                var completedTitle = StringUtils.GetResString("exportFileListExcelCompletedTitle");
                // The message names only the file, not the folder it was saved in.
                var completedMessage = string.Format(
                    StringUtils.GetResString("exportFileListCompletedMessage"),
                    Path.GetFileName(outputPath));

                ShowInfoBar(
                    completedTitle,
                    completedMessage,
                    InfoBarSeverity.Success);

                // Clicking the toast queues RestoreMainWindowToForeground on mWindow's
                // DispatcherQueue, and nothing is queued when mWindow is null. All three exports
                // use the same tag and group, so a newer toast replaces an older one under Windows
                // toast rules.
                DesktopToastHelper.TryShowToast(
                    completedTitle,
                    completedMessage,
                    () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                    tag: "compression-completed",
                    group: "compression");
            }
            catch (Exception ex)
            {
                ShowInfoBar(
                    StringUtils.GetResString("exportFileListExcelErrorTitle"),
                    ex.Message,
                    InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// HTML export: same flow as the Excel one but without progress reports. The header is
        /// passed as a single string.
        /// </summary>
        public async Task ExportFileListToHtmlAsync()
        {
            if (ActiveFile == null || !ArchiveLoaded)
                return;

            try
            {
                var htmlEntries = GetExportFileListEntries();
                var outputPath = await FileUtils.SaveFilePath(
                    new List<Tuple<string, List<string>>>
                    {
                        new Tuple<string, List<string>>(
                            StringUtils.GetResString("exportFileListSave"),
                            new List<string> { ".html" })
                    },
                    PickerLocationId.Downloads,
                    Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list.html",
                    ".html",
                    StringUtils.GetResString("exportFileListSave"));

                if (string.IsNullOrWhiteSpace(outputPath))
                    return;

                var archiveFile = new FileInfo(ActiveFile.Path);
                var archiveSha256 = await Task.Run(() => GetFileSha256(ActiveFile.Path));
                // Builds the same six header lines as the Excel export and joins them with
                // Environment.NewLine into one block.
                var headerText = string.Join(
                    Environment.NewLine,
                    [
                        $"{StringUtils.GetResString("exportFileListArchiveName")}: {ActiveFile.Name}",
                        $"{StringUtils.GetResString("exportFileListFiles")}: {htmlEntries.Count:#,0}",
                        $"{StringUtils.GetResString("exportFileListFolders")}: {cArcStats?.DirEntriesCount ?? DirList?.Count ?? 0:#,0}",
                        $"{StringUtils.GetResString("exportFileListArchiveSize")}: {FileUtils.FormatSize(archiveFile.Length, sSuffixes, pSuffixes)} ({archiveFile.Length:#,0} bytes)",
                        $"{StringUtils.GetResString("exportFileListCreationDate")}: {archiveFile.CreationTime:G}",
                        $"SHA-256: {archiveSha256}"
                    ]);

                var exportWait = new dlgWait
                {
                    XamlRoot = this.Content.XamlRoot,
                    TitleText = StringUtils.GetResString("exportFileListHtmlWriting")
                };
                // No Progress object is made, so the dialog keeps this initial state until it is
                // hidden.
                exportWait.SetProgress(100, true);
                exportWait.SetMessage(StringUtils.GetResString("exportFileListHtmlWriting"));

                _ = exportWait.ShowAsync();

                try
                {
                    // The hash is passed both inside headerText and as its own argument.
                    await Task.Run(() => ExportFileListHtml(
                        outputPath,
                        ActiveFile.Name,
                        headerText,
                        archiveSha256,
                        htmlEntries));
                }
                finally
                {
                    exportWait.Hide();
                }

                var completedTitle = StringUtils.GetResString("exportFileListHtmlCompletedTitle");
                var completedMessage = string.Format(
                    StringUtils.GetResString("exportFileListCompletedMessage"),
                    Path.GetFileName(outputPath));

                ShowInfoBar(
                    completedTitle,
                    completedMessage,
                    InfoBarSeverity.Success);

                DesktopToastHelper.TryShowToast(
                    completedTitle,
                    completedMessage,
                    () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                    tag: "compression-completed",
                    group: "compression");
            }
            catch (Exception ex)
            {
                ShowInfoBar(
                    StringUtils.GetResString("exportFileListHtmlErrorTitle"),
                    ex.Message,
                    InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// PDF export: unlike the other two, it is private and opens the picker on the Desktop
        /// instead of Downloads.
        /// </summary>
        private async Task ExportFileListToPdfAsync()
        {
            if (ActiveFile == null || !ArchiveLoaded)
                return;

            try
            {
                // The PDF rows are taken before the picker opens. Entries is the full list, so
                // folder rows remain in the PDF table.
                var pdfEntries = GetExportFileListEntries();

                var outputPath = await FileUtils.SaveFilePath(
                    new List<Tuple<string, List<string>>>
                    {
                        new Tuple<string, List<string>>(
                            StringUtils.GetResString("exportFileListSave"),
                            new List<string> { ".pdf" })
                    },
                    PickerLocationId.Desktop,
                    Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list.pdf",
                    ".pdf",
                    StringUtils.GetResString("exportFileListSave"));

                if (string.IsNullOrWhiteSpace(outputPath))
                    return;

                var archiveFile = new FileInfo(ActiveFile.Path);
                var archiveSha256 = await Task.Run(() => GetFileSha256(ActiveFile.Path));
                // Only rows that are not folders count as files for the totals. The folder count
                // here comes from the rows, not from cArcStats or DirList as in the other exports.
                var fileStats = pdfEntries.Where(x => !x.IsDirectory).ToList();
                // The original and packed size lines sum only fileStats and count each negative
                // size as 0, so sizes 100, -1 and 50 give 150.
                var folders = pdfEntries.Count(x => x.IsDirectory);

                // The generation time is local time, taken after the picker closes but before the
                // file is written.
                var pdfData = new ArchiveFileListPdfData
                {
                    ArchiveName = ActiveFile.Name,
                    HeaderText = string.Join(Environment.NewLine,
                        $"{StringUtils.GetResString("exportFileListArchiveName")}: {ActiveFile.Name}",
                        $"{StringUtils.GetResString("exportFileListFiles")}: {fileStats.Count:#,0}",
                        $"{StringUtils.GetResString("exportFileListFolders")}: {folders:#,0}",
                        $"{StringUtils.GetResString("exportFileListArchiveSize")}: {FileUtils.FormatSize(archiveFile.Length, sSuffixes, pSuffixes)} ({archiveFile.Length:#,0} bytes)",
                        $"{StringUtils.GetResString("exportFileListOriginalSize")}: {fileStats.Sum(x => Math.Max(0, x.OriginalSizeBytes)):#,0} bytes",
                        $"{StringUtils.GetResString("exportFileListPackedSize")}: {fileStats.Sum(x => Math.Max(0, x.PackedSizeBytes)):#,0} bytes",
                        $"{StringUtils.GetResString("exportFileListCreationDate")}: {DateTime.Now:G}",
                        $"SHA-256: {archiveSha256}"),
                    PageFormat = StringUtils.GetResString("exportFileListPage"),
                    Columns = GetExportFileListColumns(),
                    Entries = pdfEntries
                };

                // The dialog is created only after pdfData is complete, so nothing is built while
                // it is open.
                var exportWait = new dlgWait
                {
                    XamlRoot = this.Content.XamlRoot,
                    TitleText = StringUtils.GetResString("exportFileListPdfWriting")
                };
                exportWait.SetProgress(100, true);
                exportWait.SetMessage(StringUtils.GetResString("exportFileListPdfWriting"));

                _ = exportWait.ShowAsync();

                try
                {
                    // The PDF exporter gets a fully built data object. Nothing from the page is
                    // read on the worker thread.
                    await Task.Run(() => ArchiveFileListPdfExporter.Export(outputPath, pdfData));
                }
                finally
                {
                    exportWait.Hide();
                }

                // Reached only when the writer returned without throwing.
                var completedTitle = StringUtils.GetResString("exportFileListPdfCompletedTitle");
                var completedMessage = string.Format(
                    StringUtils.GetResString("exportFileListCompletedMessage"),
                    Path.GetFileName(outputPath));

                ShowInfoBar(
                    completedTitle,
                    completedMessage,
                    InfoBarSeverity.Success);

                // Uses the same tag and group as the other exports, so this toast replaces any
                // earlier export toast.
                DesktopToastHelper.TryShowToast(
                    completedTitle,
                    completedMessage,
                    () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                    tag: "compression-completed",
                    group: "compression");
            }
            catch (Exception ex)
            {
                // Only ex.Message is shown; the exception type and stack are not.
                ShowInfoBar(
                    StringUtils.GetResString("exportFileListPdfErrorTitle"),
                    ex.Message,
                    InfoBarSeverity.Error);
            }
        }
    }
}
