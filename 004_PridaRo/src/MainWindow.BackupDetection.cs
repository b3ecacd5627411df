/*
 * Lets the main window react to a recognised backup archive and to items dropped onto its core
 * drop target. For a backup, the dialog picks its message and buttons from the manifest's
 * application and data type. It refuses a profile restore while the matching program is running,
 * and otherwise calls that application's restore service itself. The drop handler guards against
 * re-entry with IsDropping and counts the dropped archive files. It then opens the archives in new
 * tabs with fresh session folders, hands mixed drops to HandleMixedArchiveItemsAsync, offers to
 * build an archive when no tab is open, or compresses the items into the selected tab's archive.
 */
using System.Diagnostics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using WinRT.Interop;
using Microsoft.UI.Text;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using Vanara.PInvoke;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;
using PridaRo.Models;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Markup;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using Microsoft.UI.Xaml.Media.Animation;
using WebView2 = Microsoft.UI.Xaml.Controls.WebView2;
using Color = Windows.UI.Color;
using System.Security.Cryptography;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.ApplicationModel.DataTransfer;
using System.Net.Http;
using Windows.System;
using Windows.System.Profile;
using CommunityToolkit.WinUI.Helpers;
using static Vanara.PInvoke.Kernel32;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Outcomes the backup dialog hands back to its caller; Cancel also covers a profile
        /// restore that was already carried out inside the dialog method.
        /// </summary>
        private enum BackupOpenAction
        {
            Cancel,
            Mailbox,
            Restore,
            Archive
        }

        /// <summary>
        /// Shows the backup-detected dialog for an archive whose manifest has already been read.
        /// Mailbox and Archive are returned for the caller to carry out, while a profile restore is
        /// performed here, from archivePath, before returning.
        /// </summary>
        private async Task<BackupOpenAction> ShowBackupDetectedDialogAsync(
            ElmeNexBackupManifest manifest,
            string archivePath)
        {
            // Application names are matched case-insensitively against fixed strings. Any other
            // value, including null, leaves every flag false and leads to the unsupported message.
            bool firefox = string.Equals(
                manifest.Application,
                "Firefox",
                StringComparison.OrdinalIgnoreCase);

            bool edge = string.Equals(
                manifest.Application,
                "Microsoft Edge",
                StringComparison.OrdinalIgnoreCase);

            bool chrome = string.Equals(
                manifest.Application,
                "Google Chrome",
                StringComparison.OrdinalIgnoreCase);

            bool opera = string.Equals(
                manifest.Application,
                "Opera",
                StringComparison.OrdinalIgnoreCase);

            bool vivaldi = string.Equals(
                manifest.Application,
                "Vivaldi",
                StringComparison.OrdinalIgnoreCase);

            bool thunderbird = string.Equals(
                manifest.Application,
                "Thunderbird",
                StringComparison.OrdinalIgnoreCase);

            // The data type is checked separately from the application, and the email branches
            // come first below. So an email manifest whose application is Thunderbird is offered
            // as a mailbox, not as a profile restore.
            bool isEmailBackup = string.Equals(
                manifest.DataType,
                "email",
                StringComparison.OrdinalIgnoreCase);

            bool isProfileBackup =
                firefox ||
                edge ||
                chrome ||
                opera ||
                vivaldi ||
                thunderbird;

            // The message follows the same priority as the buttons and results: email, then
            // profile, then unsupported, which only names the application.
            string message = isEmailBackup
                ? RF(
                    "backupDetectedMailboxMessage",
                    new object[] { manifest.ProfileName, manifest.CreatedUtc.ToLocalTime() })
                : isProfileBackup
                    ? RF(
                        "backupDetectedProfileMessage",
                        new object[] { manifest.Application, manifest.ProfileName, manifest.CreatedUtc.ToLocalTime() })
                    : RF(
                        "backupDetectedUnsupportedMessage",
                        new object[] { manifest.Application });

            // For an unsupported backup the primary text is empty, which makes ContentDialog hide
            // that button. Only open-as-archive and cancel remain, and the secondary button
            // becomes the default.
            var result = await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = R("backupDetectedTitle"),
                Content = message,
                PrimaryButtonText = isEmailBackup
                    ? R("backupViewMailboxButton")
                    : isProfileBackup
                        ? R("backupRestoreProfileButton")
                        : string.Empty,

                SecondaryButtonText = R("backupOpenAsArchiveButton"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = isEmailBackup || isProfileBackup
                    ? ContentDialogButton.Primary
                    : ContentDialogButton.Secondary
            }.ShowAsync();

            // Open-as-archive is honoured for every kind of backup; Cancel or dismissing the
            // dialog falls through to the final Cancel.
            if (result == ContentDialogResult.Secondary)
                return BackupOpenAction.Archive;

            if (result == ContentDialogResult.Primary && isEmailBackup)
                return BackupOpenAction.Mailbox;

            if (result == ContentDialogResult.Primary && isProfileBackup)
            {
                // Since isProfileBackup holds, exactly one flag is true here, so the last fallback
                // "msedge" is reached only for Edge. Names are given without ".exe", as
                // GetProcessesByName expects.
                string processName = firefox
                    ? "firefox"
                    : thunderbird
                        ? "thunderbird"
                        : chrome
                            ? "chrome"
                            : opera
                                ? "opera"
                                : vivaldi
                                    ? "vivaldi"
                                    : "msedge";

                // Any running process with that name stops the restore before the service is
                // called; the user is told why and Cancel is returned.
                if (Process.GetProcessesByName(processName).Length > 0)
                {
                    await ShowBackupMessageAsync(
                        RF("backupApplicationRunningTitle", new object[] { manifest.Application }),
                        RF("backupRestoreApplicationRunningMessage", new object[] { manifest.Application })
                    );

                    return BackupOpenAction.Cancel;
                }

                // The restore service is picked in the same flag order as the process name, so the
                // final else is the Edge case.
                try
                {
                    if (firefox)
                    {
                        await FirefoxBackupService
                            .RestoreFirefoxBackupAsync(
                                archivePath,
                                manifest
                            );
                    }
                    else if (thunderbird)
                    {
                        await ThunderbirdBackupService
                            .RestoreThunderbirdBackupAsync(
                                archivePath,
                                manifest
                            );
                    }
                    else if (chrome)
                    {
                        await ChromeBackupService.RestoreBackupAsync(
                            archivePath,
                            manifest
                        );
                    }
                    else if (opera)
                    {
                        await OperaBackupService.RestoreBackupAsync(
                            archivePath,
                            manifest
                        );
                    }
                    else if (vivaldi)
                    {
                        await VivaldiBackupService.RestoreBackupAsync(
                            archivePath,
                            manifest
                        );
                    }
                    else
                    {
                        await EdgeBackupService.RestoreBackupAsync(
                            archivePath,
                            manifest
                        );
                    }

                    // The success message is shown only if the service call completed without
                    // throwing.
                    await ShowBackupMessageAsync(
                        RF(
                            "backupProfileRestoredTitle",
                            new object[] { manifest.Application }
                        ),

                        RF(
                            "backupProfileRestoredMessage",
                            new object[] { manifest.ProfileName, manifest.Application }
                        )
                    );
                }
                catch (Exception ex)
                {
                    // Any exception from a restore service is reported with its message text and
                    // is not rethrown.
                    await ShowBackupMessageAsync(
                        RF(
                            "backupRestoreFailedTitle",
                            new object[] { manifest.Application }
                        ),
                        ex.Message
                    );
                }

                // A profile restore, whether it succeeded or failed, returns Cancel, the same
                // value a dismissed dialog gives.
                return BackupOpenAction.Cancel;
            }

            return BackupOpenAction.Cancel;
        }
/// <summary>
/// Each early return below clears IsDropping itself, because it skips the reset at the end of the
/// method.
/// </summary>
private async void CoreDropTarget_Drop(object sender, DragEventArgs e)
{
    // A drag that began in the page's own tree view is rejected before the re-entry guard is
    // taken, so dropping entries back onto the window does nothing.
    if (CorePage.IsTreeViewExtractionDrag(e.DataView))
    {
        e.AcceptedOperation = DataPackageOperation.None;
        e.Handled = true;
        return;
    }

    // IsDropping stays true across the awaits below, so a second drop that arrives while a dialog
    // is still open is ignored.
    if (IsDropping) return;
    IsDropping = true;
    ToggleDropMessagePanel(false);

    if (e.DataView.Contains(StandardDataFormats.StorageItems))
    {
        int archiveCount = 0;
        // Only files are counted, by path. A folder whose name looks like an archive is not
        // counted, so the casts below only ever see files.
        var itemsStorage = await e.DataView.GetStorageItemsAsync();

        if (itemsStorage.Count > 0)
        {
            foreach (var item in itemsStorage)
            {
                if (item is StorageFile && FileUtils.IsArchive(item.Path))
                    archiveCount++;
            }
        }

        // =============================================
        // Case 1: exactly one archive → open it
        // =============================================
        if (archiveCount == 1 && itemsStorage.Count == 1)
        {
            // Only one file dropped and it is an archive
            string rndFolder = FileUtils.CreateSessionFolder(out string sName);
            ToggleShowWorkPanel(true);
            StorageFile archiveFile = (StorageFile)itemsStorage.First();
            DoCreateTab(archiveFile, rndFolder, sName, false);
            IsDropping = false;
            return;
        }

        // =============================================
        // Case 2: all items are archives → open all
        // =============================================
        if (archiveCount == itemsStorage.Count)
        {
            // An empty drop also lands here, since 0 archives equals 0 items, and it opens
            // nothing. Otherwise each archive gets its own session folder and tab, and the cast
            // holds because every item was counted as a StorageFile.
            foreach (var item in itemsStorage)
            {
                var storageFile = (Windows.Storage.StorageFile)item;
                string rndFolder = FileUtils.CreateSessionFolder(out string sName);
                DoCreateTab(storageFile, rndFolder, sName, false);
            }

            // Unlike the single-archive case, the view switches to the work panel only when the
            // home panel is still showing.
            if (HomePanel.Visibility == Visibility.Visible)
                ToggleShowWorkPanel(true);

            IsDropping = false;
            return;
        }

        // =============================================
        // Case 3: 1+ archives + files/folders → ask user
        // =============================================
        if (archiveCount > 0 && archiveCount < itemsStorage.Count)
        {
            // The whole list is handed over, archives and other items together, without filtering.
            await HandleMixedArchiveItemsAsync(
                itemsStorage
            );

            e.Handled = true;
            IsDropping = false;
            return;
        }

        // =============================================
        // Case 4: no archives → ask user to compress
        // =============================================
        if (mruTabEntries.Count == 0)
        {
            // This prompt appears only when no tab is open; with tabs open, the items go to the
            // selected tab's archive instead. IsDropping is cleared as soon as the dialog closes,
            // whichever button was pressed.
            var res = await new ContentDialog
            {
                XamlRoot = this.Content.XamlRoot,
                Title = R("mainCreateArchivePrompt"),
                PrimaryButtonText = R("commonYes"),
                SecondaryButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary,
            }.ShowAsync();

            IsDropping = false;

            if (res == ContentDialogResult.Primary)
            {
                var items = await e.DataView.GetStorageItemsAsync();
                CreateArchiveFromDroppedItems(items);
                e.Handled = true;
            }

            return;
        }

        // =============================================
        // Default: compress dlgCompression
        // =============================================
        var compDlg = new Dialogs.dlgCompression();
        // The drop target is the selected tab's archive, and both the dialog and the initial
        // parcel point at its ActiveFile.
        var cPage = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
        compDlg.ArcFile = cPage.ActiveFile;
        compDlg.StorageItems = await e.DataView.GetStorageItemsAsync();

        compDlg.UseDragDropPathPolicy = true;
        var compParcel = new CompressionParcel();
        compParcel.cArchive = cPage.ActiveFile;

        await compDlg.ShowModalAsync(this);
        if (compDlg.DoContinue)
        {
            // The parcel built above is replaced by the dialog's own, so from here on only what
            // dlgCompression put into compParcel is used.
            compParcel = compDlg.compParcel;

            // Brutal level also asks for UPX options; if that dialog is cancelled, compression
            // still goes ahead without them.
            if (compParcel.cZipCompressionLevel == ComprEnums.zipComprLevel.Brutal)
            {
                var dlgUpxO = new Dialogs.dlgUpxOptions { XamlRoot = this.Content.XamlRoot };
                await dlgUpxO.ShowAsync();
                if (dlgUpxO.DoContinue)
                    compParcel.cUpxOptions = dlgUpxO.Options;
            }

            // The files go into the tab's archive (as MainWindow.CreateTab does for a new one), then the
            // work panel shows the page with its new contents.
            compParcel.cSessionFolder = cPage.CurrentSession;
            // Session folder and page guid are set after the dialogs, so they always tie the
            // parcel to the current page whatever the dialog filled in.
            compParcel.cPageGuid = cPage.PageGuid;
            var progressDialog = new Dialogs.dlgComprProgress
            {
                XamlRoot = this.Content.XamlRoot,
                DoObfuscation = compDlg.DoObfuscation,
                DoStrictObfuscation = compDlg.DoStrictObfuscation,
                cParcel = compParcel
            };
            // The progress dialog runs the compression. The notification and the reload come only
            // after it closes, and the reload keeps the page's current path filter.
            await progressDialog.ShowAsync();
            ToggleShowWorkPanel(true);
            await ShowCompressionNotification(progressDialog);
            await cPage.ReloadCurrentArchiveContentsAsync(cPage.PathFilter);
        }
    }

    // Reached after the default compression path, or when the drop carries no storage items at
    // all.
    IsDropping = false;
}

/// <summary>
/// Retry and Close both go to CommandInvokedHandler, which tells them apart. Enter picks Retry at
/// index 0 and Escape picks Close at index 1.
/// </summary>
private async void ShowTrayGreetingDialog()
{
    var dialog = this.CreateMessageDialog(R("mainTrayGreeting"), "");
    dialog.Commands.Add(new UICommand(R("mainRetry"), CommandInvokedHandler));
    dialog.Commands.Add(new UICommand(R("commonClose"), CommandInvokedHandler));
    dialog.DefaultCommandIndex = 0;
    dialog.CancelCommandIndex = 1;
    await dialog.ShowAsync();
}
    }
}
