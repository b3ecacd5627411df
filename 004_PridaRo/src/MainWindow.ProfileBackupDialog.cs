/*
 * Two event handlers that back up an Opera or Thunderbird profile into a zip file chosen by the
 * user. Each handler asks its backup service for the profiles and stops with a message if that
 * fails or finds none. Otherwise it shows a dialog with a profile picker and a restore-script
 * radio group. After Continue it checks that the application is closed, asks for a destination
 * through a save picker and maps the radio buttons to a BackupRestoreScript value. It then runs
 * the service's CreateBackupAsync on a worker thread through RunProfileBackupWithProgressAsync and
 * reports success or failure.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Documents;
using System;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using Windows.Storage;
using Windows.System;
using PridaRo.Utils;
using WinUIEx;
using System.Runtime.InteropServices;
using System.Diagnostics.Eventing.Reader;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Event handler for the Opera backup. Every exit before the save picker leaves the disk
        /// untouched, and every failure ends in a localized message rather than a partial dialog.
        /// </summary>
        private async void RunProfileBackupDialog(object sender, RoutedEventArgs e)
        {
            IReadOnlyList<OperaProfileInfo> profiles;

            try
            {
                // Profile discovery runs synchronously on the UI thread. Any exception it throws
                // is shown with its message, and the handler returns before any dialog is built.
                profiles = OperaBackupService.FindProfiles();
            }
            catch (Exception ex) // NOSONAR: présentation localisée de l'échec, puis fermeture du dialogue sans création de sauvegarde.
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Opera"),
                    RF("backupUnableToReadProfilesMessage", "Opera", ex.Message));
                return;
            }

            // An empty list ends here with its own message. This also guarantees that
            // SelectedIndex = 0 below points at a real item.
            if (profiles.Count == 0)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Opera"),
                    RF("backupNoProfilesFoundMessage", "Opera"));
                return;
            }

            // The profile list is bound directly as the item source, and the first profile is
            // preselected so Continue works without the user touching the combo box.
            ComboBox profileCombo = new()
            {
                Header = R("backupProfilePickerHeader"),
                ItemsSource = profiles,
                SelectedIndex = 0,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // The three radio buttons share one GroupName, so they are mutually exclusive. With
            // "no script" checked at creation, exactly one option is checked when the dialog
            // opens.
            RadioButton noScriptRadio = new()
            {
                Content = R("backupNoRestoreScriptOption"),
                GroupName = "OperaRestoreScript",
                IsChecked = true
            };

            RadioButton powerShellRadio = new()
            {
                Content = R("backupPowerShellScriptOption"),
                GroupName = "OperaRestoreScript"
            };

            RadioButton bashRadio = new()
            {
                Content = R("backupBashScriptOption"),
                GroupName = "OperaRestoreScript"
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
            panel.Children.Add(noScriptRadio);
            panel.Children.Add(powerShellRadio);
            panel.Children.Add(bashRadio);
            // Unlike the Thunderbird dialog, the Opera dialog ends with a dimmed, wrapping warning
            // built from the Chromium warning resource.
            panel.Children.Add(new TextBlock
            {
                Text = RF("backupChromiumWarningMessage", "Opera"),
                TextWrapping = TextWrapping.Wrap,
                Opacity = 0.75,
                Margin = new Thickness(0, 8, 0, 0)
            });

            // A WinUI 3 ContentDialog needs a XamlRoot to be shown, so it takes the window
            // content's root. Making Continue the default button lets Enter confirm.
            ContentDialog dialog = new()
            {
                XamlRoot = Content.XamlRoot,
                Title = CreateProfileBackupDialogTitle("Opera"),
                Content = panel,
                PrimaryButtonText = R("commonContinue"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            ContentDialogResult result = await dialog.ShowAsync();

            // Cancel, Escape or any other non-primary result ends the handler without side
            // effects.
            if (result != ContentDialogResult.Primary)
                return;

            // The as-cast yields null when nothing is selected or the item is not an
            // OperaProfileInfo. Both cases stop quietly.
            OperaProfileInfo? selectedProfile = profileCombo.SelectedItem as OperaProfileInfo;

            if (selectedProfile == null)
                return;

            // The closed-application check runs after the choice but before the save picker, so
            // the user is not asked for a file while the browser is still open. A false result
            // aborts.
            bool canContinue = await EnsureBrowserIsClosedForBackupAsync("opera", "Opera");

            if (!canContinue)
                return;

            Windows.Storage.Pickers.FileSavePicker saveDialog = this.CreateSaveFilePicker();

            saveDialog.DefaultFileExtension = ".zip";
            saveDialog.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
            // The suggested name is the prefix, the sanitized profile name and the local time as
            // eight digits for the date and four for hour and minute, all joined by underscores,
            // with a .zip suffix.
            saveDialog.SuggestedFileName =
                $"Opera_{MakeSafeFileName(selectedProfile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";

            saveDialog.FileTypeChoices.Add(
                RF("backupFileTypeChoice", "Opera"),
                new List<string> { ".zip" });

            // PickSaveFileAsync returns null when the user cancels the picker, and the handler
            // then stops without writing anything.
            StorageFile destination = await saveDialog.PickSaveFileAsync();

            if (destination == null)
                return;

            BackupRestoreScript selectedScript;

            // IsChecked is a nullable bool, so only an explicit true selects a script. Any other
            // state falls through to BackupRestoreScript.None.
            if (powerShellRadio.IsChecked == true)
                selectedScript = BackupRestoreScript.PowerShell;
            else if (bashRadio.IsChecked == true)
                selectedScript = BackupRestoreScript.Bash;
            else
                selectedScript = BackupRestoreScript.None;

            try
            {
                // The helper supplies the progress sink to this lambda. Task.Run moves the service
                // call off the UI thread, and the service receives destination.Path as a plain
                // path rather than the StorageFile.
                bool completed = await RunProfileBackupWithProgressAsync(
                    RF("backupCreatingProgressTitle", "Opera"),
                    "Opera",
                    progress => Task.Run(() => OperaBackupService.CreateBackupAsync(
                        selectedProfile,
                        destination.Path,
                        selectedScript,
                        progress)));

                // When the helper reports false, no success message is shown.
                if (!completed)
                    return;

                // The success message names the chosen profile and the full destination path.
                await ShowBackupMessageAsync(
                    RF("backupCompletedTitle", "Opera"),
                    RF("backupProfileSavedMessage", selectedProfile.Name, destination.Path));
            }
            catch (Exception ex) // NOSONAR: présentation localisée de l'échec, puis fermeture du dialogue sans création de sauvegarde.
            {
                // Exceptions from the helper or the service land here and are reported with their
                // message. No success message follows.
                await ShowBackupMessageAsync(
                    RF("backupFailedTitle", "Opera"),
                    RF("backupProfileFailedMessage", "Opera", ex.Message));
            }
        }

        /// <summary>
        /// Thunderbird counterpart of the Opera handler, with the same order of steps: load
        /// profiles, build the dialog, check the application is closed, pick the file, run the
        /// backup, report the outcome.
        /// </summary>
        private async void RunThunderbirdProfileBackupDialog(object sender, RoutedEventArgs e)
        {
            IReadOnlyList<ThunderbirdProfileInfo> profiles;

            try
            {
                // Exceptions from the Thunderbird service are caught and shown just like Opera's,
                // and the handler returns before any dialog exists.
                profiles = ThunderbirdBackupService.FindProfiles();
            }
            catch (Exception ex) // NOSONAR: présentation localisée de l'échec, puis fermeture du dialogue sans création de sauvegarde.
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Thunderbird"),
                    RF("backupUnableToReadProfilesMessage", "Thunderbird", ex.Message));
                return;
            }

            // Returning on an empty list keeps SelectedIndex = 0 valid for the combo box below.
            if (profiles.Count == 0)
            {
                await ShowBackupMessageAsync(
                    RF("backupReadProfilesTitle", "Thunderbird"),
                    RF("backupNoProfilesFoundMessage", "Thunderbird"));
                return;
            }

            ComboBox profileCombo = new()
            {
                Header = R("backupProfilePickerHeader"),
                ItemsSource = profiles,
                SelectedIndex = 0,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            RadioButton noScriptRadio = new()
            {
                Content = R("backupNoRestoreScriptOption"),
                GroupName = "ThunderbirdRestoreScript",
                IsChecked = true
            };

            RadioButton powerShellRadio = new()
            {
                Content = R("backupPowerShellScriptOption"),
                GroupName = "ThunderbirdRestoreScript"
            };

            RadioButton bashRadio = new()
            {
                Content = R("backupBashScriptOption"),
                GroupName = "ThunderbirdRestoreScript"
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
            panel.Children.Add(noScriptRadio);
            panel.Children.Add(powerShellRadio);
            panel.Children.Add(bashRadio);
            // Thunderbird shows the restore-script description here, in place of the Opera
            // dialog's Chromium warning.
            panel.Children.Add(new TextBlock
            {
                Text = R("backupRestoreScriptDescription"),
                TextWrapping = TextWrapping.Wrap,
                Opacity = 0.75,
                Margin = new Thickness(0, 8, 0, 0)
            });

            ContentDialog dialog = new()
            {
                XamlRoot = Content.XamlRoot,
                Title = CreateProfileBackupDialogTitle("Thunderbird"),
                Content = panel,
                PrimaryButtonText = R("commonContinue"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            };

            ContentDialogResult result = await dialog.ShowAsync();

            // Anything but Continue ends the handler before any closed-application check or file
            // prompt.
            if (result != ContentDialogResult.Primary)
                return;

            // A null cast result, from no selection or an unexpected item type, stops the backup
            // silently.
            ThunderbirdProfileInfo? selectedProfile = profileCombo.SelectedItem as ThunderbirdProfileInfo;

            if (selectedProfile == null)
                return;

            // Same closed-application gate as Opera, called with the Thunderbird identifiers.
            // Returning false cancels before the save picker opens.
            bool canContinue = await EnsureBrowserIsClosedForBackupAsync("thunderbird", "Thunderbird");

            if (!canContinue)
                return;

            Windows.Storage.Pickers.FileSavePicker saveDialog = this.CreateSaveFilePicker();

            saveDialog.DefaultFileExtension = ".zip";
            saveDialog.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
            // The file name follows the Opera pattern with a Thunderbird prefix, so backups from
            // both sources sort separately in the same folder.
            saveDialog.SuggestedFileName =
                $"Thunderbird_{MakeSafeFileName(selectedProfile.Name)}_{DateTime.Now:yyyyMMdd_HHmm}.zip";

            saveDialog.FileTypeChoices.Add(
                RF("backupFileTypeChoice", "Thunderbird"),
                new List<string> { ".zip" });

            StorageFile destination = await saveDialog.PickSaveFileAsync();

            // A canceled save picker ends the flow with nothing written.
            if (destination == null)
                return;

            BackupRestoreScript selectedScript;

            // Same mapping as Opera: only an explicit true picks PowerShell or Bash, otherwise no
            // script is included.
            if (powerShellRadio.IsChecked == true)
                selectedScript = BackupRestoreScript.PowerShell;
            else if (bashRadio.IsChecked == true)
                selectedScript = BackupRestoreScript.Bash;
            else
                selectedScript = BackupRestoreScript.None;

            try
            {
                // The Thunderbird service runs on a worker thread with the same path, script
                // choice and progress arguments as Opera's.
                bool completed = await RunProfileBackupWithProgressAsync(
                    RF("backupCreatingProgressTitle", "Thunderbird"),
                    "Thunderbird",
                    progress => Task.Run(() => ThunderbirdBackupService.CreateBackupAsync(
                        selectedProfile,
                        destination.Path,
                        selectedScript,
                        progress)));

                if (!completed)
                    return;

                await ShowBackupMessageAsync(
                    RF("backupCompletedTitle", "Thunderbird"),
                    RF("backupProfileSavedMessage", selectedProfile.Name, destination.Path));
            }
            catch (Exception ex) // NOSONAR: présentation localisée de l'échec, puis fermeture du dialogue sans création de sauvegarde.
            {
                // Failures from the Thunderbird backup are reported with the service's exception
                // message.
                await ShowBackupMessageAsync(
                    RF("backupFailedTitle", "Thunderbird"),
                    RF("backupProfileFailedMessage", "Thunderbird", ex.Message));
            }
        }
    }
}
