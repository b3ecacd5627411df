/*
 * Builds and runs the main window. The constructor wires controls, the title bar, the battery
 * indicator, the settings file, startup database resets, the size-suffix tables and the version
 * text. Heavier work (database validation, MRU loading, the extract menu and the dictionary
 * download) waits for the first activation. Closing takes two passes: the AppWindow Closing
 * handler cancels the native close and runs tab cleanup, then sets allowWindowClose and calls
 * Close again, which is let through. Shell launches share a one-slot semaphore and a static count
 * of archive operations, and a non-zero count blocks both window close and language restart.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.DataTransfer;
using Windows.System.Power;
using WinUIEx;
using PridaRo.Utils;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Color = Windows.UI.Color;

namespace PridaRo
{
    /// <summary>
    /// App's main window.
    /// </summary>
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Log viewer windows opened from here. Each viewer removes itself on Closed, so the set
        /// holds a reference only while that viewer is open.
        /// </summary>
        private readonly HashSet<LogViewerWindow> logViewers = [];
        // ================================================================
        // Variables & Initialization
        // ================================================================

        public string displayableVersion = "10.0.0.0";
        /// <summary>
        /// INI-backed settings. Several of its one-shot flags are read and then cleared during
        /// construction.
        /// </summary>
        public PrefUtilsIni prefs = new();

        /// <summary>
        /// Serializes Windows Shell handoffs.
        /// Several file-association launches may arrive close together; their commands must not overlap.
        /// </summary>
        private readonly SemaphoreSlim shellCommandGate = new(1, 1);
        /// <summary>
        /// Later startup tasks must not overtake an unanswered first-run external-app dialog.
        /// </summary>
        private Task startupAssociationDialogTask = Task.CompletedTask;
        /// <summary>
        /// Auto-dismiss timers keyed by their InfoBar, so a bar closed early can have its timer
        /// stopped instead of firing later.
        /// </summary>
        private readonly Dictionary<InfoBar, DispatcherTimer> infoBarTimeoutTimers = [];
        /// <summary>
        /// Group names compare case-insensitively, so "Work" and "work" count as one collapsed
        /// group.
        /// </summary>
        private readonly HashSet<string> collapsedTabGroups = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Same case-insensitive keying as collapsedTabGroups, so a group keeps its colour
        /// regardless of the casing used.
        /// </summary>
        private readonly Dictionary<string, Color> tabGroupColors = new(StringComparer.OrdinalIgnoreCase);

        public string ProcessingEntry = "";
        private readonly List<ComboBoxItem> homePrimaryActionItems = new();
        public MainWindow()
        {
            InitializeComponent();
            ConnectElementBindings(BatteryLowTip, ttAddButton, mnuCloseTabs);
            // Both the work and home views show the alpha preview marker.
            AlphaPreviewWork.Visibility =
                AlphaPreviewHome.Visibility =
                Visibility.Visible;
            // Exactly one view item ends up checked: classic compact needs both flags set, classic
            // needs classic without compact, and default covers the rest.
            mnuViewClassicCompact.IsChecked = prefs.AppearanceUseClassicListView && prefs.AppearanceClassicCompactLayout;
            mnuViewClassic.IsChecked = prefs.AppearanceUseClassicListView && !prefs.AppearanceClassicCompactLayout;
            mnuViewDefault.IsChecked = !prefs.AppearanceUseClassicListView;

            // Windowing & title bar
            m_appWindow = this.AppWindow;
            // AppWindow can be null. The title bar, icon and Closing hook are set up only when it
            // exists, but Closed is hooked either way.
            if (m_appWindow != null)
            {
                m_appWindow.Title = "ElmeNex X Alpha";
                // Extending content into the title bar and then calling SetTitleBar makes
                // CustomTitleBar the drag region. The caption buttons are then recoloured to match
                // it.
                ExtendsContentIntoTitleBar = true;
                SetTitleBar(CustomTitleBar);
                ApplyTitleBarAppearance();

                string iconPath = Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico");
                m_appWindow.SetIcon(iconPath);
                m_appWindow.Closing += M_appWindow_Closing;
            }
            Closed += MainWindow_Closed;

            // Runs before the grid is loaded, so this first update can show the indicator but
            // cannot open the low-battery tip yet.
            InitializeBatteryStatus();

            // Center on screen
            this.CenterOnScreen();

            // Ensure ini file exists
            string iniFile = PrefUtilsIni.SettingsFile;
            // Creates the folder and writes an INI with only an empty [Main] section, so later
            // reads find a file.
            if (!File.Exists(iniFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(iniFile));
                File.WriteAllText(iniFile, "[Main]");
            }

            // Store references to your main UI buttons/menus
            mBtnAddFile = btnAddFiles;
            mBtnAddFileTip = ttAddButton;
            mBtnExtractFile = btnExtract;
            mBtnAddFileCheck = ttAddBtnTipCheckbox;

            // For advanced features - checkboxes on menu
            mMnuObfuscateZip = mnuObfuscateZip;
            mMnuDeObfuscateTools = mnuDeobfuscationTools;
            mMnuRemoveMacOsMetadata = mnuRemoveMacOsMetadata;
            mMnuShowNestedArchives = mnuShowNestedArchives;

            // Check flags in ini for DB resets
            bool firstRun = prefs.IsFirstStartup;
            // The full reset deletes and recreates both databases, then clears its flag so it
            // happens once. It is skipped on first run. The two single flags below only delete
            // their file and clear themselves.
            if (prefs.DeleteDbsOnStartup && !firstRun)
            {
                // Resets
                File.Delete(DbUtils.MruExtrPathDb);
                File.Delete(DbUtils.HistoryDb);
                DbUtils.InitMruExtrPathDb();
                DbUtils.InitHistoryDb();
                prefs.DeleteDbsOnStartup = false;
            }
            if (prefs.DeleteHistoryOnStartup)
            {
                File.Delete(DbUtils.HistoryDb);
                prefs.DeleteHistoryOnStartup = false;
            }
            if (prefs.DeleteMruExtrDbOnStartup)
            {
                File.Delete(DbUtils.MruExtrPathDb);
                prefs.DeleteMruExtrDbOnStartup = false;
            }

            // Suffix arrays for display
            sSuffixes = new string[]
            {
                StringUtils.GetResString("commonBytesPlural"),
                StringUtils.GetResString("commonKBPlural"),
                StringUtils.GetResString("commonMBPlural"),
                StringUtils.GetResString("commonGBPlural"),
                StringUtils.GetResString("commonTBPlural"),
                StringUtils.GetResString("commonPBPlural"),
                StringUtils.GetResString("commonEBPlural"),
                StringUtils.GetResString("commonZBPlural"),
                StringUtils.GetResString("commonYBPlural")
            };
            // Singular and plural tables share one order from bytes up to YB, nine entries each,
            // so an index picked for one also fits the other.
            pSuffixes = new string[]
            {
                StringUtils.GetResString("commonBytesSingular"),
                StringUtils.GetResString("commonKBSingular"),
                StringUtils.GetResString("commonMBSingular"),
                StringUtils.GetResString("commonGBSingular"),
                StringUtils.GetResString("commonTBSingular"),
                StringUtils.GetResString("commonPBSingular"),
                StringUtils.GetResString("commonEBSingular"),
                StringUtils.GetResString("commonZBSingular"),
                StringUtils.GetResString("commonYBSingular")
            };

            // These run while the first-run flag is still set in prefs; it is cleared only
            // afterwards.
            InitBackdrop();
            InitHomePanel(true);
            InitToolbar();
            ShowStartupCleanupInfoBar();

            // Clear first-run flag
            if (firstRun) prefs.IsFirstStartup = false;

            // Create lists / observable collections
            mruTabEntries = new ObservableCollection<TabEntry>();
            mruList = new List<MruItem>();
            mruHomeList = new ObservableCollection<MruHomeItem>();

            // Display version string
            var vers = Assembly.GetExecutingAssembly().GetName().Version;
            displayableVersion = $"{vers}";
            if (displayableVersion.Length < 15)
            {
                int needed = 15 - displayableVersion.Length;
                for (int i = 0; i < needed; i++)
                    displayableVersion += " ";
            }
            txtVersionWork.Text = displayableVersion;
            txtVersionHome.Text = displayableVersion;

            // Hook clipboard
            Clipboard.ContentChanged += Clipboard_ContentChanged;
            // Clipboard changes re-run the file menu state check through Clipboard_ContentChanged.
            InitializeAppNotificationManager();
        }
        /// <summary>
        /// Validation, MRU load and extract-menu build run strictly in sequence, each awaited
        /// before the next. The task is started either by first activation or by a shell command
        /// through deferredStartupTasks.
        /// </summary>
        private async Task RunDeferredStartupTasks()
        {
            // Let the application shell paint before touching SQLite.
            await Task.Yield();

            await ValidateDatabasesOnStartup();
            await LoadMRU();
            await BuildExtractMenu();
        }
        /// <summary>
        /// No-op when the bar is null. Otherwise stops its auto-dismiss timer, if one is
        /// registered, before closing it.
        /// </summary>
        private void CloseStartupCleanupInfoBar()
        {
            if (ibStartupCleanupInfoBar is null)
                return;

            if (infoBarTimeoutTimers.TryGetValue(ibStartupCleanupInfoBar, out var timer))
                timer.Stop();

            ibStartupCleanupInfoBar.IsOpen = false;
        }
        /// <summary>
        /// Whenever the system clipboard changes, ask the tab to recheck
        /// if we can enable or disable the ExternalPaste command.
        /// </summary>
        private async void Clipboard_ContentChanged(object sender, object e)
        {
            await UpdateFileMenuStateAsync();
        }
        /// <summary>
        /// Caption button colours are set explicitly, so a theme change must apply them again.
        /// </summary>
        private void CustomTitleBar_ActualThemeChanged(FrameworkElement sender, object args)
        {
            ApplyTitleBarAppearance();
        }

        /// <summary>
        /// Foreground is white on the dark theme and black otherwise. Inactive uses the same colour
        /// at alpha 128, hover background alpha 24, pressed alpha 40, over a transparent base. For
        /// example, dark-theme hover is ARGB(24,255,255,255).
        /// </summary>
        private void ApplyTitleBarAppearance()
        {
            if (m_appWindow is null)
                return;

            var foreground = CustomTitleBar.ActualTheme == ElementTheme.Dark
                ? Colors.White
                : Colors.Black;
            var titleBar = m_appWindow.TitleBar;

            titleBar.ButtonBackgroundColor = Colors.Transparent;
            titleBar.ButtonInactiveBackgroundColor = Colors.Transparent;
            titleBar.ButtonForegroundColor = foreground;
            titleBar.ButtonInactiveForegroundColor = Windows.UI.Color.FromArgb(128, foreground.R, foreground.G, foreground.B);
            titleBar.ButtonHoverForegroundColor = foreground;
            titleBar.ButtonPressedForegroundColor = foreground;
            titleBar.ButtonHoverBackgroundColor = Windows.UI.Color.FromArgb(24, foreground.R, foreground.G, foreground.B);
            titleBar.ButtonPressedBackgroundColor = Windows.UI.Color.FromArgb(40, foreground.R, foreground.G, foreground.B);
        }
        /// <summary>
        /// Stops battery callbacks and clears the tray icon and toast, then exits the whole
        /// application. Closing this window therefore ends the process even with log viewers open.
        /// </summary>
        private void MainWindow_Closed(object sender, WindowEventArgs args)
        {
            StopBatteryStatus();
            trayIcon?.Dispose();

            // Cleanup any notifications here
            DesktopToastHelper.ClearCompressionCompletedToast();

            // Exit the entire application
            Application.Current.Exit();
        }
        /// <summary>
        /// The app is closing. Handle the cleanup here.
        /// </summary>
        private void M_appWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
        {
            // While any archive operation counts as active, the close is refused outright and no
            // cleanup starts.
            if (IsArchiveOperationActive)
            {
                // A cancelled AppWindow event must cancel the native close as well.
                args.Cancel = true;
                return;
            }

            // Already cleared by CloseAllTabsAsync. A direct close, including the
            // programmatically invoked close after cleanup, must not loop.
            if (allowWindowClose) return;

            // The first close request is cancelled and cleanup starts asynchronously. The running
            // flag keeps repeated close clicks from starting a second cleanup.
            args.Cancel = true;
            if (isWindowCloseCleanupRunning) return;
            isWindowCloseCleanupRunning = true;
            // Not awaited; CloseWindowAfterArchivesAsync catches its own exceptions and resets the
            // flag itself.
            CloseWindowAfterArchivesAsync();
        }
        /// <summary>
        /// Returns false without touching tabs while an archive operation or close cleanup is
        /// running. Otherwise it returns whatever CloseAllTabsAsync reports.
        /// </summary>
        internal async Task<bool> PrepareForLanguageRestartAsync()
        {
            // Do not permit a restart to race a running shell command,
            // close prompt, or archive operation.
            if (IsArchiveOperationActive || isWindowCloseCleanupRunning)
                return false;

            return await CloseAllTabsAsync();
        }
        private async Task CloseWindowAfterArchivesAsync()
        {
            try
            {
                // If tab cleanup returns false, the close is dropped and the finally block re-arms
                // the guard so a later close can try again.
                if (!await CloseAllTabsAsync())
                    return;

                // Set before Close so that the re-entered Closing handler lets this close through.
                allowWindowClose = true;
                Close();
            }
            catch (Exception)
            {
                // Never leave the native close permanently cancelled after an
                // unexpected cleanup failure.
            }
            finally
            {
                // The guard is cleared only when the window is not closing; after a successful
                // Close it stays set.
                if (!allowWindowClose)
                    isWindowCloseCleanupRunning = false;
            }
        }
        private async void WindowEx_Activated(object sender, WindowActivatedEventArgs args)
        {
            // Activated fires on every focus change. This flag limits the deferred startup work
            // and the association dialog to the first activation.
            if (!startupTasksStarted)
            {
                startupTasksStarted = true;

                // Let the main window paint before loading MRU / dictionaries.
                deferredStartupTasks = RunDeferredStartupTasks();
                // Queued after the current dispatch so the association dialog starts after this
                // handler has yielded; only until it has been shown once. The field is replaced when
                // it runs, so anything awaiting it before then sees the already-completed initial task.
                if (!prefs.FileAssociationsDialogShown)
                    DispatcherQueue.TryEnqueue(() => startupAssociationDialogTask = ShowFileAssociationsDialogAsync());
            }

            // Start net-check timer if needed
            if (tmrNetCheck == null)
            {
                // One net-check timer per window, ticking every 60 seconds, created on the first
                // activation that finds it null.
                tmrNetCheck = new DispatcherTimer();
                tmrNetCheck.Tick += TmrNetCheck_Tick;
                tmrNetCheck.Interval = TimeSpan.FromSeconds(60);
                tmrNetCheck.Start();
            }

            // Check dictionaries JSON availability
            if (!FileUtils.IsDictJsonAvailable())
            {
                // When the file is missing, it is downloaded only if the network is up.
                // MopReachable reports the download result, or false when offline.
                bool net = await NetUtils.IsInternetAvailable();
                if (net)
                {
                    bool ok = await FileUtils.DownloadDictJson();
                    MopReachable = ok;
                }
                else
                {
                    MopReachable = false;
                }
            }
            else
            {
                // Re-download if it's older than 5 days
                if (FileUtils.IsFileOlderThanDays(Path.Combine(FileUtils.GetZGAppFolder(), "dictionaries.json"), 5))
                {
                    bool ok = await FileUtils.DownloadDictJson();
                    MopReachable = ok;
                }
                else
                {
                    MopReachable = true;
                }
            }
        }

        // ================================================================
        // Battery status
        // ================================================================

        private void InitializeBatteryStatus()
        {
            // The Loaded hook gives the low-battery tip a chance to open once MainGrid is loaded,
            // since UpdateBatteryStatus only opens it after loading.
            MainGrid.Loaded += BatteryStatus_Loaded;
            PowerManager.BatteryStatusChanged += BatteryStatusChanged;
            PowerManager.RemainingChargePercentChanged += BatteryStatusChanged;
            PowerManager.PowerSupplyStatusChanged += BatteryStatusChanged;
            UpdateBatteryStatus();
        }
        private void StopBatteryStatus()
        {
            // Set first so updates already queued on the dispatcher do nothing after the window
            // closes.
            batteryStatusStopped = true;
            MainGrid.Loaded -= BatteryStatus_Loaded;
            BatteryLowTip.IsOpen = false;
            PowerManager.BatteryStatusChanged -= BatteryStatusChanged;
            PowerManager.RemainingChargePercentChanged -= BatteryStatusChanged;
            PowerManager.PowerSupplyStatusChanged -= BatteryStatusChanged;
        }
        private void BatteryStatus_Loaded(object sender, RoutedEventArgs args)
        {
            UpdateBatteryStatus();
        }
        private void BatteryStatusChanged(object sender, object args)
        {
            // PowerManager events may arrive off the UI thread, so the update is queued onto this
            // window's dispatcher before it touches controls.
            DispatcherQueue.TryEnqueue(() =>
            {
                if (!batteryStatusStopped)
                    UpdateBatteryStatus();
            });
        }
        private void UpdateBatteryStatus()
        {
            var status = PowerManager.BatteryStatus;
            int percent = PowerManager.RemainingChargePercent;
            // Without a battery the indicator is hidden, the tip closed and its shown flag
            // re-armed.
            spBatteryStatus.Visibility = status == BatteryStatus.NotPresent ? Visibility.Collapsed : Visibility.Visible;
            if (status == BatteryStatus.NotPresent)
            {
                lowBatteryTipShown = false;
                BatteryLowTip.IsOpen = false;
                return;
            }

            // A percentage outside 0..100 counts as unknown.
            bool percentKnown = percent >= 0 && percent <= 100;
            bool charging = status == BatteryStatus.Charging;
            // Base value picked by charging state plus the tens digit of the percentage. For
            // example, 47% charging gives 0xF5FD+4, 47% not charging gives 0xF5F2+4, and 100%
            // gives base+10. An unknown percentage uses fixed 0xF608.
            int glyph = percentKnown ? (charging ? 0xF5FD : 0xF5F2) + percent / 10 : 0xF608;
            icBatteryStatus.Glyph = char.ConvertFromUtf32(glyph);

            // Low means a known value under 20: 19 is low, 20 is not.
            bool low = percentKnown && percent < 20;
            // The shown flag is re-armed only by a known reading of 20 or more. An unknown reading
            // closes the tip without re-arming it.
            if (!low)
            {
                BatteryLowTip.IsOpen = false;
                if (percentKnown)
                    lowBatteryTipShown = false;
            }
            else if (MainGrid.IsLoaded && !lowBatteryTipShown)
            {
                lowBatteryTipShown = true;
                BatteryLowTip.IsOpen = true;
            }

            spBatteryStatus.Background = new SolidColorBrush(low ? Colors.LightYellow : Colors.Transparent);
            spBatteryStatus.BorderThickness = new Thickness(low ? 1 : 0);
            if (low)
                icBatteryStatus.Foreground = new SolidColorBrush(Colors.Red);
            else
                icBatteryStatus.ClearValue(IconElement.ForegroundProperty);

            // Any status other than charging or discharging (for example Idle) is labelled as
            // connected.
            string state = charging ? R("batteryCharging")
                : status == BatteryStatus.Discharging ? R("batteryDischarging")
                : R("batteryConnected");
            string tip = percentKnown ? RF("batteryStatusFormat", percent, state) : R("batteryChargeUnknown");
            ToolTipService.SetToolTip(spBatteryStatus, tip);
            // The same text is the icon's automation name, so screen readers get what the tooltip
            // shows.
            AutomationProperties.SetName(icBatteryStatus, tip);
        }

        // ================================================================
        // Helper Methods
        // ================================================================

        internal static bool IsArchiveOperationActive => Volatile.Read(ref activeArchiveOperations) > 0;

        /// <summary>
        /// The counter is static and so shared process-wide. Each Begin must be paired with
        /// EndArchiveOperation, as HandleShellCommandArguments does in its finally.
        /// </summary>
        internal static void BeginArchiveOperation() => Interlocked.Increment(ref activeArchiveOperations);

        internal static void EndArchiveOperation()
        {
            // An extra End that drives the count to -1 is reset to 0, so the next Begin yields 1.
            if (Interlocked.Decrement(ref activeArchiveOperations) < 0)
                Interlocked.Exchange(ref activeArchiveOperations, 0);
        }
        /// <summary>
        /// Each call opens a new viewer window. Without a path the viewer stays empty.
        /// </summary>
        private async Task OpenLogViewerAsync(string? path = null)
        {
            var viewer = new LogViewerWindow();
            logViewers.Add(viewer);
            viewer.Closed += (_, _) => logViewers.Remove(viewer);

            // Activate before opening the selected document so a slow or damaged log
            // cannot leave the double-click action apparently inert.
            viewer.Activate();

            if (path is not null)
                await viewer.OpenAsync(path);
        }
        private async void OpenLogViewer_Click(object sender, RoutedEventArgs args)
        {
            await OpenLogViewerAsync();
        }
        /// <summary>
        /// Extension match is case-insensitive: "a.ZIP" qualifies, while "a.tar.gz" and a path with
        /// no extension do not.
        /// </summary>
        private static bool IsSfxSource(string path)
            => Path.GetExtension(path).Equals(".zip", StringComparison.OrdinalIgnoreCase)
               || Path.GetExtension(path).Equals(".7z", StringComparison.OrdinalIgnoreCase)
               || Path.GetExtension(path).Equals(".rar", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Keeps an already open document aligned with nested-document rules.
        /// </summary>
        private void UpdateSfxAvailability()
        {
            // Returns early if the menu item does not exist yet.
            if (mnuActionsCreateSfx is null)
                return;

            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            // Enabled only when the selected tab's page has an archive loaded, is not a nested
            // archive, has an active file, and that file has a zip, 7z or rar extension. A null
            // page disables it.
            mnuActionsCreateSfx.IsEnabled =
                page is { ArchiveLoaded: true, NestedArchiveContext: null, ActiveFile: not null }
                && IsSfxSource(page.ActiveFile.Path);
        }

        /// <summary>
        /// Waits until the window content has been loaded.
        /// </summary>
        private async Task WaitForAssociationWindowLoadedAsync()
        {
            // Returns at once if the content is not a FrameworkElement or is already loaded;
            // otherwise it waits for Loaded.
            var root = Content as FrameworkElement;
            if (root is not null && !root.IsLoaded)
            {
                // RunContinuationsAsynchronously keeps the awaiting code from running inline
                // inside the Loaded event raise. The handler stays attached afterwards.
                var loaded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                root.Loaded += (_, _) => loaded.TrySetResult(true);
                await loaded.Task;
            }
        }
        internal void OpenAssociatedArchiveArguments(string arguments)
        {
            HandleArchiveLaunchArguments(LaunchArguments.Parse(arguments));
        }
        internal void HandleArchiveLaunchArguments(string[] args)
        {
            // Shell command arguments go to the gated handler. Otherwise exactly one argument is
            // opened as a path, and any other count is ignored.
            if (ShellCommandRequest.IsShellCommand(args))
            {
                HandleShellCommandArguments(args);
                return;
            }

            if (args.Length == 1)
                OpenAssociatedArchive(args[0]);
        }
        /// <summary>
        /// async void, so callers cannot await the open or observe its exceptions.
        /// </summary>
        internal async void OpenAssociatedArchive(string path)
        {
            await OpenActivationPathAsync(path);
        }

        /// <summary>
        /// Handles Windows Explorer's open/extract/convert launches.
        /// </summary>
        private async void HandleShellCommandArguments(string[] arguments)
        {
            // The gate is taken before the operation is counted. Queued commands wait in turn and
            // do not count as active until they hold the gate.
            await shellCommandGate.WaitAsync();
            BeginArchiveOperation();
            try
            {
                // Window load, deferred startup tasks (started here if activation has not set
                // them) and the association dialog are all awaited first, so any error or prompt
                // appears after them.
                await WaitForAssociationWindowLoadedAsync();

                // Wait for the startup tasks before putting the first message or prompt on screen.
                await (deferredStartupTasks ??= RunDeferredStartupTasks());
                await startupAssociationDialogTask;

                ShellCommandRequest request = ShellCommandRequest.Parse(arguments);
                // Every path goes through RequireArchiveSupport before dispatch. Any exception it
                // raises ends the command and reaches the general catch below.
                foreach (var shellPath in request.Paths)
                {
                    ReleaseChannel.RequireArchiveSupport(shellPath);
                }

                switch (request.CommandId)
                {
                    case "convert":
                        await ProcessShellOpenRequestAsync(request);
                        break;

                    case "open":
                        // Only the first path is used. Its extension must be in OpenFileFilters
                        // (case-insensitive) and the file must exist; otherwise an
                        // InvalidDataException is shown as an error.
                        string openedPath = request.Paths[0];
                        if (!FileUtils.OpenFileFilters.Contains(Path.GetExtension(openedPath), StringComparer.OrdinalIgnoreCase)
                            || !File.Exists(openedPath))
                        {
                            throw new InvalidDataException(R("mainShellArchiveInvalid"));
                        }

                        await OpenActivationPathAsync(openedPath);
                        break;

                    // All seven extract variants share the staged handler, which takes the full
                    // request.
                    case "extract-here":
                    case "extract-folder":
                    case "extract-all-to":
                    case "extract-to":
                    case "extract-all-here":
                    case "extract-all-folders":
                    case "extract-all-to-folders":
                        await ExecuteStagedShellCommandAsync(request);
                        break;

                    // An unknown command id is formatted into the message and shown through
                    // ShowApplicationError.
                    default:
                        throw new NotSupportedException(RF("mainShellCommandUnavailable", request.CommandId));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                ShowApplicationError(ex);
            }
            finally
            {
                // Runs on success, cancellation and error alike, so the count drops and the next
                // queued command can take the gate.
                EndArchiveOperation();
                shellCommandGate.Release();
            }
        }

        /// <summary>
        /// File.Create makes or truncates the file, and the using block closes the handle at once.
        /// The result is an empty file at the returned path.
        /// </summary>
        private static string CreateShellConversionPlaceholder(string path)
        {
            using (File.Create(path))
            {
            }
            return path;
        }

        private static void SaveFolderBackup(string source, string destination)
        {
            // Staging name is the destination plus a 32-hex-digit GUID and ".tmp", e.g.
            // "x.bak.<guid>.tmp".
            string staging = $"{destination}.{Guid.NewGuid():N}.tmp";
            try
            {
                // Populate a temp file first, then move it into place.
                File.Copy(source, staging, overwrite: false);
                // With overwrite false, an existing destination makes Move throw. The finally
                // block then removes the staging copy, the exception propagates, and the
                // destination is left untouched.
                File.Move(staging, destination, overwrite: false);
            }
            finally
            {
                if (File.Exists(staging))
                    File.Delete(staging);
            }
        }
        private static UIElement CreateProfileBackupDialogTitle(string applicationName)
        {
            // Exact, case-sensitive name match picks the icon; any other name uses the generic
            // icon.
            string iconFileName = applicationName == "Firefox" ? "firefox.svg"
                : applicationName == "Thunderbird" ? "thunderbird.svg"
                : applicationName == "Microsoft Edge" ? "edge.svg"
                : applicationName == "Google Chrome" ? "chrome.svg"
                : applicationName == "Opera" ? "opera.svg"
                : applicationName == "Vivaldi" ? "vivaldi.svg"
                : "generic-file.svg";
            var title = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                VerticalAlignment = VerticalAlignment.Center
            };
            title.Children.Add(new TextBlock
            {
                Text = R("backupProfileDialogTitlePrefix"),
                FontSize = 30d,
                FontWeight = Microsoft.UI.Text.FontWeights.Normal
            });
            title.Children.Add(new TextBlock
            {
                Text = applicationName,
                FontSize = 30d,
                FontWeight = Microsoft.UI.Text.FontWeights.SemiBold
            });
            // The suffix block is added only when the resource has visible text, so an empty or
            // whitespace suffix adds no element.
            string trailingText = R("backupProfileDialogTitleSuffix");
            if (!string.IsNullOrWhiteSpace(trailingText))
            {
                title.Children.Add(new TextBlock
                {
                    Text = trailingText,
                    FontSize = 30d,
                    FontWeight = Microsoft.UI.Text.FontWeights.Normal
                });
            }

            // Icon at 48x48 on the left, then the title row, spaced 10 apart.
            var content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10
            };
            content.Children.Add(new Image
            {
                Source = new SvgImageSource(new System.Uri($"ms-appx:///Assets/svg/{iconFileName}")),
                Width = 48,
                Height = 48
            });
            content.Children.Add(title);
            return content;
        }
        /// <summary>
        /// R looks up a localized string by id.
        /// </summary>
        private static string R(string resourceId) => StringUtils.GetResString(resourceId);
        /// <summary>
        /// string.Format uses the current culture; a placeholder index beyond the supplied
        /// arguments throws FormatException.
        /// </summary>
        private static string RF(string resourceId, params object[] args)
            => string.Format(R(resourceId), args);
    }
}
