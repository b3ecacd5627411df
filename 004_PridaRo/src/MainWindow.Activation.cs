/*
 * Handles paths passed to the window at activation, plus shared helpers for this partial window
 * class. An activation path is cleaned and routed: paths ending in .zglog go to the log viewer,
 * while other paths must pass an archive-support check and match the open-file filters. Archive
 * tabs are created only after the window has loaded, deferred startup tasks have run and the
 * startup association dialog has finished. Other helpers reopen an archive from an info bar
 * button, build a save picker for image output and run a profile backup inside a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow
    {
        private async Task OpenActivationPathAsync(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            // Trims outer whitespace first, then surrounding double quotes, so ` "C:\a.zip" `
            // becomes `C:\a.zip`.
            path = path.Trim().Trim('"');

            // This check runs before the archive-support check, so .zglog files open even where
            // that check would throw.
            if (string.Equals(Path.GetExtension(path), ".zglog", StringComparison.OrdinalIgnoreCase))
            {
                await WaitForAssociationWindowLoadedAsync();
                await OpenLogViewerAsync(path);
                return;
            }

            try
            {
                ReleaseChannel.RequireArchiveSupport(path);
            }
            catch (PlatformNotSupportedException ex)
            {
                ShowApplicationError(ex);
                return;
            }

            // Extensions outside the open-file filters are ignored silently, with no error shown.
            if (!FileUtils.OpenFileFilters.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            try
            {
                await WaitForAssociationWindowLoadedAsync();
                // `??=` starts the deferred startup tasks only if no task is stored yet, so an
                // already started task is awaited again rather than run a second time.
                await (deferredStartupTasks ??= RunDeferredStartupTasks());
                await startupAssociationDialogTask;

                // Any failure from here on, such as a missing file or a failed tab creation, is
                // reported through ShowApplicationError instead of escaping the method.
                StorageFile file = await StorageFile.GetFileFromPathAsync(path);
                string sessionFolder = FileUtils.CreateSessionFolder(out string sessionId);
                CorePage page = await CreateArchiveTabAsync(file, sessionFolder, sessionId, false, null);
                // A null page means no tab was created, so the work panel is left unchanged.
                if (page != null)
                {
                    ToggleShowWorkPanel(true);
                }
            }
            catch (Exception ex)
            {
                ShowApplicationError(ex);
            }
        }

        private async void WorkPanelInfoBarOpenButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the archive path; if the file no longer exists, the click
            // does nothing.
            if (sender is not Button button || button.Tag is not string archivePath || !File.Exists(archivePath))
            {
                return;
            }

            ibWorkPanelInfoBar.IsOpen = false;
            StorageFile file = await StorageFile.GetFileFromPathAsync(archivePath);
            string sessionFolder = FileUtils.CreateSessionFolder(out string sessionId);
            DoCreateTab(file, sessionFolder, sessionId, false, null);
        }

        private async Task<StorageFile> PickImageSaveFileAsync(string extension, string isoPath, string fileTypeLabel)
        {
            FileSavePicker picker = this.CreateSaveFilePicker();
            string fileExtension = Path.GetExtension(extension);
            picker.DefaultFileExtension = fileExtension;
            picker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
            // For extension ".tar.gz" and isoPath "disk.iso", the picker defaults to ".gz" and
            // suggests the name "disk.tar".
            string innerExtension = extension.Substring(0, extension.Length - fileExtension.Length);
            picker.SuggestedFileName = Path.GetFileNameWithoutExtension(isoPath) + innerExtension;
            picker.FileTypeChoices.Add(fileTypeLabel, new List<string> { fileExtension });
            return await picker.PickSaveFileAsync();
        }

        private async Task<bool> RunProfileBackupAsync(string applicationName, Func<IProgress<ProfileBackupProgress>, Task> createBackup)
        {
            dlgComprProgress progressDialog = new dlgComprProgress
            {
                XamlRoot = Content.XamlRoot,
                ProfileBackupApplicationName = applicationName,
                ProfileBackupOperation = createBackup
            };

            // The dialog runs createBackup itself, so the outcome is read from its properties once
            // it closes.
            await progressDialog.ShowAsync();

            // A recorded exception is shown to the user and yields false; otherwise the result is
            // the dialog's completion flag.
            if (progressDialog.ProfileBackupException != null)
            {
                await ShowBackupMessageAsync(RF("backupFailedTitle", applicationName), progressDialog.ProfileBackupException.Message);
                return false;
            }

            return progressDialog.IsCompletedSuccessfully;
        }
    }
}
