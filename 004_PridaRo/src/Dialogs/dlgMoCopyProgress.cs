/*
 * Implements a WinUI progress dialog that copies entries from one archive or disc image into
 * another archive. DoMoCopy drives the whole job: it reads source entry metadata, expands the
 * selection, maps destination entry names to staged files in the session folder, and extracts the
 * files there. It then applies the overwrite mode against the destination and writes the staged
 * files with SharpZipLib, 7-Zip or the Sqx helpers, depending on extension. Progress and status
 * updates arrive from background threads and are marshalled to the UI through DispatcherQueue. The
 * dialog refuses to close until Complete runs.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SevenZip;
using ICSharpCode.SharpZipLib.Zip;
using DiscUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElmeNex.BetterProgressBar;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgMoCopyProgress : ContentDialog
    {
        /// <summary>
        /// Immutable snapshot of one source or destination entry. ExternalFileAttributes and
        /// HostSystem carry real zip values only when read from a zip; the 7-Zip, Sqx and
        /// disc-image readers fill HostSystem with 0, and the 7-Zip reader also sets attributes to
        /// 0.
        /// </summary>
        private sealed class ArchiveEntryMetadata
        {
            public ArchiveEntryMetadata(
                string fileName,
                bool isDirectory,
                DateTime lastWriteTime,
                int externalFileAttributes,
                int hostSystem)
            {
                FileName = fileName;
                IsDirectory = isDirectory;
                LastWriteTime = lastWriteTime;
                ExternalFileAttributes = externalFileAttributes;
                HostSystem = hostSystem;
            }

            /// <summary>
            /// Entry path as the source reader reports it. The zip and 7-Zip readers keep the raw
            /// name, which may use backslashes; the Sqx and disc-image readers store the normalized
            /// form.
            /// </summary>
            public string FileName { get; }

            public bool IsDirectory { get; }

            public DateTime LastWriteTime { get; }

            public int ExternalFileAttributes { get; }

            public int HostSystem { get; }
        }

        /// <summary>
        /// Starts true so the Closing handler cancels every close attempt until Complete clears it
        /// on the UI thread.
        /// </summary>
        private bool isOperationRunning = true;

        /// <summary>
        /// Must be set before the dialog opens, because only the Opened handler reads it; left at
        /// zero, neither bar is linked to the taskbar.
        /// </summary>
        public IntPtr TaskbarOwnerWindow { get; set; } = IntPtr.Zero;

        public dlgMoCopyProgress()
        {
            InitializeComponent();
            Title = StringUtils.GetResString("multiCopyProgressTitle");

            moCopyExtractionText.Text = StringUtils.GetResString("multiCopyExtractionPending");
            moCopyCompressionText.Text = StringUtils.GetResString("multiCopyCompressionPending");
        }

        /// <summary>
        /// Links both bars to the owner window's taskbar button but lets only the extraction bar
        /// drive it at first, since extraction always runs before compression.
        /// </summary>
        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            if (TaskbarOwnerWindow != IntPtr.Zero)
            {
                moCopyExtrProg.SetTaskbarOwnerWindow(TaskbarOwnerWindow);
                moCopyCompressProg.SetTaskbarOwnerWindow(TaskbarOwnerWindow);
                moCopyExtrProg.SyncTaskbar = true;
            }
        }

        /// <summary>
        /// Detaches both bars from the taskbar and clears their state, so no progress indicator is
        /// left on the taskbar button after the dialog is gone.
        /// </summary>
        private void ContentDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            moCopyExtrProg.SyncTaskbar = false;
            moCopyExtrProg.ProgressState = ProgressBarState.NoProgress;
            moCopyCompressProg.SyncTaskbar = false;
            moCopyCompressProg.ProgressState = ProgressBarState.NoProgress;
        }

        /// <summary>
        /// Blocks user and programmatic closes while the copy is running; Hide in Complete goes
        /// through here only after the flag has been cleared.
        /// </summary>
        private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            args.Cancel = isOperationRunning;
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        /// <summary>
        /// Safe to call from worker threads: the value is queued to the dialog's dispatcher, and
        /// the TryEnqueue result is ignored.
        /// </summary>
        public void UpdateExtractionProgress(double progress)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                moCopyExtrProg.Value = progress;
            });
        }

        public void UpdateCompressionProgress(double progress)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                moCopyCompressProg.Value = progress;
            });
        }

        /// <summary>
        /// Hands the taskbar to the extraction bar and shows the entry's file name and the
        /// archive's file name; the tooltip keeps the full entry path.
        /// </summary>
        private void UpdateExtractionStatus(string sourceArchive, string entryName)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                moCopyExtrProg.SyncTaskbar = true;
                moCopyCompressProg.SyncTaskbar = false;
                moCopyExtractionText.Text = string.Format(
                    StringUtils.GetResString("multiCopyExtractingFile"),
                    Path.GetFileName(entryName),
                    Path.GetFileName(sourceArchive));
                ToolTipService.SetToolTip(moCopyExtractionText, entryName);
            });
        }

        /// <summary>
        /// Hands the taskbar to the compression bar; with no entry name the text mentions only the
        /// destination archive, otherwise the entry file name as well.
        /// </summary>
        private void UpdateCompressionStatus(string destinationArchive, string entryName = null)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                moCopyExtrProg.SyncTaskbar = false;
                moCopyCompressProg.SyncTaskbar = true;
                moCopyCompressionText.Text = string.IsNullOrWhiteSpace(entryName)
                    ? string.Format(StringUtils.GetResString("multiCopyAddingToArchive"), Path.GetFileName(destinationArchive))
                    : string.Format(StringUtils.GetResString("multiCopyAddingFileToArchive"), Path.GetFileName(entryName), Path.GetFileName(destinationArchive));
                ToolTipService.SetToolTip(moCopyCompressionText, destinationArchive);
            });
        }

        /// <summary>
        /// Returns false when no entries could be selected (and shows the error InfoBar) or when a
        /// zip rewrite cannot replace the destination. It returns true in every other case,
        /// including when the overwrite rules leave nothing to write. zFilenames is extended in
        /// place, and cSession must be a writable staging folder.
        /// </summary>
        public async Task<bool> DoMoCopy(IList<object> sItems, string SourceArchive, string DestArchive, string cSession, List<string> zFilenames, bool KeepPaths = true, bool DeleteFromOriginal = false, CompressionLevel compressionLevel = CompressionLevel.Normal, MultiOpenOverwriteMode overwriteMode = MultiOpenOverwriteMode.OverwriteAlways)
        {
            // Formats are told apart by file extension only; any source that is not zip, disc
            // image or Sqx goes to 7-Zip.
            bool sourceIsZip = IsZipArchive(SourceArchive);
            bool sourceIsDiscImage = FileUtils.IsISOType(Path.GetExtension(SourceArchive));
            bool sourceIsSqx = FileUtils.IsSqxType(Path.GetExtension(SourceArchive));
            bool destIsZip = IsZipArchive(DestArchive);
            bool destIsSqx = FileUtils.IsSqxType(Path.GetExtension(DestArchive));
            // Keys are normalized entry paths compared case-insensitively, so later lookups by
            // normalized name match regardless of slashes or case.
            Dictionary<string, ArchiveEntryMetadata> sourceEntries = sourceIsDiscImage
                ? GetDiscImageEntryMetadata(SourceArchive)
                : sourceIsSqx ? GetSqxArchiveEntryMetadata(SourceArchive) : GetArchiveEntryMetadata(SourceArchive);
            // Kept separately so the overwrite step can compare source timestamps, which staged
            // files may not preserve exactly.
            Dictionary<string, DateTime> sourceEntryTimes = sourceEntries.ToDictionary(
                entry => entry.Key,
                entry => entry.Value.LastWriteTime,
                StringComparer.OrdinalIgnoreCase);
            // Expands selected directories into their files and appends every resolved name to
            // zFilenames without duplicates.
            AddSelectedArchiveEntries(sItems, sourceEntries, zFilenames);

            if (zFilenames.Count == 0)
            {
                moCopyErrorInfoBar.Title = StringUtils.GetResString("applicationUnexpectedErrorTitle");
                moCopyErrorInfoBar.Message = StringUtils.GetResString("multiCopyNoEntriesSelected");
                moCopyErrorInfoBar.Severity = InfoBarSeverity.Error;
                moCopyErrorInfoBar.IsOpen = true;
                return false;
            }

            Dictionary<string, string> FileMoving = new Dictionary<string, string>();

            // Builds FileMoving, which maps each destination entry name to the path its extracted
            // copy will have under cSession.
            foreach (string f in zFilenames)
            {
                string i = "";
                if (KeepPaths)
                {
                    i = f;
                }
                else
                {
                    i = Path.GetFileName(f);
                }

                // Key is the entry name in the destination, which is the bare file name when
                // KeepPaths is false, given a copy name if another selected file already has it.
                // Value is the staged file, which always sits at the full source path.
                if (FileMoving.Keys.Contains(i, StringComparer.OrdinalIgnoreCase))
                {
                    // For example, with KeepPaths off, "a/x.txt" and "b/x.txt" both flatten to
                    // "x.txt"; the second becomes "x (copy).txt" but still points to its own
                    // staged file.
                    i = CreateCopyEntryName(i, FileMoving.Keys);
                }

                // The staged path mirrors the full source path, which matches where each extractor
                // writes the entry, so this mapping stays valid whatever KeepPaths is.
                FileMoving.Add(i, Path.Combine(cSession, NormalizeArchivePath(f).Replace('/', Path.DirectorySeparatorChar)));
            }

            // The zip, disc-image and Sqx extractors are synchronous and run on the thread pool;
            // the 7-Zip extractor is awaited through its own async API.
            if (sourceIsZip)
            {
                await Task.Run(() => ExtractZipFiles(SourceArchive, cSession, zFilenames));
            }
            else if (sourceIsDiscImage)
            {
                await Task.Run(() => ExtractDiscImageFiles(SourceArchive, cSession, zFilenames));
            }
            else if (sourceIsSqx)
            {
                await Task.Run(() => ExtractSqxFiles(SourceArchive, cSession, zFilenames));
            }
            else
            {
                await ExtractSevenZipFiles(SourceArchive, cSession, zFilenames);
            }

            // The overwrite step may drop, rename or, for non-Sqx destinations, delete entries in
            // the destination before anything is written.
            if (destIsSqx)
            {
                ApplySqxOverwriteMode(DestArchive, FileMoving, sourceEntryTimes, overwriteMode);
            }
            else
            {
                ApplyOverwriteMode(DestArchive, FileMoving, sourceEntryTimes, overwriteMode);
            }

            // Every selected file was skipped by the overwrite mode, so there is nothing to write
            // and the copy counts as successful.
            if (FileMoving.Count == 0)
            {
                return true;
            }

            if (destIsSqx)
            {
                UpdateCompressionStatus(DestArchive);
                // Entries the extractor did not produce (missing names, directories, unreadable
                // paths) are dropped here so the writers never open a nonexistent staged file.
                RemoveMissingExtractedFiles(FileMoving);
                if (FileMoving.Count == 0)
                {
                    return true;
                }

                // The callback reports each destination entry name as it is staged for the Sqx
                // update.
                await Task.Run(() => AddFilesToSqx(DestArchive, FileMoving, cSession, ToSqxCompressionRate(compressionLevel), entryName => UpdateCompressionStatus(DestArchive, entryName)));
            }
            else if (destIsZip)
            {
                UpdateCompressionStatus(DestArchive);
                RemoveMissingExtractedFiles(FileMoving);
                if (FileMoving.Count == 0)
                {
                    return true;
                }

                // The zip path rewrites the whole destination through a temporary file; false here
                // means the rewritten archive could not be copied back over the destination.
                if (!await Task.Run(() => AddFilesToZip(DestArchive, FileMoving, sourceEntries, cSession, compressionLevel, UpdateCompressionProgress, entryName => UpdateCompressionStatus(DestArchive, entryName))))
                {
                    return false;
                }
            }
            else
            {
                UpdateCompressionStatus(DestArchive);
                // Append mode adds to the existing archive; entries with clashing names were
                // already deleted or renamed by ApplyOverwriteMode.
                var compressor = new SevenZipCompressor
                {
                    CompressionLevel = compressionLevel,
                    CompressionMethod = SevenZip.CompressionMethod.Default,
                    DirectoryStructure = true,
                    CompressionMode = CompressionMode.Append
                };
                compressor.FileCompressionStarted += (s, e) => UpdateCompressionStatus(DestArchive, e.FileName);
                compressor.Compressing += (s, e) => UpdateCompressionProgress(e.PercentDone);

                compressor.CompressionFinished += (s, e) =>
                {
                    compressor = null;
                };
                // Runs after the compressor is configured but before compression, so an empty map
                // returns early without touching the destination.
                RemoveMissingExtractedFiles(FileMoving);
                if (FileMoving.Count == 0)
                {
                    return true;
                }

                // Each key becomes the entry name inside the destination and each value is the
                // staged file that is read.
                await Task.Run(() => compressor.CompressFileDictionary(FileMoving, DestArchive, ""));
            }

            return true;
        }

        /// <summary>
        /// Must be called after DoMoCopy finishes. The flag is cleared on the UI thread before
        /// Hide, so the Closing handler lets this close through.
        /// </summary>
        public void Complete()
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                isOperationRunning = false;
                this.Hide();
            });
        }

        /// <summary>
        /// Maps a requested name to a source entry in three steps: an exact key lookup, then a
        /// case-insensitive scan of stored names, then a suffix match. For example, "b.txt" matches
        /// "dir/b.txt" when nothing closer exists. If nothing matches, the normalized request is
        /// returned unchanged.
        /// </summary>
        private static string ResolveArchiveFileName(string requestedName, Dictionary<string, ArchiveEntryMetadata> sourceEntries)
        {
            string normalizedName = NormalizeArchivePath(requestedName);
            if (sourceEntries.TryGetValue(normalizedName, out var directEntry))
            {
                return directEntry.FileName;
            }

            var caseInsensitiveEntry = sourceEntries.Values.FirstOrDefault(
                entry => NormalizeArchivePath(entry.FileName).Equals(normalizedName, StringComparison.OrdinalIgnoreCase));
            if (caseInsensitiveEntry != null)
            {
                return caseInsensitiveEntry.FileName;
            }

            // The leading "/" makes the match respect path segment boundaries, so "b.txt" does not
            // match "dir/ab.txt"; the first matching entry in dictionary order wins.
            var suffixEntry = sourceEntries.Values.FirstOrDefault(
                entry => NormalizeArchivePath(entry.FileName).EndsWith("/" + normalizedName, StringComparison.OrdinalIgnoreCase));
            return suffixEntry?.FileName ?? normalizedName;
        }

        /// <summary>
        /// Files are resolved to their real source names. A directory is replaced by every source
        /// entry under it, and directory items themselves are never added. Names already in the
        /// list are preloaded into the case-insensitive set so that no name is added twice.
        /// </summary>
        private static void AddSelectedArchiveEntries(IList<object> selectedItems, Dictionary<string, ArchiveEntryMetadata> sourceEntries, List<string> selectedFileNames)
        {
            HashSet<string> addedNames = selectedFileNames.ToHashSet(StringComparer.OrdinalIgnoreCase);

            foreach (ArcEntry item in selectedItems.OfType<ArcEntry>())
            {
                if (!item.IsDirectory)
                {
                    string fileName = ResolveArchiveFileName(item.FileFullFileName ?? item.Filename, sourceEntries);
                    if (addedNames.Add(fileName))
                    {
                        selectedFileNames.Add(fileName);
                    }

                    continue;
                }

                // Without a full name, the path is rebuilt from folder and name. The trailing
                // slash is trimmed so that the prefix below gets exactly one.
                string directoryName = NormalizeArchivePath(item.FileFullFileName ?? Path.Combine(item.Filepath ?? string.Empty, item.Filename ?? string.Empty))
                    .TrimEnd('/');
                if (string.IsNullOrWhiteSpace(directoryName))
                {
                    continue;
                }

                // For example, directory "docs" becomes "docs/", which matches "docs/a.txt" and
                // "docs/sub/b.txt" but not "docs2/c.txt".
                string directoryPrefix = directoryName + "/";
                foreach (ArchiveEntryMetadata entry in sourceEntries.Values)
                {
                    if (NormalizeArchivePath(entry.FileName).StartsWith(directoryPrefix, StringComparison.OrdinalIgnoreCase)
                        && addedNames.Add(entry.FileName))
                    {
                        selectedFileNames.Add(entry.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// The keys are copied to a list first because the dictionary is modified during the loop.
        /// </summary>
        private static void RemoveMissingExtractedFiles(Dictionary<string, string> fileMoving)
        {
            foreach (string key in fileMoving.Keys.ToList())
            {
                if (!File.Exists(fileMoving[key]))
                {
                    fileMoving.Remove(key);
                }
            }
        }

        /// <summary>
        /// Extracts only the named entries into cSession, keeping their archive paths; the
        /// extractor's events feed the status text and extraction bar.
        /// </summary>
        private async Task ExtractSevenZipFiles(string sourceArchive, string cSession, List<string> zFilenames)
        {
            // The native 7-Zip library path must be set before any SevenZipExtractor is created.
            SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));

            using var extractor = new SevenZipExtractor(sourceArchive);
            extractor.FileExtractionStarted += (s, e) => UpdateExtractionStatus(sourceArchive, e.FileInfo.FileName);
            extractor.Extracting += (s, e) => UpdateExtractionProgress(e.PercentDone);
            await extractor.ExtractFilesAsync(cSession, zFilenames.ToArray());
        }

        /// <summary>
        /// Copies each named zip entry into the session folder at its archive path and restores its
        /// zip timestamp on the staged file.
        /// </summary>
        private void ExtractZipFiles(string sourceArchive, string cSession, List<string> zFilenames)
        {
            using var sourceStream = new FileStream(sourceArchive, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var zip = new ZipFile(sourceStream);
            // Clamped to 1 so the percentage never divides by zero; with 3 names, the second
            // finished file reports 66.67.
            int totalEntries = Math.Max(zFilenames.Count, 1);
            int processedEntries = 0;

            foreach (string entryName in zFilenames)
            {
                // Lookup uses the normalized name; missing or directory entries are skipped
                // without advancing the count.
                ZipEntry? entry = zip.GetEntry(NormalizeArchivePath(entryName));
                if (entry == null || entry.IsDirectory)
                {
                    continue;
                }

                UpdateExtractionStatus(sourceArchive, entry.Name);
                // Throws InvalidDataException if the entry name would land outside the session
                // folder.
                string destinationPath = GetSafeStagingPath(cSession, entry.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);

                using Stream input = zip.GetInputStream(entry);
                using FileStream output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
                input.CopyTo(output);
                // Runs after the output stream is flushed by disposal at the end of the previous
                // statement's scope? No: both streams stay open until the iteration ends, and the
                // timestamp is set afterwards through the path.
                File.SetLastWriteTime(destinationPath, entry.DateTime);
                processedEntries++;
                UpdateExtractionProgress(Math.Round(processedEntries * 100.0 / totalEntries, 2));
            }
        }

        /// <summary>
        /// Reads a UDF or ISO 9660 image and copies each requested file into the session folder;
        /// throws InvalidDataException when neither format is detected.
        /// </summary>
        private void ExtractDiscImageFiles(string sourceArchive, string cSession, List<string> zFilenames)
        {
            using FileStream sourceStream = File.OpenRead(sourceArchive);
            using DiscFileSystem? discFileSystem = TryDetectDiscFileSystem(sourceStream);
            if (discFileSystem == null)
            {
                throw new InvalidDataException(StringUtils.GetResString("multiCopyDiscImageReadError"));
            }

            int totalEntries = Math.Max(zFilenames.Count, 1);
            int processedEntries = 0;

            foreach (string entryName in zFilenames)
            {
                // Tries several separator and leading-slash variants because disc-image paths may
                // not match the list's spelling; names with no match are skipped.
                string? existingEntryName = GetExistingDiscImagePath(discFileSystem, entryName);
                if (string.IsNullOrWhiteSpace(existingEntryName))
                {
                    continue;
                }

                UpdateExtractionStatus(sourceArchive, existingEntryName);
                // The staging path is built from the requested name, not the matched image path,
                // so it equals the value DoMoCopy stored in FileMoving.
                string destinationPath = GetSafeStagingPath(cSession, entryName);
                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);

                using Stream input = discFileSystem.OpenFile(existingEntryName, FileMode.Open, FileAccess.Read);
                using FileStream output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
                input.CopyTo(output);

                // A failure to read or set the timestamp is ignored, leaving the staged file with
                // its copy time.
                try
                {
                    File.SetLastWriteTime(destinationPath, discFileSystem.GetFileInfo(existingEntryName).LastWriteTime);
                }
                catch (IOException)
                {
                }

                processedEntries++;
                UpdateExtractionProgress(Math.Round(processedEntries * 100.0 / totalEntries, 2));
            }
        }

        /// <summary>
        /// Reports each requested name in turn, then passes the whole archive and session folder to
        /// the Sqx extractor with no entry list. Staged files not in FileMoving are never read, and
        /// missing ones are dropped later.
        /// </summary>
        private void ExtractSqxFiles(string sourceArchive, string cSession, List<string> zFilenames)
        {
            foreach (string entryName in zFilenames)
            {
                UpdateExtractionStatus(sourceArchive, entryName);
            }

            // Progress jumps straight to 100 because this call gives no per-entry feedback.
            PridaRo.Utils.SqxExtractor.ExtractArchive(sourceArchive, cSession, "");
            UpdateExtractionProgress(100);
        }

        /// <summary>
        /// Lays out the staged files in a uniquely named subfolder of the session, shaped like the
        /// destination entry names (including renamed copies), and has the Sqx editor add that
        /// folder to the destination.
        /// </summary>
        private static void AddFilesToSqx(string destinationArchive, Dictionary<string, string> fileMoving, string sessionFolder, int compressionRate, Action<string>? reportCurrentFile)
        {
            // A new GUID per call keeps this folder apart from extracted files and from other runs
            // in the same session.
            string stagingFolder = Path.Combine(sessionFolder, "sqx-copy-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(stagingFolder);
                foreach (var pair in fileMoving)
                {
                    reportCurrentFile?.Invoke(pair.Key);
                    string stagingEntryPath = GetSafeStagingPath(stagingFolder, pair.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(stagingEntryPath)!);
                    File.Copy(pair.Value, stagingEntryPath, true);
                }

                // The staging folder is deleted in finally whether or not this call succeeds.
                PridaRo.Utils.SqxArchiveEditor.AddOrUpdateFromFolder(destinationArchive, stagingFolder, compressionRate, true, "");
            }
            finally
            {
                if (Directory.Exists(stagingFolder))
                {
                    Directory.Delete(stagingFolder, true);
                }
            }
        }

        /// <summary>
        /// Resolves an entry name under the staging folder and rejects any result outside it. For
        /// example, with folder C:\s and entry "../x.txt", the full path C:\x.txt does not start
        /// with "C:\s\", so it throws. Leading slashes are stripped first, so "/x.txt" becomes
        /// C:\s\x.txt.
        /// </summary>
        private static string GetSafeStagingPath(string stagingFolder, string archiveEntryName)
        {
            // Trimming and re-adding a single separator makes the prefix check work whether or not
            // the folder was given with a trailing slash.
            string fullStagingFolder = Path.GetFullPath(stagingFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string prefix = fullStagingFolder + Path.DirectorySeparatorChar;
            string relativeEntryPath = NormalizeArchivePath(archiveEntryName).Replace('/', Path.DirectorySeparatorChar);
            string fullEntryPath = Path.GetFullPath(Path.Combine(prefix, relativeEntryPath));
            if (!fullEntryPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("The archive entry path is invalid.");
            }

            return fullEntryPath;
        }

        /// <summary>
        /// Builds a new zip in the session folder from the destination's retained entries plus the
        /// staged files, then copies it over the destination. Returns false only when that final
        /// copy keeps failing; the temporary file is deleted in finally.
        /// </summary>
        private static bool AddFilesToZip(
            string destArchive,
            Dictionary<string, string> fileMoving,
            Dictionary<string, ArchiveEntryMetadata> sourceEntries,
            string sessionFolder,
            CompressionLevel compressionLevel,
            Action<double> reportProgress,
            Action<string>? reportCurrentFile)
        {
            string tempArchive = Path.Combine(sessionFolder, "zip-rewrite-" + Guid.NewGuid().ToString("N") + ".zip");
            // Entries with these names are left out of the copy of the old archive, because new
            // versions are written after it.
            HashSet<string> replacementEntries = fileMoving.Keys.Select(NormalizeArchivePath)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            // The progress total is uncompressed bytes: the staged file sizes plus every retained
            // entry being copied across.
            long totalBytes = GetZipCompressionWorkBytes(destArchive, fileMoving, replacementEntries);
            long processedBytes = 0;
            // Local callback that accumulates bytes; with 400 total bytes, reading 100 reports 25.
            // It stays silent when the total is zero and caps at 100.
            void reportBytes(long bytes)
            {
                processedBytes += bytes;
                if (totalBytes <= 0)
                {
                    return;
                }

                double percent = Math.Round(Math.Min(100, processedBytes * 100.0 / totalBytes), 2);
                reportProgress(percent);
            }

            try
            {
                using (var outputStream = new FileStream(tempArchive, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var zipOutput = new ZipOutputStream(outputStream))
                {
                    zipOutput.SetLevel(ToSharpZipCompressionLevel(compressionLevel));

                    // The destination may not exist yet, in which case the new zip holds only the
                    // staged files.
                    if (File.Exists(destArchive))
                    {
                        using var sourceStream = new FileStream(destArchive, FileMode.Open, FileAccess.Read, FileShare.Read);
                        using var zip = new ZipFile(sourceStream);
                        foreach (ZipEntry entry in zip)
                        {
                            if (replacementEntries.Contains(NormalizeArchivePath(entry.Name)))
                            {
                                continue;
                            }

                            // The clone keeps name, time, attributes, host system and compression
                            // method; data is decompressed from the old entry and written through
                            // the output stream again.
                            ZipEntry clone = CloneZipEntry(entry);
                            zipOutput.PutNextEntry(clone);
                            if (!entry.IsDirectory)
                            {
                                using Stream input = zip.GetInputStream(entry);
                                CopyStreamWithProgress(input, zipOutput, reportBytes);
                            }
                            zipOutput.CloseEntry();
                        }
                    }

                    // New entries take their time and attributes from the source archive metadata
                    // when the name matches, otherwise the staged file's time with zero
                    // attributes. Renamed copies usually take the second branch.
                    foreach (var pair in fileMoving)
                    {
                        reportCurrentFile?.Invoke(pair.Key);
                        var info = new FileInfo(pair.Value);
                        ArchiveEntryMetadata source = sourceEntries.TryGetValue(NormalizeArchivePath(pair.Key), out var value)
                            ? value
                            : new ArchiveEntryMetadata(pair.Key, false, info.LastWriteTime, 0, 0);

                        var entry = new ZipEntry(NormalizeArchivePath(pair.Key))
                        {
                            DateTime = source.LastWriteTime,
                            Size = info.Length,
                            ExternalFileAttributes = source.ExternalFileAttributes,
                            HostSystem = source.HostSystem
                        };

                        zipOutput.PutNextEntry(entry);
                        using var input = new FileStream(pair.Value, FileMode.Open, FileAccess.Read, FileShare.Read);
                        CopyStreamWithProgress(input, zipOutput, reportBytes);
                        zipOutput.CloseEntry();
                    }

                    zipOutput.Finish();
                }

                // The output streams are closed before this point, so the temporary zip is
                // complete before it is copied over the destination.
                if (!ReplaceArchiveWithRetry(tempArchive, destArchive))
                {
                    return false;
                }

                // Sent only after a successful replace, so the bar reaches 100 even when the byte
                // total was zero.
                reportProgress(100);
                return true;
            }
            finally
            {
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }
            }
        }

        /// <summary>
        /// Overwrites the destination with the temporary archive's bytes, retrying on IOException
        /// or UnauthorizedAccessException for up to 12 attempts. Between attempts it waits 250 ms,
        /// about 2.75 seconds in total; an exception on the twelfth attempt is not caught by these
        /// filters and propagates.
        /// </summary>
        private static bool ReplaceArchiveWithRetry(string tempArchive, string destArchive)
        {
            const int maxAttempts = 12;
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    // Clears attributes such as read-only that would otherwise make opening the
                    // file for writing fail.
                    File.SetAttributes(destArchive, FileAttributes.Normal);
                    CopyArchiveBytes(tempArchive, destArchive);
                    return true;
                }
                catch (IOException) when (attempt < maxAttempts)
                {
                    // Forces a collection and waits for finalizers, so file handles held by
                    // unreachable objects are released before the next attempt.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(250);
                }
                catch (UnauthorizedAccessException) when (attempt < maxAttempts)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(250);
                }
            }

            try
            {
                CopyArchiveBytes(tempArchive, destArchive);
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
        /// The destination is truncated and rewritten in place rather than deleted and replaced;
        /// other handles may keep it open for read and write meanwhile.
        /// </summary>
        private static void CopyArchiveBytes(string tempArchive, string destArchive)
        {
            using var input = new FileStream(tempArchive, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var output = new FileStream(destArchive, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            input.CopyTo(output);
        }

        /// <summary>
        /// Adds the sizes of staged files that exist to the uncompressed sizes of the destination's
        /// non-directory entries that will be kept.
        /// </summary>
        private static long GetZipCompressionWorkBytes(string destArchive, Dictionary<string, string> fileMoving, HashSet<string> replacementEntries)
        {
            long workBytes = fileMoving.Values.Where(File.Exists).Sum(path => new FileInfo(path).Length);
            if (!File.Exists(destArchive))
            {
                return workBytes;
            }

            using var sourceStream = new FileStream(destArchive, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var zip = new ZipFile(sourceStream);
            foreach (ZipEntry entry in zip)
            {
                if (!entry.IsDirectory && !replacementEntries.Contains(NormalizeArchivePath(entry.Name)))
                {
                    // Clamped to zero so that a negative size on an entry cannot reduce the total.
                    workBytes += Math.Max(0, entry.Size);
                }
            }

            return workBytes;
        }

        /// <summary>
        /// Copies in 256 KiB chunks and reports each chunk's byte count after it is written.
        /// </summary>
        private static void CopyStreamWithProgress(Stream input, Stream output, Action<long> reportBytes)
        {
            byte[] buffer = new byte[256 * 1024];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                reportBytes(read);
            }
        }

        /// <summary>
        /// Resolves name clashes with an existing non-Sqx destination. KeepBoth renames the
        /// incoming entry, OverwriteAlways deletes the old entry, and any other mode deletes the
        /// old entry only when the source is strictly newer. Otherwise the incoming file is
        /// dropped. Names with no clash are untouched, and a destination with no entries returns at
        /// once.
        /// </summary>
        private static void ApplyOverwriteMode(
            string destArchive,
            Dictionary<string, string> fileMoving,
            Dictionary<string, DateTime> sourceEntryTimes,
            MultiOpenOverwriteMode overwriteMode)
        {
            Dictionary<string, DateTime> existingEntries = GetArchiveEntries(destArchive)
                .ToDictionary(entry => entry.Key, entry => entry.Value.LastWriteTime, StringComparer.OrdinalIgnoreCase);
            if (existingEntries.Count == 0)
            {
                return;
            }

            List<string> entriesToDelete = new List<string>();
            Dictionary<string, string> entriesToRename = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Iterates a copy of the keys because entries are removed from fileMoving inside the
            // loop.
            foreach (string sourceEntryName in fileMoving.Keys.ToList())
            {
                string normalizedSourceEntryName = NormalizeArchivePath(sourceEntryName);

                if (!existingEntries.TryGetValue(normalizedSourceEntryName, out DateTime existingTime))
                {
                    continue;
                }

                if (overwriteMode == MultiOpenOverwriteMode.KeepBoth)
                {
                    // Names already chosen for other renames are reserved too, so two incoming
                    // clashes never get the same copy name.
                    entriesToRename[sourceEntryName] = CreateCopyEntryName(sourceEntryName, existingEntries.Keys.Concat(entriesToRename.Values));
                    continue;
                }

                if (overwriteMode == MultiOpenOverwriteMode.OverwriteAlways)
                {
                    entriesToDelete.Add(sourceEntryName);
                    continue;
                }

                // Prefers the source archive's timestamp and falls back to the staged file's time
                // when the source metadata lacks the name.
                DateTime sourceTime = sourceEntryTimes.TryGetValue(normalizedSourceEntryName, out DateTime archiveSourceTime)
                    ? archiveSourceTime
                    : File.GetLastWriteTime(fileMoving[sourceEntryName]);
                // Equal times count as not newer; for example, both at 10:00 keeps the existing
                // entry and drops the incoming file.
                if (sourceTime > existingTime)
                {
                    entriesToDelete.Add(sourceEntryName);
                }
                else
                {
                    fileMoving.Remove(sourceEntryName);
                }
            }

            // Renames are applied after the loop so that the key enumeration above is never
            // disturbed; each renamed key keeps its staged path.
            foreach (var rename in entriesToRename)
            {
                string tempPath = fileMoving[rename.Key];
                fileMoving.Remove(rename.Key);
                fileMoving[rename.Value] = tempPath;
            }

            // Deletion happens before writing, so the zip rewrite and the 7-Zip append both find
            // no clashing names.
            DeleteArchiveEntries(destArchive, entriesToDelete);
        }

        /// <summary>
        /// Sqx counterpart of ApplyOverwriteMode. It renames for KeepBoth and drops files that are
        /// not strictly newer for OverwriteIfNewer; it deletes nothing. Clashing entries under
        /// OverwriteAlways stay in fileMoving and are handed to the Sqx add step as is.
        /// </summary>
        private static void ApplySqxOverwriteMode(
            string destArchive,
            Dictionary<string, string> fileMoving,
            Dictionary<string, DateTime> sourceEntryTimes,
            MultiOpenOverwriteMode overwriteMode)
        {
            Dictionary<string, DateTime> existingEntries = GetSqxArchiveEntryMetadata(destArchive)
                .ToDictionary(entry => entry.Key, entry => entry.Value.LastWriteTime, StringComparer.OrdinalIgnoreCase);
            var entriesToRename = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string sourceEntryName in fileMoving.Keys.ToList())
            {
                string normalizedSourceEntryName = NormalizeArchivePath(sourceEntryName);
                if (!existingEntries.TryGetValue(normalizedSourceEntryName, out DateTime existingTime))
                {
                    continue;
                }

                if (overwriteMode == MultiOpenOverwriteMode.KeepBoth)
                {
                    entriesToRename[sourceEntryName] = CreateCopyEntryName(sourceEntryName, existingEntries.Keys.Concat(entriesToRename.Values));
                    continue;
                }

                if (overwriteMode == MultiOpenOverwriteMode.OverwriteIfNewer)
                {
                    DateTime sourceTime = sourceEntryTimes.TryGetValue(normalizedSourceEntryName, out DateTime archiveSourceTime)
                        ? archiveSourceTime
                        : File.GetLastWriteTime(fileMoving[sourceEntryName]);
                    if (sourceTime <= existingTime)
                    {
                        fileMoving.Remove(sourceEntryName);
                    }
                }
            }

            // Applied after the scan, as in ApplyOverwriteMode, so the key enumeration is not
            // disturbed.
            foreach (var rename in entriesToRename)
            {
                string tempPath = fileMoving[rename.Key];
                fileMoving.Remove(rename.Key);
                fileMoving[rename.Value] = tempPath;
            }
        }

        /// <summary>
        /// Normal and any unlisted level fall to the default arm and map to the same rate as Low.
        /// </summary>
        private static int ToSqxCompressionRate(CompressionLevel compressionLevel)
        {
            return compressionLevel switch
            {
                CompressionLevel.None => 0,
                CompressionLevel.Fast => 1,
                CompressionLevel.Low => 2,
                CompressionLevel.High => 4,
                CompressionLevel.Ultra => 5,
                _ => 2
            };
        }

        /// <summary>
        /// Zip files are read with SharpZipLib and everything else with 7-Zip; both return
        /// normalized, case-insensitive keys covering files only.
        /// </summary>
        private static Dictionary<string, ArchiveEntryMetadata> GetArchiveEntryMetadata(string archivePath)
        {
            if (IsZipArchive(archivePath))
            {
                return GetZipArchiveEntryMetadata(archivePath);
            }

            return GetSevenZipArchiveEntryMetadata(archivePath);
        }

        /// <summary>
        /// Lists the Sqx archive and keeps the first entry per normalized name; entries with a
        /// blank name are skipped.
        /// </summary>
        private static Dictionary<string, ArchiveEntryMetadata> GetSqxArchiveEntryMetadata(string archivePath)
        {
            using var archive = PridaRo.Utils.SqxArchive.OpenForListing(archivePath);
            return archive.ReadEntries()
                .Where(entry => entry != null && !string.IsNullOrWhiteSpace(entry.Name))
                .GroupBy(entry => NormalizeArchivePath(entry.Name), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group =>
                    {
                        var entry = group.First();
                        return new ArchiveEntryMetadata(NormalizeArchivePath(entry.Name), false, entry.LastWriteTime, entry.Attributes, 0);
                    },
                    StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lists every file in the image recursively from the root. Directories are never included,
        /// and duplicate names keep the first entry.
        /// </summary>
        private static Dictionary<string, ArchiveEntryMetadata> GetDiscImageEntryMetadata(string imagePath)
        {
            using FileStream stream = File.OpenRead(imagePath);
            using DiscFileSystem fileSystem = TryDetectDiscFileSystem(stream)
                ?? throw new InvalidDataException(StringUtils.GetResString("multiCopyDiscImageReadError"));

            return fileSystem.GetFiles(string.Empty, "*", SearchOption.AllDirectories)
                .Select(path =>
                {
                    var info = fileSystem.GetFileInfo(path);
                    return new ArchiveEntryMetadata(
                        NormalizeArchivePath(path),
                        false,
                        info.LastWriteTime,
                        (int)info.Attributes,
                        0);
                })
                .GroupBy(entry => entry.FileName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks UDF before ISO 9660 and rewinds the stream before every detect and open, since
        /// detection reads from it. The caller owns and disposes the stream; null means neither
        /// format matched.
        /// </summary>
        private static DiscFileSystem? TryDetectDiscFileSystem(Stream stream)
        {
            stream.Position = 0;
            if (DiscUtils.Udf.UdfReader.Detect(stream))
            {
                stream.Position = 0;
                return new DiscUtils.Udf.UdfReader(stream);
            }

            stream.Position = 0;
            if (DiscUtils.Iso9660.CDReader.Detect(stream))
            {
                stream.Position = 0;
                return new DiscUtils.Iso9660.CDReader(stream, true);
            }

            return null;
        }

        /// <summary>
        /// Returns the first spelling of the entry name that exists in the image, or null if none
        /// does. For example, "\dir\f.txt" yields candidates including "dir/f.txt", "dir\f.txt",
        /// "\dir\f.txt" and "/dir/f.txt", tried in that order after blanks and case-insensitive
        /// duplicates are removed.
        /// </summary>
        private static string? GetExistingDiscImagePath(DiscFileSystem fileSystem, string entryName)
        {
            string normalizedName = NormalizeArchivePath(entryName);
            string withoutLeadingSeparators = normalizedName.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedSlash = withoutLeadingSeparators.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedBackslash = withoutLeadingSeparators.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            string?[] candidates =
            [
                entryName,
                normalizedName,
                withoutLeadingSeparators,
                normalizedSlash,
                normalizedBackslash,
                Path.DirectorySeparatorChar + normalizedBackslash,
                Path.AltDirectorySeparatorChar + normalizedSlash
            ];

            return candidates
                .Where(candidate => !string.IsNullOrWhiteSpace(candidate))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault(candidate => fileSystem.FileExists(candidate!));
        }

        private static Dictionary<string, ArchiveEntryMetadata> GetArchiveEntries(string archivePath)
        {
            return GetArchiveEntryMetadata(archivePath);
        }

        /// <summary>
        /// Keys are normalized paths of non-directory entries. The stored name stays as 7-Zip
        /// reports it; attributes and host system are set to 0.
        /// </summary>
        private static Dictionary<string, ArchiveEntryMetadata> GetSevenZipArchiveEntryMetadata(string archivePath)
        {
            SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));

            using var extractor = new SevenZipExtractor(archivePath);
            return extractor.ArchiveFileData
                .Where(entry => !entry.IsDirectory)
                .GroupBy(entry => NormalizeArchivePath(entry.FileName), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group => new ArchiveEntryMetadata(group.First().FileName, false, group.First().LastWriteTime, 0, 0),
                    StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Directory entries are excluded, so the stored IsDirectory is always false here;
        /// duplicate normalized names keep the first entry.
        /// </summary>
        private static Dictionary<string, ArchiveEntryMetadata> GetZipArchiveEntryMetadata(string archivePath)
        {
            using var stream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var zip = new ZipFile(stream);

            return zip.Cast<ZipEntry>()
                .Where(entry => entry != null && !entry.IsDirectory)
                .GroupBy(entry => NormalizeArchivePath(entry.Name), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group =>
                    {
                        ZipEntry entry = group.First();
                        return new ArchiveEntryMetadata(
                            entry.Name,
                            entry.IsDirectory,
                            entry.DateTime,
                            entry.ExternalFileAttributes,
                            entry.HostSystem);
                    },
                    StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes named entries from a zip or 7-Zip destination; blanks and case-insensitive
        /// duplicates are filtered out, and an empty list leaves the archive untouched.
        /// </summary>
        private static void DeleteArchiveEntries(string archivePath, IEnumerable<string> entriesToDelete)
        {
            var entries = entriesToDelete
                .Where(entry => !string.IsNullOrWhiteSpace(entry))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (entries.Count == 0)
            {
                return;
            }

            if (IsZipArchive(archivePath))
            {
                DeleteZipArchiveEntries(archivePath, entries);
                return;
            }

            // Indices of matching entries are collected, each mapped to null, and the map is
            // passed to ModifyArchive.
            SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("DeleteArchiveEntries"));
            var indicesToDelete = new Dictionary<int, string>();

            // The extractor's block ends before ModifyArchive runs, so its handle on the archive
            // is released first.
            using (var extractor = new SevenZipExtractor(archivePath))
            {
                foreach (var entry in extractor.ArchiveFileData)
                {
                    if (entries.Contains(NormalizeArchivePath(entry.FileName), StringComparer.OrdinalIgnoreCase))
                    {
                        indicesToDelete[entry.Index] = null!;
                    }
                }
            }

            if (indicesToDelete.Count > 0)
            {
                var compressor = new SevenZipCompressor();
                compressor.ModifyArchive(archivePath, indicesToDelete, null);
            }
        }

        /// <summary>
        /// Opens the zip exclusively, deletes each name found by a case-insensitive lookup, skips
        /// unknown names, and commits all deletions in one update.
        /// </summary>
        private static void DeleteZipArchiveEntries(string archivePath, IEnumerable<string> entriesToDelete)
        {
            using var stream = new FileStream(archivePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            using var zip = new ZipFile(stream);
            zip.BeginUpdate();
            foreach (string entryName in entriesToDelete)
            {
                int index = zip.FindEntry(NormalizeArchivePath(entryName), true);
                if (index >= 0)
                {
                    zip.Delete(zip[index]);
                }
            }
            zip.CommitUpdate();
        }

        /// <summary>
        /// Copies an entry's header fields so it can be written to a new archive; directory entries
        /// get size 0.
        /// </summary>
        private static ZipEntry CloneZipEntry(ZipEntry sourceEntry)
        {
            return new ZipEntry(sourceEntry.Name)
            {
                DateTime = sourceEntry.DateTime,
                Size = sourceEntry.IsDirectory ? 0 : sourceEntry.Size,
                ExternalFileAttributes = sourceEntry.ExternalFileAttributes,
                HostSystem = sourceEntry.HostSystem,
                CompressionMethod = sourceEntry.CompressionMethod
            };
        }

        /// <summary>
        /// Maps to deflate levels 0 to 9; Normal and any unlisted level use 5.
        /// </summary>
        private static int ToSharpZipCompressionLevel(CompressionLevel compressionLevel)
        {
            return compressionLevel switch
            {
                CompressionLevel.None => 0,
                CompressionLevel.Fast => 1,
                CompressionLevel.Low => 3,
                CompressionLevel.High => 7,
                CompressionLevel.Ultra => 9,
                _ => 5
            };
        }

        /// <summary>
        /// Decides by extension only and ignores file content.
        /// </summary>
        private static bool IsZipArchive(string archivePath)
        {
            return Path.GetExtension(archivePath).Equals(".zip", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends " (copy)", then " (copy 2)", " (copy 3)" and so on before the extension until
        /// the path is not reserved. For example, "docs/a.txt" with "docs/a (copy).txt" taken
        /// becomes "docs/a (copy 2).txt". Matching is case-insensitive on normalized paths.
        /// </summary>
        private static string CreateCopyEntryName(string entryName, IEnumerable<string> reservedNames)
        {
            HashSet<string> reserved = reservedNames.Select(NormalizeArchivePath).ToHashSet(StringComparer.OrdinalIgnoreCase);
            string directoryPath = Path.GetDirectoryName(entryName)?.Replace('\\', '/');
            string fileName = Path.GetFileNameWithoutExtension(entryName);
            string extension = Path.GetExtension(entryName);
            int copyNumber = 1;

            while (true)
            {
                string suffix = copyNumber == 1 ? " (copy)" : $" (copy {copyNumber})";
                string candidateName = fileName + suffix + extension;
                string candidatePath = string.IsNullOrWhiteSpace(directoryPath)
                    ? candidateName
                    : directoryPath + "/" + candidateName;

                if (!reserved.Contains(NormalizeArchivePath(candidatePath)))
                {
                    return candidatePath;
                }

                copyNumber++;
            }
        }

        /// <summary>
        /// Null becomes empty, backslashes become slashes, and leading slashes are removed; for
        /// example, "\dir\a.txt" becomes "dir/a.txt". ".." segments are left as they are.
        /// </summary>
        private static string NormalizeArchivePath(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
        }
    }
}
