/*
 * Changes and opens entries of the active archive. Deleting selected entries asks for confirmation
 * and then calls a zip, 7z or tar deletion routine on a background thread behind a wait dialog.
 * After that it reloads the listing and syncs any nested archive. The password helper makes sure
 * the shared szpsw field holds a password before an encrypted archive entry is opened, asking
 * through the progress dialog when one is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Xaml;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using ZipCompressionMethod = ICSharpCode.SharpZipLib.Zip.CompressionMethod;

namespace PridaRo;

public sealed partial class CorePage
{
    private async Task DeleteSelectedMutableZipEntriesAsync(List<string> selectedArchivePaths, int selectedCount, string reloadPath)
    {
        // A null or empty list returns at once without showing any dialog.
        if (selectedArchivePaths == null || selectedArchivePaths.Count == 0)
        {
            return;
        }
        // Deletion is refused while a nested archive opened from one of these entries is still
        // open.
        if (mWindow.HasOpenNestedArchiveForEntries(this, selectedArchivePaths))
        {
            await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = StringUtils.GetResString("nestedDeleteOpenTitle"),
                Content = StringUtils.GetResString("nestedDeleteOpenMessage"),
                CloseButtonText = StringUtils.GetResString("commonOkButton")
            }.ShowAsync();
            return;
        }

        // Primary is "No" and Secondary is "Yes", and Yes is the default button. Only Secondary
        // continues, so closing the dialog counts as No.
        var confirm = await new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = StringUtils.GetResString("mnuDeleteConfirmTitle"),
            Content = string.Format(StringUtils.GetResString("mnuDeleteConfirmMessage"), selectedCount),
            PrimaryButtonText = StringUtils.GetResString("commonNo"),
            SecondaryButtonText = StringUtils.GetResString("commonYes"),
            DefaultButton = ContentDialogButton.Secondary
        }.ShowAsync();
        if (confirm != ContentDialogResult.Secondary)
        {
            return;
        }

        var waitDialog = new dlgWait();
        waitDialog.XamlRoot = Content.XamlRoot;
        waitDialog.TitleText = StringUtils.GetResString("waitDeletingEntries");
        Exception? deleteException = null;
        try
        {
            // The wait dialog is not awaited, because its ShowAsync only completes once the dialog
            // is hidden. The short delay gives it time to appear before the work starts.
            _ = waitDialog.ShowAsync();
            await Task.Delay(100);

            // Formats are checked in order: zip, then 7z, then tar. Any other type deletes nothing
            // but still reloads.
            var extension = System.IO.Path.GetExtension(ActiveFile.Path);
            if (FileUtils.IsZipType(extension))
            {
                await Task.Run(() => DeleteZipEntries(selectedArchivePaths));
            }
            else if (FileUtils.Is7zType(extension))
            {
                await Task.Run(() => DeleteSevenZipEntries(selectedArchivePaths));
            }
            else if (IsTarArchivePath(ActiveFile.Path))
            {
                await Task.Run(() => DeleteTarEntries(selectedArchivePaths));
            }
        }
        catch (Exception ex)
        {
            // The error is kept and shown only after the finally block has hidden the wait dialog.
            deleteException = ex;
        }
        finally
        {
            waitDialog.Hide();
        }

        // This delay separates hiding the wait dialog from opening the next dialog.
        await Task.Delay(100);
        if (deleteException != null)
        {
            await ShowMessage(string.Format(StringUtils.GetResString("mnuDeleteErrorMessage"), deleteException.Message), "", 3);
            return;
        }

        // Reloading comes before the nested sync so that the sync sees the changed listing.
        await ReloadCurrentArchiveContentsAsync(reloadPath);
        await SynchronizeNestedArchiveAfterMutationAsync();
    }

    private async Task<bool> PrepareInlineArchiveOpenerPasswordAsync(dlgExtrProgress progressDialog, string entryPath)
    {
        // The archive is opened only to check for encrypted entries. If it cannot be opened, the
        // result is false and no password is asked.
        using var archive = SqxArchive.OpenForListing(ActiveFile?.Path);
        var hasEncryptedEntries = archive?.ReadEntries().Any(entry => entry.Encrypted) == true;

        // When there are no encrypted entries, or a password is already cached, the method
        // succeeds without prompting.
        if (!hasEncryptedEntries || !string.IsNullOrEmpty(szpsw))
            return true;

        if (progressDialog is not null)
        {
            // Cancel, skip or an empty password all return false, and szpsw is left unchanged.
            var passwordResult = await AskExtractionPasswordOnUiAsync(progressDialog, entryPath, true, true);
            if (passwordResult.Cancel || passwordResult.Skip || string.IsNullOrEmpty(passwordResult.Password))
                return false;

            szpsw = passwordResult.Password;
            return true;
        }

        // Without a progress dialog, a standalone password dialog is shown instead.
        var dialog = new dlgAskPassword
        {
            XamlRoot = Content.XamlRoot,
            FirstTry = true,
            aFile = entryPath
        };

        await dialog.ShowAsync();
        if (dialog.dCancel || string.IsNullOrEmpty(dialog.dPassword))
            return false;

        // The cached password makes later calls return early through the check above.
        szpsw = dialog.dPassword;
        return true;
    }
}
