/*
 * Writes an edited temporary copy of an archive entry back into the open archive, offers a ZIP
 * repair after a ZipException, and hands prepared paths to a drag-and-drop target. The write-back
 * path shares four per-page collections: tmpExtractedFiles maps a temporary path to its baseline
 * hash or fingerprint, tmpExtractedArchiveEntries maps it to the entry name,
 * tmpExtractedFilesModified flags it as changed, and temporaryPreviewUpdatePrompts holds paths
 * whose prompt is in progress. A confirmed update replaces the entry, refreshes the archive, syncs
 * any nested archive, then deletes the temporary file and drops its entries from these
 * collections.
 */
#region   /// imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.WinUI.Controls;
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Wim;
using ICSharpCode.SharpZipLib.Zip;
using MimeKit;
using Windows.ApplicationModel;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using WinUIEx;
using static PridaRo.MainWindow;
#endregion

namespace PridaRo;
public sealed partial class CorePage : Page
{
/// <summary>
/// Returns quietly when the path no longer exists or either tracking map is null; only an archive
/// type that cannot take updates produces a warning.
/// </summary>
async Task SaveTemporaryFileAndUpdateArchiveAsync(string temporaryPath)
{
    if (!CanUpdateTemporaryFilesInActiveArchive())
    {
        ShowInfoBar(PridaRo.Utils.StringUtils.GetResString("updateFilesTitle"), PridaRo.Utils.StringUtils.GetResString("updateFilesLimitedSupport"), InfoBarSeverity.Warning);
        return;
    }

    if (string.IsNullOrWhiteSpace(temporaryPath) ||
        !File.Exists(temporaryPath) ||
        tmpExtractedFiles == null ||
        tmpExtractedArchiveEntries == null)
    {
        return;
    }

    // Add returns false when a prompt for this path is already running, so a second call with the
    // same path (compared case-insensitively) exits instead of opening another dialog.
    temporaryPreviewUpdatePrompts ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    if (!temporaryPreviewUpdatePrompts.Add(temporaryPath))
    {
        return;
    }

    try
    {
        // Both maps need a non-blank value for the path; without a baseline hash and an entry name
        // there is nothing to compare or replace.
        if (!tmpExtractedFiles.TryGetValue(temporaryPath, out var originalHash) ||
            string.IsNullOrWhiteSpace(originalHash) ||
            !tmpExtractedArchiveEntries.TryGetValue(temporaryPath, out var archiveEntryName) ||
            string.IsNullOrWhiteSpace(archiveEntryName))
        {
            return;
        }

        if (!await IsTemporaryFileModifiedAsync(temporaryPath, originalHash))
        {
            return;
        }

        var dialog = new ContentDialog
        {
            XamlRoot = this.Content.XamlRoot,
            PrimaryButtonText = PridaRo.Utils.StringUtils.GetResString("localizedMessage8B4CCD0EA2B0"),
            SecondaryButtonText = PridaRo.Utils.StringUtils.GetResString("commonNo"),
            DefaultButton = ContentDialogButton.Primary,
            Title = PridaRo.Utils.StringUtils.GetResString("localizedMessage8BC8A62F868E"),
            Content = string.Format(PridaRo.Utils.StringUtils.GetResString("localizedMessage0742705D5CAC"), archiveEntryName)
        };

        // Declining makes the current fingerprint the new baseline and clears the modified flag,
        // so the same edit does not prompt again and only later changes do.
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            tmpExtractedFiles[temporaryPath] =
                await GetTemporaryFileFingerprintAsync(temporaryPath);
            tmpExtractedFilesModified.Remove(temporaryPath);
            return;
        }

        // Begin and End bracket the update, and the finally block runs End on both success and
        // failure.
        BeginTemporaryArchiveUpdateOperation();

        try
        {
            ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, null);
            // The archive rewrite runs on a thread-pool thread; the refresh and the nested-archive
            // sync follow it in that order.
            await Task.Run(() => UpdateFileInActiveArchive(archiveEntryName, temporaryPath));
            await RefreshActiveArchiveAfterTemporaryUpdateAsync();
            await SynchronizeNestedArchiveAfterMutationAsync();
            ShowTemporaryArchiveUpdateInfoBar(archiveEntryName, succeeded: true);
            StopTemporaryPreviewWatcher(temporaryPath);
            File.Delete(temporaryPath);
            tmpExtractedFiles.Remove(temporaryPath);
            tmpExtractedArchiveEntries.Remove(temporaryPath);
            tmpExtractedFilesModified.Remove(temporaryPath);
        }
        catch (Exception ex)
        {
            // On failure the temporary file and its tracking entries remain, and only the error
            // message is shown.
            ShowTemporaryArchiveUpdateInfoBar(
                archiveEntryName,
                succeeded: false,
                errorMessage: ex.Message);
        }
        finally
        {
            EndTemporaryArchiveUpdateOperation();
        }
    }
    finally
    {
        // Runs on every exit, including the early returns, so the path can be prompted for again
        // later.
        temporaryPreviewUpdatePrompts.Remove(temporaryPath);
    }
}

async Task ChkRepairZipAsync(ZipException ex)
{
    var result = await new ContentDialog
    {
        XamlRoot = this.Content.XamlRoot,
        Title = PridaRo.Utils.StringUtils.GetResString("localizedMessage2CB4971E6109"),
        Content = string.Format(PridaRo.Utils.StringUtils.GetResString("localizedMessage5CAEF9095372"), ex.Message),
        PrimaryButtonText =  PridaRo.Utils.StringUtils.GetResString("localizedMessage0E8DEC3B9BB8"),
        SecondaryButtonText = PridaRo.Utils.StringUtils.GetResString("commonCancel"),
        DefaultButton = ContentDialogButton.Primary
    }.ShowAsync();

    if (result == ContentDialogResult.Primary)
    {
        // Accepting starts the test-and-repair; cancelling shows a persistent error bar instead.
        await TestAndRepairZipAsync();
    }
    else
    {
        ShowInfoBar(PridaRo.Utils.StringUtils.GetResString("localizedMessageD210A82DE5EC"), PridaRo.Utils.StringUtils.GetResString("localizedMessage1D4CB9489A9D"), InfoBarSeverity.Error, true);
    }
}

// Supplies the prepared files and folders to the drop target when requested
async void ProvideDragStorageItems(DataProviderRequest request, Lazy<Task<List<string>>> preparedPaths)
{
    // The deferral keeps the request open across the awaits below and is completed in the finally
    // block even when preparing or resolving the paths throws.
    var deferral = request.GetDeferral();
    try
    {
        try
        {
            // Lazy creates the preparation task only once, so repeated requests await the same
            // prepared list.
            var paths = await preparedPaths.Value;
            var storageItems = new ObservableCollection<IStorageItem>();
            foreach (var path in paths)
            {
                if (string.IsNullOrWhiteSpace(path))
                    continue;

                // Folders are checked before files, and paths that are blank or no longer exist
                // are skipped.
                if (Directory.Exists(path))
                {
                    storageItems.Add(await StorageFolder.GetFolderFromPathAsync(path));
                }
                else if (File.Exists(path))
                {
                    storageItems.Add(await StorageFile.GetFileFromPathAsync(path));
                }
            }

            // Data is set only when at least one item resolved; otherwise the request completes
            // with no data.
            if (storageItems.Count > 0)
            {
                request.SetData(storageItems);
            }
        }
        catch (Exception ex)
        {
            // The error is shown through the dispatcher queue, and catching it here stops the
            // exception from leaving this async void handler.
            DispatcherQueue.TryEnqueue(() =>
                ShowInfoBar(PridaRo.Utils.StringUtils.GetResString("commonError"), ex.Message, InfoBarSeverity.Error, true));
        }
    }
    finally
    {
        deferral.Complete();
    }
}
}
