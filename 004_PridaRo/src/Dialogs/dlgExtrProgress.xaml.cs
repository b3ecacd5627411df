using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using PridaRo.Models;
using PridaRo.Utils;
using WinRT;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// Progress dialog of an extraction, shared by the archive manager and the Explorer host. The
    /// extraction reports through ExtractionDialogInteraction from any thread; the reports land in
    /// a ShellExtractionProgress snapshot and a log queue that a UI timer renders. Password and
    /// overwrite questions are asked inside the dialog, since only one ContentDialog can be open.
    /// </summary>
    public sealed partial class dlgExtrProgress : ContentDialog, IComponentConnector
    {
        public string DlgMessage { get; set; }
        public string ArcName { get; set; }
        public string ArcSize { get; set; }
        public long ArcEntries { get; set; }
        public long ArcEntriesDone { get; set; }
        public string DestFolder { get; set; }
        public string CurrItem { get; set; }
        public string PathFilter { get; set; }
        public List<ArcEntry> SelectedEntries { get; set; }
        public bool IsIndeterminate { get; set; }
        public bool IsPaused { get; set; }
        public bool HasCanceled { get; set; }
        public string TimerText { get; set; }
        public double ProgrValue { get; set; }
        public bool ApplyOverwriteModeToAll { get; set; }
        public string? ovFilename { get; set; }
        public bool IsLogEnabled { get; set; }
        public bool DoExportLog { get; set; }
        public bool Crc32CheckRequested { get; set; }
        public bool ApplyToAll { get; set; }
        /// <summary>
        /// As dlgExtraction.dlgExtrOverWrite: -1 ask, 0 skip, 1 overwrite; an "apply to all" answer
        /// can also leave 2 keep both, 3 overwrite if newer.
        /// </summary>
        public int OverWriteMode { get; set; }
        public bool FirstTry { get; set; }
        public string dPassword { get; set; }
        public bool dApplyPswToAll { get; set; }
        public bool dSkip { get; set; }
        public bool dCancel { get; set; }
        public string aFile { get; set; }
        public long rTotalEntries { get; set; }
        public string rElapsedTime { get; set; }
        public long rSkipped { get; set; }
        public long rChecked { get; set; }
        public long rDirs { get; set; }
        public long rFiles { get; set; }
        /// <summary>While set, the dialog refuses to close; callers clear it before Hide.</summary>
        public bool IsExtractionRunning { get; set; }
        public PrefUtilsIni prefs = new();

        private ShellExtractionProgress progressState = new(false);
        private bool shellCommit;
        private int renderedPercent = -1;
        private readonly Stopwatch swatch = new();
        private DispatcherTimer? timer;
        private readonly ConcurrentQueue<string> pendingLog = new();
        private readonly List<string> logLines = new();
        private readonly ObservableCollection<string> logEntries = new();
        private readonly TaskCompletionSource loaded = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private TaskCompletionSource? passwordAnswer;

        public dlgExtrProgress()
        {
            InitializeComponent();
            // Ask, as dlgExtraction's default, until a caller sets a mode.
            OverWriteMode = -1;
            dlgProgrLog.ItemsSource = logEntries;
        }

        public dlgExtrProgress(Page owner) : this()
        {
            XamlRoot = owner.XamlRoot;
        }

        #region Dialog events

        private void ContentDialog_Loaded(object sender, RoutedEventArgs e) => loaded.TrySetResult();

        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            dlgProgrArcName.Text = Path.GetFileName(ArcName ?? string.Empty);
            dlgProgrDestFolder.Text = DestFolder ?? string.Empty;
            if (timer == null)
            {
                timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
                timer.Tick += (_, _) => Render();
            }
            timer.Start();
            if (!IsPaused) swatch.Start();
            Render();
        }

        private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            if (IsExtractionRunning) args.Cancel = true;
        }

        private void ContentDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            timer?.Stop();
            Render();
        }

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
            // Unpausing lets a paused run reach its next checkpoint and see the cancel.
            progBtnPause.IsChecked = false;
            progBtnCancel.IsEnabled = false;
        }

        private void dlgProgrSaveLog_Checked(object sender, RoutedEventArgs e) => DoExportLog = true;

        private void dlgProgrSaveLog_Unchecked(object sender, RoutedEventArgs e) => DoExportLog = false;

        #endregion

        #region Progress reports (any thread)

        public void EnableShellProgress(bool includesCommit = true)
        {
            shellCommit = includesCommit;
            progressState = new ShellExtractionProgress(includesCommit);
        }

        public void SetIndeterminate() => IsIndeterminate = true;

        public void ReportShellStagePercent(int percent) => progressState.Stage(percent: percent);

        public void SetTotalEntries(long count)
        {
            ArcEntries = count;
            progressState.Stage(total: count);
        }

        public void SetCurrentEntry(string name)
        {
            CurrItem = name;
            progressState.Stage(name: name);
        }

        /// <summary>
        /// With updateLog false only the counters move; the ring is then left to the progress
        /// reporter the extraction was given.
        /// </summary>
        public void UpdateProgress(long done, long total, bool updateLog = true)
        {
            ArcEntriesDone = done;
            ArcEntries = total;
            if (updateLog)
                progressState.Stage(done: done, total: total);
        }

        public void UpdateFileProgress(long done, long total) => progressState.Stage(bytes: done, fileSize: total);

        public void UpdateCrcCheckedCount(long count) => rChecked = count;

        /// <summary>
        /// With a commit step, entries count once they reach the destination, not when staged.
        /// </summary>
        public void RecordExtractedEntry(string name, bool directory, bool committed = false)
        {
            if (shellCommit && !committed) return;
            if (directory) rDirs++; else rFiles++;
            AddLineToLog(name.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        public void SetShellArchive(string archive, string destination)
        {
            ArcName = archive;
            DestFolder = destination;
            DispatcherQueue.TryEnqueue(() =>
            {
                dlgProgrArcName.Text = Path.GetFileName(archive);
                dlgProgrDestFolder.Text = destination;
            });
            AddLineToLog("Archive: " + archive + " -> " + destination);
        }

        #endregion

        #region Rendering (UI thread)

        public ProgressRing GetProgressRing() => dlgProgrTot;

        public ProgressBar GetFileProgressBar() => dlgProgrFile;

        public TextBlock GetFileBytesBlock() => dlgProgrFileBytes;

        private void Render()
        {
            var snapshot = progressState.Read();
            // The ring is written only when the snapshot moved, so a progress reporter that drives
            // the ring directly is not overwritten by a stale value.
            if (snapshot.Percent != renderedPercent)
            {
                renderedPercent = snapshot.Percent;
                ProgrValue = snapshot.Percent;
                dlgProgrTot.Value = snapshot.Percent;
                dlgProgrTotPercentage.Text = snapshot.Percent + "%";
            }
            // While a staged extraction prepares, only the commit step reports a percentage.
            dlgProgrTot.IsIndeterminate = progressState.IsPreparing || (IsIndeterminate && snapshot.Percent == 0);
            dlgProgrTotPercentage.Visibility = dlgProgrTot.IsIndeterminate ? Visibility.Collapsed : Visibility.Visible;
            if (!string.IsNullOrEmpty(snapshot.Name))
                dlgProgrEntry.Text = snapshot.Name;
            else if (!string.IsNullOrEmpty(CurrItem))
                dlgProgrEntry.Text = CurrItem;
            if (snapshot.FileSize > 0)
            {
                dlgProgrFile.Value = Math.Min(100.0, snapshot.Bytes * 100.0 / snapshot.FileSize);
                dlgProgrFileBytes.Text = snapshot.Bytes.ToString("N0") + " / " + snapshot.FileSize.ToString("N0");
            }
            dlgProgrStatus.Text = HasCanceled
                ? "Canceling..."
                : DlgMessage ?? (ArcEntries > 0 ? ArcEntriesDone + " / " + ArcEntries : string.Empty);
            TimerText = FormatElapsed();
            ProgTimer.Text = TimerText;
            while (pendingLog.TryDequeue(out var line))
                logEntries.Add(line);
            if (logEntries.Count > 0 && dlgLogExpander.IsExpanded)
                dlgProgrLog.ScrollIntoView(logEntries[^1]);
        }

        private string FormatElapsed()
        {
            var t = swatch.Elapsed;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        /// <summary>Returns once the dialog's content is in the visual tree.</summary>
        public Task WaitForStandaloneLoadedAsync() => IsLoaded ? Task.CompletedTask : loaded.Task;

        #endregion

        #region Shell commit

        /// <summary>
        /// Moves one staged tree into its destination. Units are counted across all archives of
        /// the request: completedUnits are already done, overallTotal is the sum.
        /// </summary>
        public async Task CommitShellExtractionAsync(string stage, string destination,
            IReadOnlySet<string> protectedTargets, long completedUnits, long overallTotal, bool firstCommit)
        {
            if (firstCommit) progressState.BeginCommit();
            await ShellExtractionCommit.CommitAsync(stage, destination, protectedTargets,
                target => ResolveOverwriteAsync(stage, destination, target),
                new ExtractionDialogInteraction(this).CheckpointAsync,
                target => CurrItem = target,
                progress => progressState.Commit(progress with
                {
                    Done = completedUnits + progress.Done,
                    Total = overallTotal
                }),
                (target, directory) => RecordExtractedEntry(target, directory, committed: true));
        }

        public Task CompleteShellProgressAsync()
        {
            progressState.Complete();
            var rendered = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!DispatcherQueue.TryEnqueue(() => { Render(); rendered.TrySetResult(); }))
                rendered.TrySetResult();
            return rendered.Task;
        }

        /// <summary>
        /// Answers the commit's question for an existing file: true replaces it, false keeps it,
        /// null cancels. The mode comes from OverWriteMode; Ask shows the question in the dialog.
        /// </summary>
        private async Task<bool?> ResolveOverwriteAsync(string stage, string destination, string target)
        {
            int mode = OverWriteMode;
            if (mode == -1)
            {
                int choice = await AskOnUiAsync(() => AskOverwriteAsync(target));
                // dlgOverWritePrompt's choices: 1 overwrite, 2 skip, 3 rename, 4 overwrite if
                // newer, 99 cancel.
                if (choice == 99) return null;
                mode = choice switch { 1 => 1, 2 => 0, 3 => 2, _ => 3 };
                if (ApplyOverwriteModeToAll) OverWriteMode = mode;
            }
            return ResolveOverwrite(mode, Path.Combine(stage, Path.GetRelativePath(destination, target)), target);
        }

        /// <summary>
        /// true replaces target with the staged source, false keeps it; keep both (2) writes the
        /// source beside it under a free name first.
        /// </summary>
        internal static bool ResolveOverwrite(int mode, string source, string target)
        {
            switch (mode)
            {
                case 1:
                    return true;
                case 2:
                    File.Copy(source, FreeCopyName(target));
                    return false;
                case 3:
                    return File.GetLastWriteTimeUtc(source) > File.GetLastWriteTimeUtc(target);
                default:
                    return false;
            }
        }

        /// <summary>Example: "a.txt" gives "a (2).txt", or "a (3).txt" when that exists too.</summary>
        private static string FreeCopyName(string target)
        {
            string folder = Path.GetDirectoryName(target)!;
            string name = Path.GetFileNameWithoutExtension(target);
            string extension = Path.GetExtension(target);
            for (int index = 2; ; index++)
            {
                string candidate = Path.Combine(folder, $"{name} ({index}){extension}");
                if (!File.Exists(candidate) && !Directory.Exists(candidate)) return candidate;
            }
        }

        private Task<T> AskOnUiAsync<T>(Func<Task<T>> ask)
        {
            if (DispatcherQueue.HasThreadAccess) return ask();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            bool queued = DispatcherQueue.TryEnqueue(async () =>
            {
                try { result.TrySetResult(await ask()); }
                catch (Exception ex) { result.TrySetException(ex); }
            });
            if (!queued)
                result.TrySetException(new InvalidOperationException(StringUtils.GetResString("shellExtractionClosing")));
            return result.Task;
        }

        /// <summary>Asks through dlgOverWritePrompt, whose content this dialog hosts meanwhile.</summary>
        private async Task<int> AskOverwriteAsync(string target)
        {
            ovFilename = target;
            var prompt = new dlgOverWritePrompt { ovFilename = target };
            pnlOverwrite.Content = prompt.TakeStandaloneContent(out var answered);
            int choice = await ShowQuestionAsync(pnlOverwrite, answered);
            pnlOverwrite.Content = null;
            ApplyOverwriteModeToAll = choice != 99 && prompt.ApplyToAll;
            ApplyToAll = ApplyOverwriteModeToAll;
            return choice;
        }

        #endregion

        #region Password

        /// <summary>
        /// Asks for the password of one entry inside the dialog; call on the UI thread. The answer
        /// is also left in dPassword, dCancel, dSkip and dApplyPswToAll.
        /// </summary>
        public async Task<(string Password, bool Cancel, bool Skip, bool ApplyAll)> RequestExtractionPasswordAsync(
            string entry, bool applyToAll, bool firstTry)
        {
            aFile = entry;
            FirstTry = firstTry;
            dPassword = string.Empty;
            dCancel = dSkip = false;
            pswFileName.Text = entry;
            pswWrong.Visibility = firstTry ? Visibility.Collapsed : Visibility.Visible;
            pswBox.Password = string.Empty;
            pswApplyToAll.IsChecked = applyToAll;
            passwordAnswer = new TaskCompletionSource();
            await ShowQuestionAsync(pnlPassword, passwordAnswer.Task);
            dApplyPswToAll = pswApplyToAll.IsChecked == true;
            return (dPassword, dCancel, dSkip, dApplyPswToAll);
        }

        private void pswBtnOk_Click(object sender, RoutedEventArgs e)
        {
            dPassword = pswBox.Password;
            passwordAnswer?.TrySetResult();
        }

        private void pswBtnSkip_Click(object sender, RoutedEventArgs e)
        {
            dSkip = true;
            passwordAnswer?.TrySetResult();
        }

        private void pswBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            dCancel = true;
            passwordAnswer?.TrySetResult();
        }

        /// <summary>Shows a question panel in place of the progress and stops the clock meanwhile.</summary>
        private async Task<T> ShowQuestionAsync<T>(FrameworkElement panel, Task<T> answer)
        {
            await ShowQuestionAsync(panel, (Task)answer);
            return answer.Result;
        }

        private async Task ShowQuestionAsync(FrameworkElement panel, Task answer)
        {
            bool running = swatch.IsRunning;
            swatch.Stop();
            pnlProgress.Visibility = Visibility.Collapsed;
            panel.Visibility = Visibility.Visible;
            try
            {
                await answer;
            }
            finally
            {
                panel.Visibility = Visibility.Collapsed;
                pnlProgress.Visibility = Visibility.Visible;
                if (running) swatch.Start();
            }
        }

        #endregion

        #region Operation log

        public void AddLineToLog(string line)
        {
            if (!IsLogEnabled) return;
            string stamped = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " > " + line;
            lock (logLines) logLines.Add(stamped);
            pendingLog.Enqueue(stamped);
        }

        /// <summary>
        /// Starts the log as the Advanced settings say: kept at all, saved at the end without
        /// asking, saved encrypted (FinishOperationLogAsync).
        /// </summary>
        public void InitializeOperationLog()
        {
            IsLogEnabled = prefs.AdvancedEnableLogging;
            DoExportLog = prefs.AdvancedAutosaveLogs;
            dlgLogExpander.Visibility = IsLogEnabled ? Visibility.Visible : Visibility.Collapsed;
            dlgProgrSaveLog.IsChecked = DoExportLog;
            AddLineToLog("Extraction log for archive: " + ArcName + ".");
            AddLineToLog("Destination: " + DestFolder);
            AddLineToLog("Starting: " + DateTime.UtcNow + " (UTC).");
            AddLineToLog("-----------------------------------------------");
        }

        /// <summary>
        /// Closes the log with the outcome and the counts, and saves it through ExtractionLogStore
        /// when the settings or the user asked for it.
        /// </summary>
        public async Task FinishOperationLogAsync(string status, Exception? error = null)
        {
            swatch.Stop();
            rElapsedTime = FormatElapsed();
            rTotalEntries = ArcEntries;
            rSkipped = Math.Max(0, rTotalEntries - rFiles - rDirs);
            AddLineToLog("-----------------------------------------------");
            AddLineToLog(status);
            AddLineToLog("Files extracted: " + rFiles);
            AddLineToLog("Folders created: " + rDirs);
            AddLineToLog("Entries skipped: " + rSkipped);
            if (Crc32CheckRequested)
                AddLineToLog("Files not validated: " + Math.Max(0, rFiles - rChecked));
            if (error != null)
                AddLineToLog("Error: " + error.Message);
            AddLineToLog("Elapsed time: " + rElapsedTime);
            AddLineToLog("Log closed at: " + DateTime.UtcNow + " (UTC).");
            if (!IsLogEnabled || !DoExportLog) return;
            string contents;
            lock (logLines) contents = string.Join(Environment.NewLine, logLines);
            try
            {
                await ExtractionLogStore.SaveAsync(ArcName, contents, prefs.AdvancedSaveEncrypted);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                ApplicationLog.Write("Could not save the extraction log.", ex);
            }
        }

        #endregion

        #region Generated

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private StackPanel pnlProgress;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrArcName;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrDestFolder;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private ProgressRing dlgProgrTot;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrTotPercentage;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrEntry;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private ProgressBar dlgProgrFile;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrFileBytes;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock dlgProgrStatus;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.Primitives.ToggleButton progBtnPause;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Button progBtnCancel;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock ProgTimer;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Expander dlgLogExpander;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private ListView dlgProgrLog;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private CheckBox dlgProgrSaveLog;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private StackPanel pnlPassword;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock pswFileName;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private TextBlock pswWrong;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private PasswordBox pswBox;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private CheckBox pswApplyToAll;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Button pswBtnOk;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Button pswBtnSkip;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Button pswBtnCancel;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private ContentControl pnlOverwrite;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgExtrProgress.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    {
                        var dialog = target.As<ContentDialog>();
                        dialog.Loaded += ContentDialog_Loaded;
                        dialog.Opened += ContentDialog_Opened;
                        dialog.Closing += ContentDialog_Closing;
                        dialog.Closed += ContentDialog_Closed;
                    }
                    break;
                case 2: pnlProgress = target.As<StackPanel>(); break;
                case 3: dlgProgrArcName = target.As<TextBlock>(); break;
                case 4: dlgProgrDestFolder = target.As<TextBlock>(); break;
                case 5: dlgProgrTot = target.As<ProgressRing>(); break;
                case 6: dlgProgrTotPercentage = target.As<TextBlock>(); break;
                case 7: dlgProgrEntry = target.As<TextBlock>(); break;
                case 8: dlgProgrFile = target.As<ProgressBar>(); break;
                case 9: dlgProgrFileBytes = target.As<TextBlock>(); break;
                case 10: dlgProgrStatus = target.As<TextBlock>(); break;
                case 11:
                    progBtnPause = target.As<Microsoft.UI.Xaml.Controls.Primitives.ToggleButton>();
                    progBtnPause.Checked += progBtnPause_Checked;
                    progBtnPause.Unchecked += progBtnPause_Unchecked;
                    break;
                case 12:
                    progBtnCancel = target.As<Button>();
                    progBtnCancel.Click += progBtnCancel_Click;
                    break;
                case 13: ProgTimer = target.As<TextBlock>(); break;
                case 14: dlgLogExpander = target.As<Expander>(); break;
                case 15: dlgProgrLog = target.As<ListView>(); break;
                case 16:
                    dlgProgrSaveLog = target.As<CheckBox>();
                    dlgProgrSaveLog.Checked += dlgProgrSaveLog_Checked;
                    dlgProgrSaveLog.Unchecked += dlgProgrSaveLog_Unchecked;
                    break;
                case 17: pnlPassword = target.As<StackPanel>(); break;
                case 18: pswFileName = target.As<TextBlock>(); break;
                case 19: pswWrong = target.As<TextBlock>(); break;
                case 20: pswBox = target.As<PasswordBox>(); break;
                case 21: pswApplyToAll = target.As<CheckBox>(); break;
                case 22:
                    pswBtnOk = target.As<Button>();
                    pswBtnOk.Click += pswBtnOk_Click;
                    break;
                case 23:
                    pswBtnSkip = target.As<Button>();
                    pswBtnSkip.Click += pswBtnSkip_Click;
                    break;
                case 24:
                    pswBtnCancel = target.As<Button>();
                    pswBtnCancel.Click += pswBtnCancel_Click;
                    break;
                case 25: pnlOverwrite = target.As<ContentControl>(); break;
            }
            _contentLoaded = true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [DebuggerNonUserCode]
        public IComponentConnector GetBindingConnector(int connectionId, object target) => null;

        #endregion
    }
}
