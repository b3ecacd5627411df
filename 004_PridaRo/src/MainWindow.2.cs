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
            // A missing combo box or an empty selection both give null here, so the click does
            // nothing and shows no message.
            var displayItem = cbFirefoxProfiles?.SelectedItem as FirefoxProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            // The lambda reads _backupRequest only when it runs, not when it is built, so
            // _backupRequest must hold a value by the time BackupBrowserProfileAsync invokes it.
            // The null-forgiving operator only silences the compiler and throws if the value is
            // still empty.
            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Firefox",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => FirefoxBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        /// <summary>
        /// Same flow as the Firefox handler. Only the combo box, the service and the label passed
        /// to BackupBrowserProfileAsync differ.
        /// </summary>
        private async void OnBackupThunderbirdProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = cbThunderbirdProfiles?.SelectedItem as ThunderbirdProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            // The archive name comes from the sanitized profile name plus ".rbp". Two profiles
            // whose names sanitize to the same string get the same file name.
            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Thunderbird",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => ThunderbirdBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        private async void OnBackupEdgeProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = cbEdgeProfiles?.SelectedItem as EdgeProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            // Because this handler is async void, an exception thrown by the await is not returned
            // to the caller and reaches the UI thread's unhandled-exception path instead.
            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Microsoft Edge",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => EdgeBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        private async void OnBackupChromeProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = cbChromeProfiles?.SelectedItem as ChromeProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Google Chrome",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => ChromeBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        private async void OnBackupOperaProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = cbOperaProfiles?.SelectedItem as OperaProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Opera",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => OperaBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        private async void OnBackupVivaldiProfileClick(object sender, RoutedEventArgs e)
        {
            var displayItem = cbVivaldiProfiles?.SelectedItem as VivaldiProfileDisplayItem;
            if (displayItem == null)
            {
                return;
            }

            await BackupBrowserProfileAsync(
                displayItem.Profile.Name,
                "Vivaldi",
                $"{MakeSafeFileName(displayItem.Profile.Name)}.rbp",
                (progress) => VivaldiBackupService.CreateBackupAsync(
                    displayItem.Profile,
                    _backupRequest!.Value.Destination.Path,
                    _backupRequest.Value.Script,
                    progress));
        }

        /// <summary>
        /// Unlike the browser handlers, this one reads the account settings from the form rather
        /// than from a combo box selection.
        /// </summary>
        private async void OnBackupImapProfileClick(object sender, RoutedEventArgs e)
        {
            // A null result means the form did not produce usable options, and the backup is not
            // started.
            ImapBackupOptions? options = BuildImapBackupOptions();
            if (options == null)
            {
                return;
            }

            // A blank or whitespace-only account name falls back to Username for both the label
            // and the file name. The label trims the account name, but the file name passes the
            // untrimmed value to SanitizeBackupName. This service call takes no script argument.
            await BackupBrowserProfileAsync(
                (string.IsNullOrWhiteSpace(options.AccountName) ? options.Username : options.AccountName.Trim()),
                "IMAP/IMAPS mail",
                $"{MakeSafeFileName(string.IsNullOrWhiteSpace(options.AccountName) ? options.Username : options.AccountName)}.rbp",
                (progress) => ImapBackupService.CreateBackupAsync(
                    options,
                    _backupRequest!.Value.Destination.Path,
                    progress));
        }

    }
}
