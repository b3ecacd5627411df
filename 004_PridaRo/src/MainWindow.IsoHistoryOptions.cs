/*
 * Creates an ISO image from picked items, shows the history calendar, applies the options dialog,
 * and asks the user to close a running process, all on the main window. ISO creation runs a
 * settings dialog and then a progress dialog. It then either opens the result in a new tab with
 * its own session folder or removes the file and folder and reports an error. History and ISO
 * creation both end by calling DoCreateTab with a fresh session folder and page guid from
 * FileUtils.CreateSessionFolder. The options flow reloads preferences and then rebuilds every
 * toolbar, menu and page view that reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Create an ISO image from the given items and open it in a new tab
        /// </summary>
        /// <param name="newArchive">the image file to create</param>
        /// <param name="storageItems">the items to put in the image</param>
        /// <returns></returns>
        private async Task CreateIsoAsync(StorageFile newArchive, IReadOnlyList<IStorageItem> storageItems)
        {
            string isoPath = newArchive.Path;
            // The target path goes through DeleteEmptyFileIfExists before the dialog, on cancel,
            // and again once the parcel is taken, so no leftover empty file stays at the chosen
            // path.
            DeleteEmptyFileIfExists(isoPath);

            dlgIsoCreation isoDialog = new()
            {
                IsoFile = newArchive,
                StorageItems = storageItems
            };
            await isoDialog.ShowModalAsync(this);

            if (!isoDialog.DoContinue)
            {
                DeleteEmptyFileIfExists(isoPath);
                return;
            }

            IsoCreationParcel isoParcel = isoDialog.IsoParcel;
            DeleteEmptyFileIfExists(isoPath);

            // The session folder and page guid are stored on the parcel so the progress dialog,
            // the cleanup below and DoCreateTab all use the same pair.
            string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
            isoParcel.PageGuid = pageGuid;
            isoParcel.SessionFolder = sessionFolder;

            dlgComprProgress progressDialog = new()
            {
                XamlRoot = Content.XamlRoot,
                IsoParcel = isoParcel
            };
            await progressDialog.ShowAsync();
            await ShowCompressionNotification(progressDialog);

            if (progressDialog.IsCompletedSuccessfully)
            {
                await HandlePostCompressionOptionsAsync(isoParcel, storageItems);
                // When the post-compression options set QuitElmeNex, the method stops here, before
                // the failure check or tab creation.
                if (isoParcel.QuitElmeNex) return;
            }

            // An unsuccessful run, a missing file or a zero-length file counts as a failed creation.
            // Both the file and the session folder are removed.
            if (!progressDialog.IsCompletedSuccessfully || !File.Exists(newArchive.Path) || new FileInfo(newArchive.Path).Length == 0L)
            {
                // Only an unsuccessful run deletes the file outright; a successful run that left a
                // missing or zero-length file is handled by DeleteEmptyFileIfExists alone.
                if (!progressDialog.IsCompletedSuccessfully) File.Delete(newArchive.Path);
                DeleteEmptyFileIfExists(newArchive.Path);
                DeleteDirectoryIfExists(isoParcel.SessionFolder);
                // If the progress dialog already raised a notification, the info bar is skipped so
                // the failure is not reported twice.
                if (progressDialog.HasNotification) return;

                // The error goes to whichever panel's info bar is on screen, the work panel's if
                // it is visible and the home panel's otherwise.
                InfoBar infoBar = WorkPanel.Visibility == Visibility.Visible ? ibWorkPanelInfoBar : ibHomePanelInfoBar;
                infoBar.Title = R("dlgComprProgressErrorTitle");
                infoBar.Message = string.Format(R("errOpenArchive"), Path.GetFileName(newArchive.Path), StringUtils.GetResString("isoCreationNotCreated"));
                infoBar.Severity = InfoBarSeverity.Error;
                OpenInfoBarWithTimeout(infoBar);
                return;
            }

            DoCreateTab(newArchive, isoParcel.SessionFolder, isoParcel.PageGuid, false, null);
            if (HomePanel.Visibility == Visibility.Visible)
            {
                ToggleShowWorkPanel(true);
            }
        }

        /// <summary>
        /// Show the history dialog and open the selected archive
        /// </summary>
        private async void ShowHistory()
        {
            // Runs as async void, so any exception it throws is not observed by the caller.
            dlgHistory historyDialog = new();
            historyDialog.XamlRoot = Content.XamlRoot;
            HashSet<DateTimeOffset> hDates = new();
            List<DateTime> hDays = await DbUtils.GetHistoryDays();

            // A null day list is treated as an unreadable history store, and the restore dialog is
            // offered instead of the calendar.
            if (hDays == null)
            {
                ContentDialogResult restoreResult = await new dlgRestoreDb
                {
                    XamlRoot = Content.XamlRoot,
                    mRestoreMode = 3
                }.ShowAsync();

                if (restoreResult == ContentDialogResult.Primary)
                {
                    // On confirmation the preference is set, the cache is cleared, a new instance
                    // of the same executable is started, and this one exits.
                    prefs.DeleteHistoryOnStartup = true;
                    FileUtils.ClearZgCache();
                    Process.Start(Process.GetCurrentProcess().MainModule.FileName);
                    Application.Current.Exit();
                }
                return;
            }

            // The dates are converted on a worker thread. new DateTimeOffset(day) takes its offset
            // from day.Kind: zero for Utc, the local offset otherwise.
            await Task.Run(() =>
            {
                foreach (DateTime day in hDays)
                {
                    hDates.Add(new DateTimeOffset(day));
                }
            });

            historyDialog.highlightedDates = hDates;
            await historyDialog.ShowAsync();

            StorageFile selFile = historyDialog.SelFile;
            if (selFile != null)
            {
                if (HomePanel.Visibility == Visibility.Visible)
                {
                    ToggleShowWorkPanel(true);
                }

                string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
                DoCreateTab(selFile, sessionFolder, pageGuid, false, null);

                // The new tab is found by a Name equal to the text of the path's string hash code;
                // if no tab matches, the selection stays as it was.
                string tabName = selFile.Path.GetHashCode().ToString();
                foreach (TabViewItem tabItem in tab1.TabItems)
                {
                    if (tabItem.Name == tabName)
                    {
                        tab1.SelectedItem = tabItem;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Show the options dialog and apply the new preferences
        /// </summary>
        /// <param name="openToolbarSettings">open the dialog on the toolbar settings</param>
        private async void ShowOptions(bool openToolbarSettings)
        {
            dlgOptions optionsDialog = new()
            {
                mWindow = this,
                OpenToolbarSettings = openToolbarSettings
            };
            await optionsDialog.ShowModalAsync(this);

            // Preferences are reloaded first because the rebuild calls after it run on the new
            // prefs instance.
            prefs = new PrefUtilsIni();
            // The automatic small-icon state is reset before the toolbar is rebuilt and laid out
            // again.
            toolbarAutoSmallIcons = false;
            LoadMRU();
            BuildExtractMenu();
            InitToolbar();
            // Falls back to the window width when the toolbar container is null.
            UpdateToolbarLayout(tbContainer?.ActualWidth ?? AppWindow.Size.Width);
            InitBackdrop();

            // OfType skips tab items that are not TabViewItem, and only tabs hosting a CorePage
            // get the classic list view setting.
            foreach (TabViewItem tabItem in tab1.TabItems.OfType<TabViewItem>())
            {
                if (tabItem.Content is CorePage page)
                {
                    page.ApplyListViewMode(prefs.AppearanceUseClassicListView);
                }
            }

            if (tab1.TabItems.Count == 0)
            {
                InitHomePanel(true);
            }
            else
            {
                // With tabs open, only the selected tab's page is re-initialised and refreshed;
                // other pages only received the list view mode above.
                CorePage currentPage = GetCurrentCorePage((TabViewItem)tab1.SelectedItem);
                currentPage.InitPage();
                currentPage.RefreshList();
            }
        }

        /// <summary>
        /// Ask the user to close a running application before going on
        /// </summary>
        /// <param name="applicationName">the name shown to the user</param>
        /// <param name="processName">the process to check</param>
        /// <returns>true if the application is not running anymore</returns>
        private async Task<bool> EnsureApplicationClosedAsync(string applicationName, string processName)
        {
            // Returns true at once when no process with that name is found, without showing a
            // dialog.
            if (!IsProcessRunning(processName))
            {
                return true;
            }

            // The user gets 30 seconds; once the deadline passes, the timer starts the termination
            // itself.
            DateTime deadline = DateTime.UtcNow.AddSeconds(30d);
            TextBlock message = new() { TextWrapping = TextWrapping.Wrap };
            ContentDialog dialog = new()
            {
                XamlRoot = Content.XamlRoot,
                Title = RF("backupApplicationRunningTitle", new object[] { applicationName }),
                Content = message,
                PrimaryButtonText = R("backupTerminateAndContinueButton"),
                DefaultButton = ContentDialogButton.Primary,
                CloseButtonText = R("commonCancel")
            };
            DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(1L) };
            bool edgeClosed = false;
            bool isClosingEdge = false;
            Task<bool> terminationTask = null;

            // Ticks run on the UI thread, so the flags here and in TerminateApplicationAsync are
            // only touched on that thread. When the process disappears, Hide ends the ShowAsync
            // await and the method returns true.
            timer.Tick += (sender, e) =>
            {
                if (!IsProcessRunning(processName))
                {
                    edgeClosed = true;
                    timer.Stop();
                    dialog.Hide();
                    return;
                }

                // isClosingEdge stops a new termination call on each tick while one is in
                // progress. Later calls just await the cached terminationTask, so processes are
                // killed at most once.
                if (DateTime.UtcNow >= deadline && !isClosingEdge)
                {
                    _ = TerminateApplicationAsync();
                }
                UpdateMessage();
            };
            UpdateMessage();
            timer.Start();

            ContentDialogResult result = await dialog.ShowAsync();
            timer.Stop();

            // Primary triggers termination unless the process has already gone; Cancel returns the
            // current flag, which is false while the process still runs.
            if (result == ContentDialogResult.Primary && !edgeClosed)
            {
                edgeClosed = await TerminateApplicationAsync();
            }
            return edgeClosed;

            void UpdateMessage()
            {
                // Rounds up and clamps at zero, e.g. 12.3 s left shows 13, and any time past the
                // deadline shows 0.
                int secondsLeft = Math.Max(0, (int)Math.Ceiling((deadline - DateTime.UtcNow).TotalSeconds));
                message.Text = RF("backupApplicationRunningMessage", new object[] { applicationName, secondsLeft });
            }

            async Task<bool> TerminateApplicationAsync()
            {
                if (terminationTask == null)
                {
                    isClosingEdge = true;
                    // Every process with the name is killed and waited on for up to 5000 ms.
                    // Errors per process are ignored, and the result comes from a fresh running
                    // check.
                    terminationTask = Task.Run(() =>
                    {
                        foreach (Process process in Process.GetProcessesByName(processName))
                        {
                            using (process)
                            {
                                try
                                {
                                    process.Kill();
                                    process.WaitForExit(5000);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        return !IsProcessRunning(processName);
                    });
                }

                bool closed = await terminationTask;
                // The flag is cleared after completion, so later ticks past the deadline may call
                // again but only get the cached result.
                isClosingEdge = false;
                return closed;
            }
        }
    }
}
