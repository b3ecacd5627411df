/*
 * Lets the user back up one browser profile to a zip file, and shows a tray icon used while the
 * window is hidden. Each backup handler runs the same steps in order. It reads the profiles and
 * reports either a read failure or an empty list. It then asks for a profile and a restore-script
 * choice in a dialog, confirms the browser is closed, and picks a destination. Last, it passes the
 * chosen profile, path and script choice to the backup service under a shared progress runner and
 * reports the result.
 */
using CommunityToolkit.WinUI;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Vanara.PInvoke;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;
using WinFormsApp = System.Windows.Forms.Application;
using WinFormsCheckbox = System.Windows.Forms.CheckBox;
using WinFormsNotifyIcon = System.Windows.Forms.NotifyIcon;
using WinFormsToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using WinFormsToolStripSeparator = System.Windows.Forms.ToolStripSeparator;
using static Vanara.PInvoke.Kernel32;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Null until the first ShowTrayIcon call, then kept and reused for the life of the window.
        /// </summary>
        private WinFormsNotifyIcon trayIcon;

        /// <summary>
        /// The notification-area icon shown while the window is hidden (MinimizeTrayIcon); a click
        /// hides it and brings the window back.
        /// </summary>
        private void ShowTrayIcon()
        {
            // Creating the icon only once means repeated hides reuse the same icon and its single
            // Click handler, instead of adding another icon or another handler each time.
            if (trayIcon == null)
            {
                trayIcon = new WinFormsNotifyIcon { Icon = new System.Drawing.Icon(System.IO.Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico")), Text = "ElmeNex X" };
                // The icon hides itself before queuing the restore, so it is no longer shown once
                // the window comes back.
                trayIcon.Click += (_, _) => { trayIcon.Visible = false; QueueRestoreMainWindowToForeground(); };
            }
            trayIcon.Visible = true;
        }

        /// <summary>
        /// Called from the UI as an async void event handler. Any problem before the backup starts
        /// ends the method quietly or with a message dialog.
        /// </summary>
        private async void OnBackupChromeClicked(object sender, RoutedEventArgs e)
        {
            IReadOnlyList<ChromeProfileInfo> profiles;

            try
            {
                // A failure while reading profiles is turned into a message dialog instead of
                // escaping the handler.
                profiles = ChromeBackupService.FindProfiles();
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Google Chrome"),
                    RF(
                        "backupUnableToReadProfilesMessage",
                        "Google Chrome",
                        ex.Message));

                return;
            }

            // With no profiles there is nothing to choose, so the user is told and no dialog is
            // built.
            if (profiles.Count == 0)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Google Chrome"),
                    RF("backupNoProfilesFoundMessage", "Google Chrome"));

                return;
            }

            // SelectedIndex 0 preselects the first profile, so the dialog opens with a valid
            // choice already made.
            ComboBox profileCombo = new()
            {
                Header = R("backupProfilePickerHeader"),
                ItemsSource = profiles,
                SelectedIndex = 0,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // None starts checked, so leaving the radios alone gives a backup without a restore
            // script.
            RadioButton noneRadio = new()
            {
                Content = R("backupNoRestoreScriptOption"),
                GroupName = "ChromeRestoreScript",
                IsChecked = true
            };

            RadioButton powerShellRadio = new()
            {
                Content = R("backupPowerShellScriptOption"),
                GroupName = "ChromeRestoreScript"
            };

            RadioButton bashRadio = new()
            {
                Content = R("backupBashScriptOption"),
                GroupName = "ChromeRestoreScript"
            };

            StackPanel panel = new()
            {
                Spacing = 8,
                MinWidth = 420
            };

            panel.Children.Add(profileCombo);

            panel.Children.Add(new TextBlock
            {
                Text = R("backupRestoreScriptHeader"),
                Margin = new Thickness(0, 8, 0, 0)
            });

            panel.Children.Add(noneRadio);
            panel.Children.Add(powerShellRadio);
            panel.Children.Add(bashRadio);

            panel.Children.Add(new TextBlock
            {
                Text = RF(
                    "backupChromiumWarningMessage",
                    "Google Chrome"),
                TextWrapping = TextWrapping.Wrap,
                Opacity = 0.75,
                Margin = new Thickness(0, 8, 0, 0)
            });

            // Setting XamlRoot from the window content is required in a WinUI desktop app, or
            // ShowAsync cannot place the dialog.
            ContentDialog consentDialog = new()
            {
                XamlRoot = Content.XamlRoot,
                Title = CreateProfileBackupDialogTitle("Google Chrome"),
                Content = panel,
                PrimaryButtonText = R("commonContinue"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            // Both Cancel and closing the dialog count as not Primary and end the handler.
            if (await consentDialog.ShowAsync() != ContentDialogResult.Primary)
                return;

            // The cast gives null when nothing is selected, and the next check stops the handler
            // in that case.
            ChromeProfileInfo? profile =
                profileCombo.SelectedItem as ChromeProfileInfo;

            if (profile is null)
                return;

            // Runs before the file picker, so if the browser is not confirmed closed, the user is
            // never asked for a destination.
            if (!await EnsureBrowserIsClosedForBackupAsync(
                "chrome",
                "Google Chrome"))
            {
                return;
            }

            // Created through WinUIEx so the picker is tied to this window, which desktop WinUI
            // apps need before a picker can be shown.
            FileSavePicker picker = WindowExtensions.CreateSaveFilePicker(this);
            picker.DefaultFileExtension = ".zip";
            picker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;

            // The timestamp uses a 24-hour clock, so 14:05 becomes 1405. The profile name passes
            // through MakeSafeFileName before it becomes part of the file name.
            picker.SuggestedFileName =
                $"Google_Chrome_{MakeSafeFileName(profile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";

            picker.FileTypeChoices.Add(
                RF("backupFileTypeChoice", "Google Chrome"),
                [".zip"]);

            // PickSaveFileAsync returns null when the user cancels the picker, and the handler
            // then stops without backing up.
            StorageFile? destination = await picker.PickSaveFileAsync();
            if (destination is null)
                return;

            // IsChecked is a nullable bool, so comparing it with true treats both null and false
            // as unchecked. If neither script radio is checked, the result is None.
            BackupRestoreScript script =
                powerShellRadio.IsChecked == true
                    ? BackupRestoreScript.PowerShell
                    : bashRadio.IsChecked == true
                        ? BackupRestoreScript.Bash
                        : BackupRestoreScript.None;

            // Only the backup run and the success message are inside this try. Errors from the
            // backup service become a failure dialog that includes the exception message.
            try
            {
                // The lambda receives the progress reporter from the runner and hands it to the
                // service together with the profile, destination path and script choice.
                bool completed =
                    await RunProfileBackupWithProgressAsync(
                        RF(
                            "backupCreatingProgressTitle",
                            "Google Chrome"),
                        "Google Chrome",
                        progress =>
                            ChromeBackupService.CreateBackupAsync(
                                profile,
                                destination.Path,
                                script,
                                progress));

                // When the runner returns false, no completion message is shown.
                if (!completed)
                    return;

                // The success message names the profile and the full destination path.
                await ShowBackupMessageAsync(
                    RF("backupCompletedTitle", "Google Chrome"),
                    RF(
                        "backupProfileSavedMessage",
                        profile.Name,
                        destination.Path));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync(
                    RF("backupFailedTitle", "Google Chrome"),
                    RF(
                        "backupProfileFailedMessage",
                        "Google Chrome",
                        ex.Message));
            }
        }
        
                /// <summary>
                /// Follows the same sequence as the Chrome handler with Edge-specific values. It
                /// uses the Edge service, the msedge process name, the EdgeRestoreScript radio
                /// group and Edge in every message.
                /// </summary>
                private async void OnBackupEdgeClicked(object sender, RoutedEventArgs e)
        {
            IReadOnlyList<EdgeProfileInfo> profiles;

            try
            {
                // As in the Chrome handler, a failure to read profiles becomes a dialog that shows
                // the exception message.
                profiles = EdgeBackupService.FindProfiles();
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Microsoft Edge"),
                    RF(
                        "backupUnableToReadProfilesMessage",
                        "Microsoft Edge",
                        ex.Message));

                return;
            }

            // An empty profile list ends the handler after a message, before any dialog controls
            // are created.
            if (profiles.Count == 0)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Microsoft Edge"),
                    RF("backupNoProfilesFoundMessage", "Microsoft Edge"));

                return;
            }

            ComboBox profileCombo = new()
            {
                Header = R("backupProfilePickerHeader"),
                ItemsSource = profiles,
                SelectedIndex = 0,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            RadioButton noneRadio = new()
            {
                Content = R("backupNoRestoreScriptOption"),
                GroupName = "EdgeRestoreScript",
                IsChecked = true
            };

            RadioButton powerShellRadio = new()
            {
                Content = R("backupPowerShellScriptOption"),
                GroupName = "EdgeRestoreScript"
            };

            RadioButton bashRadio = new()
            {
                Content = R("backupBashScriptOption"),
                GroupName = "EdgeRestoreScript"
            };

            StackPanel panel = new()
            {
                Spacing = 8,
                MinWidth = 420
            };

            panel.Children.Add(profileCombo);

            panel.Children.Add(new TextBlock
            {
                Text = R("backupRestoreScriptHeader"),
                Margin = new Thickness(0, 8, 0, 0)
            });

            panel.Children.Add(noneRadio);
            panel.Children.Add(powerShellRadio);
            panel.Children.Add(bashRadio);

            panel.Children.Add(new TextBlock
            {
                Text = RF(
                    "backupChromiumWarningMessage",
                    "Microsoft Edge"),
                TextWrapping = TextWrapping.Wrap,
                Opacity = 0.75,
                Margin = new Thickness(0, 8, 0, 0)
            });

            // The dialog is attached to this window's XamlRoot so it can be shown on the desktop.
            ContentDialog consentDialog = new()
            {
                XamlRoot = Content.XamlRoot,
                Title = CreateProfileBackupDialogTitle("Microsoft Edge"),
                Content = panel,
                PrimaryButtonText = R("commonContinue"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            if (await consentDialog.ShowAsync() != ContentDialogResult.Primary)
                return;

            // A null result from the cast, when nothing is selected, ends the handler at the next
            // check.
            EdgeProfileInfo? profile =
                profileCombo.SelectedItem as EdgeProfileInfo;

            if (profile is null)
                return;

            // The process name msedge is checked before the picker opens, so no destination is
            // chosen while the browser may still be running.
            if (!await EnsureBrowserIsClosedForBackupAsync(
                "msedge",
                "Microsoft Edge"))
            {
                return;
            }

            FileSavePicker picker = WindowExtensions.CreateSaveFilePicker(this);
            picker.DefaultFileExtension = ".zip";
            picker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;

            // The name follows the same pattern as the Chrome backup, with a prefix, the sanitized
            // profile name and a 24-hour timestamp.
            picker.SuggestedFileName =
                $"Microsoft_Edge_{MakeSafeFileName(profile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";

            picker.FileTypeChoices.Add(
                RF("backupFileTypeChoice", "Microsoft Edge"),
                [".zip"]);

            // A cancelled picker returns null and ends the handler.
            StorageFile? destination = await picker.PickSaveFileAsync();
            if (destination is null)
                return;

            // Null or false on both script radios maps to None.
            BackupRestoreScript script =
                powerShellRadio.IsChecked == true
                    ? BackupRestoreScript.PowerShell
                    : bashRadio.IsChecked == true
                        ? BackupRestoreScript.Bash
                        : BackupRestoreScript.None;

            try
            {
                // Progress from the runner flows into the Edge service call along with the
                // profile, path and script choice.
                bool completed =
                    await RunProfileBackupWithProgressAsync(
                        RF(
                            "backupCreatingProgressTitle",
                            "Microsoft Edge"),
                        "Microsoft Edge",
                        progress =>
                            EdgeBackupService.CreateBackupAsync(
                                profile,
                                destination.Path,
                                script,
                                progress));

                // A false result from the runner ends the handler without a success message.
                if (!completed)
                    return;

                await ShowBackupMessageAsync(
                    RF("backupCompletedTitle", "Microsoft Edge"),
                    RF(
                        "backupProfileSavedMessage",
                        profile.Name,
                        destination.Path));
            }
            catch (Exception ex)
            {
                // Errors from the Edge backup are reported with the exception message, the same
                // way as in the Chrome handler.
                await ShowBackupMessageAsync(
                    RF("backupFailedTitle", "Microsoft Edge"),
                    RF(
                        "backupProfileFailedMessage",
                        "Microsoft Edge",
                        ex.Message));
            }
        }
    }
}
