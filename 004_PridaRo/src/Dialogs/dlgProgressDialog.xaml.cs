/*
 * Drives a progress dialog for archive extraction. Callers set ProgrMax and pass each processed
 * item to UpdateTotValue, which updates a percentage bar and, when logging is on, adds a line to
 * an on-screen log. Opening the dialog starts a one-second DispatcherTimer that shows a Stopwatch
 * as hh:mm:ss; pausing and closing stop or restart these clocks, and cancelling unpauses them. The
 * log is a collection of LogEntry items bound to a list control: InitLog writes a header on the
 * first open, LogCrc32Check adds check results and counts failures, and CloseLog writes a summary.
 * Progress and log updates are posted through the dialog's DispatcherQueue, while the pause and
 * cancel buttons only set IsPaused and HasCanceled and adjust the clocks.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Dispatching;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgProgressDialog : ContentDialog
    {
        public string DlgMessage { get; set; }
        public string ArcName { get; set; }
        public string DestFolder { get; set; }
        public string CurrItem { get; set; }
        public string ElapsedTime { get; set; }
        public bool IsIndeterminate { get; set; }
        public bool IsPaused { get; set; }
        public bool HasCanceled { get; set; }
        public string TimerText { get; set; }
        public double ProgrMax { get; set; }
        public double ProgrValue { get; set; }
        /// <summary>
        /// Reset to -1 on every open, so a reused dialog starts with no overwrite choice pending.
        /// </summary>
        public int ChoiceMode { get; set; }
        public bool ApplyOverwriteModeToAll { get; set; }
        public string? ovFilename { get; set; }
        public bool IsLogEnabled { get; set; }
        public bool DoExportLog { get; set; }
        public bool UseNtpDateTime { get; set; }
        public bool Crc32CheckRequested { get; set; }

        /// <summary>
        /// Created on demand by InitLog or UpdateTotValue and bound to dlgProgrLog when the first
        /// line is added; AddLineToLog expects it to exist already whenever logging is enabled.
        /// </summary>
        public ObservableCollection<LogEntry> mLogEntries;
        /// <summary>
        /// Dedicated-thread dispatcher created in the constructor; the methods here post their work
        /// to the dialog's inherited DispatcherQueue instead.
        /// </summary>
        public DispatcherQueueController _queueController;
        public DispatcherQueue _queue;
        public MainWindow mWindow { get; set; }
        /// <summary>
        /// Count of failed CRC32 checks, incremented by LogCrc32Check even when logging is off, and
        /// reported by CloseLog only when Crc32CheckRequested is set.
        /// </summary>
        private Int32 lNoSuccess;
        public PrefUtilsIni prefs = new();

        /// <summary>
        /// Last elapsed time read from the stopwatch by Timer_Tick.
        /// </summary>
        public TimeSpan t; // Timer 

        public dlgProgressDialog()
        {
            InitializeComponent();
            _queueController = DispatcherQueueController.CreateOnDedicatedThread();
            _queue = _queueController.DispatcherQueue;
        }

        private Microsoft.UI.Xaml.DispatcherTimer Timer; // Dispatcher Timer
        private Stopwatch swatch; // Stopwatch

        #region Log Dialog

        private async void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            ChoiceMode = -1; // Reset the Choice Mode
            ApplyOverwriteModeToAll = false; // Reset the apply Overwrite to all choice

            // Initialize timer and stopwatch, only once
            if (Timer == null)
            {
                // InitLog runs only on the first open, so the log header is written once even if
                // the dialog is shown again.
                InitLog();

                // Initialize dispatherTimer and stopwatch
                Timer = new Microsoft.UI.Xaml.DispatcherTimer();
                Timer.Tick += Timer_Tick;
                Timer.Interval = new TimeSpan(0, 0, 1); // 0 Hours, 0 Minutes, 1 Second
                swatch = new Stopwatch();
            }

            // Start timer and stopwatch
            Timer.Start();
            // Stopwatch.Start does not reset the accumulated time, so a reopened dialog keeps
            // counting from where it stopped.
            swatch.Start();
        }

        // Stop the Timer and Stopwatch
        public void StopTimers()
        {
            // We must force the phisical Stop of teh Timer and Stopwatch the first time
            Timer.Stop();
            swatch.Stop();
            // ProgTimer holds the value from the last tick, so up to one second since that tick is
            // not included.
            ElapsedTime = ProgTimer.Text; // pick up Elapsed time
        }

        // Initialize the Log
        public async void InitLog()
        {
            if (IsLogEnabled == false) return; // do nothing

            // Show the Log Collpsed
            dlgLogExpander.Visibility = Visibility.Visible;

            if (mLogEntries == null)
            {
                mLogEntries = new ObservableCollection<LogEntry>();
            }

            DateTime UtcTime;

            // Forcing this off means the NTP branch below is skipped and the header uses the
            // system clock converted to UTC.
            UseNtpDateTime = false; // for now

            if (UseNtpDateTime)
            {
                var rNetDate = await NetUtils.GetNetworkTimeAsync();
                string lDebugMsg = "NTP server: " + NetUtils.timeServers[rNetDate.Item1];
                Debug.WriteLine(lDebugMsg);
                UtcTime = rNetDate.Item2.ToUniversalTime(); // thi is NtcDate
            }
            else
                UtcTime = DateTime.UtcNow; // otherwise system time

            // The header is built before the enqueue; AddLineToLog posts it to the dispatcher
            // again and prefixes it with its own timestamp.
            string lMsg = "Extraction log for archive: " + ArcName + "." + Environment.NewLine;
            lMsg += "Starting: " + UtcTime.ToString() + " (UTC)." + Environment.NewLine;
            lMsg += "-----------------------------------------------";

            DispatcherQueue.TryEnqueue(new DispatcherQueueHandler(() =>
            {
                AddLineToLog(lMsg);
            }));
        }

        // Close the Log
        public async void CloseLog(int sFilesExtracted)
        {
            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, new DispatcherQueueHandler(() =>
            {
                ElapsedTime = ProgTimer.Text;
            }));
            UseNtpDateTime = false; // for now

            DateTime LogTime;
            string logMsgSource;
            if (UseNtpDateTime)
            {
                var rNetDate = await NetUtils.GetNetworkTimeAsync();
                logMsgSource = "NTP server: " + NetUtils.timeServers[rNetDate.Item1];
                LogTime = rNetDate.Item2.ToUniversalTime(); // thi is NtcDate
            }
            else
            {
                // Retrieve the registered device name
                string devName = Environment.MachineName;

                // Loopback placeholder; the IP is added to the source text only if GetPublicIp
                // returns an address other than 127.0.0.1.
                IPAddress ipAddress = IPAddress.Parse("127.0.0.1");

                logMsgSource = "Device \"" + devName + "\"";

                ipAddress = NetUtils.GetPublicIp();

                if (ipAddress.ToString().Equals("127.0.0.1") == false)
                    logMsgSource += " - IP: " + ipAddress.ToString();

                LogTime = DateTime.UtcNow; // otherwise system time
            }

            string lMsg = "-----------------------------------------------" + Environment.NewLine;
            lMsg += "Extraction completed." + Environment.NewLine;
            lMsg += "Files extracted: " + sFilesExtracted.ToString() + Environment.NewLine;
            // The failure count appears only when a CRC check was requested, otherwise the summary
            // lists extracted files alone.
            if (Crc32CheckRequested == true)
                lMsg += "Files not validated: " + lNoSuccess.ToString() + Environment.NewLine;
            lMsg += "Elapsed time: " + ElapsedTime + Environment.NewLine;
            lMsg += "Log closed at: " + LogTime.ToString() + Environment.NewLine;
            lMsg += "Date/Time source: " + logMsgSource + Environment.NewLine;
            lMsg += "-----------------------------------------------" + Environment.NewLine;
            lMsg += "Made with ElmeNex X - https://product-home.example";

            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, new DispatcherQueueHandler(() =>
            {
                AddLineToLog(lMsg);
            }));
        }

        // Log Timer
        private void Timer_Tick(object? sender, object e)
        {
            // Example: 3,725,000 ms gives 01:02:05; Hours is the hours part within a day, so past
            // 24 hours the days part is not shown.
            t = TimeSpan.FromMilliseconds(swatch.ElapsedMilliseconds);
            string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
            ProgTimer.Text = answer;

            ElapsedTime = answer;
        }

        public void ChangeDlgMessage ()
        {
            dlgProgrStatus.Text = DlgMessage;
        }
        /// <summary>
        /// Stops both clocks however the dialog closes; Timer is expected to be non-null because
        /// ContentDialog_Opened created it.
        /// </summary>
        private void ContentDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            Timer.Stop(); // Stop Timer
            if (swatch != null)
                swatch.Stop(); // Stop stopwatch
            ElapsedTime = ProgTimer.Text; // pick up Elapsed time
        }

        #endregion

        #region Progress bar

        /// <summary>
        /// Sets only the control's Maximum; UpdateTotValue writes the bar's Value as a 0-100
        /// percentage computed from ProgrMax.
        /// </summary>
        public void SetTotMaximum(double value)
        {
            dlgProgrTot.Maximum = value;
        }

        public async void UpdateTotValue(double value, string item)
        {
            if (mLogEntries == null)
            {
                mLogEntries = new ObservableCollection<LogEntry>();
            }

            double TotVal = value;
            double TotMax = ProgrMax;
            // Example: value 50 with ProgrMax 400 gives 50 / 4 = 12.5, and Math.Round with its
            // default rounding to even shows "12%".
            double TotPercentage = TotVal / (0.01 * TotMax); // fast 0-100 conversion

            DispatcherQueue.TryEnqueue(new DispatcherQueueHandler(() =>
            {
                dlgProgrTot.Value = TotPercentage;
                dlgProgrTotPercentage.Text = Math.Round(TotPercentage).ToString() + "%"; // rounded Percentage
                dlgProgrEntry.Text = item;
            }));

            // The log line keeps raw counts, for example "dir\file.txt | (50 / 400) ", after
            // alternate separators are turned into the platform separator.
            if (IsLogEnabled)
            {
                var lTxt = item.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                lTxt += " | (" + TotVal.ToString() + " / " + TotMax.ToString() + ") ";
                AddLineToLog(lTxt);
            }
        }

        /// <summary>
        /// The two CRC strings are used only on failure, where they fill the format of the
        /// dlgProgLogCrcNotPassed resource string.
        /// </summary>
        public async void LogCrc32Check(bool IsMatching, string aFileName, string Crc32FromArchive = "", string Crc32FromDisk = "")
        {
            if (IsMatching == false) lNoSuccess++;

            if (IsLogEnabled)
            {
                string nLogLine;

                if (IsMatching == true)
                {
                    nLogLine = StringUtils.GetResString("dlgProgLogCrcPassed");
                }
                else
                {
                    nLogLine = string.Format(StringUtils.GetResString("dlgProgLogCrcNotPassed"), Crc32FromArchive, Crc32FromDisk);
                }

                AddLineToLog(nLogLine);
            }

            
        }
        #endregion
        /// <summary>
        /// Unlike the pause button, this stops or starts the DispatcherTimer as well as the
        /// stopwatch, on the UI thread; before the first open both are null and it returns at once.
        /// </summary>
        public async void PauseProgressTimer (bool status)
        {
            // Guard
            if (Timer == null || swatch == null) return;

            DispatcherQueue.TryEnqueue(new DispatcherQueueHandler(() =>
            {
                IsPaused = status; // force a QoS

                if (status == true) // a-priori status settata a true:
                {
                    Timer.Stop();
                    swatch.Stop();
                }
                else // o viceversa
                {
                    Timer.Start();
                    swatch.Start();
                }
            }));
        }

        #region Event Handlers
        /// <summary>
        /// Only the stopwatch stops; the timer keeps ticking but shows the same frozen time until
        /// it resumes.
        /// </summary>
        private void progBtnPause_Checked(object sender, RoutedEventArgs e)
        {
            IsPaused = true;
            swatch.Stop();
        }

        private void progBtnPause_Unchecked(object sender, RoutedEventArgs e)
        {
            IsPaused = false;
            swatch.Start();
        }

        private void progBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            HasCanceled = true;
            // Unchecking a checked pause button raises Unchecked, which clears IsPaused and
            // restarts the stopwatch, so cancelling out of a pause also unpauses.
            progBtnPause.IsChecked = false;
        }
        #endregion

        #region Save Log

        /// <summary>
        /// Only records the choice; the dialog itself writes no file here.
        /// </summary>
        private void dlgProgrSaveLog_Checked(object sender, RoutedEventArgs e)
        {
            DoExportLog = true;
        }

        private void dlgProgrSaveLog_Unchecked(object sender, RoutedEventArgs e)
        {
            DoExportLog = false;
        }
        #endregion

        #region Log methods
        // Add a line to the Log ListBox, wht time in in front of every line.
        public void AddLineToLog(string nLine)
        {
            // Returns before touching mLogEntries, so the collection is needed only when
            // IsLogEnabled is true.
            if (IsLogEnabled == false)
                return;

            base.DispatcherQueue.TryEnqueue(new DispatcherQueueHandler(() =>
            {
                LogEntry logEntry = new LogEntry ();
                // Each entry is prefixed with the time it is added, formatted by
                // FileUtils.DateTimeToUtcFrmat, followed by " > ".
                logEntry.mDescription = FileUtils.DateTimeToUtcFrmat (DateTime.Now) + " > " + nLine;
                mLogEntries.Add(logEntry);

                // ItemsSource is bound once, on the first added line; after that the
                // ObservableCollection notifies the list of new entries.
                if (dlgProgrLog.ItemsSource == null)
                {
                    dlgProgrLog.ItemsSource = mLogEntries;
                }

                // Scrolls to the newest entry after each add so the latest line stays visible.
                dlgProgrLog.ScrollIntoView(dlgProgrLog.Items.Last());
            }));
        }

        #endregion

        #region Minimize to Tray

        public async void btnMinTray_Click(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
