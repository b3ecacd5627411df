/*
 * Shows and drives a progress dialog for creating an archive, building an ISO image or backing up
 * a browser profile, and mirrors the progress on the taskbar. When the dialog opens, it resets its
 * state, starts an elapsed-time clock and queues either the profile backup delegate or an
 * ArchiveCompressionService run onto the UI dispatcher. Worker code reports back through two small
 * adapter classes. Those calls reach shared helpers that marshal updates to the UI thread and keep
 * only the newest progress snapshot. The pause and cancel buttons only set flags, which the
 * workers poll. After the operation ends, callers read IsCompletedSuccessfully, the notification
 * fields or ProfileBackupException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT.Interop;
using WinUI = Microsoft.UI.Xaml;
using ElmeNex.BetterProgressBar;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using Windows.Storage;
using PridaRo.Utils;
using DiscUtils.Iso9660;
using WinUIEx;

namespace PridaRo.Dialogs;

public sealed partial class dlgComprProgress : ContentDialog
{
    private const long CabMaxSupportedFileSize = 0x7FFFFFFF;
    private const int CabMaxSupportedFileCount = 64000;

    public bool CanContinue { get; set; }
    public bool HasCanceled { get; set; }
    public bool IsPaused { get; set; }
    public bool IsCompletedSuccessfully { get; private set; }
    public bool HasNotification { get; private set; }
    public string NotificationTitle { get; private set; }
    public string NotificationMessage { get; private set; }
    public InfoBarSeverity NotificationSeverity { get; private set; }

    public string ArcName { get; set; }
    public StorageFile ArcFile { get; set; }
    public PridaRo.Utils.CompressionParcel cParcel { get; set; }
    public PridaRo.Utils.IsoCreationParcel IsoParcel { get; set; }

    private bool requestedObfuscation;
    /// <summary>
    /// The getter is true only when a caller asked for it and the support check accepts the current
    /// ArchivePath. The setter stores the request as it is, so the result can change if the archive
    /// path changes later.
    /// </summary>
    public bool DoObfuscation
    {
        get => requestedObfuscation
            && PridaRo.Utils.ArchiveObfuscation.IsSupported(ArchivePath);
        set => requestedObfuscation = value;
    }
    public bool DoStrictObfuscation { get; set; }

    /// <summary>
    /// When this delegate is set, ContentDialog_Opened runs the profile backup path instead of
    /// compression. The delegate receives a reporter that also honours pause and cancel.
    /// </summary>
    internal Func<IProgress<ProfileBackupProgress>, Task> ProfileBackupOperation
    {
        get; set;
    }

    internal string ProfileBackupApplicationName { get; set; }
    /// <summary>
    /// Set only when the backup delegate throws something other than a cancellation that the user
    /// requested. A user cancel leaves it null.
    /// </summary>
    internal Exception ProfileBackupException { get; private set; }

    IntPtr taskbarOwnerHandle = IntPtr.Zero;
    /// <summary>
    /// Guards pendingProgressUiSnapshot and progressUiUpdateQueued, which worker threads and the UI
    /// thread both touch.
    /// </summary>
    readonly object progressUiLock = new object();

    public System.TimeSpan t = new System.TimeSpan();
    Microsoft.UI.Xaml.DispatcherTimer Timer;
    System.Diagnostics.Stopwatch swatch;

    public Dictionary<string, string> filesDictionary;
    public Dictionary<string, string> dirsDictionary;
    /// <summary>
    /// This field is static, so every open dialog shares it, and each ContentDialog_Opened replaces
    /// it with an empty dictionary.
    /// </summary>
    public static Dictionary<string, string> hashDictionary;
    public PrefUtilsIni prefs = new PrefUtilsIni();
    const int CopyBufferSize = 81920;
    const int UiProgressUpdateIntervalMs = 75;

    /// <summary>
    /// Holds the most recent progress from a worker thread that the UI has not yet shown.
    /// ProcessPendingProgressUiUpdates sets it back to null after taking it.
    /// </summary>
    private ProgressUiSnapshot pendingProgressUiSnapshot;
    /// <summary>
    /// True while a ProcessPendingProgressUiUpdates call is queued or running. It keeps
    /// SetProgressState from queueing a second drain.
    /// </summary>
    private bool progressUiUpdateQueued;
    private readonly Stopwatch sevenZipSingleFileUpdateWatch = new Stopwatch();
    /// <summary>
    /// Captured in the constructor so that later calls from worker threads can reach the UI queue
    /// without going through the element.
    /// </summary>
    private Microsoft.UI.Dispatching.DispatcherQueue uiDispatcherQueue;
    private bool archiveOperationRegistered;

    /// <summary>
    /// SetTaskbarProgressState uses only the names of these members. It maps each one to a
    /// ProgressBarState, and anything unmatched becomes Normal.
    /// </summary>
    private enum TaskbarProgressState
    {
        NoProgress = 0x00,
        Indeterminate = 0x01,
        Normal = 0x02,
        Error = 0x04,
        Paused = 0x08
    }

    /// <summary>
    /// An immutable set of progress values. A worker thread can hand it to the UI thread without
    /// sharing mutable fields.
    /// </summary>
    private sealed class ProgressUiSnapshot
    {
        public ProgressUiSnapshot(
            string currentEntry,
            int processedEntries,
            int totalEntries,
            long currentBytes,
            long totalBytes)
        {
            CurrentEntry = currentEntry;
            ProcessedEntries = processedEntries;
            TotalEntries = totalEntries;
            CurrentBytes = currentBytes;
            TotalBytes = totalBytes;
        }

        public string CurrentEntry { get; }
        public int ProcessedEntries { get; }
        public int TotalEntries { get; }
        public long CurrentBytes { get; }
        public long TotalBytes { get; }
    }

    /// <summary>
    /// Gives the backup delegate a cancel flag, a pause wait and an IProgress sink, all backed by
    /// the owning dialog's flags and UI helpers.
    /// </summary>
    private sealed class ProfileBackupProgressController : IProfileBackupControl, IProgress<ProfileBackupProgress>
    {
        private readonly dlgComprProgress owner;

        public ProfileBackupProgressController(dlgComprProgress owner)
        {
            this.owner = owner;
        }

        public bool IsCancellationRequested => owner.HasCanceled;

        public void WaitIfPaused()
        {
            owner.WaitIfPaused();
        }

        /// <summary>
        /// The report runs on the caller's thread. It blocks while the dialog is paused, drops the
        /// report once a cancel is set, and otherwise queues the UI change. A report with no known
        /// file total switches the dialog to indeterminate mode and shows only the current file.
        /// </summary>
        public void Report(ProfileBackupProgress value)
        {
            owner.WaitIfPaused();
            if (owner.HasCanceled)
            {
                return;
            }

            owner.TryEnqueueUi(() =>
            {
                if (value.TotalFiles <= 0)
                {
                    owner.SetIndeterminateProgress(value.CurrentFile);
                }
                else
                {
                    owner.ApplyProfileBackupProgress(value);
                }
            });
        }
    }

    /// <summary>
    /// Connects ArchiveCompressionService to the dialog. Cancel and pause are read from the
    /// dialog's flags, and each report is passed to the matching UI helper.
    /// </summary>
    private sealed class CompressionDialogInteraction : ICompressionInteraction
    {
        private dlgComprProgress owner;
        public CompressionDialogInteraction(dlgComprProgress owner)
        {
            this.owner = owner;
        }

        public bool IsCancellationRequested => owner.HasCanceled;
        public bool IsPaused => owner.IsPaused;
        public void ReportPreparing(string entry) => owner.SetIndeterminateProgress(entry);
        public void ReportDeterminate() => owner.SetDeterminateProgress();
        public void ReportProgress(string entry, int done, int total, long bytes, long size)
            => owner.SetProgressState(entry, done, total, bytes, size);

        /// <summary>
        /// Updates only the single-file bar and its byte text, not the overall ring. For example,
        /// 512 of 2048 bytes gives 25. A size of 0 shows 100, which avoids dividing by zero.
        /// </summary>
        public void ReportFileProgress(string entry, long bytes, long size)
        {
            owner.TryEnqueueUi(() =>
            {
                owner.DlgProgrSingleFile.IsIndeterminate = false;
                owner.dlgProgrEntry.Text = entry;
                owner.DlgProgrSingleFile.Value = size > 0 ? Math.Round(bytes * 100.0 / size) : 100.0;
                owner.DlgProgrSingleFileData.Text = $"{bytes:#,0} / {size:#,0} bytes";
            });
        }

        /// <summary>
        /// Any kind other than Error is shown as a warning. Because SetNotification sets
        /// HasNotification, a warning also makes IsCompletedSuccessfully false.
        /// </summary>
        public void Notify(string title, string message, CompressionNoticeKind kind)
            => owner.SetNotification(title, message,
                kind == CompressionNoticeKind.Error ? InfoBarSeverity.Error : InfoBarSeverity.Warning);
    }

    public dlgComprProgress()
    {
        this.InitializeComponent();
        uiDispatcherQueue = DispatcherQueue;
    }

    /// <summary>
    /// archiveOperationRegistered makes BeginOperation run once per open, paired with a single
    /// EndOperation in ContentDialog_Closed. All flags, the notification and the dictionaries are
    /// reset, so a reused instance starts clean. The work is queued through the dispatcher rather
    /// than run inside this handler.
    /// </summary>
    private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
    {
        if (!archiveOperationRegistered)
        {
            PridaRo.Utils.OperationEnvironment.BeginOperation();
            archiveOperationRegistered = true;
        }

        prefs = new PrefUtilsIni();
        CanContinue = true;
        HasCanceled = false;
        IsPaused = false;
        IsCompletedSuccessfully = false;
        HasNotification = false;
        NotificationTitle = string.Empty;
        NotificationMessage = string.Empty;

        filesDictionary = new Dictionary<string, string>();
        dirsDictionary = new Dictionary<string, string>();
        hashDictionary = new Dictionary<string, string>();

        InitCancelConfirmation();
        UpdateCompressionArchiveStatus();
        InitializeBetterProgressTaskbar();

        // The timer and stopwatch are created only on the first open. Later opens start the
        // existing ones again.
        if (Timer == null)
        {
            Timer = new DispatcherTimer();
            Timer.Tick += Timer_Tick;
            Timer.Interval = new TimeSpan(0, 0, 1);
            swatch = new Stopwatch();
        }

        Timer.Start();
        swatch.Start();
        SetIndeterminateProgress(GetPreparingCompressionMessage());

        // ConfigureProfileBackupUi replaces the compression texts that
        // UpdateCompressionArchiveStatus has just set, so these calls must stay in this order.
        if (ProfileBackupOperation != null)
        {
            ConfigureProfileBackupUi();
            TryEnqueueUi(async () => await RunProfileBackupAsync());
        }
        else
        {
            TryEnqueueUi(async () => await RunCompressionAsync());
        }
    }

    /// <summary>
    /// Ends the operation only if this dialog began one, so a close without an open, or a second
    /// close, does nothing.
    /// </summary>
    private void ContentDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
    {
        if (!archiveOperationRegistered)
        {
            return;
        }

        PridaRo.Utils.OperationEnvironment.EndOperation();
        archiveOperationRegistered = false;
    }

    private void ConfigureProfileBackupUi()
    {
        // When no application name is set, the text "browser" fills the status format.
        string application = string.IsNullOrWhiteSpace(ProfileBackupApplicationName)
            ? "browser"
            : ProfileBackupApplicationName;

        dlgExtrProgHeadPart1.Text = StringUtils.GetResString("localizedMessage6F40C77E813B");
        dlgExtrProgHeadPart2.Text = StringUtils.GetResString("localizedMessage730EBDAC0EFB");
        dlgProgrStatus.Text = string.Format(
            StringUtils.GetResString("localizedMessage0BC22E1D5401"),
            application);
        dlgProgrStatusTip.Content = dlgProgrStatus.Text;
        dlgExtrProLogMessage.Text = StringUtils.GetResString("localizedMessage6BC66B5FE919");
        dlgExtrProgDoneCheckEntriesPanel.Visibility = Visibility.Collapsed;
        dlgProgressButtons.Visibility = Visibility.Visible;
        SetIndeterminateProgress(
            StringUtils.GetResString("backupProgressAnalyzingProfile"));
    }

    /// <summary>
    /// A cancellation exception counts as a normal cancel only when the user asked for it. Any
    /// other exception, including an unrequested cancellation, is kept in ProfileBackupException.
    /// In every case, the finally block stops the clock, clears the taskbar and hides the dialog.
    /// </summary>
    private async Task RunProfileBackupAsync()
    {
        try
        {
            IProgress<ProfileBackupProgress> progress =
                new ProfileBackupProgressController(this);
            await ProfileBackupOperation(progress);
            // A delegate that returns normally after a cancel still counts as not successful.
            IsCompletedSuccessfully = !HasCanceled;
        }
        catch (OperationCanceledException) when (HasCanceled)
        {
            ProfileBackupException = null;
            IsCompletedSuccessfully = false;
        }
        catch (Exception ex)
        {
            ProfileBackupException = ex;
            IsCompletedSuccessfully = false;
        }
        finally
        {
            Timer?.Stop();
            swatch?.Stop();
            ClearTaskbarProgress();
            Hide();
        }
    }

    /// <summary>
    /// The file bar shows CurrentBytes over TotalBytes, limited to 100. For example, 300 of 1200
    /// bytes gives 25. The overall ring and the taskbar take the Percentage value from the report
    /// as given.
    /// </summary>
    private void ApplyProfileBackupProgress(ProfileBackupProgress value)
    {
        DlgProgrSingleFile.IsIndeterminate = false;
        dlgProgressRing.IsIndeterminate = false;
        dlgProgrTotPercentage.Visibility = Visibility.Visible;
        dlgProgrEntry.Text = value.CurrentFile;
        dlgExtrProgTotalEntries.Text = value.TotalFiles.ToString();
        dlgExtrProgDoneEntries.Text = value.ProcessedFiles.ToString();

        double filePercentage = value.TotalBytes > 0
            ? (double)value.CurrentBytes / value.TotalBytes * 100.0
            : 0.0;
        DlgProgrSingleFile.Value = Math.Round(Math.Min(filePercentage, 100.0));
        DlgProgrSingleFileData.Text = value.TotalBytes > 0
            ? $"{value.CurrentBytes:n0} / {value.TotalBytes:n0} bytes"
            : "0 / 0";

        dlgProgressRing.Value = value.Percentage;
        SetTaskbarProgressValue(value.Percentage);
    }

    /// <summary>
    /// Failures and cancels are not passed to the caller. They are turned into a notification, and
    /// the finally block derives IsCompletedSuccessfully from HasCanceled and HasNotification.
    /// </summary>
    private async Task RunCompressionAsync()
    {
        bool closeDialog = true;

        try
        {
            // Waits 200 ms before the first UI change or service call.
            await Task.Delay(200);

            // For an ISO build, the header and status are changed to ISO texts before the service
            // starts. The status tip shows the full path of the image.
            if (IsoParcel != null)
            {
                UpdateUi(() =>
                {
                    dlgExtrProgHeadPart1.Text = StringUtils.GetResString("isoCreationProgressCreating");
                    dlgExtrProgHeadPart2.Text = StringUtils.GetResString("isoCreationProgressImage");
                    dlgProgrStatus.Text = string.Format(
                        StringUtils.GetResString("isoCreationProgressStatus"),
                        IsoParcel.IsoFile.Name);
                    dlgProgrStatusTip.Content = IsoParcel.IsoFile.Path;
                });
            }

            var compressionService = new ArchiveCompressionService(
                cParcel,
                IsoParcel,
                ArchivePath,
                DoObfuscation,
                DoStrictObfuscation,
                prefs.AdvancedUpxExePath,
                new CompressionDialogInteraction(this));
            await compressionService.RunAsync();

            // The service can return normally after seeing the cancel flag, so the cancel notice
            // is also set here, not only in the catch.
            if (HasCanceled)
            {
                SetNotification(
                    StringUtils.GetResString("dlgComprProgressCanceledTitle") ?? "Compression canceled",
                    StringUtils.GetResString("dlgComprProgressCanceledMessage") ?? "The compression operation was canceled.",
                    InfoBarSeverity.Warning);
            }
        }
        catch (OperationCanceledException)
        {
            SetNotification(
                StringUtils.GetResString("dlgComprProgressCanceledTitle") ?? "Compression canceled",
                StringUtils.GetResString("dlgComprProgressCanceledMessage") ?? "The compression operation was canceled.",
                InfoBarSeverity.Warning);
        }
        catch (Exception ex)
        {
            SetNotification(
                StringUtils.GetResString("dlgComprProgressErrorTitle") ?? "Compression error",
                ex.Message,
                InfoBarSeverity.Error);
        }
        finally
        {
            Timer?.Stop();
            swatch?.Stop();
            ClearTaskbarProgress();
            IsCompletedSuccessfully = !HasCanceled && !HasNotification;

            if (closeDialog)
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Uses the first source that is set, in this order: the explicit path in the parcel, the
    /// parcel's archive file, ArcFile, then ArcName. If none is set, it returns an empty string.
    /// </summary>
    private string ArchivePath
        => cParcel?.cArchivePath
            ?? cParcel?.cArchive?.Path
            ?? ArcFile?.Path
            ?? ArcName
            ?? string.Empty;

    private string ArchiveName
        => string.IsNullOrWhiteSpace(ArchivePath)
            ? cParcel?.cArchive?.Name ?? ArcFile?.Name ?? string.Empty
            : Path.GetFileName(ArchivePath);

    private IReadOnlyList<string> FilePaths
        => cParcel?.cFilePaths != null && cParcel.cFilePaths.Count > 0
            ? cParcel.cFilePaths
            : cParcel?.cFiles?
                .Where(static file => file != null && !string.IsNullOrWhiteSpace(file.Path))
                .Select(static file => file.Path)
                .ToList() ?? new List<string>();

    private IReadOnlyList<string> FolderPaths
        => cParcel?.cFolderPaths != null && cParcel.cFolderPaths.Count > 0
            ? cParcel.cFolderPaths
            : cParcel?.cFolders?
                .Where(static folder => folder != null && !string.IsNullOrWhiteSpace(folder.Path))
                .Select(static folder => folder.Path)
                .ToList() ?? new List<string>();

    /// <summary>
    /// Runs on the UI thread once a second and shows the stopwatch time as hours, minutes and
    /// seconds, each with two digits.
    /// </summary>
    private void Timer_Tick(object sender, object e)
    {
        t = swatch.Elapsed;
        ProgTimer.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
    }

    /// <summary>
    /// Polls every 100 ms and blocks the calling thread. A cancel also ends the wait, because the
    /// Yes button clears IsPaused and sets HasCanceled.
    /// </summary>
    private void WaitIfPaused()
    {
        while (IsPaused && !HasCanceled)
        {
            System.Threading.Thread.Sleep(100);
        }
    }

    /// <summary>
    /// The handle is cached after the first success. It tries the WindowEx handle, then the WinRT
    /// interop handle, then the process main window. It can still return zero, and then the next
    /// call tries again.
    /// </summary>
    private IntPtr GetTaskbarOwnerHandle()
    {
        if (taskbarOwnerHandle != IntPtr.Zero)
            return taskbarOwnerHandle;

        if (OperationEnvironment.Window() is WinUIEx.WindowEx windowEx)
        {
            taskbarOwnerHandle = windowEx.GetWindowHandle();
            if (taskbarOwnerHandle == IntPtr.Zero)
            {
                taskbarOwnerHandle = WindowNative.GetWindowHandle(windowEx);
            }
        }

        if (taskbarOwnerHandle == IntPtr.Zero)
        {
            taskbarOwnerHandle = Process.GetCurrentProcess().MainWindowHandle;
        }

        return taskbarOwnerHandle;
    }

    /// <summary>
    /// Links the progress bar to the taskbar button only when both the control and a window handle
    /// exist. Any exception is swallowed, so the taskbar display never stops the operation.
    /// </summary>
    private void InitializeBetterProgressTaskbar()
    {
        try
        {
            IntPtr ownerHandle = GetTaskbarOwnerHandle();
            if (bbProgress == null || ownerHandle == IntPtr.Zero)
                return;

            bbProgress.SetTaskbarOwnerWindow(ownerHandle);
            bbProgress.SyncTaskbar = true;
        }
        catch
        {
        }
    }

    private void ClearBetterProgressTaskbar()
    {
        try
        {
            if (bbProgress == null)
                return;

            bbProgress.ProgressState = ProgressBarState.NoProgress;
            bbProgress.SyncTaskbar = false;
        }
        catch
        {
        }
    }

    /// <summary>
    /// If the taskbar link was dropped, for example by ClearBetterProgressTaskbar, it is set up
    /// again before the state is applied.
    /// </summary>
    private void SetTaskbarProgressState(TaskbarProgressState state)
    {
        try
        {
            if (bbProgress == null)
                return;

            if (!bbProgress.SyncTaskbar)
                InitializeBetterProgressTaskbar();

            bbProgress.ProgressState = state switch
            {
                TaskbarProgressState.Indeterminate => ProgressBarState.Indeterminate,
                TaskbarProgressState.Error => ProgressBarState.Error,
                TaskbarProgressState.Paused => ProgressBarState.Paused,
                TaskbarProgressState.NoProgress => ProgressBarState.NoProgress,
                _ => ProgressBarState.Normal
            };
        }
        catch
        {
        }
    }

    private void SetTaskbarProgressValue(double percentage)
    {
        try
        {
            if (bbProgress == null)
                return;

            if (!bbProgress.SyncTaskbar)
                InitializeBetterProgressTaskbar();

            // Rounds the value and then limits it to the range 0 to 100. For example, 100.6
            // becomes 101 and then 100, and -3 becomes 0. Setting the state to Normal replaces any
            // earlier indeterminate or paused state.
            double clampedPercentage = Math.Min(Math.Max(Math.Round(percentage), 0), 100);
            bbProgress.ProgressState = ProgressBarState.Normal;
            bbProgress.Value = clampedPercentage;
        }
        catch
        {
        }
    }

    /// <summary>
    /// The state is set to NoProgress first, while the bar is still linked, and only then is the
    /// link removed, so the taskbar button is cleared.
    /// </summary>
    private void ClearTaskbarProgress()
    {
        SetTaskbarProgressState(TaskbarProgressState.NoProgress);
        ClearBetterProgressTaskbar();
    }

    /// <summary>
    /// Hides the percentage and empties the byte text, so that no old numbers are left on screen
    /// while the total is unknown.
    /// </summary>
    private void SetIndeterminateProgress(string currentEntry)
    {
        UpdateUi(() =>
        {
            DlgProgrSingleFile.IsIndeterminate = true;
            dlgProgressRing.IsIndeterminate = true;
            dlgProgrTotPercentage.Visibility = Visibility.Collapsed;
            DlgProgrSingleFileData.Text = string.Empty;
            dlgProgrEntry.Text = currentEntry;
            SetTaskbarProgressState(TaskbarProgressState.Indeterminate);
        });
    }

    private static string GetPreparingCompressionMessage()
        => StringUtils.GetResString("dlgComprProgressPreparingCompression")
            ?? "Preparing compression...";

    private static string GetFinalizingCompressionMessage()
        => StringUtils.GetResString("dlgComprProgressFinalizingCompression")
            ?? "Finalizing...";

    private static string GetPreparingIsoMessage()
        => StringUtils.GetResString("dlgComprProgressPreparingIso")
            ?? "Preparing ISO image...";

    /// <summary>
    /// The display name falls back to the file name from the path, and then to a localized
    /// "archive". If there is no path, the tooltip shows the display name.
    /// </summary>
    private void UpdateCompressionArchiveStatus()
    {
        string archivePath = cParcel?.cArchive?.Path
            ?? ArcFile?.Path
            ?? ArcName;

        string archiveDisplayName = cParcel?.cArchive?.Name
            ?? ArcFile?.Name
            ?? Path.GetFileName(archivePath);

        if (string.IsNullOrWhiteSpace(archiveDisplayName))
        {
            archiveDisplayName = StringUtils.GetResString("dlgComprProgressArchiveFallback") ?? "archive";
        }

        dlgProgrStatus.Text = string.Format(
            StringUtils.GetResString("localizedMessageA5C9FE45A27B"),
            archiveDisplayName);
        dlgProgrStatusTip.Content = string.IsNullOrWhiteSpace(archivePath)
            ? archiveDisplayName
            : archivePath;
    }

    /// <summary>
    /// Leaves the ring at its current value and sends that value to the taskbar, so the taskbar
    /// leaves indeterminate mode without jumping.
    /// </summary>
    private void SetDeterminateProgress()
    {
        UpdateUi(() =>
        {
            DlgProgrSingleFile.IsIndeterminate = false;
            dlgProgressRing.IsIndeterminate = false;
            dlgProgrTotPercentage.Visibility = Visibility.Visible;
            SetTaskbarProgressValue(dlgProgressRing.Value);
        });
    }

    /// <summary>
    /// On the UI thread, the snapshot is applied at once. From another thread, only the newest
    /// snapshot is kept. A drain is queued only when none is already pending, so a fast worker
    /// causes at most one queued UI callback at a time.
    /// </summary>
    private void SetProgressState(string currentEntry, int processedEntries, int totalEntries, long currentBytes, long totalBytes)
    {
        var snapshot = new ProgressUiSnapshot(
            currentEntry,
            processedEntries,
            totalEntries,
            currentBytes,
            totalBytes);

        if (HasUiThreadAccess())
        {
            ApplyProgressState(snapshot);
            return;
        }

        lock (progressUiLock)
        {
            pendingProgressUiSnapshot = snapshot;

            if (progressUiUpdateQueued)
            {
                return;
            }

            progressUiUpdateQueued = true;
        }

        // Only the newest snapshot is kept, so intermediate progress frames cannot pile up.
        TryEnqueueUi(ProcessPendingProgressUiUpdates);
    }

    /// <summary>
    /// Takes and applies the pending snapshot outside the lock, so the UI work never holds
    /// progressUiLock. If a worker stored a newer snapshot while it was being applied, another
    /// drain is queued. Otherwise the queued flag is cleared, so the next SetProgressState will
    /// queue again.
    /// </summary>
    private void ProcessPendingProgressUiUpdates()
    {
        ProgressUiSnapshot snapshot;
        lock (progressUiLock)
        {
            snapshot = pendingProgressUiSnapshot;
            pendingProgressUiSnapshot = null;
            if (snapshot == null)
            {
                progressUiUpdateQueued = false;
                return;
            }
        }

        ApplyProgressState(snapshot);

        lock (progressUiLock)
        {
            if (pendingProgressUiSnapshot == null)
            {
                progressUiUpdateQueued = false;
                return;
            }
        }

        TryEnqueueUi(ProcessPendingProgressUiUpdates);
    }

    private void ApplyProgressState(ProgressUiSnapshot snapshot)
    {
        DlgProgrSingleFile.IsIndeterminate = false;
        dlgProgressRing.IsIndeterminate = false;
        dlgProgrTotPercentage.Visibility = Visibility.Visible;
        dlgProgrEntry.Text = snapshot.CurrentEntry;
        dlgExtrProgTotalEntries.Text = snapshot.TotalEntries.ToString();
        dlgExtrProgDoneEntries.Text = snapshot.ProcessedEntries.ToString();
        double filePercentage = snapshot.TotalBytes > 0 ? (snapshot.CurrentBytes * 100.0) / snapshot.TotalBytes : 0;
        DlgProgrSingleFile.Value = Math.Round(filePercentage);
        DlgProgrSingleFileData.Text = snapshot.TotalBytes > 0
            ? $"{snapshot.CurrentBytes:n0} / {snapshot.TotalBytes:n0} bytes"
            : "0 / 0";

        // The overall value counts finished entries plus the fraction of the current file. For
        // example, 3 of 10 entries done and the current file at 50 gives (3 + 0.5) * 100 / 10 =
        // 35. If the total is 0, the value is 0.
        double percentage = snapshot.TotalEntries > 0 ? ((snapshot.ProcessedEntries + (filePercentage / 100.0)) * 100.0) / snapshot.TotalEntries : 0;
        double clampedPercentage = Math.Round(Math.Min(percentage, 100.0));
        dlgProgressRing.Value = clampedPercentage;
        SetTaskbarProgressValue(clampedPercentage);
    }

    /// <summary>
    /// Only the latest notification is kept, and setting one marks the run as not successful in
    /// RunCompressionAsync.
    /// </summary>
    private void SetNotification(string title, string message, InfoBarSeverity severity)
    {
        HasNotification = true;
        NotificationTitle = title;
        NotificationMessage = message;
        NotificationSeverity = severity;
    }

    /// <summary>
    /// Runs the update at once on the UI thread. Otherwise it is queued without waiting, so later
    /// code on a worker thread may run before the UI changes.
    /// </summary>
    private void UpdateUi(Action update)
    {
        if (HasUiThreadAccess())
        {
            update();
            return;
        }

        TryEnqueueUi(update);
    }

    /// <summary>
    /// Prefers the queue cached in the constructor. Errors from a closed or torn-down element count
    /// as no access.
    /// </summary>
    private bool HasUiThreadAccess()
    {
        try
        {
            var dispatcherQueue = uiDispatcherQueue ?? DispatcherQueue;
            return dispatcherQueue != null && dispatcherQueue.HasThreadAccess;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
        catch (COMException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns false when no queue exists, the queue refuses the item or the dispatcher throws. The
    /// update is then dropped without notice.
    /// </summary>
    private bool TryEnqueueUi(Action update, Microsoft.UI.Dispatching.DispatcherQueuePriority priority = Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal)
    {
        try
        {
            var dispatcherQueue = uiDispatcherQueue ?? DispatcherQueue;
            return dispatcherQueue != null && dispatcherQueue.TryEnqueue(priority, () => update());
        }
        catch (InvalidOperationException)
        {
            return false;
        }
        catch (COMException)
        {
            return false;
        }
    }

    private void InitCancelConfirmation()
    {
        dlgComprCancelConfirmText.Text = StringUtils.GetResString("dlgComprProgressCancelConfirmMessage")
            ?? "Do you really want to stop compression?";
        dlgComprCancelYesBtn.Content = StringUtils.GetResString("dlgComprProgressCancelConfirmYes")
            ?? "Stop";
        dlgComprCancelNoBtn.Content = StringUtils.GetResString("dlgComprProgressCancelConfirmNo")
            ?? "Continue";
        dlgComprCancelConfirmPanel.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Only sets the flag. Workers notice it at their next WaitIfPaused call or their next check of
    /// IsPaused.
    /// </summary>
    private void progBtnPause_Checked(object sender, RoutedEventArgs e)
    {
        IsPaused = true;
    }

    private void progBtnPause_Unchecked(object sender, RoutedEventArgs e)
    {
        IsPaused = false;
    }

    /// <summary>
    /// Pausing before asking stops the work while the confirmation is shown. Disabling both buttons
    /// prevents a second cancel or an unpause until the user chooses.
    /// </summary>
    private void progBtnCancel_Click(object sender, RoutedEventArgs e)
    {
        IsPaused = true;
        progBtnPause.IsChecked = true;
        progBtnPause.IsEnabled = false;
        progBtnCancel.IsEnabled = false;
        dlgComprCancelConfirmPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// IsPaused must be cleared here, because WaitIfPaused would otherwise keep its loop going
    /// until it saw HasCanceled. The pause button stays disabled for the rest of the run.
    /// </summary>
    private void dlgComprCancelYesBtn_Click(object sender, RoutedEventArgs e)
    {
        HasCanceled = true;
        IsPaused = false;
        progBtnPause.IsChecked = false;
        progBtnPause.IsEnabled = false;
        dlgComprCancelConfirmPanel.Visibility = Visibility.Collapsed;
        SetIndeterminateProgress(StringUtils.GetResString("dlgComprProgressCanceling") ?? "Canceling...");
    }

    /// <summary>
    /// Resumes the work and enables both buttons again, which reverses progBtnCancel_Click.
    /// </summary>
    private void dlgComprCancelNoBtn_Click(object sender, RoutedEventArgs e)
    {
        IsPaused = false;
        progBtnPause.IsChecked = false;
        progBtnPause.IsEnabled = true;
        progBtnCancel.IsEnabled = true;
        dlgComprCancelConfirmPanel.Visibility = Visibility.Collapsed;
    }
}
