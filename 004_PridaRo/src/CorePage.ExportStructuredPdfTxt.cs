/*
 * Exports the loaded archive's file list to a file the user picks, as XML, JSON, SQL, PDF or plain
 * text. Each public method follows the same path. It checks that an archive is loaded, collects
 * entries through GetExportFileListEntries and asks for a save path. It then hashes the archive
 * with SHA-256 on the thread pool and runs a format-specific exporter in the background while a
 * wait dialog shows progress. Success shows an info bar and a desktop toast; an exception thrown
 * inside the try block becomes an error info bar. The methods read shared page state: ActiveFile,
 * ArchiveLoaded, cArcStats, DirList, sSuffixes, pSuffixes and mWindow.
 */
using CommunityToolkit.WinUI.Controls;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Lzw;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.BZip2;
using Microsoft.Data.Sqlite;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using Microsoft.Windows.Storage.Pickers;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Xml;
using Vanara.PInvoke;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Streams;
using WinRT;
using Window = Microsoft.UI.Xaml.Window;
using PickerLocationId = Windows.Storage.Pickers.PickerLocationId;
using DiscUtils.Vhd;
using DiscUtils;
using SevenZip;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class CorePage : Page
{
    /// <summary>
    /// Writes XML, JSON or SQL. The archive details go to the exporter as a string dictionary
    /// formatted with the invariant culture, so the numbers and dates do not depend on the user's
    /// locale, unlike the PDF and text headers below.
    /// </summary>
    public async Task ExportFileListStructuredAsync(ArchiveFileListStructuredFormat format)
    {
        // With no archive open the method returns quietly and shows no message.
        if (ActiveFile is null || !ArchiveLoaded)
            return;

        // The picker, the hashing and the export all sit inside this try, so any failure reaches
        // the user as an error info bar instead of reaching the caller.
        try
        {
            // An enum value with no extension throws here; the catch below reports it with the
            // format name in the title.
            var extension = format switch
            {
                ArchiveFileListStructuredFormat.Xml => ".xml",
                ArchiveFileListStructuredFormat.Json => ".json",
                ArchiveFileListStructuredFormat.Sql => ".sql",
                _ => throw new ArgumentOutOfRangeException(nameof(format))
            };

            // For example, Json becomes "JSON", which is shown in the dialog title, the message
            // and the completed title.
            var formatName = format.ToString().ToUpperInvariant();
            // Entries are collected before the picker opens, so the export reflects the list as it
            // was when the call started.
            var entries = GetExportFileListEntries();

            // The suggested name appends "-file-list" and the extension to the archive's base
            // name: "backup.zip" exported as Json gives "backup-file-list.json". The picker offers
            // a single filter for that one extension.
            var outputPath = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>>
            {
                new Tuple<string, List<string>>(StringUtils.GetResString("exportFileListSave"),
                    new List<string> { extension })
            }, PickerLocationId.Downloads, Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list" + extension, extension, StringUtils.GetResString("exportFileListSave"));

            // A null or blank path is treated as cancellation: nothing is written and no info bar
            // is shown.
            if (string.IsNullOrWhiteSpace(outputPath))
                return;

            var archiveInfo = new FileInfo(ActiveFile.Path);
            // Hashing reads the whole archive, so it runs off the UI thread; the page stays
            // responsive while a large file is read.
            var archiveSha256 = await Task.Run(() => CorePage.GetFileSha256(ActiveFile.Path));

            // The folder count prefers cArcStats.DirEntriesCount, falls back to DirList's count,
            // and is 0 when both are null. creationDate uses the round-trip "O" (ISO 8601) form.
            var archiveDetails = new Dictionary<string, string>
            {
                ["fileCount"] = entries.Count.ToString(CultureInfo.InvariantCulture),
                ["folderCount"] = ((cArcStats == null) ? (DirList?.Count ?? 0) : cArcStats.DirEntriesCount).ToString(CultureInfo.InvariantCulture),
                ["archiveSizeBytes"] = archiveInfo.Length.ToString(CultureInfo.InvariantCulture),
                ["creationDate"] = archiveInfo.CreationTime.ToString("O", CultureInfo.InvariantCulture),
                ["sha256"] = archiveSha256
            };

            // The Progress<int> below is created on the UI thread, so its callback, and with it
            // SetProgress, runs back on that thread even though reports come from the thread pool.
            var exportWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = string.Format(StringUtils.GetResString("exportFileListStructuredWriting"), formatName) };
            var exportProgress = new Progress<int>(p =>
            {
                exportWait.SetProgress(p, false);
            });
            // The dialog starts at 100 with the flag set to true before any report arrives; every
            // later report passes false.
            exportWait.SetProgress(100, true);
            exportWait.SetMessage(string.Format(StringUtils.GetResString("exportFileListStructuredWriting"), formatName));
            // ShowAsync is deliberately not awaited, since awaiting it would block until the
            // dialog closed; the finally below closes it instead.
            _ = exportWait.ShowAsync();
            try
            {
                // The folder tree is built inside the lambda, so it is also computed on the thread
                // pool. The callback turns counts into whole percentages by integer division: 37
                // of 200 gives 18. A total of 0 is skipped, which avoids division by zero.
                await Task.Run(() => ArchiveFileListStructuredExporter.Export(outputPath, format, ActiveFile.Name,
                    archiveDetails, entries, BuildArchiveFolderTree(entries.Select(entry => entry.FullName)),
                    (completed, total) => { if (total > 0) ((IProgress<int>)exportProgress).Report(completed * 100 / total); }));
            }
            finally
            {
                // The dialog is hidden even when the exporter throws; the exception then reaches
                // the outer catch.
                exportWait.Hide();
            }

            var completedTitle = string.Format(StringUtils.GetResString("exportFileListStructuredCompletedTitle"), formatName);
            // The message names only the output file, not its full path.
            var completedMessage = string.Format(StringUtils.GetResString("exportFileListCompletedMessage"), Path.GetFileName(outputPath));
            ShowInfoBar(completedTitle, completedMessage,
                InfoBarSeverity.Success, true, "", "");
            // Activating the toast queues RestoreMainWindowToForeground on the window's
            // dispatcher; if mWindow is null, the activation does nothing.
            DesktopToastHelper.TryShowToast(
                completedTitle,
                completedMessage,
                () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                "compression-completed",
                "compression");
        }
        catch (Exception ex)
        {
            // The error title carries the upper-cased format name; the body is the exception's own
            // message.
            ShowInfoBar(string.Format(StringUtils.GetResString("exportFileListStructuredErrorTitle"), format.ToString().ToUpperInvariant()),
                ex.Message, InfoBarSeverity.Error, true, "", "");
        }
    }

    /// <summary>
    /// Builds an ArchiveFileListPdfData record and hands it to the PDF exporter. Counts, sizes and
    /// dates here use the current culture, because the header is meant for people to read.
    /// </summary>
    public async Task ExportFileListPdfAsync()
    {
        if (ActiveFile is null || !ArchiveLoaded)
            return;

        try
        {
            var entries = GetExportFileListEntries();
            var outputPath = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>>
            {
                new Tuple<string, List<string>>(StringUtils.GetResString("exportFileListSave"),
                    new List<string> { ".pdf" })
            }, PickerLocationId.Downloads, Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list.pdf", ".pdf", StringUtils.GetResString("exportFileListSave"));

            if (string.IsNullOrWhiteSpace(outputPath))
                return;

            var archiveInfo = new FileInfo(ActiveFile.Path);
            var archiveSha256 = await Task.Run(() => CorePage.GetFileSha256(ActiveFile.Path));
            // Six header lines joined with the platform newline. For example, 1234 files shows as
            // "1,234" under an English culture. The size line gives the formatted size followed by
            // the exact byte count.
            var headerText = string.Join(Environment.NewLine,
                $"{StringUtils.GetResString("exportFileListArchiveName")}: {ActiveFile.Name}",
                $"{StringUtils.GetResString("exportFileListFiles")}: {entries.Count:#,0}",
                StringUtils.GetResString("exportFileListFolders") + ": " + ((cArcStats == null) ? (DirList?.Count ?? 0) : cArcStats.DirEntriesCount).ToString("#,0"),
                $"{StringUtils.GetResString("exportFileListArchiveSize")}: {FileUtils.FormatSize(archiveInfo.Length, sSuffixes, pSuffixes)} ({archiveInfo.Length:#,0} bytes)",
                $"{StringUtils.GetResString("exportFileListCreationDate")}: {archiveInfo.CreationTime:G}",
                "SHA-256: " + archiveSha256);
            // Icon paths resolve under the app's base directory in Assets. The author is awaited
            // before the data object is built. Unlike the structured and text exports, this folder
            // tree is built here on the UI thread, not inside Task.Run.
            var data = new ArchiveFileListPdfData
            {
                ArchiveName = ActiveFile.Name,
                Author = await GetExportPdfAuthorAsync(),
                HeaderText = headerText,
                PageFormat = StringUtils.GetResString("exportFileListPage"),
                BannerPath = PdfBranding.LogoPath,
                FileIconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "png", "generic-file.png"),
                FolderIconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "png", "folder-32.png"),
                FolderTreeTitle = StringUtils.GetResString("exportFileListFolderTree"),
                FolderTreeRootName = ActiveFile.Name,
                FolderTreeRootIconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "toolbarpng", "32", "new-archive.png"),
                FolderTreeEntries = BuildArchiveFolderTree(entries.Select(entry => entry.FullName)),
                ColumnTitles = new[]
                {
                    StringUtils.GetResString("exportFileListNamePath"),
                    StringUtils.GetResString("exportFileListDateTime"),
                    StringUtils.GetResString("exportFileListOriginalSize"),
                    StringUtils.GetResString("exportFileListPackedSize"),
                    StringUtils.GetResString("exportFileListRatio"),
                    "CRC-32",
                    StringUtils.GetResString("exportFileListAttributes"),
                    StringUtils.GetResString("exportFileListMethod"),
                    StringUtils.GetResString("exportFileListHostOs"),
                    StringUtils.GetResString("exportFileListFileType"),
                    StringUtils.GetResString("exportFileListComment")
                },
                Columns = GetExportFileListColumns(),
                Entries = entries
            };

            var exportWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = StringUtils.GetResString("exportFileListWriting") };
            var exportProgress = new Progress<int>(p =>
            {
                exportWait.SetProgress(p, false);
            });
            exportWait.SetProgress(100, true);
            exportWait.SetMessage(StringUtils.GetResString("exportFileListWriting"));
            _ = exportWait.ShowAsync();
            try
            {
                // Progress uses the same integer percentage as the structured export, and a zero
                // total is ignored.
                await Task.Run(() => ArchiveFileListPdfExporter.Export(outputPath, data,
                    (completed, total) => { if (total > 0) ((IProgress<int>)exportProgress).Report(completed * 100 / total); }));
            }
            finally
            {
                exportWait.Hide();
            }

            var completedTitle = StringUtils.GetResString("exportFileListCompletedTitle");
            var completedMessage = string.Format(StringUtils.GetResString("exportFileListCompletedMessage"), Path.GetFileName(outputPath));
            ShowInfoBar(completedTitle, completedMessage,
                InfoBarSeverity.Success, true, "", "");
            DesktopToastHelper.TryShowToast(
                completedTitle,
                completedMessage,
                () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                "compression-completed",
                "compression");
        }
        catch (Exception ex)
        {
            ShowInfoBar(StringUtils.GetResString("exportFileListErrorTitle"), ex.Message,
                InfoBarSeverity.Error, true, "", "");
        }
    }

    /// <summary>
    /// Writes a plain-text list under the same six-line header as the PDF. The exporter receives
    /// that header, the entries, the column set, the localized folder-tree title and the archive
    /// name as the tree root.
    /// </summary>
    public async Task ExportFileListTxtAsync()
    {
        if (ActiveFile is null || !ArchiveLoaded)
            return;

        try
        {
            var textEntries = GetExportFileListEntries();
            var outputPath = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>>
            {
                new Tuple<string, List<string>>(StringUtils.GetResString("exportFileListSave"),
                    new List<string> { ".txt" })
            }, PickerLocationId.Downloads, Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-file-list.txt", ".txt", StringUtils.GetResString("exportFileListSave"));

            if (string.IsNullOrWhiteSpace(outputPath))
                return;

            var archiveInfo = new FileInfo(ActiveFile.Path);
            var archiveSha256 = await Task.Run(() => CorePage.GetFileSha256(ActiveFile.Path));
            var headerText = string.Join(Environment.NewLine,
                $"{StringUtils.GetResString("exportFileListArchiveName")}: {ActiveFile.Name}",
                $"{StringUtils.GetResString("exportFileListFiles")}: {textEntries.Count:#,0}",
                StringUtils.GetResString("exportFileListFolders") + ": " + ((cArcStats == null) ? (DirList?.Count ?? 0) : cArcStats.DirEntriesCount).ToString("#,0"),
                $"{StringUtils.GetResString("exportFileListArchiveSize")}: {FileUtils.FormatSize(archiveInfo.Length, sSuffixes, pSuffixes)} ({archiveInfo.Length:#,0} bytes)",
                $"{StringUtils.GetResString("exportFileListCreationDate")}: {archiveInfo.CreationTime:G}",
                "SHA-256: " + archiveSha256);

            var exportWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = StringUtils.GetResString("exportFileListTxtWriting") };
            var exportProgress = new Progress<int>(p =>
            {
                exportWait.SetProgress(p, false);
            });
            exportWait.SetProgress(100, true);
            exportWait.SetMessage(StringUtils.GetResString("exportFileListTxtWriting"));
            _ = exportWait.ShowAsync();
            try
            {
                // The folder tree is built inside the lambda, so that work also stays off the UI
                // thread.
                await Task.Run(() => ArchiveFileListTextExporter.Export(outputPath, headerText, textEntries,
                    GetExportFileListColumns(), StringUtils.GetResString("exportFileListFolderTree"), ActiveFile.Name,
                    BuildArchiveFolderTree(textEntries.Select(entry => entry.FullName)),
                    (current, total) =>
                    {
                        // exportProgress is always a Progress<int>, so the pattern only binds it
                        // as IProgress; the real guard is total, which must be positive.
                        if (exportProgress is not IProgress<int> progress || total <= 0)
                            return;

                        // Percentages are rounded half to even and capped at 99, so the bar never
                        // shows complete before the dialog is hidden. For example, 1 of 8 is 12.5
                        // and rounds to 12; 199 of 200 is 99.5, rounds to 100 and is capped to 99.
                        progress.Report(
                            Math.Min(99, Math.Max(0, (int)Math.Round((current / (double)total) * 100d, MidpointRounding.ToEven))));
                    }));
            }
            finally
            {
                exportWait.Hide();
            }

            // This export uses its own completed and error titles, while the message text is
            // shared with the other exports.
            var completedTitle = StringUtils.GetResString("exportFileListTxtCompletedTitle");
            var completedMessage = string.Format(StringUtils.GetResString("exportFileListCompletedMessage"), Path.GetFileName(outputPath));
            ShowInfoBar(completedTitle, completedMessage,
                InfoBarSeverity.Success, true, "", "");
            DesktopToastHelper.TryShowToast(
                completedTitle,
                completedMessage,
                () => mWindow?.DispatcherQueue.TryEnqueue(mWindow.RestoreMainWindowToForeground),
                "compression-completed",
                "compression");
        }
        catch (Exception ex)
        {
            ShowInfoBar(StringUtils.GetResString("exportFileListTxtErrorTitle"), ex.Message,
                InfoBarSeverity.Error, true, "", "");
        }
    }
}
