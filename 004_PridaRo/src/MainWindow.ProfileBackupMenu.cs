/*
 * Menu handlers that start a profile backup, one per source application. Each browser handler asks
 * its service's FindProfiles for profiles, keeps only the first one, builds a destination with
 * DefaultProfileBackupPath, and calls RunProfileBackupWithProgressAsync with a display name, a
 * label and a lambda. RunProfileBackupWithProgressAsync supplies the progress object to that
 * lambda, which forwards it to the service's CreateBackupAsync. The IMAP handler gets its settings
 * from a modal dialog instead. The handlers are async void, so the menu that raises them gets no
 * task back and cannot wait for the backup to end.
 */
#pragma warning disable IL2026, IL2046, IL3050
#pragma warning disable CommunityToolkit.WinUI0001
#pragma warning disable CA1416
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using PridaRo.Utils;

using WinUI = Microsoft.UI.Xaml.Controls;
using PridaRo.Dialogs;
using PridaRo.Models;
using ZIP = SevenZip.SevenZipCompressor;
using Windows.Storage.AccessCache;
using Windows.Storage;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.ApplicationModel.DataTransfer;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Text;
using WinRT.Interop;
using WinRT;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using WinUIEx;
using System.Web;
using Windows.Graphics;
using Windows.Graphics.Display;
using Microsoft.Windows.ApplicationModel.Resources;
using CommunityToolkit.WinUI.Controls;
using System.Drawing.Imaging;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using DiscUtils; //https://github.com/DiscUtils/DiscUtils
using CommunityToolkit.WinUI.Helpers;
using System.Text.Json;
using Microsoft.Web.WebView2.Core;


namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        // =====================================================================
        // Gestionnaires d'événements des menus
        // =====================================================================

        private async void OnBackupFirefoxProfileClick(object sender, RoutedEventArgs e)
        {
            // No profile found gives null here, so the click does nothing and shows no message.
            var displayItem = FirefoxBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                return;
            }

            // The first profile FindProfiles returns is backed up into Documents with no restore
            // script (DefaultProfileBackupPath).
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Firefox",
                (progress) => FirefoxBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Firefox", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        /// <summary>
        /// Same flow as the Firefox handler. Only the service and the label passed to
        /// RunProfileBackupWithProgressAsync differ.
        /// </summary>
        private async void OnBackupThunderbirdProfileClick(object sender, RoutedEventArgs e)
        {
            // FirstOrDefault means one click backs up a single profile even when several exist.
            // Which profile that is depends on the order in which FindProfiles yields them.
            var displayItem = ThunderbirdBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                // Returns without a message when Thunderbird has no profile, the same as the
                // Firefox handler.
                return;
            }

            // The archive name comes from the sanitized profile name plus the minute. Two profiles
            // whose names sanitize to the same string get the same file name.
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Thunderbird",
                (progress) => ThunderbirdBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Thunderbird", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        /// <summary>
        /// The Edge, Chrome, Opera and Vivaldi handlers repeat the Firefox flow. The label passed
        /// for display can be the full product name ("Microsoft Edge") while the key given to
        /// DefaultProfileBackupPath is short ("Edge").
        /// </summary>
        private async void OnBackupEdgeProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = EdgeBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                // An empty profile list ends the click here, before any progress UI is shown.
                return;
            }

            // The lambda captures displayItem. The backup therefore targets the profile chosen
            // above, even though CreateBackupAsync only runs once
            // RunProfileBackupWithProgressAsync invokes the lambda.
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Microsoft Edge",
                (progress) => EdgeBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Edge", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        private async void OnBackupChromeProfileClick(object sender, RoutedEventArgs e)
        {
            // Only the first Chrome profile is taken, as in the other browser handlers.
            var displayItem = ChromeBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                return;
            }

            // The display label is "Google Chrome" but the path key is "Chrome". Changing the key
            // changes where Chrome archives land, not what the user reads.
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Google Chrome",
                (progress) => ChromeBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Chrome", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        private async void OnBackupOperaProfileClick(object sender, RoutedEventArgs e)
        {
            // The first Opera profile, if any, is the one backed up.
            var displayItem = OperaBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                return;
            }

            // Here the label and the path key are the same string, "Opera".
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Opera",
                (progress) => OperaBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Opera", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        private async void OnBackupVivaldiProfileClick(object sender, RoutedEventArgs e)
        {
            // The first Vivaldi profile, if any, is the one backed up.
            var displayItem = VivaldiBackupService.FindProfiles().FirstOrDefault();
            if (displayItem == null)
            {
                return;
            }

            // Every browser handler passes BackupRestoreScript.None, so no restore script is
            // requested from the menu.
            await RunProfileBackupWithProgressAsync(
                displayItem.Name,
                "Vivaldi",
                (progress) => VivaldiBackupService.CreateBackupAsync(
                    displayItem,
                    DefaultProfileBackupPath("Vivaldi", displayItem.Name),
                    BackupRestoreScript.None,
                    progress));
        }

        /// <summary>
        /// Unlike the browser handlers, this one reads the account settings from the IMAP backup
        /// form rather than from the found profiles.
        /// </summary>
        private async void OnBackupImapProfileClick(object sender, RoutedEventArgs e)
        {
            // A new dialog is built on each click. Its Options are read only after ShowModalAsync
            // reports true.
            var optionsDialog = new dlgImapBackup();
            // A false result from the dialog makes options null. A true result passes Options
            // through, and a null Options is caught by the same check below.
            ImapBackupOptions? options = await optionsDialog.ShowModalAsync(this) ? optionsDialog.Options : null;
            if (options == null)
            {
                // Cancelling the dialog ends the click without a backup or a message.
                return;
            }

            // The user name names both the label and the file. This service call takes no script
            // argument.
            await RunProfileBackupWithProgressAsync(
                options.UserName,
                "IMAP/IMAPS mail",
                (progress) => ImapBackupService.CreateBackupAsync(
                    options,
                    DefaultProfileBackupPath("IMAP", options.UserName),
                    progress));
        }

    }
}
