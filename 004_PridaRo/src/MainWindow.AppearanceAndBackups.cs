/*
 * Handles the main window's appearance, the profile backup and restore commands, and the colour
 * accents for tab groups. Timer ticks, theme changes and menu clicks restyle the network badge,
 * backdrop, pattern and toolbar from prefs, and push list-view and tab styling into every open
 * CorePage. Each backup command picks the first profile the service finds, asks for confirmation,
 * waits until the application's process has exited, then runs the service inside
 * RunProfileBackupWithProgressAsync's dialog. HandleRecognizedBackupAsync maps a backup manifest
 * to an open, cancel, restore or mailbox action. Nested tabs get a group colour cached in
 * tabGroupColors, which is pruned against the open tabs before each lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.Storage;
using WinUIEx;
using PridaRo.CustomControls;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using static PridaRo.App;
using Application = Microsoft.UI.Xaml.Application;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Restyles the status panel on each tick from one awaited availability check. Each branch
        /// replaces the background, border, icon colour and tooltip together, so a state change
        /// never leaves parts of the other state behind.
        /// </summary>
        private async void TmrNetCheck_Tick(object sender, object e)
        {
            bool isAvail = await NetUtils.IsInternetAvailable();

            // Online: no border or background, a green icon, and the home page's no-internet panel
            // is hidden.
            if (isAvail)
            {
                spNetStatus.Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
                spNetStatus.BorderThickness = new Thickness(0);

               
                icNetStatus.Foreground = new SolidColorBrush(Microsoft.UI.Colors.Green);
                ToolTip tt = new();
                tt.Content = R("mainConnectionAvailable");
                ToolTipService.SetToolTip(spNetStatus, tt);

                pnlNoInternetHome.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Offline: a light yellow panel with a 1-pixel border and a red icon, and the home
                // page's no-internet panel is shown.
                spNetStatus.Background = new SolidColorBrush(Microsoft.UI.Colors.LightYellow);
                spNetStatus.BorderThickness = new Thickness(1);
                
                icNetStatus.Foreground = new SolidColorBrush(Microsoft.UI.Colors.Red);
                ToolTip tt = new();
                tt.Content = R("mainConnectionUnavailable");
                ToolTipService.SetToolTip(spNetStatus, tt);

                pnlNoInternetHome.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Applies the stored pattern first and then the backdrop chosen in prefs, ticking the menu
        /// item that matches it.
        /// </summary>
        private void InitBackdrop()
        {
            ApplyWindowPattern();

            // The two Mica items are made visible only on Windows 11. On other systems they keep
            // whatever visibility the markup gives them.
            if (ShellUtils.IsWindows11())
            {
                mnuBdMica.Visibility = Visibility.Visible;
                mnuBdMicaAlt.Visibility = Visibility.Visible;
            }

           
            // Values 0 to 3 map to Mica, Mica Alt, desktop Acrylic and no backdrop. Any other
            // value sets no backdrop and ticks no item.
            switch (prefs.AppearanceWindowBackdrop)
            {
                case 0:
                    VisualUtils.TrySetSystemBackdrop(this, VisualUtils.BackdropType.bdMica);
                    mnuBdMica.IsChecked = true;
                    break;
                case 1:
                    VisualUtils.TrySetSystemBackdrop(this, VisualUtils.BackdropType.bdMicaAlt);
                    mnuBdMicaAlt.IsChecked = true;
                    break;
                case 2:
                    VisualUtils.TrySetSystemBackdrop(this, VisualUtils.BackdropType.bdDesktopAcrylic);
                    mnuBdAcrylic.IsChecked = true;
                    break;
                case 3:
                    VisualUtils.TrySetSystemBackdrop(this, VisualUtils.BackdropType.bdNone);
                    mnuBdDefault.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Resolves the pattern path from prefs. A non-null opacity argument is used for this call
        /// only and is not written back to prefs.
        /// </summary>
        public void ApplyWindowPattern(int? opacity = null)
        {
          WindowPatternBackground.SetPattern(WindowPattern.GetPath(prefs), opacity ?? prefs.AppearanceWindowPatternOpacity);
        }

        public void ApplyWindowPatternOpacity(int opacity)
        {
            // Clamps a percentage into 0..100 and scales it to XAML's 0..1 opacity. For example,
            // 45 gives 0.45, 150 gives 1.0 and -5 gives 0.
            WindowPatternBackground.Opacity = Math.Clamp(opacity, 0, 100) / 100.0;
        }

        private void M_appWindow_Changed(Microsoft.UI.Windowing.AppWindow sender, Microsoft.UI.Windowing.AppWindowChangedEventArgs args)
        {
        }

        /// <summary>
        /// Walks from this window's native handle to its WindowId, and from that to the AppWindow
        /// that the windowing API uses for title bar and sizing calls.
        /// </summary>
        private Microsoft.UI.Windowing.AppWindow GetAppWindowForCurrentWindow()
        {
            IntPtr hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
            Microsoft.UI.WindowId myWndId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
            return Microsoft.UI.Windowing.AppWindow.GetFromWindowId(myWndId);
        }

        /// <summary>
        /// Pushes the acrylic preference to the toolbar buttons, the overflow menu, the tab strip
        /// and each open tab's header. It does nothing while prefs is null.
        /// </summary>
        public void ApplyToolbarAppearance()
        {
            if (prefs == null)
                return;

            ToolbarAppearance.Apply(prefs.AppearanceToolbarAcrylic,
                btnHome,
                btnNewArchive,
                btnOpen,
                btnClose,
                btnAddFiles,
                btnExtract,
                btnSettings,
                tbOverflowMenu);

            ToolbarAppearance.ApplyTabs(prefs.AppearanceToolbarAcrylic, tab1);

            // Also apply to styled headers of already-open tabs
            foreach (object item in tab1.TabItems)
            {
                // Only tabs whose content is a CorePage have a styled header; any other tab is
                // skipped.
                if (item is TabViewItem tvi &&
                    tvi.Content is CorePage page)
                {
                    page.ApplyTabAppearance(prefs.AppearanceToolbarAcrylic);
                }
            }
        }

        private void Toolbar_ActualThemeChanged(FrameworkElement sender, object args)
        {
            // Called when the toolbar's actual theme changes (e.g., light to dark). Update toolbar appearance accordingly.
            ApplyToolbarAppearance();
        }

        /// <summary>
        /// Works out the effective icon size and caption state, then sets button widths, the home
        /// image height and caption visibility to match.
        /// </summary>
        private void InitToolbar()
        {
            ApplyToolbarAppearance();

            // si thème Windows en mode étroit, alors petites icônes !

            bool smallIcons = prefs.AppearanceUseSmallTbIcons || toolbarAutoSmallIcons;
            // The automatic small-icon mode forces small icons and hides captions whatever the
            // preferences say. The menu checks below still show the stored preferences, so with
            // captions on and auto mode active the captions item stays ticked while no caption is
            // shown.
            bool showCaption = prefs.AppearanceShowToolbarCaptions && !toolbarAutoSmallIcons;
            tbMnuSmallIcons.IsChecked = prefs.AppearanceUseSmallTbIcons;
            tbMnuShowCaptions.IsChecked = prefs.AppearanceShowToolbarCaptions;

            // The size is kept as a string and converted once below. Only the home button's image
            // height is set from it here.
            string img = "36";
            if (smallIcons)
            {
                img = "24";

                // Small icons narrow each button to 40 or 60. The large layout below doubles or
                // nearly doubles these widths to 90 or 120.
                btnHome.MinWidth = 60;
                btnNewArchive.MinWidth = 40;
                btnOpen.MinWidth = 60;
                btnClose.MinWidth = 60;
                btnAddFiles.MinWidth = 40;
                btnExtract.MinWidth = 60;
                btnSettings.MinWidth = 40;
            }
            else
            {
                img = "36";

                btnHome.MinWidth = 120;
                btnNewArchive.MinWidth = 90;
                btnOpen.MinWidth = 120;
                btnClose.MinWidth = 120;
                btnAddFiles.MinWidth = 90;
                btnExtract.MinWidth = 120;
                btnSettings.MinWidth = 90;
            }

            btnHomeImage.Height = Convert.ToDouble(img);

            // All seven caption text blocks are switched together, so the toolbar never shows
            // captions on only some buttons.
            if (showCaption)
            {
                btnHomeTxt.Visibility = Visibility.Visible;
                btnNewArchiveTxt.Visibility = Visibility.Visible;
                btnOpenTxt.Visibility = Visibility.Visible;
                btnCloseTxt.Visibility = Visibility.Visible;
                btnAddTxt.Visibility = Visibility.Visible;
                btnExtractTxt.Visibility = Visibility.Visible;
                btnSettingsTxt.Visibility = Visibility.Visible;
            }
            else
            {
                btnHomeTxt.Visibility = Visibility.Collapsed;
                btnNewArchiveTxt.Visibility = Visibility.Collapsed;
                btnOpenTxt.Visibility = Visibility.Collapsed;
                btnCloseTxt.Visibility = Visibility.Collapsed;
                btnAddTxt.Visibility = Visibility.Collapsed;
                btnExtractTxt.Visibility = Visibility.Collapsed;
                btnSettingsTxt.Visibility = Visibility.Collapsed;
            }
        }

        private async void CheckUserPic()
        {
            // Visibility is decided only after the picture reload finishes. HomeUserPic may be null
            // before the UI is built, which is why it is accessed with ?.
            Microsoft.UI.Xaml.Media.Imaging.BitmapImage accountPicture = await UserUtils.GetUserSystemPicture();
            HomeUserPic?.ProfilePicture = accountPicture;

            if (accountPicture != null)
            {
                HomeUserPic?.Visibility = Visibility.Visible;
            }
            else
            {
                HomeUserPic?.Visibility = Visibility.Collapsed;
            }
        }

        private async void btnOpen_Click(SplitButton sender, SplitButtonClickEventArgs args)
        {
            DoPickArchive();
        }

        /// <summary>
        /// Replaces progressDialog with a new loader. This must run before ShowProgressDialog or
        /// UpdateProgress touch the field.
        /// </summary>
        private void CreateProgressDialog()
        {
            progressDialog = new dlgLoader();
        }

        private void ShowProgressDialog()
        {
            // XamlRoot is set on each show because a ContentDialog must be attached to the
            // window's visual tree before ShowAsync.
            progressDialog.XamlRoot = Content.XamlRoot;
            // The show call is not awaited, so the caller carries on and updates or hides the
            // dialog while it is open.
            _ = progressDialog.ShowAsync();
        }

        /// <summary>
        /// Stores the latest count in progressValue and passes it to the loader both as the value
        /// and as its text, with max cast to int.
        /// </summary>
        private void UpdateProgress(int value, long max, string msg)
        {
            progressValue = value;
            progressDialog.UpdateProgress(value, $"{value}", (int)max);
        }
        private async Task SimulateProgress()
        {
            ShowProgressDialog();

            string archivePath = @"C:\Users\user1\Downloads\From Desktop\mesmerize-pro.zip"; // Adapte selon ton besoin
            var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(archivePath);
            int progress = 0;

            await Task.Run(() =>
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    progress++;
                    Thread.Sleep(5);

                    UpdateProgress(progress, zip.Count, entry.Name);
                }
            });

            progressDialog.Hide();
        }

        private async void MnuScanZipBomb_Click(object sender, RoutedEventArgs e)
        {
            // GetCurrentCorePage can return null, for example when no tab is selected. isBomb
            // starts true only when a page with an active file exists.
            CorePage cPage = GetCurrentCorePage((TabViewItem)tab1.SelectedItem);
            bool isBomb = cPage != null && cPage.ActiveFile != null;

            if (isBomb)
            {
                // The flag is set to the negation of the scan's result. Extraction on that page is
                // blocked only when the scan returns false.
                isBomb = !await FileUtils.ScanForBomb(cPage.ActiveFile.Path, Content.XamlRoot, true, null);

            }

            if (isBomb)
            {
                // Show error message, block extraction potentially handle file bombs
                cPage.BlockExtractionBecauseZipBomb();
            }
        }

        private void mnuViewDefault_Click(object sender, RoutedEventArgs e)
        {
            SetArchiveListViewMode(false, false);
        }

        private void mnuViewClassic_Click(object sender, RoutedEventArgs e)
        {
            SetArchiveListViewMode(true, false);
        }

        private void mnuViewClassicCompact_Click(object sender, RoutedEventArgs e)
        {
            SetArchiveListViewMode(true, true);
        }

        /// <summary>
        /// Writes the classic-list preference and, only when classic is chosen, the compact
        /// preference. Choosing the default view therefore keeps the last compact setting for the
        /// next time classic is used.
        /// </summary>
        private void SetArchiveListViewMode(bool classic, bool compact)
        {
            prefs.AppearanceUseClassicListView = classic;

            if (classic)
                prefs.AppearanceClassicCompactLayout = compact;

            // Exactly one of the three view items ends up ticked. For example, classic=true and
            // compact=false ticks only the classic item.
            mnuViewClassicCompact.IsChecked = classic && compact;
            mnuViewClassic.IsChecked = classic && !compact;
            mnuViewDefault.IsChecked = !classic;

            // Each open CorePage receives only the classic flag. The compact choice reaches pages
            // through prefs, not through this call.
            foreach (TabViewItem tvi in tab1.TabItems.OfType<TabViewItem>())
            {
                if (tvi.Content is CorePage page)
                    page.ApplyListViewMode(classic);
            }
        }

        /// <summary>
        /// Backs up the first profile the service finds, after a confirmation that shows its folder
        /// and after the application's process has exited. Declining either prompt returns with
        /// nothing written.
        /// </summary>
        private async void mnuBackupFirefox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // FindProfiles may list several profiles, but FirstOrDefault keeps only the first.
                // An empty result gives a null path and the not-found message.
                var profile = FirefoxBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;

                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Firefox profile found", "ElmeNex could not find a Firefox profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Firefox profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                // The backup does not start while the process is running. The helper keeps asking
                // until the process is gone or the user declines.
                bool closed = await EnsureBrowserIsClosedForBackupAsync("firefox", "Firefox");
                if (!closed)
                    return;

                // Progress reports from the service feed the shared dialog. Failures inside the
                // backup task are shown in that dialog, so the catch below only receives errors
                // raised outside it, such as from profile discovery or the prompts.
                await RunProfileBackupWithProgressAsync("Creating Firefox Backup", "Firefox", progress =>
                    FirefoxBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Firefox", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Firefox Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the handler above, with the mail client's profile service and process name.
        /// </summary>
        private async void mnuBackupThunderbird_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var profile = ThunderbirdBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;

                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Thunderbird profile found", "ElmeNex could not find a Thunderbird profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Thunderbird profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                bool closed = await EnsureBrowserIsClosedForBackupAsync("thunderbird", "Thunderbird");
                if (!closed)
                    return;

                await RunProfileBackupWithProgressAsync("Creating Thunderbird Backup", "Thunderbird", progress =>
                    ThunderbirdBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Thunderbird", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Thunderbird Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the handlers above, with the Edge profile service and its process name.
        /// </summary>
        private async void mnuBackupEdge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var profile = EdgeBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;
                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Edge profile found", "ElmeNex could not find a Microsoft Edge profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Microsoft Edge profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                bool closed = await EnsureBrowserIsClosedForBackupAsync("msedge", "Microsoft Edge");
                if (!closed)
                    return;

                await RunProfileBackupWithProgressAsync("Creating Edge Backup", "Microsoft Edge", progress =>
                    EdgeBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Edge", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Edge Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the handlers above, with the Chrome profile service and its process name.
        /// </summary>
        private async void mnuBackupChrome_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var profile = ChromeBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;
                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Chrome profile found", "ElmeNex could not find a Google Chrome profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Google Chrome profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                bool closed = await EnsureBrowserIsClosedForBackupAsync("chrome", "Google Chrome");
                if (!closed)
                    return;

                await RunProfileBackupWithProgressAsync("Creating Chrome Backup", "Google Chrome", progress =>
                    ChromeBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Chrome", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Chrome Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the handlers above, with the Opera profile service and its process name.
        /// </summary>
        private async void mnuBackupOpera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var profile = OperaBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;
                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Opera profile found", "ElmeNex could not find an Opera profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Opera profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                bool closed = await EnsureBrowserIsClosedForBackupAsync("opera", "Opera");
                if (!closed)
                    return;

                await RunProfileBackupWithProgressAsync("Creating Opera Backup", "Opera", progress =>
                    OperaBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Opera", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Opera Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the handlers above, with the Vivaldi profile service and its process name.
        /// </summary>
        private async void mnuBackupVivaldi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var profile = VivaldiBackupService.FindProfiles().FirstOrDefault();
                string profilePath = profile?.FolderPath;
                if (profilePath == null)
                {
                    await ShowBackupMessageAsync("No Vivaldi profile found", "ElmeNex could not find a Vivaldi profile on this computer.");
                    return;
                }

                Microsoft.UI.Xaml.Controls.ContentDialogResult confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "Back up the Vivaldi profile", profilePath, DialogUtils.DialogImage.BackupService);
                if (confirmResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    return;

                bool closed = await EnsureBrowserIsClosedForBackupAsync("vivaldi", "Vivaldi");
                if (!closed)
                    return;

                await RunProfileBackupWithProgressAsync("Creating Vivaldi Backup", "Vivaldi", progress =>
                    VivaldiBackupService.CreateBackupAsync(profile, DefaultProfileBackupPath("Vivaldi", profile.Name), BackupRestoreScript.None, progress));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("Vivaldi Backup Error", ex.Message);
            }
        }

        /// <summary>
        /// The mailbox backup goes to an archive named after the login in Documents.
        /// </summary>
        private async void mnuBackupImap_Click(object sender, RoutedEventArgs e)
        {
            //IMAP account, password and security asked for in dlgImapBackup
            try
            {
                var imapDialog = new dlgImapBackup();
                // Stops silently when the dialog is dismissed or returns no options. Either case
                // counts as the user cancelling.
                if (!await imapDialog.ShowModalAsync(this) || imapDialog.Options == null)
                    return;
                ImapBackupOptions options = imapDialog.Options;

                // The login is trimmed before the blank check, so a login of only spaces is
                // rejected with a message instead of producing an empty path segment.
                string Login = options.UserName.Trim();
                if (string.IsNullOrWhiteSpace(Login))
                {
                    await ShowBackupMessageAsync("Missing login", "Please enter an IMAP login.");
                    return;
                }

                // The trimmed login names the backup target. There is no running process to wait
                // for, so this flow goes straight to confirmation.
                string profilePath = DefaultProfileBackupPath("IMAP", Login);

                var result = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, "IMAP Backup", $"This will create a backup of the IMAP mailbox: {profilePath}", DialogUtils.DialogImage.BackupService);
                if (result != ContentDialogResult.Primary)
                    return;

                await RunProfileBackupWithProgressAsync("Creating " + Login + " Backup", R("imapBackupApplicationName"), progress =>
                    ImapBackupService.CreateBackupAsync(options,
                    profilePath,
                    progress));
                // This runs once the progress dialog has been closed. The containing folder is
                // opened without awaiting the launch.
                _ = Windows.System.Launcher.LaunchFolderPathAsync(Path.GetDirectoryName(profilePath));
            }
            catch (Exception ex)
            {
                await ShowBackupMessageAsync("IMAP Backup Error", ex.Message);
            }
        }

        
        /// <summary>
        /// Shows a modal dialog with status, percentage, a progress bar and a scrolling log while
        /// createBackup runs. Returns true only when the backup task completes without throwing.
        /// The method returns only after the user closes the dialog, even when the backup has
        /// already finished.
        /// </summary>
        private async Task<bool> RunProfileBackupWithProgressAsync(string title, string applicationName, Func<IProgress<ProfileBackupProgress>, Task> createBackup)
        {
            bool success = false;

            Microsoft.UI.Xaml.Controls.ContentDialog progressDialog = new()
            {
                XamlRoot = Content.XamlRoot,
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
                CloseButtonText = "Close"
            };

            TextBlock txtProfileStatus = new()
            {
                Text = $"Preparing {applicationName} backup...",
                TextWrapping = TextWrapping.WrapWholeWords
            };

            ProgressBar progressBar = new()
            {
                Minimum = 0,
                Maximum = 100,
                Value = 0
            };

            TextBlock txtProfilePercent = new()
            {
                Text = "0 %",
                TextAlignment = TextAlignment.Right
            };

            // The log is a wrapped TextBlock inside a fixed-height 180 scroller, so long logs
            // scroll vertically instead of growing the dialog.
            ScrollViewer logScroller = new()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Height = 180,
                Content = new TextBlock
                {
                    TextWrapping = TextWrapping.WrapWholeWords
                }
            };

            StackPanel content = new()
            {
                Spacing = 12,
                MinWidth = 460,
                Children =
                {
                    txtProfileStatus,
                    progressBar,
                    txtProfilePercent,
                    new TextBlock
                    {
                        Text = "Backup log",
                        Style = (Style)Application.Current.Resources["BaseTextBlockStyle"]
                    },
                    logScroller
                }
            };

            progressDialog.Content = content;

            // Progress<T> captures the UI synchronization context when it is created here, so this
            // callback runs on the UI thread even when the service reports from a worker thread.
            IProgress<ProfileBackupProgress> progress = new Progress<ProfileBackupProgress>(p =>
            {
                progressBar.Value = p.Percentage;
                txtProfilePercent.Text = $"{p.Percentage} %";
                txtProfileStatus.Text = p.CurrentFile;

                // A file name is appended only when it differs from the end of the log. Reports of
                // 10 %, 20 % and 30 % for the same file add one line while the bar still moves.
                if (logScroller.Content is TextBlock logPanel && !string.IsNullOrEmpty(p.CurrentFile) && !logPanel.Text.EndsWith(p.CurrentFile))
                    logPanel.Text += (logPanel.Text.Length > 0 ? Environment.NewLine : "") + p.CurrentFile;

                // Scrolls to the bottom after each report with animation disabled, so the newest
                // line stays in view.
                logScroller.ChangeView(null, logScroller.ScrollableHeight, null, true);
            });

            // The backup task is started before the dialog is shown. An exception thrown
            // synchronously by createBackup escapes before the dialog appears and reaches the
            // caller's catch.
            Task task = createBackup(progress);
            var dialogOperation = progressDialog.ShowAsync();

            try
            {
                // Closing the dialog early does not stop the backup. This await still waits for
                // the task, and the status text is updated on the closed dialog.
                await task;
                success = true;

                txtProfileStatus.Text = "Backup complete.";
                progressDialog.CloseButtonText = "Close";
            }
            catch (Exception ex)
            {
                // On failure the exception message replaces the status text and success stays
                // false, so the user reads the error before closing.
                txtProfileStatus.Text = ex.Message;
                progressDialog.CloseButtonText = "Close";
            }

            // Waiting for the dialog keeps the caller from moving on, for example to opening a
            // folder, until the user has dismissed it.
            await dialogOperation;

            return success;
        }

        /// <summary>
        /// Loops while any process with the given name exists. Each pass asks the user to close it,
        /// and a non-primary answer returns false. After a primary answer it waits one second and
        /// checks again. If the process had already exited before the first check, it returns true
        /// with no prompt.
        /// </summary>
        private async Task<bool> EnsureBrowserIsClosedForBackupAsync(string processName, string applicationName)
        {
            while (IsProcessRunning(processName))
            {
                var confirmResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, $"Please close {applicationName}", $"May it be open in the background?\r\nThe backup cannot continue while {applicationName} is still running.", DialogUtils.DialogImage.BackupService);

                if (confirmResult != ContentDialogResult.Primary)
                    return false;

                await Task.Delay(1000);
            }

            return true;
        }

        private static bool IsProcessRunning(string processName)
        {
            // Names are matched without the .exe extension. Each returned Process holds OS
            // resources, so all of them are disposed in finally whatever the result.
            Process[] processes = Process.GetProcessesByName(processName);
            try
            {
                return processes.Length > 0;
            }
            finally
            {
                foreach (Process process in processes)
                    process.Dispose();
            }
        }

        /// <summary>
        /// Shown when an opened archive carries a ElmeNex backup manifest. The return value tells
        /// the caller whether to open it normally, stop, or treat it as done.
        /// </summary>
        private async Task<BackupOpenAction> HandleRecognizedBackupAsync(string archivePath, ElmeNexBackupManifest manifest)
        {
            Microsoft.UI.Xaml.Controls.ContentDialog dialog = new()
            {
                Title = "ElmeNex Backup",
                Content = new TextBlock
                {
                    Text = $"{manifest.Application}: {manifest.ProfileName}",
                    TextWrapping = TextWrapping.WrapWholeWords
                },
                XamlRoot = Content.XamlRoot,
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Secondary,
                CloseButtonText = "Cancel",
                SecondaryButtonText = "Open backup as normal archive"
            };

            // The restore button is offered only for the listed application values. A null text
            // hides the primary button, so other backups can only be opened as an archive or
            // cancelled.
            switch (manifest.Application)
            {
                case "Firefox":
                case "Thunderbird":
                case "Microsoft Edge":
                case "Google Chrome":
                case "Opera":
                case "Vivaldi":
                case "IMAP":
                    dialog.PrimaryButtonText = "Restore...";
                    break;

                default:
                    dialog.PrimaryButtonText = null;
                    break;
            }

            Microsoft.UI.Xaml.Controls.ContentDialogResult result = await dialog.ShowAsync();

            // Secondary is the default button, so Enter opens the backup as a normal archive.
            // Close, Escape or any result other than Primary returns Cancel.
            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Secondary)
                return BackupOpenAction.Archive;

            if (result != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                return BackupOpenAction.Cancel;

            switch (manifest.Application)
            {
               // The break leaves the switch and falls to the final return, which hands a mailbox
               // backup to the caller as Mailbox.
               case "IMAP":
                    //IMAP mailbox: the caller opens the archive as a mailbox (below)
                    break;

                // Restore path: close the application, find the target profile, check it differs
                // from the backup's source folder, extract to a temporary folder, then run the
                // matching restore service.
                case "Firefox":
                    string browserName = manifest.Application switch
                    {
                        "Firefox" => "Firefox",
                        "Thunderbird" => "Thunderbird",
                        "Microsoft Edge" => "Microsoft Edge",
                        "Google Chrome" => "Google Chrome",
                        "Opera" => "Opera",
                        "Vivaldi" => "Vivaldi",
                        _ => "browser"
                    };

                    // A null process name means there is nothing to wait for, so the close check
                    // is skipped.
                    string processName = manifest.Application switch
                    {
                        "Firefox" => "firefox",
                        "Thunderbird" => "thunderbird",
                        "Microsoft Edge" => "msedge",
                        "Google Chrome" => "chrome",
                        "Opera" => "opera",
                        "Vivaldi" => "vivaldi",
                        _ => null
                    };

                    if (processName != null)
                    {
                        bool closed = await EnsureBrowserIsClosedForBackupAsync(processName, browserName);
                        if (!closed)
                            return BackupOpenAction.Cancel;
                    }

                    // The folder stored in the manifest is used directly only when the application
                    // value matches this check. Otherwise, or when it is blank, the first profile
                    // found by the matching service is used.
                    string restoreProfilePath = manifest.Application == "Thunderbird"
                        ? manifest.ProfileFolder
                        : null;

                    if (string.IsNullOrWhiteSpace(restoreProfilePath))
                    {
                        restoreProfilePath = manifest.Application switch
                        {
                            "Firefox" => FirefoxBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            "Thunderbird" => ThunderbirdBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            "Microsoft Edge" => EdgeBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            "Google Chrome" => ChromeBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            "Opera" => OperaBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            "Vivaldi" => VivaldiBackupService.FindProfiles().FirstOrDefault()?.FolderPath,
                            _ => null,
                        };
                    }

                    // Without a target profile the restore cannot continue. The user is told to
                    // create one, and the file is opened as an archive instead.
                    if (string.IsNullOrWhiteSpace(restoreProfilePath))
                    {
                        await ShowBackupMessageAsync($"{browserName} profile not found",
                            $"Please open a {browserName} profile first, then launch the restore again.");
                        return BackupOpenAction.Archive;
                    }

                    string currentBrowserProfile = Path.GetFullPath(restoreProfilePath);
                    // The source folder is resolved as a sibling of the target profile. With
                    // target C:\P\abc and ProfileFolder xyz this gives C:\P\xyz. If ProfileFolder
                    // is an absolute path, Path.Combine returns it unchanged.
                    string backupSourceProfile = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(currentBrowserProfile), manifest.ProfileFolder));

                    // Paths are compared case-insensitively, as Windows file systems treat them. A
                    // match would mean restoring a profile onto its own source, so the restore is
                    // refused.
                    if (string.Equals(currentBrowserProfile, backupSourceProfile, StringComparison.OrdinalIgnoreCase))
                    {
                        await ShowBackupMessageAsync("Invalid restore folder",
                            "The current browser profile is the same folder as the backup source profile. Please open a different browser profile first.");
                        return BackupOpenAction.Archive;
                    }

                    Microsoft.UI.Xaml.Controls.ContentDialogResult confirmRestoreResult = await DialogUtils.SimpleConfirmMessage(Content.XamlRoot, $"Restore the {browserName} profile",
                        backupSourceProfile,
                        DialogUtils.DialogImage.BackupService);

                    if (confirmRestoreResult != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                        return BackupOpenAction.Cancel;

                    // Each restore extracts into its own folder under the temp path, named by a
                    // GUID in N format (32 hex digits, no hyphens), so two restores cannot
                    // collide.
                    string archiveFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(archiveFolder);

                    try
                    {
                        await ExtractArchiveToFolderAsync(archivePath, archiveFolder);

                        // The first subfolder of the extraction is taken as the backup content. If
                        // there is none, the extraction root is used only when it holds a Data
                        // folder directly.
                        string restoredBackupFolder = Directory.EnumerateDirectories(archiveFolder).FirstOrDefault();

                        if (restoredBackupFolder == null)
                        {
                            string rootDataFolder = Path.Combine(archiveFolder, "Data");

                            if (Directory.Exists(rootDataFolder))
                                restoredBackupFolder = archiveFolder;
                        }

                        if (restoredBackupFolder == null)
                        {
                            await ShowBackupMessageAsync("Invalid backup archive",
                                "The selected file is recognized as a ElmeNex browser backup, but its extracted content could not be located.");
                            return BackupOpenAction.Archive;
                        }

                        // The restore is handed the original archive path and the manifest, and
                        // runs inside the same progress dialog used for backups.
                        bool restored = await RunProfileBackupWithProgressAsync(
                            $"Restoring {browserName} backup",
                            browserName,
                            progress =>
                            {
                                return manifest.Application switch
                                {
                                    "Firefox" => FirefoxBackupService.RestoreFirefoxBackupAsync(archivePath, manifest),
                                    "Thunderbird" => ThunderbirdBackupService.RestoreThunderbirdBackupAsync(archivePath, manifest),
                                    "Microsoft Edge" => EdgeBackupService.RestoreBackupAsync(archivePath, manifest),
                                    "Google Chrome" => ChromeBackupService.RestoreBackupAsync(archivePath, manifest),
                                    "Opera" => OperaBackupService.RestoreBackupAsync(archivePath, manifest),
                                    "Vivaldi" => VivaldiBackupService.RestoreBackupAsync(archivePath, manifest),
                                    _ => Task.CompletedTask
                                };
                            });

                        // A failed or faulted restore returns Cancel rather than Archive, so the
                        // caller does not go on to open the file.
                        return restored ? BackupOpenAction.Restore : BackupOpenAction.Cancel;
                    }
                    finally
                    {
                        // The temporary extraction is removed on every exit path, including the
                        // early Archive return. Delete errors are swallowed so they cannot
                        // replace the result.
                        try
                        {
                            if (Directory.Exists(archiveFolder))
                                Directory.Delete(archiveFolder, true);
                        }
                        catch { /* ignore */ }
                    }

                // Manifest values with no handling here are reported as recognised and then opened
                // as an ordinary archive.
                default:
                    await ShowBackupMessageAsync("Backup type recognized", $"ElmeNex recognized the backup type: {manifest.Application}.");
                    return BackupOpenAction.Archive;
            }

            // Reached only when a switch branch breaks instead of returning, which here is the
            // IMAP mailbox case.
            return BackupOpenAction.Mailbox;
        }

        /// <summary>
        /// Shows a close-only dialog on this window and returns after it is dismissed, so callers
        /// that return right after it do so once the user has read it.
        /// </summary>
        private async Task ShowBackupMessageAsync(string title, string message)
        {
            Microsoft.UI.Xaml.Controls.ContentDialog dialog = new()
            {
                Title = title,
                Content = message,
                XamlRoot = Content.XamlRoot,
                DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
                CloseButtonText = "Close"
            };

            await dialog.ShowAsync();
        }

        private static string MakeSafeFileName(string value)
        {
            char[] invalidCharacters = Path.GetInvalidFileNameChars();
            // Replaces each character that Path.GetInvalidFileNameChars lists with an underscore,
            // keeping the length. On Windows "a:b" becomes "a_b". A null value becomes "profile".
            return new string((value ?? "profile").Select(character => invalidCharacters.Contains(character) ? '_' : character).ToArray());
        }

        public void ToggleActionButtons()
        {
            // With no selected tab or no CorePage behind it, both flags fall back to false, so the
            // toolbar buttons and menu items are disabled together.
            CorePage currentCorePage = GetCurrentCorePage((TabViewItem)tab1.SelectedItem);
            bool canAdd = currentCorePage?.CanAdd ?? false;
            bool canExtract = currentCorePage?.CanExtract ?? false;

            btnAddFiles.IsEnabled = canAdd;
            btnExtract.IsEnabled = canExtract;
            mnuTbAddFiles.IsEnabled = canAdd;
            mnuTbExtract.IsEnabled = canExtract;
            mnuExtrAllFilesTo.IsEnabled = canExtract;
            mnuExtrSelFilesTo.IsEnabled = canExtract;
        }

        /// <summary>
        /// Opens the file in a tab the way MainWindow.CreateTab's DoCreateTab does, for the callers that
        /// give the read-only flag and nested context as optional arguments.
        /// </summary>
        private Task<CorePage> CreateArchiveTabAsync(StorageFile aFile, string SessionFolder, string SessionGuid, bool forceReadOnly = false, NestedArchiveTabContext nestedContext = null) =>
            DoCreateTab(aFile, SessionFolder, SessionGuid, forceReadOnly, nestedContext);

        /// <summary>
        /// Gives a tab opened from inside another archive its group's colour and a hint naming the
        /// parent archive and entry, then marks the parent's tab with the same colour. It does
        /// nothing when there is no context or no parent path.
        /// </summary>
        private void ApplyNestedTabAccent(TabEntry childEntry, NestedArchiveTabContext nestedContext)
        {
            if (nestedContext == null || string.IsNullOrWhiteSpace(nestedContext.ParentArchivePath))
                return;

            // An explicit GroupKey wins. Otherwise the parent archive path groups all tabs opened
            // from that archive under one colour.
            string groupKey = string.IsNullOrWhiteSpace(nestedContext.GroupKey)
                ? nestedContext.ParentArchivePath
                : nestedContext.GroupKey;

            SolidColorBrush groupBrush = GetTabGroupBrush(groupKey);

            // Only the parent tab gets the group toggle. The child shows the accent and tooltip
            // but its toggle visibility is not set here.
            childEntry.tabGroupKey = groupKey;
            childEntry.tabGroupBrush = groupBrush;
            childEntry.tabGroupAccentVisibility = Visibility.Visible;
            childEntry.tabGroupToggleToolTip = StringUtils.GetResString("nestedGroupToggleToolTip");
            childEntry.tabArcHint = childEntry.tabArcPath + Environment.NewLine +
                                    string.Format(StringUtils.GetResString("nestedTabInsideHint"),
                                    nestedContext.ParentArchivePath, nestedContext.EntryPath);

            MarkRootTabWithGroupAccent(groupKey, groupBrush);
        }

        /// <summary>
        /// Returns the group's colour: a cached one if the key already has one, else the first free
        /// colour in a fixed palette of six, else a generated colour. Every call returns a new
        /// brush around the cached colour.
        /// </summary>
        private SolidColorBrush GetTabGroupBrush(string groupKey)
        {
            Windows.UI.Color[] palette = new Windows.UI.Color[]
            {
                Windows.UI.Color.FromArgb(255, 0, 120, 212),
                Windows.UI.Color.FromArgb(255, 16, 124, 16),
                Windows.UI.Color.FromArgb(255, 232, 17, 35),
                Windows.UI.Color.FromArgb(255, 136, 23, 152),
                Windows.UI.Color.FromArgb(255, 202, 80, 16),
                Windows.UI.Color.FromArgb(255, 0, 153, 188)
            };

            // Pruning first frees the colours of groups whose tabs are closed, so a new group can
            // reuse them before a colour has to be generated.
            PruneUnusedTabGroupColors();

            if (tabGroupColors.TryGetValue(groupKey, out Windows.UI.Color existingColor))
                return new SolidColorBrush(existingColor);

            HashSet<uint> usedColors = tabGroupColors.Values.Select(GetColorKey).ToHashSet();

            // The search starts at a hash of the key and wraps around. With six colours and a
            // start of 4 it tries 4, 5, 0, 1, 2 and 3, taking the first one not in use.
            int paletteStart = GetStablePaletteIndex(groupKey, palette.Length);

            for (int offset = 0; offset < palette.Length; offset++)
            {
                Windows.UI.Color candidate = palette[(paletteStart + offset) % palette.Length];

                if (!usedColors.Contains(GetColorKey(candidate)))
                {
                    tabGroupColors[groupKey] = candidate;
                    return new SolidColorBrush(candidate);
                }
            }

            Windows.UI.Color generatedColor = CreateDistinctTabGroupColor(groupKey, usedColors);
            tabGroupColors[groupKey] = generatedColor;
            return new SolidColorBrush(generatedColor);
        }

        /// <summary>
        /// Removes cached colours whose key no longer appears on any open tab's TabEntry. Tabs with
        /// a blank key or no TabEntry are ignored.
        /// </summary>
        private void PruneUnusedTabGroupColors()
        {
            HashSet<string> usedGroupKeys = tab1.TabItems
                .OfType<TabViewItem>()
                .Select(tab => (tab.DataContext as TabEntry)?.tabGroupKey)
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // The keys are copied to a list first because removing from the dictionary while
            // enumerating its live key collection would throw.
            foreach (string key in tabGroupColors.Keys.ToList())
            {
                if (!usedGroupKeys.Contains(key))
                    tabGroupColors.Remove(key);
            }
        }

        /// <summary>
        /// Hashes the key with 32-bit FNV-1a and reduces it modulo the length. string.GetHashCode
        /// is randomized per process in .NET, so this hash gives a group the same start colour on
        /// every run.
        /// </summary>
        private static int GetStablePaletteIndex(string value, int paletteLength)
        {
            if (string.IsNullOrWhiteSpace(value) || paletteLength <= 0)
                return 0;

            unchecked
            {
                uint hash = 2166136261;
                // Upper-casing first makes keys that differ only in letter case hash the same,
                // matching the case-insensitive path comparisons elsewhere.
                string normalized = value.ToUpperInvariant();

                foreach (char character in normalized)
                {
                    // FNV-1a step: XOR the character into the hash, then multiply by the FNV
                    // prime. The unchecked block lets the product wrap at 2^32 instead of
                    // throwing.
                    hash ^= character;
                    hash *= 16777619;
                }

                return (int)(hash % (uint)paletteLength);
            }
        }

        /// <summary>
        /// Used only when all six palette colours are taken. Tries up to 360 hues at fixed
        /// saturation 0.70 and lightness 0.42, returning the first colour not in use.
        /// </summary>
        private static Windows.UI.Color CreateDistinctTabGroupColor(string groupKey, HashSet<uint> usedColors)
        {
            int hueOffset = GetStablePaletteIndex(groupKey, 360);

            for (int attempt = 0; attempt < 360; attempt++)
            {
                // Steps of 137 degrees share no factor with 360, so the 360 attempts visit every
                // whole-degree hue exactly once while neighbouring attempts land far apart on the
                // colour wheel.
                double hue = ((hueOffset + attempt * 137) % 360) / 360d;
                Windows.UI.Color candidate = FromHsl(hue, 0.70, 0.42);

                if (!usedColors.Contains(GetColorKey(candidate)))
                    return candidate;
            }

            // When every candidate hue is in use, all such groups share this mid grey.
            return Windows.UI.Color.FromArgb(255, 96, 96, 96);
        }

        /// <summary>
        /// Converts HSL, with hue in 0..1 and saturation and lightness in 0..1, to opaque RGB. Hue
        /// times six picks one of six sectors that decide which channel gets chroma, which gets x
        /// and which stays zero before the lightness offset m is added.
        /// </summary>
        private static Windows.UI.Color FromHsl(double hue, double saturation, double lightness)
        {
            // Chroma is the channel spread. For lightness 0.42 and saturation 0.70 it is (1 -
            // 0.16) * 0.70 = 0.588.
            double chroma = (1d - Math.Abs(2d * lightness - 1d)) * saturation;
            double hueSector = hue * 6d;
            double x = chroma * (1d - Math.Abs(hueSector % 2d - 1d));

            double red = 0d;
            double green = 0d;
            double blue = 0d;

            if (hueSector < 1d)
            {
                red = chroma;
                green = x;
            }
            else if (hueSector < 2d)
            {
                red = x;
                green = chroma;
            }
            else if (hueSector < 3d)
            {
                green = chroma;
                blue = x;
            }
            else if (hueSector < 4d)
            {
                green = x;
                blue = chroma;
            }
            else if (hueSector < 5d)
            {
                red = x;
                blue = chroma;
            }
            else
            {
                red = chroma;
                blue = x;
            }

            // m lifts all channels to the requested lightness. With the values above, m = 0.42 -
            // 0.294 = 0.126, so hue 0 gives R = 0.714 * 255 ≈ 182 and G = B = 0.126 * 255 ≈ 32.
            double m = lightness - chroma / 2d;

            return Windows.UI.Color.FromArgb(
                255,
                (byte)Math.Round((red + m) * 255d),
                (byte)Math.Round((green + m) * 255d),
                (byte)Math.Round((blue + m) * 255d));
        }

        private static uint GetColorKey(Windows.UI.Color color)
        {
            // Packs alpha, red, green and blue into one uint so colours can be compared in a
            // HashSet. Opaque (0, 120, 212) becomes 0xFF0078D4.
            return ((uint)color.A << 24)
                 | ((uint)color.R << 16)
                 | ((uint)color.G << 8)
                 | color.B;
        }

        /// <summary>
        /// Finds the first open tab whose archive path equals the group key, ignoring case, and
        /// gives it the accent, toggle, tooltip and root hint. When the key is a custom GroupKey
        /// that matches no path, no tab is marked.
        /// </summary>
        private void MarkRootTabWithGroupAccent(string groupKey, SolidColorBrush groupBrush)
        {
            foreach (TabViewItem tabViewItem in tab1.TabItems.OfType<TabViewItem>())
            {
                if (tabViewItem.DataContext is not TabEntry rootEntry)
                    continue;

                if (!string.Equals(rootEntry.tabArcPath, groupKey, StringComparison.OrdinalIgnoreCase))
                    continue;

                rootEntry.tabGroupKey = groupKey;
                rootEntry.tabGroupBrush = groupBrush;
                rootEntry.tabGroupAccentVisibility = Visibility.Visible;
                rootEntry.tabGroupToggleVisibility = Visibility.Visible;
                rootEntry.tabGroupToggleToolTip = StringUtils.GetResString("nestedGroupToggleToolTip");
                rootEntry.tabArcHint = rootEntry.tabArcPath + Environment.NewLine +
                                       StringUtils.GetResString("nestedRootContainsHint");

                // Setting DataContext to null and back makes the tab's bindings read the changed
                // entry again, so the new accent and hint appear at once.
                tabViewItem.DataContext = null;
                tabViewItem.DataContext = rootEntry;
                // Only the first matching tab is marked, even if the same archive is open in
                // several tabs.
                break;
            }
        }
    }
}
