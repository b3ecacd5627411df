/*
 * Shows timed InfoBar notices, checks and rebuilds damaged ZIP archives, decides whether a tab may
 * close, keeps extracted or nested archive copies in sync with their source archive, and starts
 * extraction after checking entry paths. The ZIP test and rebuild run on worker threads and report
 * back as ZipRepairResult values, which TestAndRepairZipAsync turns into notices or a confirm
 * dialog. Two kinds of FileSystemWatcher share one pattern: each event swaps in a new
 * CancellationTokenSource and cancels the previous one, so only the last event of a burst survives
 * its delay and triggers an update. CloseThisTab depends on this order: refuse while work or open
 * files are pending, push nested and edited temporary files back, stop every watcher, then delete
 * the session folder. BeginExtraction validates every chosen entry for traversal and destination
 * collisions before handing the work to ExtractZipToShowDialogAsync.
 */
using CommunityToolkit.WinUI;
using CommunityToolkit.WinUI.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using SharpCompress.Common;
using System.Diagnostics;
using Windows.Storage;
using PridaRo.Utils;
using Windows.UI.Popups;
using WinUIEx;

namespace PridaRo
{
    public sealed partial class CorePage : Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Fills the shared cpInfoBar and opens it, then restarts the single shared timeout timer,
        /// so a later call replaces both the text and the countdown of an earlier one; the tick
        /// handler closes the bar when the interval (set elsewhere) runs out.
        /// </summary>
        private void ShowInfoBar(string mTitle, string mMsg, InfoBarSeverity mSeverity = InfoBarSeverity.Informational,
            bool mClosable = true, string mLinktext = "", string mUrl = "")
        {
            // Stop any existing timeout timer before starting a new one
            cpInfoBarTimeoutTimer.Stop();
            // Unsubscribing before subscribing leaves exactly one Tick handler attached, however
            // many times this method runs.
            cpInfoBarTimeoutTimer.Tick -= CpInfoBarTimeoutTimer_Tick;
            cpInfoBarTimeoutTimer.Tick += CpInfoBarTimeoutTimer_Tick;

            cpInfoBar.Title = mTitle;
            cpInfoBar.Message = mMsg;
            cpInfoBar.Severity = mSeverity;

            // Only the informational style replaces the background; the theme resource may hold
            // either a Brush or a bare Color, and the cast below covers the Color case by wrapping
            // it in a SolidColorBrush.
            if (mSeverity == InfoBarSeverity.Informational)
            {
                // Use the resource from XAML only for informational style
                var resource = Application.Current.Resources["SystemChromeLowColor"];

                // Convert to Brush
                cpInfoBar.Background = resource as Microsoft.UI.Xaml.Media.Brush
                    ?? new Microsoft.UI.Xaml.Media.SolidColorBrush((Windows.UI.Color)resource); // fallback if it's a color
            }

            cpInfoBar.IsClosable = mClosable;

            // The link button is shown only when link text is given; with empty text it is
            // collapsed.
            if (!string.IsNullOrEmpty(mLinktext))
            {
                cpInfoBarLink.Visibility = Visibility.Visible;
                cpInfoBarLink.Content = string.IsNullOrEmpty(mLinktext) ? StringUtils.GetResString("localizedMessageCEA3B8A640CC") : mLinktext;
            }
            else
                cpInfoBarLink.Visibility = Visibility.Collapsed;

            // The bar is opened before the timer starts, so the full interval counts from the
            // moment it becomes visible.
            cpInfoBar.IsOpen = true;
            cpInfoBarTimeoutTimer.Start();
        }

        /// <summary>
        /// Works as a one-shot: stopping the timer means each ShowInfoBar call closes the bar at
        /// most once, until the next call starts the timer again.
        /// </summary>
        private void CpInfoBarTimeoutTimer_Tick(object sender, object e)
        {
            cpInfoBarTimeoutTimer.Stop();
            cpInfoBar.IsOpen = false;
        }

        /// <summary>
        /// Tests the active archive on a worker thread. On success it shows a notice; on failure it
        /// offers a rebuild and, if the user accepts, runs RepairZipArchive and reports the outcome
        /// in the InfoBar.
        /// </summary>
        public async Task TestAndRepairZipAsync()
        {
            // Leaves with a notice when there is no active file, its path is empty, or the file is
            // gone from disk.
            if (string.IsNullOrEmpty(ActiveFile?.Path) || !File.Exists(ActiveFile.Path))
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessage5643EE8194E3"),
                            StringUtils.GetResString("localizedMessageE70419A6D246"));
                return;
            }
            // The path is copied into a local before the background work starts, so both worker
            // lambdas use the same string even if ActiveFile changes meanwhile.
            string archivePath = ActiveFile.Path;

            ShowInfoBar(StringUtils.GetResString("localizedMessageE12EDB11BD61"),
                        StringUtils.GetResString("localizedMessageE49E30498BE6"));

            // TestZipArchive turns every exception into a failed result, so this await always
            // yields a result and never throws for a bad archive.
            var result = await Task.Run(() => TestZipArchive(archivePath));

            if (result.IsOk) ShowInfoBar(StringUtils.GetResString("localizedMessage63043E97CAA0"), result.Message, InfoBarSeverity.Success);
            else
            {
                // The format string receives the file name as {0}, the failure text as {1} and two
                // line breaks as {2} and {3}.
                var dialog = new ContentDialog
                {
                    Title = StringUtils.GetResString("localizedMessage3EC85F73DCD3"),
                    Content = string.Format(StringUtils.GetResString("localizedMessageB3AA7A93DBC4"),
                               Path.GetFileName(archivePath), result.Message, Environment.NewLine, Environment.NewLine),
                    PrimaryButtonText = StringUtils.GetResString("localizedMessage5FC6ADB6B55A"),
                    SecondaryButtonText = StringUtils.GetResString("localizedMessage8CAB0B2E7E0E"),
                    DefaultButton = ContentDialogButton.Primary,
                    XamlRoot = this.XamlRoot
                };

                var choice = await dialog.ShowAsync();
                // Any answer other than the primary button, including closing the dialog, leaves
                // the archive untouched.
                if (choice != ContentDialogResult.Primary) return;

                ShowInfoBar(StringUtils.GetResString("localizedMessage3ACAF8A1F4AA"),
                            StringUtils.GetResString("localizedMessageD309FD6EE095"));

                // The rebuild also runs off the UI thread; its result already carries a localized
                // message for either outcome.
                var repair = await Task.Run(() => RepairZipArchive(archivePath));
                if (repair.IsOk)
                {
                    ShowInfoBar(StringUtils.GetResString("localizedMessageF3EDA5D4AE9E"), repair.Message, InfoBarSeverity.Success);
                    return;
                }
                ShowInfoBar(StringUtils.GetResString("localizedMessageAD49D848A84C"), repair.Message, InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// Opens the archive with SharpZipLib, applies the stored password szpsw when one is set,
        /// and calls TestArchive with testData true, which reads every entry's data rather than
        /// only its headers. Any exception, such as an unreadable directory or a wrong password,
        /// becomes a failed result carrying that exception's message.
        /// </summary>
        private ZipRepairResult TestZipArchive(string archivePath)
        {
            try
            {
                using var zf = new ZipFile(archivePath);
                if (!string.IsNullOrEmpty(szpsw))
                    zf.Password = szpsw;

                return zf.TestArchive(testData: true)
                    ? ZipRepairResult.Ok(StringUtils.GetResString("localizedMessage7DF319DAD936"))
                    : ZipRepairResult.Fail(StringUtils.GetResString("localizedMessageF8387581B5B6"));
            }
            catch (Exception ex)
            {
                return ZipRepairResult.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Copies every readable entry into a new archive next to the original. If at least one
        /// entry survives, it saves a copy of the original as a backup and overwrites the original
        /// with the rebuilt file. Entries that throw while being read are counted and dropped.
        /// </summary>
        private ZipRepairResult RepairZipArchive(string archivePath)
        {
            string folder = Path.GetDirectoryName(archivePath);
            string archName = Path.GetFileName(archivePath);
            // The timestamp has one-second resolution, so for data.zip the files are
            // data.zip.<ts>.bak and data.repaired.<ts>.zip. If a backup with the same name already
            // exists, File.Copy with overwrite false throws, and the outer catch removes the
            // rebuilt file.
            string ts = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string backup = Path.Combine(folder, $"{archName}.{ts}.bak");
            string rebuilt = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(archivePath)}.repaired.{ts}.zip");

            // ok counts entries written in full, including directories; bad counts entries dropped
            // after an exception.
            int ok = 0, bad = 0;
            try
            {
                using (var zin = new ZipFile(archivePath))
                {
                    if (!string.IsNullOrEmpty(szpsw))
                        zin.Password = szpsw;

                    using (var fos = File.Create(rebuilt))
                    using (var zout = new ZipOutputStream(fos))
                    {
                        // Level 6 is the middle setting on SharpZipLib's 0 to 9 compression scale.
                        zout.SetLevel(6);
                        // The archive-level comment is carried over so the rebuilt file keeps it.
                        if (!string.IsNullOrEmpty(zin.ZipFileComment)) zout.SetComment(zin.ZipFileComment);

                        foreach (ZipEntry e in zin)
                        {
                            try
                            {
                                // A fresh entry carries over only name, time, attributes, text
                                // flag and AES strength; size, CRC and compression are worked out
                                // again by the output stream, so a wrong header value in the
                                // damaged entry is not copied. An encrypted entry is encrypted
                                // again with the stored password.
                                var ne = new ZipEntry(e.Name)
                                {
                                    DateTime = e.DateTime,
                                    ExternalFileAttributes = e.ExternalFileAttributes,
                                    HostSystem = e.HostSystem,
                                    IsUnicodeText = e.IsUnicodeText,
                                    AESKeySize = e.AESKeySize
                                };
                                // The password is set again for each entry, so a plain entry that
                                // follows an encrypted one is written without encryption.
                                zout.Password = e.IsCrypted ? szpsw : null;

                                // A directory entry has no data to read; it is written as an empty
                                // entry and counted as good.
                                if (e.IsDirectory)
                                {
                                    zout.PutNextEntry(ne);
                                    zout.CloseEntry();
                                    ok++;
                                    continue;
                                }

                                // GetInputStream decompresses and decrypts while CopyTo reads, so
                                // damaged data or a bad CRC shows up here as an exception and
                                // sends the entry to the catch block.
                                using (var src = zin.GetInputStream(e))
                                {
                                    zout.PutNextEntry(ne);
                                    src.CopyTo(zout);
                                    zout.CloseEntry();
                                    ok++;
                                }
                            }
                            catch
                            {
                                // A failed entry is counted, and CloseEntry is tried so the output
                                // stream is ready for the next PutNextEntry; an exception from
                                // that close is ignored.
                                bad++;
                                try { zout.CloseEntry(); } catch { }
                            }
                        }
                    }
                }

                // With no good entries there is nothing worth keeping: the rebuilt file is removed
                // and the original is left unchanged.
                if (ok == 0)
                {
                    File.Delete(rebuilt);
                    return ZipRepairResult.Fail(StringUtils.GetResString("localizedMessage2524A81F61BB"));
                }

                // swap: original -> .bak, rebuilt -> final name
                File.Copy(archivePath, backup, false);
                // The backup copy is made first, so if it throws, the original is never
                // overwritten. Only after the backup exists is the original replaced, and then the
                // temporary rebuilt file is deleted.
                File.Copy(rebuilt, archivePath, true);
                File.Delete(rebuilt);

                // With no dropped entries a plain success text is used; otherwise the count of
                // dropped entries is formatted into it.
                string summary = bad == 0
                    ? StringUtils.GetResString("localizedMessageE2EAE6733524")
                    : string.Format(StringUtils.GetResString("localizedMessage3CBF7F45B3D2"), bad);

                // The final message receives the good-entry count, the summary and the backup path
                // as its three arguments.
                return ZipRepairResult.Ok(string.Format(StringUtils.GetResString("localizedMessage6B3E0C64F432"), ok, summary, backup));
            }
            catch (Exception ex)
            {
                // Removing the half-written rebuilt file is best effort; a second failure here
                // must not hide the original exception message.
                try { if (File.Exists(rebuilt)) File.Delete(rebuilt); } catch { }
                return ZipRepairResult.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the tab may close, meaning the session folder is really gone. Any
        /// false result leaves the tab open, usually with a notice explaining why.
        /// </summary>
        public async Task<bool> CloseThisTab()
        {
            // The tab is not closed while an installer started from it is still running.
            if (installerRunning)
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessageB2EA80356E51"),
                    StringUtils.GetResString("localizedMessage4B456FDC3A97"));
                return false;
            }

            // A positive depth means a temporary archive update is in progress; closing waits
            // until it drops back to zero.
            if (temporaryArchiveUpdateBlockDepth > 0)
            {
                ShowTemporaryArchiveUpdateInfoBar(string.Empty, null);
                return false;
            }

            // Extracted temporary files are checked from a snapshot of the keys. Files already
            // deleted or no longer locked are skipped; the first file still held open by another
            // process blocks the close.
            if (tmpExtractedFiles != null)
            {
                foreach (string openedFile in tmpExtractedFiles.Keys.ToList())
                {
                    if (!File.Exists(openedFile) || IsTemporaryPreviewFileReleased(openedFile))
                        continue;

                    ShowTemporaryFileInUseWarning(openedFile);
                    return false;
                }
            }

            try
            {
                // The watcher is stopped first, so the explicit write-back below cannot start a
                // second, debounced update of the same entry.
                StopNestedArchiveWatcher();

                // A tab showing an archive nested inside another pushes its current file into the
                // parent archive's entry before its session folder is deleted.
                if (NestedArchiveContext?.ParentPage is not null &&
                     ActiveFile is not null && File.Exists(ActiveFile.Path))
                {
                    await NestedArchiveContext.ParentPage.UpdateNestedArchiveEntryAsync(
                        NestedArchiveContext.EntryPath,
                        ActiveFile.Path,
                        CancellationToken.None);
                }
                // Edited temporary files are offered for write-back next; a false result there
                // keeps the tab open.
                if (!await UpdateModifiedTemporaryFilesOnCloseAsync())
                    return false;

                // Preview watchers are stopped only after the write-back, and before the session
                // folder is deleted, so the deletion raises no update events.
                StopTemporaryPreviewWatchers();

                ClearDragExtractionCacheFolder();
                // The whole session folder is deleted recursively. The return value re-checks the
                // folder, so an incomplete deletion counts as a refusal to close.
                if (System.IO.Directory.Exists(this.CurrentSession))
                    System.IO.Directory.Delete(this.CurrentSession, true);

                return !System.IO.Directory.Exists(CurrentSession);
            }
            catch (IOException ex)
            {
                // File-lock and permission errors during closing are reported as a warning instead
                // of being thrown to the caller.
                ShowTemporarySessionCloseWarning(ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Same handling as the I/O case above, for permission errors.
                ShowTemporarySessionCloseWarning(ex);
                return false;
            }
        }

        /// <summary>
        /// Shows the in-use warning with only the file name, not the full temporary path.
        /// </summary>
        private void ShowTemporaryFileInUseWarning(string filePath)
        {
            ShowInfoBar(
                StringUtils.GetResString("temporaryFileInUseTitle"),
                string.Format(StringUtils.GetResString("temporaryFileInUseMessage"),
                    Path.GetFileName(filePath)),
                InfoBarSeverity.Warning);
        }

        /// <summary>
        /// Uses the same title as the in-use warning, with the exception text placed in the
        /// message.
        /// </summary>
        private void ShowTemporarySessionCloseWarning(Exception exception)
        {
            ShowInfoBar(
                StringUtils.GetResString("temporaryFileInUseTitle"),
                string.Format(StringUtils.GetResString("temporarySessionCloseErrorMessage"),
                    exception.Message),
                InfoBarSeverity.Warning);
        }

        /// <summary>
        /// Runs only on a page showing an archive nested inside another page's archive. It watches
        /// just the one archive file, filtered by its name inside its folder, for renames, size
        /// changes and writes.
        /// </summary>
        private void StartNestedArchiveWatcher()
        {
            if (NestedArchiveContext?.ParentPage is null ||
                ActiveFile is null)
            {

                return;
            }

            string directory = Path.GetDirectoryName(ActiveFile.Path);
            string fileName = Path.GetFileName(ActiveFile.Path);

            // A path with no folder or file part cannot be watched, so no watcher is created.
            if (string.IsNullOrWhiteSpace(directory) ||
                string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            nestedArchiveWatcher = new FileSystemWatcher(
                directory,
                fileName)
            {
                NotifyFilter =
                    NotifyFilters.FileName |
                    NotifyFilters.Size |
                    NotifyFilters.LastWrite,
                EnableRaisingEvents = true
            };

            // Changed, Created and Renamed all lead to the same debounced update, because saving
            // the file may replace it rather than write it in place.
            nestedArchiveWatcher.Changed += NestedArchiveWatcher_Changed;
            nestedArchiveWatcher.Created += NestedArchiveWatcher_Changed;
            nestedArchiveWatcher.Renamed += NestedArchiveWatcher_Changed;
        }

        /// <summary>
        /// Skips events raised within one second of an explicit sync, since those come from this
        /// page's own write. Otherwise each event atomically swaps in a new token and cancels the
        /// previous one. Example: three Changed events 100 ms apart cancel the first two during
        /// their 250 ms delay, so only the third pushes an update.
        /// </summary>
        private void NestedArchiveWatcher_Changed(
            object sender,
            FileSystemEventArgs e)
        {
            if (DateTime.UtcNow - nestedArchiveLastExplicitSyncUtc < TimeSpan.FromSeconds(1))
                return;
            var cancellation = new CancellationTokenSource();
            var previousCancellation = Interlocked.Exchange(
                ref nestedArchiveUpdateDelay,
                cancellation);
            previousCancellation?.Cancel();
            previousCancellation?.Dispose();
            // Fire-and-forget is acceptable here because PropagateNestedArchiveUpdateAsync catches
            // every exception itself.
            _ = PropagateNestedArchiveUpdateAsync(cancellation.Token);
        }

        /// <summary>
        /// The explicit path used after this page changes its archive. It cancels any pending
        /// debounced update, stamps the time so the watcher ignores echoes of this write for one
        /// second, and then updates the parent under the same lock the debounced path uses.
        /// </summary>
        private async Task SynchronizeNestedArchiveAfterMutationAsync()
        {
            if (NestedArchiveContext?.ParentPage is null || ActiveFile is null) return;
            nestedArchiveUpdateDelay?.Cancel();
            nestedArchiveUpdateDelay?.Dispose();
            nestedArchiveUpdateDelay = null;
            nestedArchiveLastExplicitSyncUtc = DateTime.UtcNow;
            // The shared lock means an explicit update and a debounced update never write the
            // parent entry at the same moment.
            await nestedArchiveUpdateLock.WaitAsync();
            try { await NestedArchiveContext.ParentPage.UpdateNestedArchiveEntryAsync(NestedArchiveContext.EntryPath, ActiveFile.Path, CancellationToken.None); } finally { nestedArchiveUpdateLock.Release(); }
        }

        /// <summary>
        /// The debounced update: it waits 250 ms, takes the lock, then writes into the parent.
        /// Cancellation during the delay or the lock wait ends it quietly, and every other error is
        /// swallowed because nobody awaits this task.
        /// </summary>
        private async Task PropagateNestedArchiveUpdateAsync(
            CancellationToken cancellationToken)
        {
            bool lockAcquired = false;

            try
            {
                await Task.Delay(250, cancellationToken);

                await nestedArchiveUpdateLock.WaitAsync(cancellationToken);
                // The flag ensures Release runs only when WaitAsync actually succeeded; releasing
                // a lock that was never taken would corrupt the semaphore's count.
                lockAcquired = true;

                await NestedArchiveContext.ParentPage.UpdateNestedArchiveEntryAsync(
                    NestedArchiveContext.EntryPath,
                    ActiveFile!.Path,
                    cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (lockAcquired)
                {
                    nestedArchiveUpdateLock.Release();
                }
            }
        }

        /// <summary>
        /// Runs on the parent page and writes the child archive file over the named entry. It does
        /// nothing unless the parent is a ZIP that may be modified and an entry path is given.
        /// </summary>
        internal async Task UpdateNestedArchiveEntryAsync(
            string entryPath,
            string childArchivePath,
            CancellationToken cancellationToken)
        {
            if (!UsingZip || ForceReadOnlyArchive || string.IsNullOrWhiteSpace(entryPath))
                return;

            // Entry names inside the ZIP use '/', so platform separators are converted first.
            string relativeEntryPath = entryPath
                .Replace(Path.DirectorySeparatorChar, '/');
            // The synchronization status is reported as null while running, true on success and
            // false on any failure.
            mWindow.ShowNestedArchiveSynchronization(entryPath, null);
            try
            {
                // The token passed to Task.Run only prevents the work from starting; once
                // UpdateFileInZip is running it continues to the end.
                await Task.Run(() => UpdateFileInZip(
                    ActiveFile!.Path,
                    relativeEntryPath,
                    childArchivePath, null), cancellationToken);

                // The entry list is refreshed through the page's dispatcher queue, so the UI
                // control is touched on the UI thread.
                DispatcherQueue.TryEnqueue(() => refreshZipArchive());
                mWindow.ShowNestedArchiveSynchronization(entryPath, true);
            }
            catch
            {
                mWindow.ShowNestedArchiveSynchronization(
                    entryPath,
                    false);
            }
        }

        /// <summary>
        /// Cancels any pending debounced update, then disables, detaches and disposes the watcher.
        /// When nothing is running, a second call only clears the already null fields.
        /// </summary>
        private void StopNestedArchiveWatcher()
        {
            nestedArchiveUpdateDelay?.Cancel();
            nestedArchiveUpdateDelay?.Dispose();
            nestedArchiveUpdateDelay = null;

            if (nestedArchiveWatcher is null)
                return;

            nestedArchiveWatcher.EnableRaisingEvents = false;
            nestedArchiveWatcher.Changed -= NestedArchiveWatcher_Changed;
            nestedArchiveWatcher.Created -= NestedArchiveWatcher_Changed;
            nestedArchiveWatcher.Renamed -= NestedArchiveWatcher_Changed;
            nestedArchiveWatcher.Dispose();
            nestedArchiveWatcher = null;
        }

        /// <summary>
        /// Starts one watcher per extracted temporary file, keyed by path without regard to case.
        /// The three lookup collections are created on first use, and a second start for the same
        /// path does nothing.
        /// </summary>
        private void StartTemporaryPreviewWatcher(string temporaryPath)
        {
            if (string.IsNullOrWhiteSpace(temporaryPath) || !File.Exists(temporaryPath))
                return;

            temporaryPreviewWatchers ??= new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
            temporaryPreviewUpdateDelays ??= new Dictionary<string, CancellationTokenSource>(StringComparer.OrdinalIgnoreCase);
            temporaryPreviewUpdatePrompts ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (temporaryPreviewWatchers.ContainsKey(temporaryPath))
                return;

            string folder = Path.GetDirectoryName(temporaryPath);
            string fileName = Path.GetFileName(temporaryPath);
            // The watched folder must still exist, otherwise the FileSystemWatcher constructor
            // would throw.
            if (string.IsNullOrWhiteSpace(folder) || string.IsNullOrWhiteSpace(fileName) || !Directory.Exists(folder))
                return;

            var watcher = new FileSystemWatcher(folder, fileName)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                EnableRaisingEvents = true
            };

            watcher.Changed += TemporaryPreviewWatcher_Changed;
            watcher.Created += TemporaryPreviewWatcher_Changed;
            watcher.Renamed += TemporaryPreviewWatcher_Changed;
            temporaryPreviewWatchers[temporaryPath] = watcher;
        }

        /// <summary>
        /// Debounces edits to a temporary file using the same swap-and-cancel scheme as the nested
        /// watcher, keyed by the event's full path, and then waits for the editing program to
        /// release the file.
        /// </summary>
        private void TemporaryPreviewWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.FullPath))
                return;

            string temporaryPath = e.FullPath;
            temporaryPreviewUpdateDelays ??= new Dictionary<string, CancellationTokenSource>(StringComparer.OrdinalIgnoreCase);
            var cancellation = new CancellationTokenSource();
            if (temporaryPreviewUpdateDelays.TryGetValue(temporaryPath, out var previousCancellation))
            {
                previousCancellation.Cancel();
                previousCancellation.Dispose();
            }
            temporaryPreviewUpdateDelays[temporaryPath] = cancellation;
            _ = PromptTemporaryPreviewUpdateWhenReleasedAsync(temporaryPath, cancellation.Token);
        }

        /// <summary>
        /// After 750 ms of quiet it waits until no other process holds the file, then runs the save
        /// and archive update on the UI thread. If the file is still locked after the wait, nothing
        /// is saved.
        /// </summary>
        private async Task PromptTemporaryPreviewUpdateWhenReleasedAsync(string temporaryPath, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(750, cancellationToken);
                if (!await WaitUntilTemporaryPreviewFileReleasedAsync(temporaryPath, cancellationToken))
                    return;

                await DispatcherQueue.EnqueueAsync(async () =>
                {
                    await SaveTemporaryFileAndUpdateArchiveAsync(temporaryPath);
                }, Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Only the token source still current for this path is removed. A newer event has
                // already replaced it and must keep its own, so the comparison is made by token.
                if (temporaryPreviewUpdateDelays is not null &&
                    temporaryPreviewUpdateDelays.TryGetValue(temporaryPath, out var current) &&
                    current.Token == cancellationToken)
                {
                    temporaryPreviewUpdateDelays.Remove(temporaryPath);
                    current.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks up to 40 times, 250 ms apart, which is about ten seconds in total, before giving
        /// up with false.
        /// </summary>
        private static async Task<bool> WaitUntilTemporaryPreviewFileReleasedAsync(
            string temporaryPath,
            CancellationToken cancellationToken)
        {
            for (int attempt = 0; attempt < 40; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (IsTemporaryPreviewFileReleased(temporaryPath))
                    return true;

                await Task.Delay(250, cancellationToken);
            }

            return false;
        }

        /// <summary>
        /// A file counts as released when it exists and can be opened for reading and writing with
        /// no sharing. Any other open handle makes that fail with IOException, and a missing file
        /// returns false.
        /// </summary>
        internal static bool IsTemporaryPreviewFileReleased(string temporaryPath)
        {
            if (string.IsNullOrWhiteSpace(temporaryPath) || !File.Exists(temporaryPath))
                return false;

            try
            {
                using var _ = new FileStream(
                    temporaryPath,
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.None);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Cancels a pending update, tears down the watcher and forgets any prompt state for one
        /// path. Each step is skipped when its collection or key is absent.
        /// </summary>
        private void StopTemporaryPreviewWatcher(string temporaryPath)
        {
            if (string.IsNullOrWhiteSpace(temporaryPath))
                return;

            if (temporaryPreviewUpdateDelays is not null &&
                temporaryPreviewUpdateDelays.TryGetValue(temporaryPath, out var cancellation))
            {
                cancellation.Cancel();
                cancellation.Dispose();
                temporaryPreviewUpdateDelays.Remove(temporaryPath);
            }

            if (temporaryPreviewWatchers is not null &&
                temporaryPreviewWatchers.TryGetValue(temporaryPath, out var watcher))
            {
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= TemporaryPreviewWatcher_Changed;
                watcher.Created -= TemporaryPreviewWatcher_Changed;
                watcher.Renamed -= TemporaryPreviewWatcher_Changed;
                watcher.Dispose();
                temporaryPreviewWatchers.Remove(temporaryPath);
            }

            temporaryPreviewUpdatePrompts?.Remove(temporaryPath);
        }

        /// <summary>
        /// After stopping each watched path, the remaining token sources are cancelled too, because
        /// event keys such as a renamed file's new path may not match any watcher key.
        /// </summary>
        private void StopTemporaryPreviewWatchers()
        {
            if (temporaryPreviewWatchers is not null)
            {
                foreach (string temporaryPath in temporaryPreviewWatchers.Keys.ToList())
                    StopTemporaryPreviewWatcher(temporaryPath);
            }

            if (temporaryPreviewUpdateDelays is not null)
            {
                foreach (CancellationTokenSource cancellation in temporaryPreviewUpdateDelays.Values.ToList())
                {
                    cancellation.Cancel();
                    cancellation.Dispose();
                }
                temporaryPreviewUpdateDelays.Clear();
            }

            temporaryPreviewUpdatePrompts?.Clear();
        }

        /// <summary>
        /// Offers, for each extracted temporary file still on disk, to write it back into the
        /// archive before the tab closes. It returns false, keeping the tab open, on an info error,
        /// a failed update, a vanished archive or a write process that overruns its wait.
        /// </summary>
        private async Task<bool> UpdateModifiedTemporaryFilesOnCloseAsync()
        {
            if (tmpExtractedFiles is null || tmpExtractedFiles.Count == 0)
                return true;

            try
            {
                foreach (var tmpFile in tmpExtractedFiles.ToList())
                {
                    string temporaryPath = tmpFile.Key;

                    if (!File.Exists(temporaryPath))
                        continue;

                    // When the info cannot be obtained, the error message it returns is shown and
                    // closing stops for every file, not just this one.
                    if (!TryGetModifiedTemporaryPreviewInfo(
                            temporaryPath,
                            out string? destinationPath,
                            out string? destinationFileName,
                            out string? errorMessage))
                    {
                        ShowInfoBar(
                            StringUtils.GetResString("temporaryPreviewUpdateTitle"),
                            errorMessage!,
                            InfoBarSeverity.Warning);
                        return false;
                    }

                    // Only a return value of 6 from this three-way prompt updates the file; any
                    // other answer skips this file and moves on to the next.
                    if (MessageBox(
                            null,
                            string.Format(
                                StringUtils.GetResString("temporaryPreviewAutomaticUpdateMessage"),
                                destinationFileName),
                            3) != 6)
                    {
                        continue;
                    }

                    ShowInfoBar(
                        StringUtils.GetResString("fileUpdateTitle"),
                        string.Format(StringUtils.GetResString("fileUpdateMessage"), destinationFileName));

                    FileInfo fileSource = new FileInfo(temporaryPath);

                    // One of three writers is picked: the external 7zz tool when enabled,
                    // otherwise the native ZIP update when CanUseNativeSevenZip allows it,
                    // otherwise the SevenZipSharp update.
                    if (!SevenZipSharpManager.Use7zz)
                    {
                        if (CanUseNativeSevenZip())
                        {
                            await Task.Run(() => UpdateFileInZip(
                                    ActiveFile.Path,
                                    destinationPath,
                                    fileSource.FullName, null));

                            // After each write the archive must still exist before the list is
                            // refreshed; a missing archive is reported and ends the close.
                            if (!File.Exists(this.ActiveFile.Path))
                            {
                                ReportNonExistentArchivePath(this.ActiveFile.Path);
                                return false;
                            }

                            refreshZipArchive(true);
                        }
                        else
                        {
                            // No progress is displayed while closing, so an empty progress handler
                            // is passed.
                            var progress = new Progress<int>(_ => { });
                            await Task.Run(() => SevenZipUpdateFileInZip(
                                this.ActiveFile.Path,
                                destinationPath,
                                fileSource.FullName,
                                progress));

                            if (!File.Exists(this.ActiveFile.Path))
                            {
                                ReportNonExistentArchivePath(this.ActiveFile.Path);
                                return false;
                            }

                            refreshZipArchive(true);
                        }
                    }
                    else
                    {
                        var cancelSrc = new CancellationTokenSource();
                        var progress = new Progress<int>(_ => { });
                        Process process = await Sevenzz.AddFilesToArchive(
                            this.ActiveFile.Path,
                            progress,
                            cancelSrc.Token,
                            new List<string> { fileSource.FullName },
                            destinationPath);

                        // If the 7zz process is still running, it gets up to ten more seconds; a
                        // timeout is reported as an error and the tab stays open.
                        if (!process.HasExited)
                        {
                            if (!process.WaitForExit(10000))
                            {
                                ShowInfoBar(
                                    StringUtils.GetResString("localizedMessage72B9BD1F9C7C"),
                                    StringUtils.GetResString("localizedMessage9F6785AB3550"),
                                    InfoBarSeverity.Error);
                                return false;
                            }
                        }

                        if (!File.Exists(this.ActiveFile.Path))
                        {
                            ReportNonExistentArchivePath(this.ActiveFile.Path);
                            return false;
                        }

                        refreshZipArchive(true);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ShowInfoBar(
                    StringUtils.GetResString("temporaryPreviewUpdateTitle"),
                    string.Format(StringUtils.GetResString("temporaryPreviewSaveErrorMessage"), ex.Message),
                    InfoBarSeverity.Warning);
                return false;
            }
        }

        /// <summary>
        /// Starts an extraction. For ZIP archives it first checks every entry that will be
        /// extracted for unsafe paths and clashing destinations, refusing the whole run if any is
        /// found. cDestFolder may be a literal folder or an "mnu" menu tag.
        /// </summary>
        public async void BeginExtraction(
            cpExtractionMode cExtrMode = cpExtractionMode.cExModeAll,
            bool DoShowDialog = true,
            string cDestFolder = "",
            bool cRestoreFolders = true,
            string cFolderPath = "")
        {
            MessageDialog msg;
            // make sure ActiveFile is still valid
            if (this.ActiveFile != null) try { _ = this.ActiveFile.Path; } catch (ObjectDisposedException) { this.ActiveFile = null; }
            if (this.ActiveFile == null)
            {
                this.ActiveFile = (Windows.Storage.StorageFile)((TabViewItem)this.mWindow.tab1.SelectedItem).Tag;
            }

            // ISO images with boot images go through their own extraction and skip all path checks
            // below: ExtractAllFromZip hands the boot images to ArchiveExtractionService.
            if (UsingIso && isoBootImages.Count > 0)
            {
                await ExtractZipToShowDialogAsync(cExtrMode, cFolderPath, DoShowDialog, cRestoreFolders, cDestFolder);
                return;
            }

            // Resolves "mnu" tags to known folders; any other string comes back unchanged.
            string destination = GetDirectExtractionDestination(cDestFolder);

            // An unknown tag resolves to empty. The error text then shows the tag without its
            // prefix, so "mnuFoo" appears as "Foo".
            if (cDestFolder.StartsWith("mnu", StringComparison.Ordinal)
                && string.IsNullOrWhiteSpace(destination))
            {
                msg = mWindow.CreateMessageDialog(
                    StringUtils.GetResString("localizedMessage4DE537F95F73")
                        + cDestFolder.Replace("mnu", ""),
                    StringUtils.GetResString("MessageDialogError"));
                await msg.ShowAsync();
                return;
            }

            var extractionItems = new List<PridaRo.Models.ArcEntry>();
            var prgDialog = new PridaRo.Dialogs.dlgExtrProgress(this);
            if (this.UsingZip)
            {
                // Some archives, such as Program Files.appx, contain zero-byte
                // eight-character directory names that differ only by letter
                // case.  Two independent entries intentionally map to the same
                // destination directory; only an exact duplicate entry or file
                // collision is unsafe.
                var unsafePaths = new List<string>();
                var destinationCollisions = new List<string>();
                // The set compares whole paths, ignoring case on Windows.
                var seenDestinations = new System.Collections.Generic.HashSet<string>(
                        System.OperatingSystem.IsWindows()
                            ? System.StringComparer.OrdinalIgnoreCase
                            : System.StringComparer.Ordinal);
                // In selected mode the selection is read once for the whole list.
                var selectedArchivePaths = cExtrMode == cpExtractionMode.cExModeSelected
                    ? GetSelectedArchivePaths(lv1.SelectedItems.OfType<PridaRo.Models.ArcEntry>())
                    : null;
                foreach (var item in ArcEntries)
                {
                    // In folder mode an entry counts when it is the folder itself or lies under
                    // it.
                    bool selectedByFolder = cExtrMode == cpExtractionMode.cExModeFolder
                        && ShouldExtractArchiveEntry(item.FileFullFileName, cFolderPath);
                    // With a null selection this reduces to the folder test alone, so when no
                    // folder is given it is true for every entry.
                    bool selectedByRequestedPath = ShouldExtractRequestedEntry(
                        item.FileFullFileName,
                        cFolderPath,
                        selectedArchivePaths);
                    // macOS metadata is skipped (the page lists only the top-level archive's
                    // entries).
                    if (IgnoreMacOsMetadataOnExtract
                        && IsMacOsMetadataEntry(item.FileFullFileName))
                    {
                        continue;
                    }
                    // A requested entry keeps its full archive path. Other entries have the base
                    // folder removed, except in selected-items mode, where an empty base keeps the
                    // full path.
                    string extractedPath = selectedByRequestedPath
                        ? item.FileFullFileName
                        : GetExtractionEntryPath(
                            item.FileFullFileName,
                            cExtrMode == cpExtractionMode.cExModeSelectedItems
                                ? ""
                                : cFolderPath);
                    // Without folder restoration only the file name is kept, so "a/x.txt" and
                    // "b/x.txt" both become "x.txt" and are reported below as a collision.
                    string toExtract = cRestoreFolders ? extractedPath : System.IO.Path.GetFileName(extractedPath);
                    // extractionItems holds each chosen entry once by full name; its count is used
                    // later to stop when a selected-items run has nothing chosen.
                    if (cExtrMode == cpExtractionMode.cExModeSelectedItems && lv1.SelectedItems.Contains(item) && !extractionItems.Any(i => i.FileFullFileName == item.FileFullFileName))
                        extractionItems.Add(item);
                    else if ((cExtrMode == cpExtractionMode.cExModeAll || selectedByFolder) && !extractionItems.Any(i => i.FileFullFileName == item.FileFullFileName))
                        extractionItems.Add(item);

                    // Only entries that will actually be extracted are checked, so an unsafe name
                    // in a part the user did not choose does not cancel the run.
                    if ((cExtrMode == cpExtractionMode.cExModeAll || selectedByFolder || selectedByRequestedPath || (cExtrMode == cpExtractionMode.cExModeSelectedItems && lv1.SelectedItems.Contains(item)))
                        && !PridaRo.Utils.ExtractionPathSafety.IsSafeRelativePath(extractedPath))
                    {
                        unsafePaths.Add(extractedPath);
                    }
                    // The third argument is false only for zero-size directory entries, the case
                    // the comment above allows to share a destination with another entry.
                    if ((cExtrMode == cpExtractionMode.cExModeAll || selectedByFolder || selectedByRequestedPath || (cExtrMode == cpExtractionMode.cExModeSelectedItems && lv1.SelectedItems.Contains(item)))
                        && !PridaRo.Utils.ExtractionPathSafety.TryReserveDestinationPath(
                            seenDestinations,
                            toExtract,
                            item.FileOrigSize > 0 || !item.IsDirectory))
                    {
                        destinationCollisions.Add(extractedPath);
                    }
                }
                // At most five offending paths are listed in the dialog; the run is cancelled
                // before anything is written.
                if (unsafePaths.Count > 0)
                {
                    var unsafeMessage = new MessageDialog(
                        "This archive contains path traversal and extraction has been cancelled."
                            + Environment.NewLine
                            + string.Join(Environment.NewLine, unsafePaths.Take(5)),
                        StringUtils.GetResString("MessageDialogTitle"));
                    // MessageDialog in a desktop WinUI app must be given an owner window handle
                    // before ShowAsync.
                    WinRT.Interop.InitializeWithWindow.Initialize(unsafeMessage, OwnerWindowHandle);
                    await unsafeMessage.ShowAsync();
                    return;
                }
                if (destinationCollisions.Count > 0)
                {
                    var collisionMessage = new MessageDialog(
                        "This archive contains duplicate or conflicting destination paths and extraction has been cancelled."
                            + Environment.NewLine
                            + string.Join(Environment.NewLine, destinationCollisions.Take(5)),
                        StringUtils.GetResString("MessageDialogTitle"));
                    WinRT.Interop.InitializeWithWindow.Initialize(collisionMessage, OwnerWindowHandle);
                    await collisionMessage.ShowAsync();
                    return;
                }
            }
            this.refreshZipArchive();
            try
            {
                // A selected-items run with nothing selected ends silently, without the notice or
                // the status update.
                if (cExtrMode == cpExtractionMode.cExModeSelectedItems && extractionItems.Count == 0)
                    return;

                await ExtractZipToShowDialogAsync(cExtrMode, cFolderPath, DoShowDialog, cRestoreFolders, cDestFolder);

                this.ShowInfoBar(
                    StringUtils.GetResString("localizedMessage296D0F932667"),
                    string.Format(
                        StringUtils.GetResString("localizedMessageC6623144B041"),
                        this.ActiveFile.Name),
                    InfoBarSeverity.Informational);

                // Explorer opens only when cDestFolder is an existing folder; a menu tag such as
                // "mnuDesktop" is not one, so no window opens for it.
                if (System.IO.Directory.Exists(cDestFolder))
                    Process.Start("explorer.exe", cDestFolder);

                UpdateStatusMessage(
                    string.Format(
                        StringUtils.GetResString("localizedMessage6D6A521D3A87"),
                        StringUtils.GetResString("StateReady")));
            }
            finally
            {
            }
        }

        private void UpdateProgressRing(Microsoft.UI.Xaml.Controls.ProgressRing pRingTot, int value)
        {
            pRingTot.Value = value;
        }

        private void UpdateProgressFile(Microsoft.UI.Xaml.Controls.ProgressBar pRingFile, int value)
        {
            pRingFile.Value = value;
        }

        /// <summary>
        /// Turns backslashes into slashes and trims slashes at both ends, so "\a\b\" becomes "a/b";
        /// null or blank input gives an empty string.
        /// </summary>
        private static string NormalizeArchiveFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return string.Empty;

            return folderPath
                .Replace('\\', '/')
                .Trim('/');
        }

        /// <summary>
        /// Returns everything before the last slash of the normalized path, so "a/b/c" gives "a/b"
        /// and "a" gives an empty string.
        /// </summary>
        private static string GetArchiveParentFolderPath(string folderPath)
        {
            string normalized = NormalizeArchiveFolderPath(folderPath);
            int index = normalized.LastIndexOf('/');
            return index < 0 ? string.Empty : normalized.Substring(0, index);
        }

        /// <summary>
        /// An empty folder matches every entry. Otherwise the match ignores case and needs a "/"
        /// boundary, so folder "docs" matches "docs" and "docs/x" but not "docs2/x".
        /// </summary>
        private static bool ShouldExtractArchiveEntry(string entryPath, string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return true;

            if (string.IsNullOrWhiteSpace(entryPath))
                return false;

            string normalizedEntry = entryPath
                .Replace('\\', '/')
                .TrimStart('/');

            string normalizedFolder = NormalizeArchiveFolderPath(folderPath);

            return normalizedEntry.Equals(
                    normalizedFolder,
                    StringComparison.OrdinalIgnoreCase) ||
                normalizedEntry.StartsWith(
                    normalizedFolder + "/",
                    StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requires the folder match and, when a selection is given, that the entry is also among
        /// the selected archive paths.
        /// </summary>
        private static bool ShouldExtractRequestedEntry(
            string entryPath,
            string folderPath,
            IEnumerable<string> selectedArchivePaths)
        {
            return ShouldExtractArchiveEntry(entryPath, folderPath)
                && (selectedArchivePaths == null
                    || IsSelectedArchivePath(entryPath, selectedArchivePaths));
        }

        /// <summary>
        /// The base folder is cut off when the entry lies under it: "a/b/c.txt" with base "a" gives
        /// "b/c.txt"; other entries keep their full relative path. An unsafe name comes back as it is,
        /// for the caller's safety check to list and refuse.
        /// </summary>
        private static string GetExtractionEntryPath(
            string entryPath,
            string selectedItemsBasePath)
        {
            // Unsafe names are returned unchanged so that BeginExtraction's safety check sees and
            // lists the same text it would refuse.
            if (!PridaRo.Utils.ExtractionPathSafety.IsSafeRelativePath(entryPath))
                return entryPath;
            string normalized = PridaRo.Utils.ExtractionPathSafety
                .RelativePath(entryPath)
                .Replace('\\', '/');

            string selectedBase = NormalizeArchiveFolderPath(selectedItemsBasePath);

            // The "/" boundary means an entry exactly equal to the base folder is not shortened.
            if (!string.IsNullOrWhiteSpace(selectedBase) &&
                normalized.StartsWith(
                    selectedBase + "/",
                    StringComparison.OrdinalIgnoreCase))
            {
                return normalized.Substring(selectedBase.Length + 1);
            }

            return normalized;
        }

        /// <summary>
        /// Does nothing while the zip-bomb block is set. Otherwise it hands the extraction to
        /// ArchiveExtractionService with the stored password, the apply-to-all flag and the ISO
        /// boot images.
        /// </summary>
        public async Task ExtractAllFromZip(
            IProgress<int> progress,
            IProgress<int> progFile,
            PridaRo.Dialogs.dlgExtrProgress prgDialog,
            string DestPath,
            bool CrcCheck = false,
            bool IgnoreMacOsMetadata = false,
            string folderPath = "",
            IEnumerable<string>? selectedArchivePaths = null,
            string selectedItemsBasePath = "")
        {
            if (IsExtractionBlockedByZipBomb)
                return;
            var extraction = new ArchiveExtractionService(ActiveFile.Path, szpsw,
                dApplyPswToAll, false, isoBootImages.Values.ToList());
            try
            {
                await extraction.ExtractAllFromZip(progress, progFile,
                    new PridaRo.Dialogs.ExtractionDialogInteraction(prgDialog),
                    DestPath, CrcCheck, IgnoreMacOsMetadata, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
            }
            finally
            {
                // In a finally block the service's password is copied back, so a password entered
                // during extraction is kept even when extraction throws.
                szpsw = extraction.Password;
            }

            // The progress dialog is hidden here only when it no longer reports a running
            // extraction.
            if (prgDialog.IsExtractionRunning == false)
                prgDialog.Hide();
        }

        /// <summary>
        /// Reads the stopwatch on the UI thread's queue and stores the elapsed time in t.
        /// </summary>
        private async void Timer_Tick(object sender, object e)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                t = TimeSpan.FromMilliseconds(swatch.ElapsedMilliseconds);
                _ = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
            });
        }

        /// <summary>
        /// Handles the "Extract to" menu items. The item's Tag names a known folder; unknown tags
        /// or folders that resolve to empty do nothing, and otherwise a full extraction starts
        /// without a dialog and with folders restored.
        /// </summary>
        private void mnuExtractTo_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuFlyoutItem menuItem || menuItem.Tag is not string tag)
                return;

            string destination = GetDirectExtractionDestination(tag);
            if (string.IsNullOrWhiteSpace(destination))
                return;

            // The resolved path, not the tag, is passed on, so BeginExtraction receives a real
            // folder.
            BeginExtraction(cpExtractionMode.cExModeAll, false, destination, true, "");
        }

        /// <summary>
        /// Maps the six "mnu" tags to user folders and returns an empty string for any other "mnu"
        /// tag; strings without the prefix, including empty ones, pass through unchanged.
        /// </summary>
        private static string GetDirectExtractionDestination(string destination)
        {
            if (!destination.StartsWith("mnu", StringComparison.Ordinal))
                return destination;

            switch (destination)
            {
                case "mnuDesktop":
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case "mnuDownloads":
                    return FileUtils.GetDownloadsPath();
                case "mnuDocuments":
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case "mnuPictures":
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                case "mnuMusic":
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                case "mnuVideo":
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                default:
                    return string.Empty;
            }
        }
    }
}
