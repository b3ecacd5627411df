/*
 * Lets the user compare two or more open archives side by side, and reports how compression ended.
 * The compare handler first makes sure at least two archive pages exist, offering a picker if not,
 * and keeps only those whose initial load reports true. A checkbox dialog then limits the choice
 * to between two and eight archives. Each chosen page becomes a comparison source that the
 * comparison dialog analyses before it is shown, behind a progress dialog when there are many
 * files. The remaining helpers show result messages as dialogs or as an info bar.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Hosting;
using SevenZip;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using ElmeNex.BetterProgressBar;
using PridaRo.Utils;
using Windows.ApplicationModel.DataTransfer;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Controls;

namespace PridaRo {
    public sealed partial class MainWindow : WindowEx {
        private async Task MenuCompareArchives_Click(object sender, RoutedEventArgs e)
        {
            ReleaseChannel.RequireFinalFeature();

            // With fewer than two open archives the user is offered a picker first; a false result
            // cancels the whole comparison.
            if (GetOpenArchivePages().Count < 2)
                if (!await PickComparisonArchivesAsync())
                    return;

            // Pages are fetched again after the picker, since picking may have opened more of
            // them, and a page is kept only when its initial load completes with true.
            List<CorePage> archivePages = new();
            foreach (CorePage archivePage in GetOpenArchivePages())
                if (await archivePage.InitialArchiveLoad)
                    archivePages.Add(archivePage);

            // Even with two or more open pages, failed loads can leave fewer than two usable
            // archives.
            if (archivePages.Count < 2)
            {
                await new ContentDialog
                {
                    XamlRoot = Content.XamlRoot,
                    Title = R("compareArchivesTitle"),
                    Content = R("compareSelectAtLeastTwo"),
                    CloseButtonText = R("commonOK")
                }.ShowAsync();
                return;
            }

            // Guards against the select-all handlers and the per-archive handlers setting each
            // other off in a loop: while it is true, the select-all handlers do nothing.
            bool updatingSelection = false;
            // Only the first eight boxes start checked. These initial values are set before any
            // handler is attached, so no events fire here.
            List<CheckBox> archiveChecks = archivePages.Select((page, index) => new CheckBox
            {
                Content = page.ActiveFile.Name,
                Tag = page,
                IsChecked = index < 8,
                Margin = new Thickness(0, 3, 0, 3)
            }).ToList();
            // Select-all starts checked only when every archive is already checked. For example,
            // with 10 archives the first 8 are checked and select-all is not.
            CheckBox selectAll = new CheckBox
            {
                Content = R("compareAllArchives"),
                IsChecked = archivePages.Count <= 8,
                Margin = new Thickness(0, 0, 0, 8)
            };
            selectAll.Checked += (_, _) =>
            {
                if (updatingSelection) return;
                updatingSelection = true;
                foreach (CheckBox check in archiveChecks)
                    check.IsChecked = true;
                updatingSelection = false;
            };
            selectAll.Unchecked += (_, _) =>
            {
                if (updatingSelection) return;
                updatingSelection = true;
                foreach (CheckBox check in archiveChecks)
                    check.IsChecked = false;
                updatingSelection = false;
            };
            foreach (CheckBox check in archiveChecks)
            {
                check.Checked += (_, _) =>
                {
                    // Checking a ninth box is undone right away, so at most eight stay checked;
                    // this also applies while select-all is checking every box.
                    if (archiveChecks.Count(c => c.IsChecked == true) > 8)
                    {
                        check.IsChecked = false;
                        return;
                    }
                    updatingSelection = true;
                    // Select-all follows the boxes and turns on only when all of them are checked.
                    // The flag stops that change from re-running the select-all loop.
                    selectAll.IsChecked = archiveChecks.Count(c => c.IsChecked == true) == archiveChecks.Count;
                    updatingSelection = false;
                };
                check.Unchecked += (_, _) =>
                {
                    // Clearing any single box clears select-all without unchecking the others,
                    // because the flag makes the select-all Unchecked handler return early.
                    updatingSelection = true;
                    selectAll.IsChecked = false;
                    updatingSelection = false;
                };
            }

            StackPanel archiveList = new();
            foreach (CheckBox check in archiveChecks)
                archiveList.Children.Add(check);

            ContentDialog selectionDialog = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = R("compareArchivesTitle"),
                PrimaryButtonText = R("compareProceed"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary,
                Content = new StackPanel
                {
                    Spacing = 4,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = R("compareArchivesPrompt"),
                            TextWrapping = TextWrapping.WrapWholeWords
                        },
                        new TextBlock
                        {
                            Text = string.Format(R("compareMaxArchives"), 8),
                            TextWrapping = TextWrapping.WrapWholeWords,
                            Opacity = 0.75
                        },
                        selectAll,
                        new ScrollViewer
                        {
                            MaxHeight = 300,
                            Content = archiveList
                        }
                    }
                }
            };

            if (await selectionDialog.ShowAsync() != ContentDialogResult.Primary)
                return;

            List<CorePage> selectedArchivePages = archiveChecks
                .Where(check => check.IsChecked == true)
                .Select(check => (CorePage)check.Tag)
                .ToList();
            // The user may have cleared boxes in the dialog, so the two-archive minimum is checked
            // again.
            if (selectedArchivePages.Count < 2)
            {
                await new ContentDialog
                {
                    XamlRoot = Content.XamlRoot,
                    Title = R("compareArchivesTitle"),
                    Content = R("compareSelectAtLeastTwo"),
                    CloseButtonText = R("commonOK")
                }.ShowAsync();
                return;
            }

            // Each source carries the file name, the page's entry list and its extraction
            // delegate, plus three type flags taken from the path. The first flag is false for ISO
            // and CAB files, the second is true for ZIP and the third for CAB.
            List<PridaRo.Dialogs.ArchiveComparisonSource> archiveSources = selectedArchivePages.Select(page => new PridaRo.Dialogs.ArchiveComparisonSource(
                page.ActiveFile.Name,
                page.GetArchiveEntriesForComparison(),
                !FileUtils.IsISOType(page.ActiveFile.Path) && !FileUtils.IsCabType(page.ActiveFile.Path),
                FileUtils.IsZipType(page.ActiveFile.Path),
                FileUtils.IsCabType(page.ActiveFile.Path),
                page.ExtractEntryForHashComparisonAsync)).ToList();
            PridaRo.Dialogs.dlgArchiveComparison comparisonDialog = new PridaRo.Dialogs.dlgArchiveComparison();
            // Counts only non-null, non-directory entries across every source. For example, three
            // archives with 40 files each give 120, which is over 100 and so uses the progress
            // path.
            int comparedEntryCount = archiveSources.Sum(source => source.Entries.Count(entry => entry != null && !entry.IsDirectory));
            if (comparedEntryCount <= 100)
            {
                await comparisonDialog.SetArchivesAsync(archiveSources);
            }
            else
            {
                // The bar covers 0 to 100, matching the values passed to the progress callback
                // below. It is mirrored on this window's taskbar button through the window handle.
                BetterProgressBar progressBar = new BetterProgressBar
                {
                    Minimum = 0,
                    Maximum = 100,
                    Value = 0,
                    ShowPercentage = true,
                    SyncTaskbar = true,
                    ProgressState = ProgressBarState.INDETERMINATE,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                progressBar.SetTaskbarOwnerWindow(WindowNative.GetWindowHandle(this));

                ContentDialog progressDialog = new ContentDialog
                {
                    XamlRoot = Content.XamlRoot,
                    Title = R("compareArchivesTitle"),
                    Content = new StackPanel
                    {
                        Spacing = 12,
                        Children =
                        {
                            new TextBlock
                            {
                                Text = R("mainCompareAnalyzing"),
                                TextWrapping = TextWrapping.WrapWholeWords
                            },
                            progressBar
                        }
                    }
                };
                // ShowAsync is not awaited, because it would finish only when the dialog closes.
                // Instead the work waits for the Opened event and then a further 100 ms.
                TaskCompletionSource<bool> dialogOpened = new TaskCompletionSource<bool>();
                progressDialog.Opened += (_, _) => dialogOpened.TrySetResult(true);
                _ = progressDialog.ShowAsync();
                await dialogOpened.Task;
                await Task.Delay(100);
                try
                {
                    await comparisonDialog.SetArchivesAsync(archiveSources, progress => progressBar.Value = progress);
                }
                finally
                {
                    // Runs even if the analysis throws, so taskbar syncing is switched off, the
                    // bar state is reset and the progress dialog is closed before the error
                    // propagates.
                    progressBar.SyncTaskbar = false;
                    progressBar.ProgressState = ProgressBarState.DEFAULT;
                    progressDialog.Hide();
                }
            }
            // Shown only after the analysis has finished and any progress dialog has been hidden.
            await comparisonDialog.ShowModalAsync(this);
        }

        private async Task MenuViewCompressionMovie_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the completion notification with fixed sample strings.
            await ShowCompressionCompleteNotificationAsync(R("compressAnimationSample"), R("compressAnimationSampleDone"));
        }

        private async Task ShowCompressionCompleteNotificationAsync(string title, string message)
        {
            // The message goes in a wrapping TextBlock capped at 520 pixels wide, unlike
            // ShowMessageDialogAsync, which passes the raw string.
            await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = title,
                Content = new TextBlock
                {
                    Text = message,
                    TextWrapping = TextWrapping.WrapWholeWords,
                    MaxWidth = 520
                },
                CloseButtonText = R("commonClose")
            }.ShowAsync();
        }

        private async Task NotifyCompressionCompleteAfterDialogClosesAsync(PridaRo.Dialogs.dlgComprProgress dialog)
        {
            if (dialog is null)
                return;

            // A successful run goes only to the toast helper and never to the dialog or info bar
            // paths below.
            if (dialog.IsCompletedSuccessfully)
            {
                ShowCompressionCompletedToastIfMinimized();
                return;
            }

            if (!dialog.HasNotification)
                return;

            // Only error-severity notifications block the user with a modal dialog; all other
            // severities use the non-modal info bar.
            if (dialog.NotificationSeverity == InfoBarSeverity.Error)
            {
                await new ContentDialog
                {
                    XamlRoot = Content.XamlRoot,
                    Title = dialog.NotificationTitle,
                    Content = dialog.NotificationMessage,
                    CloseButtonText = R("commonOK"),
                    DefaultButton = ContentDialogButton.Close
                }.ShowAsync();
                return;
            }

            // Uses the info bar of whichever panel is visible: the work panel's when WorkPanel is
            // shown, otherwise the home panel's.
            InfoBar notificationToOpen = WorkPanel.Visibility == Visibility.Visible ? ibWorkPanelInfoBar : ibHomePanelInfoBar;
            notificationToOpen.Title = dialog.NotificationTitle;
            notificationToOpen.Message = dialog.NotificationMessage;
            notificationToOpen.Severity = dialog.NotificationSeverity;
            // Clears any action button left on this shared info bar from an earlier notification.
            notificationToOpen.ActionButton = null;
            OpenInfoBarWithTimeout(notificationToOpen);
        }

        private async Task ShowMessageDialogAsync(string title, string message)
        {
            // The message string is set as the dialog content directly, with a single OK button.
            await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = title,
                Content = message,
                CloseButtonText = R("commonOK")
            }.ShowAsync();
        }
    }
}
