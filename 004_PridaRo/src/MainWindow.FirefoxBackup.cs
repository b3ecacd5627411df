/*
 * Backs up a chosen Firefox profile to a .zip file. It reads the profiles, then shows a dialog to
 * pick one profile and an optional restore script. Next it checks that the browser is closed and
 * asks where to save. Finally it runs the backup on a worker thread behind a progress display.
 * Errors reading profiles, an empty profile list, a failed backup and a finished backup each show
 * a message. Every cancel step ends the flow silently.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage.Pickers;
using WinUIEx;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx, IComponentConnector
    {
        /// <summary>
        /// The steps run in a fixed order: the browser-closed check and the save picker come only
        /// after the dialog is confirmed. So no process check or file prompt happens if the user
        /// backs out early.
        /// </summary>
        private async void OnFirefoxBackupClick(object sender, RoutedEventArgs e)
        {
            IReadOnlyList<FirefoxProfileInfo> profiles;
            FirefoxProfileInfo profile;

            try
            {
                profiles = FirefoxBackupService.FindProfiles();
            }
            catch (Exception exc)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Firefox"),
                    RF(
                        "backupUnableToReadProfilesMessage",
                        "Firefox",
                        exc.Message));

                return;
            }

            // Stopping here keeps the picker dialog from opening with nothing to select, which
            // would otherwise end silently after Continue.
            if (profiles.Count == 0)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Firefox"),
                    RF("backupNoProfilesFoundMessage", "Firefox"));

                return;
            }

            // Preselecting index 0 lets Continue proceed with the first profile even if the user
            // never opens the list.
            var profileBox = new ComboBox
            {
                Header = R("backupProfilePickerHeader"),
                ItemsSource = profiles,
                SelectedIndex = 0,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // All three radio buttons share one GroupName, so checking one unchecks the others.
            // "No script" starts checked, so exactly one option is set when the dialog opens.
            var noScriptRadio = new RadioButton
            {
                Content = R("backupNoRestoreScriptOption"),
                GroupName = "FirefoxRestoreScript",
                IsChecked = true
            };

            var powerShellRadio = new RadioButton
            {
                Content = R("backupPowerShellScriptOption"),
                GroupName = "FirefoxRestoreScript"
            };

            var bashRadio = new RadioButton
            {
                Content = R("backupBashScriptOption"),
                GroupName = "FirefoxRestoreScript"
            };

            var content = new StackPanel
            {
                Spacing = 8,
                MinWidth = 420
            };

            content.Children.Add(profileBox);

            content.Children.Add(new TextBlock
            {
                Text = R("backupRestoreScriptHeader"),
                Margin = new Thickness(0, 8, 0, 0)
            });

            content.Children.Add(noScriptRadio);
            content.Children.Add(powerShellRadio);
            content.Children.Add(bashRadio);

            content.Children.Add(new TextBlock
            {
                Text = R("backupRestoreScriptDescription"),
                TextWrapping = TextWrapping.Wrap,
                Opacity = 0.75,
                Margin = new Thickness(0, 8, 0, 0)
            });

            var dialog = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = CreateProfileBackupDialogTitle("Firefox"),
                Content = content,
                PrimaryButtonText = R("commonContinue"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            // Cancel, closing the dialog, or a selection that is not a profile all end the flow
            // with no message.
            if (await dialog.ShowAsync()
                != ContentDialogResult.Primary
                || profileBox.SelectedItem is not FirefoxProfileInfo selectedProfile)
            {
                return;
            }

            // The chosen profile is kept for the file name, the backup call and the success
            // message.
            profile = selectedProfile;

            // The first argument is the process name to look for and the second is the display
            // name. A false result means the user did not get the browser closed, so the backup is
            // abandoned.
            if (!await EnsureBrowserIsClosedForBackupAsync(
                    "firefox",
                    "Firefox"))
            {
                return;
            }

            var picker = WindowExtensions.CreateSaveFilePicker(this);
            picker.DefaultFileExtension = ".zip";
            picker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
            // The profile name is passed through MakeSafeFileName before use. The local time is
            // appended as eight date digits, an underscore and four time digits.
            picker.SuggestedFileName =
                $"Firefox_{MakeSafeFileName(profile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";

            picker.FileTypeChoices.Add(
                RF("backupFileTypeChoice", "Firefox"),
                [".zip"]);

            var destination = await picker.PickSaveFileAsync();
            if (destination == null)
                return;

            // If neither script option is checked, the backup gets BackupRestoreScript.None.
            var restoreScript = powerShellRadio.IsChecked == true
                ? BackupRestoreScript.PowerShell
                : bashRadio.IsChecked == true
                    ? BackupRestoreScript.Bash
                    : BackupRestoreScript.None;

            try
            {
                // Task.Run keeps the archive work off the UI thread, and the progress reporter
                // from the helper is passed through to the service.
                var completed = await RunProfileBackupWithProgressAsync(
                    RF("backupCreatingProgressTitle", "Firefox"),
                    "Firefox",
                    progress => Task.Run(
                        () => FirefoxBackupService.CreateBackupAsync(
                            profile,
                            destination.Path,
                            restoreScript,
                            progress)));

                // A false result from the progress helper ends the flow without a completion or
                // failure message.
                if (!completed)
                    return;

                await ShowBackupMessageAsync(
                    RF("backupCompletedTitle", "Firefox"),
                    RF(
                        "backupProfileSavedMessage",
                        profile.Name,
                        destination.Path));
            }
            catch (Exception exc)
            {
                // Exceptions from the backup or the progress helper are shown with their message
                // rather than left to escape the async void handler.
                await ShowBackupMessageAsync(
                    RF("backupFailedTitle", "Firefox"),
                    RF(
                        "backupProfileFailedMessage",
                        "Firefox",
                        exc.Message));
            }
        }
    }
}
