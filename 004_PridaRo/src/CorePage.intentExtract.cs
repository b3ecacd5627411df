/*
 * Extracts the active archive to a destination folder. It stops early when a zip-bomb check has
 * blocked extraction. It then settles the extraction mode, optionally reads the user's options
 * from dlgExtraction, and checks that folder or selection input is present. ExtractAllFromZip runs
 * while a dlgExtrProgress dialog is shown, and the outcome is written to that dialog's operation
 * log. The enum's values travel to and from the dialog as ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;

#nullable enable

namespace PridaRo;

public sealed partial class CorePage
{
    /// <summary>
    /// Optionally shows the extraction options dialog, then extracts the archive
    /// while a progress dialog is displayed.
    /// </summary>
    private async Task ExtractZipToShowDialogAsync(cpExtractionMode cExtrMode, string cFolderPath, bool DoShowDialog, bool cRestoreFolders, string cDestFolder)
    {
        // A blocked archive ends the call here, before any dialog opens or any selection is read.
        if (IsExtractionBlockedByZipBomb)
        {
            ShowInfoBar(
                StringUtils.GetResString("zipBombExtractionBlockedTitle"),
                StringUtils.GetResString("zipBombExtractionBlockedMessage"),
                InfoBarSeverity.Error);
            return;
        }

        // Selected rows take priority over "all". For example, the All mode with three rows
        // selected becomes Selected, and only those three rows are extracted.
        if (cExtrMode == cpExtractionMode.cExModeAll && lv1.SelectedItems.Count > 0)
        {
            cExtrMode = cpExtractionMode.cExModeSelected;
        }

        // These are the defaults when no options dialog is shown: no CRC check, and an overwrite
        // mode of -1, which is passed unchanged to the progress dialog.
        bool cValidateExtracted = false;
        int _cOverwrite = -1;

        // The path is normalized before the dialog opens so the dialog receives it as the preset
        // "extract from folder" value.
        string? normalizedFolderPath = NormalizeArchiveFolderPath(cFolderPath);
        if (DoShowDialog)
        {
            // IgnoreMacOsMetadata starts equal to HasMacOsMetadata, so the option is pre-ticked
            // only for archives that contain such metadata.
            var dialog = new dlgExtraction
            {
                dlgExtractionMode = (int)cExtrMode,
                DoEnableSelectedItemsOptions = lv1.SelectedItems.Count > 0,
                IsCanceled = false,
                aFile = ActiveFile,
                cExt = this.aExtensions,
                cFolders = this.DirList?.ToList() ?? new List<string>(),
                dlgRecreateFolders = cRestoreFolders,
                dlgExtractFromFolderPath = normalizedFolderPath,
                mWindow = this.mWindow,
                IsObfuscationActive = this.IsObfuscationActive,
                IsDeobfuscationFileAvailable = DeObFile != "",
                HasMacOsMetadata = HasMacOsMetadata,
                IgnoreMacOsMetadata = HasMacOsMetadata
            };

            await dialog.ShowModalAsync(mWindow);
            if (dialog.IsCanceled)
                return;

            _cOverwrite = dialog.dlgExtrOverWrite;
            cDestFolder = dialog.dlgDestFolder;
            cRestoreFolders = dialog.dlgRecreateFolders;
            var _cOpenDest = dialog.dlgOpenDestinationFolder;
            var _cEnableLogging = dialog.dlgEnableLogging;
            cValidateExtracted = dialog.dlgDoCrcCheck;
            // The choice is stored in a field instead of a local, and that field is what gets
            // passed to ExtractAllFromZip later.
            this.IgnoreMacOsMetadataOnExtract = dialog.IgnoreMacOsMetadata;
            cExtrMode = (cpExtractionMode)dialog.dlgExtractionMode;
            // The folder path is reread from the dialog only in folder mode. It is cleared
            // otherwise, so a stale folder cannot narrow an All or Selected extraction.
            normalizedFolderPath = cExtrMode == cpExtractionMode.cExModeFolder
                ? NormalizeArchiveFolderPath(dialog.dlgExtractFromFolderPath)
                : string.Empty;

            dialog.Hide();
            dialog = null;
        }
        else
        {
            // Without the dialog the same rule applies: the folder path survives only in folder
            // mode.
            if (cExtrMode != cpExtractionMode.cExModeFolder)
                normalizedFolderPath = string.Empty;
        }

        // Folder mode with an empty or blank path shows a warning and returns before any progress
        // dialog is created.
        if (cExtrMode == cpExtractionMode.cExModeFolder && string.IsNullOrWhiteSpace(normalizedFolderPath))
        {
            ShowInfoBar(
                StringUtils.GetResString("ExtractionLogCanceled"),
                StringUtils.GetResString("localizedMessage4317E86DEB3B"),
                InfoBarSeverity.Warning);
            return;
        }

        // In Selected mode, the selected ArcEntry rows become archive paths reduced by
        // GetTopLevelArchivePaths. The other modes pass null.
        var selectedArchivePaths = cExtrMode == cpExtractionMode.cExModeSelected
            ? GetTopLevelArchivePaths(GetSelectedArchivePaths(lv1.SelectedItems.OfType<ArcEntry>()))
            : null;

        // The base folder depends on the mode. Selected mode uses the current view's PathFilter,
        // folder mode uses the parent of the chosen folder, and All uses an empty string.
        var cSelFolder = cExtrMode == cpExtractionMode.cExModeSelected
            ? NormalizeArchiveFolderPath(PathFilter) : cExtrMode == cpExtractionMode.cExModeFolder
            ? GetArchiveParentFolderPath(normalizedFolderPath) : string.Empty;

        // A selection that yields no archive paths is treated like a cancel, and a warning is
        // shown.
        if (cExtrMode == cpExtractionMode.cExModeSelected &&
            (selectedArchivePaths == null || selectedArchivePaths.Count == 0))
        {
            ShowInfoBar(
                StringUtils.GetResString("ExtractionLogCanceled"),
                StringUtils.GetResString("localizedMessageDBFFC3F4EF68"),
                InfoBarSeverity.Warning);
            return;
        }

        var progressDialog = new dlgExtrProgress();

        progressDialog.XamlRoot = Content.XamlRoot;
        progressDialog.ArcName = ActiveFile.Path;
        progressDialog.IsExtractionRunning = true;
        progressDialog.Crc32CheckRequested = cValidateExtracted;
        progressDialog.OverWriteMode = _cOverwrite;

        var pRing = progressDialog.GetProgressRing();
        var pCurrent = progressDialog.GetFileProgressBar();
        var pBytes = progressDialog.GetFileBytesBlock();

        // Progress<T> runs its callback on the context captured here, which is the UI thread, so
        // the ring and bar can be set directly. Both controls show the same per-file percent.
        var fileProgress = new Progress<int>(percent =>
        {
            if (pRing != null) pRing.Value = percent;
            if (pCurrent != null) pCurrent.Value = percent;
        });

        // Reports to totalProgress are discarded.
        var totalProgress = new Progress<int>(percent =>
        {
        });

        progressDialog.DestFolder = cDestFolder;
        progressDialog.InitializeOperationLog();

        // The extraction task starts before the dialog is shown, so work begins while ShowAsync
        // waits for the dialog to close.
        var extractionTask = ExtractAllFromZip(
            fileProgress,
            totalProgress,
            progressDialog,
            cDestFolder,
            cValidateExtracted,
            IgnoreMacOsMetadataOnExtract,
            normalizedFolderPath,
            selectedArchivePaths,
            cSelFolder);

        var showTask = progressDialog.ShowAsync();

        try
        {
            // A run the user cancels can still finish normally, so HasCanceled decides between the
            // canceled and completed log marks.
            await extractionTask.ConfigureAwait(true);
            await progressDialog.FinishOperationLogAsync(
                progressDialog.HasCanceled ? "[CANCELED]" : "[COMPLETED]").ConfigureAwait(true);
        }
        catch (OperationCanceledException)
        {
            await progressDialog.FinishOperationLogAsync("[CANCELED]").ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            await progressDialog.FinishOperationLogAsync("[FAILED]", ex).ConfigureAwait(true);
            ShowInfoBar(
                StringUtils.GetResString("localizedMessage18F6FEFF82B4"),
                ex.Message,
                InfoBarSeverity.Error);
        }
        finally
        {
            // Hide runs on every outcome. It is what lets showTask finish, and the await on
            // showTask below would otherwise never complete.
            progressDialog.IsExtractionRunning = false;
            progressDialog.Hide();
        }

        await showTask;
    }

    /// <summary>
    /// What BeginExtraction extracts. The values are dlgExtraction's "What to extract" choices
    /// (All files, Selected files, Files in a folder, last entry), which dlgExtractionMode carries
    /// as an int both ways.
    /// </summary>
    public enum cpExtractionMode
    {
        cExModeAll = 0,
        cExModeSelected = 1,
        cExModeFolder = 2,
        cExModeSelectedItems = 3
    }
}
