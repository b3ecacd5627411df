/*
 * Extracts one archive file into a destination folder. The route depends on the file's kind: disc
 * and virtual-disk images go through DiscUtils, cabinet files through CabInfo, tar files (plain or
 * compressed with gzip, bzip2, xz or LZW) through SharpCompress, and SQX archives through
 * SqxExtractor. ZIP files are handled inline with SharpZipLib, and anything else goes to 7-Zip.
 * Each route lists entries first, filters them by an optional folder prefix and an optional
 * selection list, and strips an optional base path. It then streams each entry to disk, reporting
 * to the interaction object and calling its checkpoint between entries and chunks. The Password
 * property is shared state: PrepareAsync and the ZIP, 7-Zip and SQX routes replace it whenever the
 * user enters a new password, so later calls on the same instance reuse it.
 */
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Deployment.Compression.Cab;
using SevenZip;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors.Xz;
using SharpCompress.Readers;
using System.IO;
using System.Reflection;

namespace PridaRo.Utils
{
    /// <summary>
    /// Each instance is bound to one archive path fixed at construction. Callers either call
    /// PrepareAsync for a staged extraction, or call ExtractAllFromZip directly, which dispatches
    /// to the other routes by file kind.
    /// </summary>
    internal sealed class ArchiveExtractionService
    {
        /// <summary>
        /// Set once in the constructor. Every route reopens the file from this path instead of
        /// sharing an open stream.
        /// </summary>
        private readonly string ArchivePath;
        /// <summary>
        /// When false, the ISO boot catalog is not read. Boot images passed to the constructor are
        /// still in isoBootImages and are still written out by the disc route.
        /// </summary>
        private readonly bool includeBootImages;
        /// <summary>
        /// Only the ZIP route reads this, and it copies it into a local. Choices the user makes in
        /// the password prompt change that local, not this field.
        /// </summary>
        private bool ApplyPasswordToAll;
        /// <summary>
        /// Starts as the constructor argument. It is overwritten whenever the user supplies a
        /// password in PrepareAsync or in the ZIP, 7-Zip or SQX routes, so a caller can read back
        /// the password that worked.
        /// </summary>
        internal string Password { get; private set; }

        /// <summary>
        /// Keyed by image path, ignoring case. Images read from an ISO boot catalog replace any
        /// constructor-supplied image with the same path.
        /// </summary>
        private readonly Dictionary<string, IsoBootImage> isoBootImages =
            new(StringComparer.OrdinalIgnoreCase);

        internal ArchiveExtractionService(
            string archivePath,
            string password = null,
            bool applyPasswordToAll = true,
            bool includeBootImages = true,
            IReadOnlyList<IsoBootImage> bootImages = null)
        {
            // Runs before any field is assigned, so if it throws, no instance is created.
            ReleaseChannel.RequireArchiveSupport(archivePath);
            ArchivePath = archivePath;
            Password = password;
            ApplyPasswordToAll = applyPasswordToAll;
            this.includeBootImages = includeBootImages;
            // A null list counts as empty. When two images share a path, the later one wins.
            foreach (var image in bootImages ?? Array.Empty<IsoBootImage>())
                isoBootImages[image.Path] = image;
        }

        /// <summary>
        /// Makes sure 7-Zip-handled archives can be opened with the current password before
        /// extracting everything into the staging folder. Stage progress goes to the interaction's
        /// ReportStagePercent callback. Checkpoints run before the probe and after extraction.
        /// </summary>
        internal async Task PrepareAsync(string staging, IExtractionInteraction interaction)
        {
            await interaction.CheckpointAsync();
            // Only files that match none of the ZIP, CAB, ISO, tar or SQX checks are probed.
            // ExtractAllFromZip sends such files to ExtractAllFromSevenZip, which builds its
            // extractor from the Password stored here.
            if (!FileUtils.IsZipType(ArchivePath) && !FileUtils.IsCabType(ArchivePath) &&
                !FileUtils.IsISOType(ArchivePath) && !IsTarArchivePath(ArchivePath) &&
                !FileUtils.IsSqxType(Path.GetExtension(ArchivePath)))
            {
                // The native library location must be set before any SevenZipExtractor is
                // constructed in this block.
                SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("ShellExtraction"));
                // Sent to the prompt as true only for the first request. It becomes false after an
                // attempt has failed.
                var firstTry = true;
            while (true)
            {
                try
                {
                    // An empty or null password uses the constructor without a password argument.
                    using var probe = string.IsNullOrEmpty(Password)
                        ? new SevenZipExtractor(ArchivePath)
                        : new SevenZipExtractor(ArchivePath, Password);
                    // Reading the entry list makes 7-Zip open the archive, so a wrong password or
                    // unreadable file throws here instead of partway through extraction.
                    _ = probe.ArchiveFileData.Count;
                    break;
                }
                catch (SevenZipException)
                {
                    // Any SevenZipException leads to a prompt, not only password errors. The loop
                    // keeps asking until the archive opens or the user gives up.
                    var result = await interaction.RequestPasswordAsync(Path.GetFileName(ArchivePath), true, firstTry);
                    // Skip makes no sense for the archive as a whole, so Skip, Cancel and a blank
                    // password all end the preparation with OperationCanceledException.
                    if (result.Cancel || result.Skip || string.IsNullOrEmpty(result.Password))
                        throw new OperationCanceledException();
                    // Stored on the property so the retry and the later ExtractAllFromSevenZip
                    // call both use it.
                    Password = result.Password;
                    firstTry = false;
                }
            }
            }
            // Routes that report through IProgress (disc images, virtual disks and SQX) feed the
            // stage percent. The other routes report only through the interaction object. Null
            // per-file progress means progFile reports are dropped.
            await ExtractAllFromZip(
                new CallbackProgress<int>(interaction.ReportStagePercent),
                null,
                interaction,
                staging);
            await interaction.CheckpointAsync();
        }

        /// <summary>
        /// Thin wrapper so the extraction loops share one call for pause or stop handling.
        /// </summary>
        private static Task CheckExtractionControlAsync(IExtractionInteraction interaction)
            => interaction.CheckpointAsync();

        /// <summary>
        /// Wrapper that forwards the entry name, the current apply-to-all choice and whether this
        /// is the first attempt for that entry.
        /// </summary>
        private static Task<ExtractionPasswordResult> AskExtractionPasswordOnUiAsync(
            IExtractionInteraction interaction,
            string entry,
            bool applyToAll,
            bool firstTry = true)
            => interaction.RequestPasswordAsync(entry, applyToAll, firstTry);

        /// <summary>
        /// Returns true when no prompt is needed: the archive cannot be opened for listing (null),
        /// no listed entry is encrypted, or a password is already stored. Otherwise it asks once
        /// and returns false on cancel, skip or a blank password. The password is not verified
        /// here; SqxExtractor meets it later.
        /// </summary>
        private async Task<bool> EnsureSqxPasswordAsync(string entry, IExtractionInteraction interaction)
        {
            // A null listing is treated as "no password needed"; extraction itself decides what
            // happens next.
            using var archive = SqxArchive.OpenForListing(ArchivePath);
            if (archive is null || !archive.ReadEntries().Any(item => item.Encrypted) || !string.IsNullOrEmpty(Password))
                return true;

            // Only one prompt is shown. There is no retry loop like the ZIP and 7-Zip routes have.
            var result = await interaction.RequestPasswordAsync(entry, true, true);
            if (result.Cancel || result.Skip || string.IsNullOrEmpty(result.Password))
                return false;

            Password = result.Password;
            return true;
        }

        /// <summary>
        /// Copies a stream with a pooled buffer, calling the checkpoint once per chunk. Used for
        /// entries under 1 MiB, where per-chunk progress is not reported.
        /// </summary>
        private static async Task CopyExtractionStreamAsync(Stream source, Stream destination, IExtractionInteraction interaction)
        {
            // Requests 256 × 1024 = 262144 bytes. The pool may hand back a larger array, and the
            // whole array is used as the read window.
            var buffer = System.Buffers.ArrayPool<byte>.Shared.Rent(256 * 1024);
            try
            {
                int read;
                while ((read = await source.ReadAsync(buffer.AsMemory())) > 0)
                {
                    // The checkpoint sits between read and write. If it throws, the destination
                    // keeps only the chunks written so far.
                    await interaction.CheckpointAsync();
                    await destination.WriteAsync(buffer.AsMemory(0, read));
                }
            }
            finally
            {
                // Returned in finally, so the buffer goes back to the pool even when a checkpoint
                // or write throws.
                System.Buffers.ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        /// <summary>
        /// Public entry point for every archive kind, despite its name. Only ZIP files are
        /// extracted in this method. The first matching check wins, so a name like "x.tar.gz"
        /// reaches the tar route before the ZIP test is made.
        /// </summary>
        public async Task ExtractAllFromZip(IProgress<int> progress, IProgress<int> progFile,
            IExtractionInteraction prgDialog, string DestPath, bool CrcCheck = false,
            bool IgnoreMacOsMetadata = false, string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null, string selectedItemsBasePath = "")
        {
            // Files that count as both ISO and WIM skip the disc route and fall through to the
            // later checks.
            if (FileUtils.IsISOType(ArchivePath) && !FileUtils.IsWimType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromDiscImage(progress, progFile, prgDialog, DestPath, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            if (FileUtils.IsCabType(ArchivePath))
            {
                await ExtractAllFromCab(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            if (IsTarArchivePath(ArchivePath))
            {
                await ExtractAllFromTar(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            if (FileUtils.IsSqxType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromSqx(progress, progFile, prgDialog, DestPath, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            if (!FileUtils.IsZipType(ArchivePath))
            {
                await ExtractAllFromSevenZip(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            // Created before the using block but disposed by it, together with every entry stream
            // opened from it.
            var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(ArchivePath);
            // Gives a forward-slash path with no leading or trailing slash, for example "\docs\"
            // becomes "docs".
            var folderFilter = NormalizeArchiveFolderPath(folderPath);

            using (zip)
            {
                long i = 0;
                // The entry list is built up front so the total is known for progress before
                // anything is written.
                var zipEntries = zip.Cast<ZipEntry>().Where(entry => ShouldExtractRequestedEntry(entry?.Name, folderFilter,
                    selectedArchivePaths)).ToList();
                long iMax = zipEntries.Count;
                long iCrcCheckedOk = 0;
                prgDialog.SetTotalEntries(iMax);

                // Local copies let the loop track per-entry password state. Password is still
                // updated alongside, so the caller can read back the latest value.
                var extractionPassword = Password;
                var applyPasswordToAll = ApplyPasswordToAll;
                // True means the next encrypted entry reuses extractionPassword without asking.
                var hasPasswordForCurrentEntry = !string.IsNullOrEmpty(extractionPassword);
                // The loop runs on a thread-pool thread. The interaction object is called from
                // there throughout.
                await Task.Run(async () =>
                {
                    foreach (ZipEntry entry in zipEntries)
                    {
                        await CheckExtractionControlAsync(prgDialog);
                        // Skipped metadata entries do not increase the progress counter.
                        if (IgnoreMacOsMetadata && IsMacOsMetadataEntry(entry.Name))
                            continue;

                        // The entry name passes through ExtractionPathSafety.RelativePath and then
                        // loses the selected base prefix, for example "proj/src/a.cs" with base
                        // "proj" becomes "src/a.cs".
                        string extractedEntryPath = GetExtractionEntryPath(entry.Name, selectedItemsBasePath);
                        // The parent folder is created for every entry, directory or file, before
                        // anything is written to it.
                        new System.IO.FileInfo(System.IO.Path.Combine(DestPath, extractedEntryPath)).Directory.Create();

                        if (entry.IsDirectory)
                        {
                            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DestPath, extractedEntryPath));
                            prgDialog.RecordExtractedEntry(entry.Name, isDirectory: true);
                            i++;
                            prgDialog.UpdateProgress(i, iMax);
                        }
                        else
                        {
                            // Sent to the prompt as true only on the first request for this entry.
                            // It becomes false after a failed attempt.
                            var firstEncryptedTry = true;
                            while (true)
                            {
                                // Password handling applies only to encrypted entries. Plain
                                // entries go straight to GetInputStream.
                                if (entry.IsCrypted)
                                {
                                    if (!hasPasswordForCurrentEntry)
                                    {
                                        var result = await AskExtractionPasswordOnUiAsync(prgDialog, entry.Name, applyPasswordToAll, firstEncryptedTry);
                                        if (result.Cancel) throw new OperationCanceledException();
                                        // Skip leaves the retry loop without writing the file. The
                                        // entry is still counted as done below.
                                        if (result.Skip) break;
                                        // A blank password is treated like Cancel, which stops the
                                        // whole extraction.
                                        if (string.IsNullOrEmpty(result.Password)) throw new OperationCanceledException();
                                        extractionPassword = result.Password;
                                        Password = extractionPassword;
                                        applyPasswordToAll = result.ApplyToAll;
                                    }
                                    // The password is set on the ZipFile object itself, so it must
                                    // be in place before GetInputStream is called for this entry.
                                    zip.Password = extractionPassword;
                                }

                                try
                                {
                                    using var zStream = zip.GetInputStream(entry);
                                    // Only file entries are written. Any other kind of entry still
                                    // passes the password step and is counted.
                                    if (entry.IsFile)
                                    {
                                        long totalBytesRead = 0;
                                        long entrySize = entry.Size;
                                        // The buffer is allocated only for entries of 1 MiB or
                                        // more. Smaller entries use the pooled copy helper.
                                        byte[] buffer = new byte[0];
                                        // 1024 × 1024 = 1048576 bytes is the cut-off. An entry of
                                        // exactly 1048576 bytes takes the chunked path.
                                        if (entrySize >= (1024 * 1024))
                                            buffer = new byte[256232];

                                        prgDialog.SetCurrentEntry(entry.Name);
                                        // Forward slashes from the ZIP name become backslashes
                                        // before the file is created.
                                        string DestEntryName = System.IO.Path.Combine(DestPath, extractedEntryPath).Replace('/', '\\');
                                        // The stored CRC is formatted as eight uppercase hex
                                        // digits, for example 0x1A2B3C4D becomes "1A2B3C4D". It is
                                        // compared later without regard to case.
                                        string entryCrc = entry.Crc.ToString("X8");

                                        if (entrySize < (1024 * 1024))
                                        {
                                            using var outFile = System.IO.File.Create(DestEntryName);
                                            // Small files are reported complete before copying, so
                                            // their file progress jumps straight to 100 percent.
                                            prgDialog.UpdateFileProgress(entrySize, entrySize);
                                            await CopyExtractionStreamAsync(zStream, outFile, prgDialog);
                                        }
                                        else
                                        {
                                            using var outFile = System.IO.File.Create(DestEntryName);
                                            totalBytesRead = 0;
                                            int bytesRead;

                                            // Reports progress after every read. For a 3 MiB entry
                                            // (3145728 bytes), the first full read gives 256232 of
                                            // 3145728, about 8 percent.
                                            while ((bytesRead = await zStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                            {
                                                await CheckExtractionControlAsync(prgDialog);
                                                totalBytesRead += bytesRead;
                                                prgDialog.UpdateFileProgress(totalBytesRead, entrySize);
                                                await outFile.WriteAsync(buffer, 0, bytesRead);
                                            }
                                        }

                                        // Both outFile variables are disposed when their blocks
                                        // end, so the timestamp is set after every write has
                                        // happened.
                                        System.IO.File.SetLastWriteTime(DestEntryName, entry.DateTime);
                                        prgDialog.RecordExtractedEntry(entry.Name);
                                        if (CrcCheck)
                                        {
                                            // The written file is hashed again and counted only
                                            // when its CRC matches the one stored in the archive.
                                            string outputFileCrc = await CryptoUtils.CRC32Hash(DestEntryName);
                                            if (entryCrc.Equals(outputFileCrc, StringComparison.CurrentCultureIgnoreCase))
                                                iCrcCheckedOk++;
                                        }
                                    }
                                    // Depends on this entry alone. After an unencrypted entry it
                                    // becomes false, so the next encrypted entry prompts again.
                                    // After an encrypted one, it follows the apply-to-all choice.
                                    hasPasswordForCurrentEntry = entry.IsCrypted && applyPasswordToAll;
                                    break;
                                }
                                catch (ICSharpCode.SharpZipLib.Zip.ZipException) when (entry.IsCrypted)
                                {
                                    // Clearing this forces a new prompt on the retry, marked as
                                    // not the first attempt.
                                    hasPasswordForCurrentEntry = false;
                                    firstEncryptedTry = false;
                                    // Any partly written output is removed before retrying. A
                                    // failed delete is ignored, and the retry's File.Create
                                    // truncates the file anyway.
                                    var failedEntryPath = System.IO.Path.Combine(DestPath, extractedEntryPath).Replace('/', '\\');
                                    try
                                    {
                                        if (System.IO.File.Exists(failedEntryPath))
                                            System.IO.File.Delete(failedEntryPath);
                                    }
                                    catch
                                    {
                                    }
                                    // Goes back to the top of the retry loop for the same entry.
                                    continue;
                                }
                            }

                            // Reached after success or Skip. Skipped encrypted entries therefore
                            // count toward the total.
                            i++;
                            prgDialog.UpdateProgress(i, iMax);
                            prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Opens the tar through OpenTarArchive, which may decompress it to a temporary file first.
        /// It then streams each entry that stays inside the destination, skipping entries whose
        /// resolved path leaves it.
        /// </summary>
        private async Task ExtractAllFromTar(IProgress<int> progress, IProgress<int> progFile,
            IExtractionInteraction prgDialog, string DestPath, bool CrcCheck = false, string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null, string selectedItemsBasePath = "")
        {
            // OpenTarArchive returns null on any failure. That null becomes an
            // InvalidDataException carrying the localized message.
            using var tarArchive = OpenTarArchive(ArchivePath)
                ?? throw new InvalidDataException(StringUtils.GetResString("extractionTarUnreadable"));
            var folderFilter = NormalizeArchiveFolderPath(folderPath);
            // Entry.Key is the entry's path inside the tar and is used for filtering, naming and
            // recording.
            var tarEntries = tarArchive.Entries.Where(entry => ShouldExtractRequestedEntry(entry?.Key, folderFilter, selectedArchivePaths)).ToList();
            long i = 0;
            long iMax = tarEntries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);

            await Task.Run(async () =>
            {
                foreach (IArchiveEntry entry in tarEntries)
                {
                    await CheckExtractionControlAsync(prgDialog);
                    // Null or nameless entries are skipped without advancing the progress count.
                    if (entry == null || string.IsNullOrWhiteSpace(entry.Key))
                        continue;

                    // Both separator kinds become the platform separator before combining with the
                    // destination.
                    string entryName = GetExtractionEntryPath(entry.Key, selectedItemsBasePath)
                        .Replace('/', Path.DirectorySeparatorChar)
                        .Replace('\\', Path.DirectorySeparatorChar);
                    // GetFullPath resolves ".." segments. The root gets a trailing separator so
                    // that "C:\out2\x" is not taken as lying inside "C:\out".
                    string destEntryName = Path.GetFullPath(Path.Combine(DestPath, entryName));
                    string safeDestRoot = Path.GetFullPath(DestPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                        + Path.DirectorySeparatorChar;
                    // Entries resolving outside the destination are dropped silently and not
                    // counted.
                    if (!destEntryName.StartsWith(safeDestRoot, StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(destEntryName);
                        prgDialog.RecordExtractedEntry(entry.Key, isDirectory: true);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));
                        // A fresh buffer is made per file. Files under 1 MiB don't use it because
                        // they go through the pooled copy.
                        byte[] buffer = new byte[256232];
                        long totalBytesRead = 0;
                        long entrySize = entry.Size;

                        prgDialog.SetCurrentEntry(entry.Key);

                        // Both streams close at the end of this block, before the timestamp is
                        // set.
                        using (Stream tarStream = entry.OpenEntryStream())
                        using (var outFile = File.Create(destEntryName))
                        {
                            if (entrySize < 1024 * 1024)
                            {
                                prgDialog.UpdateFileProgress(entrySize, entrySize);
                                await CopyExtractionStreamAsync(tarStream, outFile, prgDialog);
                            }
                            else
                            {
                                int bytesRead;
                                while ((bytesRead = await tarStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    await CheckExtractionControlAsync(prgDialog);
                                    totalBytesRead += bytesRead;
                                    prgDialog.UpdateFileProgress(totalBytesRead, entrySize);
                                    await outFile.WriteAsync(buffer, 0, bytesRead);
                                }
                            }
                        }

                        // The timestamp is applied only when the tar header provides one.
                        if (entry.LastModifiedTime.HasValue)
                            File.SetLastWriteTime(destEntryName, entry.LastModifiedTime.Value);

                        prgDialog.RecordExtractedEntry(entry.Key);
                        if (CrcCheck)
                            iCrcCheckedOk++;
                    }

                    i++;
                    prgDialog.UpdateProgress(i, iMax);
                    prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                }
            });
        }

        /// <summary>
        /// One extractor, opened with the password known at the start, lists the entries and
        /// extracts unencrypted files. Each attempt at an encrypted file opens a new extractor with
        /// the current Password. Wrong passwords trigger a prompt and a retry.
        /// </summary>
        private async Task ExtractAllFromSevenZip(IProgress<int> progress, IProgress<int> progFile,
            IExtractionInteraction prgDialog, string DestPath, bool CrcCheck = false, string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null, string selectedItemsBasePath = "")
        {
            // The native 7-Zip library path must be set before the extractor below is constructed.
            SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("ExtractAllFromSevenZip"));
            using var extractor = string.IsNullOrEmpty(Password) ? new SevenZipExtractor(ArchivePath) : new SevenZipExtractor(ArchivePath, Password);
            var folderFilter = NormalizeArchiveFolderPath(folderPath);
            // Filters on the display path, so nameless single-stream entries (such as the content
            // of a .gz) still get a usable name.
            var entries = extractor.ArchiveFileData.Where(entry => ShouldExtractRequestedEntry(GetSevenZipEntryDisplayPath(entry), folderFilter,
                selectedArchivePaths)).ToList();
            long i = 0;
            long iMax = entries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);
            // Starts as true regardless of the ApplyPasswordToAll field. Only the prompt's answer
            // changes it.
            var applyPasswordToAll = true;
            // A stored password means the first encrypted entry is tried without asking.
            var hasPasswordForEntry = !string.IsNullOrEmpty(Password);

            await Task.Run(async () =>
            {
                foreach (ArchiveFileInfo entry in entries)
                {
                    await CheckExtractionControlAsync(prgDialog);
                    string archiveEntryName = GetSevenZipEntryDisplayPath(entry);
                    if (string.IsNullOrWhiteSpace(archiveEntryName))
                        continue;

                    string entryName = GetExtractionEntryPath(archiveEntryName, selectedItemsBasePath);
                    // Unlike the other routes, the current-entry display gets the base-stripped
                    // path here.
                    prgDialog.SetCurrentEntry(entryName);

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(Path.Combine(DestPath, entryName));
                        prgDialog.RecordExtractedEntry(archiveEntryName, isDirectory: true);
                    }
                    else
                    {
                        string destEntryName = Path.Combine(DestPath, entryName);
                        // The parent folder is created before the retry loop, so a skipped entry
                        // may leave an empty folder.
                        Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));

                        var firstEncryptedTry = true;
                        while (true)
                        {
                            // Prompts only for encrypted entries when no password is remembered
                            // from an earlier entry.
                            if (entry.Encrypted && !hasPasswordForEntry)
                            {
                                var result = await AskExtractionPasswordOnUiAsync(prgDialog, archiveEntryName, applyPasswordToAll, firstEncryptedTry);
                                if (result.Cancel) throw new OperationCanceledException();
                                if (result.Skip) break;
                                if (string.IsNullOrEmpty(result.Password)) throw new OperationCanceledException();
                                Password = result.Password;
                                applyPasswordToAll = result.ApplyToAll;
                            }

                            try
                            {
                                // File.Create truncates, so every retry starts from an empty file.
                                using (var outFile = File.Create(destEntryName))
                                {
                                    if (entry.Encrypted)
                                    {
                                        // A new extractor is needed because the outer one was
                                        // built with the password known before any prompt.
                                        using var encryptedExtractor = new SevenZipExtractor(ArchivePath, Password);
                                        encryptedExtractor.ExtractFile(entry.FileName, outFile);
                                    }
                                    else
                                    {
                                        extractor.ExtractFile(entry.FileName, outFile);
                                    }
                                }
                                File.SetLastWriteTime(destEntryName, entry.LastWriteTime);
                                prgDialog.RecordExtractedEntry(archiveEntryName);
                                // Same rule as the ZIP route: the password is remembered only
                                // after an encrypted success with apply-to-all chosen.
                                hasPasswordForEntry = entry.Encrypted && applyPasswordToAll;
                                break;
                            }
                            catch (SevenZipException) when (entry.Encrypted)
                            {
                                hasPasswordForEntry = false;
                                firstEncryptedTry = false;
                                if (File.Exists(destEntryName))
                                    File.Delete(destEntryName);
                            }
                        }

                        // Counts entries whose output file exists after the retry loop.
                        if (CrcCheck && File.Exists(destEntryName))
                            iCrcCheckedOk++;
                    }

                    i++;
                    prgDialog.UpdateProgress(i, iMax);
                    prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                }
            });
        }

        /// <summary>
        /// Lists files through CabInfo and reads each one with CabInfo.OpenRead, using a backslash
        /// name built from the entry's folder and file name.
        /// </summary>
        private async Task ExtractAllFromCab(IProgress<int> progress, IProgress<int> progFile,
            IExtractionInteraction prgDialog, string DestPath, bool CrcCheck = false, string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null, string selectedItemsBasePath = "")
        {
            var cabInfo = new CabInfo(ArchivePath);
            var folderFilter = NormalizeArchiveFolderPath(folderPath);
            // The folder filter and selection are matched against the combined folder-plus-name
            // path from GetCabEntryArchivePath.
            var cabEntries = cabInfo.GetFiles().Where(entry => ShouldExtractRequestedEntry(GetCabEntryArchivePath(entry), folderFilter,
                selectedArchivePaths)).ToList();
            long i = 0;
            long iMax = cabEntries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);

            await Task.Run(async () =>
            {
                foreach (CabFileInfo entry in cabEntries)
                {
                    await CheckExtractionControlAsync(prgDialog);
                    // Entries without a name are skipped and not counted.
                    if (entry == null || string.IsNullOrWhiteSpace(entry.Name))
                        continue;

                    string entryName = GetExtractionEntryPath(GetCabEntryArchivePath(entry), selectedItemsBasePath);
                    string destEntryName = Path.Combine(DestPath, entryName);
                    Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));
                    byte[] buffer = new byte[256232];
                    long totalBytesRead = 0;
                    long entrySize = entry.Length;

                    prgDialog.SetCurrentEntry(entryName);

                    // CabInfo.OpenRead is given the backslash form of the entry path; the
                    // destination is created only once the source stream is open.
                    using (Stream cabStream = cabInfo.OpenRead(GetCabEntryOpenName(entry)))
                    using (var outFile = File.Create(destEntryName))
                    {
                        if (entrySize < 1024 * 1024)
                        {
                            prgDialog.UpdateFileProgress(entrySize, entrySize);
                            await CopyExtractionStreamAsync(cabStream, outFile, prgDialog);
                        }
                        else
                        {
                            int bytesRead;
                            while ((bytesRead = await cabStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await CheckExtractionControlAsync(prgDialog);
                                totalBytesRead += bytesRead;
                                prgDialog.UpdateFileProgress(totalBytesRead, entrySize);
                                await outFile.WriteAsync(buffer, 0, bytesRead);
                            }
                        }
                    }

                    File.SetLastWriteTime(destEntryName, entry.LastWriteTime);
                    prgDialog.RecordExtractedEntry(entryName);
                    // Attribute failures are ignored, so a file whose attributes cannot be applied
                    // still counts as extracted.
                    try
                    {
                        File.SetAttributes(destEntryName, entry.Attributes);
                    }
                    catch
                    {
                    }

                    if (CrcCheck)
                        iCrcCheckedOk++;

                    i++;
                    prgDialog.UpdateProgress(i, iMax);
                    prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                }
            });
        }

        /// <summary>
        /// Asks for a password if needed, then runs SqxExtractor.ExtractArchive on the whole
        /// archive in the background. It polls the destination every 200 ms to count listed entries
        /// that have appeared on disk, and turns that count into progress.
        /// </summary>
        private async Task ExtractAllFromSqx(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string destinationPath,
            string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null,
            string selectedItemsBasePath = "")
        {
            // On refusal this route returns normally and sets HasCanceled, while the other routes
            // throw OperationCanceledException.
            if (!await EnsureSqxPasswordAsync(Path.GetFileName(ArchivePath), prgDialog))
            {
                prgDialog.HasCanceled = true;
                return;
            }

            var folderFilter = NormalizeArchiveFolderPath(folderPath);
            List<SqxEntry> entries;
            using (var listing = SqxArchive.OpenForListing(ArchivePath))
            {
                // A null listing gives an empty list. The extraction below still runs on the whole
                // archive.
                entries = listing?
                    .ReadEntries()
                    .Where(entry => ShouldExtractRequestedEntry(entry?.Name, folderFilter, selectedArchivePaths))
                    .ToList() ?? [];
            }
            // At least 1, so the percent below never divides by zero. With no listed entries,
            // totalEntries is 1.
            var totalEntries = Math.Max(entries.Count, 1);
            // Each name passes through ExtractionPathSafety.RelativePath before anything is
            // extracted, so an exception from it stops the route before the extractor starts.
            foreach (var entry in entries)
                ExtractionPathSafety.RelativePath(entry.Name);
            prgDialog.SetTotalEntries(totalEntries);
            prgDialog.SetCurrentEntry(Path.GetFileName(ArchivePath));
            progress?.Report(0);
            progFile?.Report(0);

            // The extractor receives only the archive path, destination and password. The filtered
            // entry list serves only for progress and recording.
            var extractionTask = Task.Run(() => SqxExtractor.ExtractArchive(ArchivePath, destinationPath, Password));
            var lastCompleted = 0L;

            while (!extractionTask.IsCompleted)
            {
                // Counts paths that already exist under the destination; repeated on every poll.
                var completed = CountExtractedSqxEntries(entries, destinationPath);
                if (completed != lastCompleted)
                {
                    lastCompleted = completed;
                    // Math.Round uses banker's rounding. For example, 1 of 8 gives 12.5, which
                    // rounds to 12, and 3 of 8 gives 37.5, which rounds to 38.
                    var percent = (int)Math.Min(100, Math.Round(completed * 100.0 / totalEntries));
                    progress?.Report(percent);
                    progFile?.Report(percent);
                    prgDialog.UpdateProgress(completed, totalEntries, updateBar: false);
                    // Shows the entry at index "completed", clamped to the last index. For
                    // example, with 8 entries and 3 done it shows entries[3], and with 8 done it
                    // shows entries[7].
                    var currentEntry = entries.ElementAtOrDefault((int)Math.Min(completed, Math.Max(entries.Count - 1, 0)));
                    if (currentEntry is not null)
                        prgDialog.SetCurrentEntry(currentEntry.Name);
                }

                // The delay sets the polling interval. It also keeps the loop from spinning while
                // the background task runs.
                await Task.Delay(200);
            }

            // Awaiting the finished task rethrows any exception SqxExtractor raised.
            await extractionTask;

            foreach (var entry in entries)
            {
                // After extraction, each listed entry found on disk is recorded, with its
                // directory flag taken from whether a folder exists at that path.
                var destination = Path.Combine(destinationPath, entry.Name.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(destination) || Directory.Exists(destination))
                    prgDialog.RecordExtractedEntry(entry.Name, Directory.Exists(destination));
            }

            progress?.Report(100);
            progFile?.Report(100);
            prgDialog.UpdateProgress(totalEntries, totalEntries, updateBar: false);
            // Marks the file bar full, since this route has no per-file byte progress.
            prgDialog.UpdateFileProgress(1, 1);
        }

        /// <summary>
        /// Scans every listed entry on each call. The cost grows with the entry count times two
        /// file-system checks per poll.
        /// </summary>
        private static long CountExtractedSqxEntries(IEnumerable<SqxEntry> entries, string destinationPath)
        {
            long completed = 0;
            foreach (var entry in entries)
            {
                var destination = Path.Combine(destinationPath, entry.Name.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(destination) || Directory.Exists(destination))
                    completed++;
            }
            return completed;
        }

        /// <summary>
        /// Virtual-disk extensions go to ExtractAllFromVirtualDisk. Other images are opened as one
        /// stream, their file system is detected, and boot images may be added from the boot
        /// catalog. Everything is then written through ExtractDiscFileSystemAsync.
        /// </summary>
        private async Task ExtractAllFromDiscImage(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string destPath,
            string folderPath,
            IEnumerable<string> selectedArchivePaths,
            string selectedItemsBasePath)
        {
            var folderFilter = NormalizeArchiveFolderPath(folderPath);
            // The destination is created even if no entry ends up extracted.
            Directory.CreateDirectory(destPath);
            if (FileUtils.IsVMType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromVirtualDisk(progress, progFile, prgDialog, destPath, folderFilter,
                    selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            await Task.Run(async () =>
            {
                // The same stream serves the file system reader, the boot catalog reader and the
                // boot image copies. It stays open until the whole lambda finishes.
                await using var imageStream = File.OpenRead(ArchivePath);
                // Null means no supported file system was found, which becomes an
                // InvalidDataException.
                using var fileSystem = TryDetectFileSystem(imageStream);
                if (fileSystem == null)
                    throw new InvalidDataException(StringUtils.GetResString("extractionDiscFilesystemMissing"));

                // O prefixo evita colisao com qualquer conteudo real do disco.
                if (includeBootImages)
                {
                    var bootDirectory = "[Boot]";
                    var suffix = 2;
                    // If the disc already has a file or folder named "[Boot]", it tries "[Boot
                    // 2]", then "[Boot 3]", and so on until the name is free.
                    while (fileSystem.DirectoryExists(bootDirectory) || fileSystem.FileExists(bootDirectory))
                        bootDirectory = $"[Boot {suffix++}]";
                    // Catalog images are added under the chosen folder and replace any same-path
                    // image given to the constructor.
                    foreach (var image in IsoBootCatalog.Read(imageStream, bootDirectory))
                        isoBootImages[image.Path] = image;
                }

                // The image stream is passed as the boot source so boot images can be read
                // straight from the disc file.
                await ExtractDiscFileSystemAsync(
                    fileSystem,
                    progress,
                    progFile,
                    prgDialog,
                    destPath,
                    folderFilter,
                    selectedArchivePaths,
                    selectedItemsBasePath,
                    isoBootImages.Values.ToList(),
                    imageStream);
            });
        }

        /// <summary>
        /// Opens the virtual disk and collects every file system found on every physical volume.
        /// When there is more than one, each is extracted into its own "Volume N" folder. No boot
        /// images are passed on.
        /// </summary>
        private async Task ExtractAllFromVirtualDisk(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string destPath,
            string folderFilter,
            IEnumerable<string> selectedArchivePaths,
            string selectedItemsBasePath)
        {
            await Task.Run(async () =>
            {
                // Registers DiscUtils' disk formats and file systems; this must happen before
                // OpenDisk and DetectFileSystems are called.
                DiscUtils.Complete.SetupHelper.SetupComplete();
                using var disk = DiscUtils.VirtualDisk.OpenDisk(ArchivePath, FileAccess.Read);
                var volumeManager = new DiscUtils.VolumeManager();
                volumeManager.AddDisk(disk);

                var fileSystems = new List<(DiscUtils.VolumeInfo Volume, DiscUtils.FileSystemInfo FileSystem)>();
                foreach (var volumeInfo in volumeManager.GetPhysicalVolumes())
                foreach (var fileSystemInfo in DiscUtils.FileSystemManager.DetectFileSystems(volumeInfo))
                    fileSystems.Add((volumeInfo, fileSystemInfo));

                // A disk with no recognizable file system is rejected with a localized message.
                if (fileSystems.Count == 0)
                    throw new InvalidDataException(StringUtils.GetResString("extractionVirtualFilesystemMissing"));

                // With a single file system, its contents go straight into the destination with no
                // volume folder.
                var useVolumeFolders = fileSystems.Count > 1;

                for (var index = 0; index < fileSystems.Count; index++)
                {
                    var (volumeInfo, fileSystemInfo) = fileSystems[index];
                    using var fileSystem = fileSystemInfo.Open(volumeInfo);
                    // Numbered from 1, so the first detected file system goes to "Volume 1".
                    var volumeFolder = useVolumeFolders ? $"Volume {index + 1}" : string.Empty;
                    var volumeFolderFilter = folderFilter;
                    // The folder filter is routed by volume name. With filter "Volume 2/docs",
                    // volume 1 is skipped and volume 2 is filtered by "docs". With filter "Volume
                    // 2", volume 2 is taken whole. A filter like "docs" matches no volume, so
                    // nothing is extracted when there are several.
                    if (useVolumeFolders && !string.IsNullOrWhiteSpace(folderFilter))
                    {
                        if (folderFilter.Equals(volumeFolder, StringComparison.OrdinalIgnoreCase))
                            volumeFolderFilter = string.Empty;
                        else if (folderFilter.StartsWith(volumeFolder + "/", StringComparison.OrdinalIgnoreCase))
                            volumeFolderFilter = folderFilter.Substring(volumeFolder.Length + 1);
                        else
                            continue;
                    }

                    var volumeDestinationPath = string.IsNullOrEmpty(volumeFolder)
                        ? destPath
                        : Path.Combine(destPath, volumeFolder);
                    // Volumes run one after another, and each call resets the total entry count on
                    // the interaction object.
                    await ExtractDiscFileSystemAsync(
                        fileSystem,
                        progress,
                        progFile,
                        prgDialog,
                        volumeDestinationPath,
                        volumeFolderFilter,
                        selectedArchivePaths,
                        selectedItemsBasePath);
                }
            });
        }

        /// <summary>
        /// Creates every matching directory first, then copies every matching file, including
        /// virtual boot images. Both passes run paths through GetDiscExtractionPath, so anything
        /// outside the destination root is skipped. The boot source stream is needed only when boot
        /// images are given.
        /// </summary>
        private static async Task ExtractDiscFileSystemAsync(
            DiscUtils.DiscFileSystem fileSystem,
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string destPath,
            string folderFilter,
            IEnumerable<string> selectedArchivePaths,
            string selectedItemsBasePath,
            IReadOnlyList<IsoBootImage> bootImages = null,
            Stream bootSource = null)
        {
            // As imagens de boot nao existem como nomes de arquivo no sistema
            // de arquivos do disco. Mantem-as em um mapa separado.
            var virtualFiles = (bootImages ?? Array.Empty<IsoBootImage>())
                .ToDictionary(image => NormalizeArchivePath(image.Path), StringComparer.OrdinalIgnoreCase);

            // DiscUtils paths are filtered with the same folder and selection rules as archive
            // entries.
            var directories = fileSystem.GetDirectories("", "*", SearchOption.AllDirectories)
                .Where(path => ShouldExtractRequestedEntry(path, folderFilter, selectedArchivePaths)).ToList();
            // Boot image keys are added to the real file list, so they are filtered, counted and
            // copied like ordinary files.
            var files = fileSystem.GetFiles("", "*", SearchOption.AllDirectories)
                .Concat(virtualFiles.Keys)
                .Where(path => ShouldExtractRequestedEntry(path, folderFilter, selectedArchivePaths)).ToList();
            // The total covers directories and files. Skipped paths leave the count short of this
            // total.
            long totalEntries = directories.Count + files.Count;
            long completedEntries = 0;
            prgDialog.SetTotalEntries(totalEntries);

            Directory.CreateDirectory(destPath);

            foreach (var imageDirectory in directories)
            {
                await CheckExtractionControlAsync(prgDialog);
                // A null result means the path would land outside destPath, so the entry is
                // skipped and not counted.
                var destinationDirectory = GetDiscExtractionPath(destPath,
                    GetExtractionEntryPath(imageDirectory.TrimStart('\\', '/'), selectedItemsBasePath));
                if (destinationDirectory == null)
                    continue;

                Directory.CreateDirectory(destinationDirectory);
                prgDialog.RecordExtractedEntry(imageDirectory.TrimStart('\\', '/'), isDirectory: true);
                completedEntries++;
                prgDialog.UpdateProgress(completedEntries, totalEntries);
                progress?.Report(GetDiscExtractionPercent(completedEntries, totalEntries));
            }

            // One buffer is reused for every file in this call.
            var buffer = new byte[256232];
            foreach (var imageFile in files)
            {
                await CheckExtractionControlAsync(prgDialog);
                var destinationFile = GetDiscExtractionPath(destPath,
                    GetExtractionEntryPath(imageFile.TrimStart('\\', '/'), selectedItemsBasePath));
                if (destinationFile == null)
                    continue;

                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile));
                // A path found in the boot map becomes a virtual file; otherwise virtualFile stays
                // null and the real file system is used.
                virtualFiles.TryGetValue(NormalizeArchivePath(imageFile), out var virtualFile);
                // File info is read only for real files, because boot images have no entry in the
                // file system.
                var fileInfo = virtualFile == null ? fileSystem.GetFileInfo(imageFile) : null;
                var fileSize = virtualFile?.Length ?? fileInfo.Length;
                long copied = 0;

                prgDialog.SetCurrentEntry(imageFile.TrimStart('\\', '/'));
                prgDialog.UpdateFileProgress(0, fileSize);
                progFile?.Report(0);

                // Boot images are read from the image stream through IsoBootCatalog.OpenImage;
                // real files are read through DiscUtils.
                using (var source = virtualFile == null
                    ? fileSystem.OpenFile(imageFile, FileMode.Open)
                    : IsoBootCatalog.OpenImage(bootSource, virtualFile))
                using (var destination = File.Create(destinationFile))
                {
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await CheckExtractionControlAsync(prgDialog);
                        await destination.WriteAsync(buffer, 0, read);
                        copied += read;
                        prgDialog.UpdateFileProgress(copied, fileSize);
                        // Integer percent of the current file, for example 300 of 1200 bytes gives
                        // 25. A zero-length file reports 100.
                        progFile?.Report(fileSize > 0 ? (int)Math.Min(100, copied * 100 / fileSize) : 100);
                    }
                }

                // Timestamp and attributes are copied only for real files. Failures are ignored,
                // so the file still counts as extracted.
                try
                {
                    if (fileInfo != null)
                    {
                        File.SetLastWriteTime(destinationFile, fileInfo.LastWriteTime);
                        File.SetAttributes(destinationFile, fileInfo.Attributes);
                    }
                }
                catch
                {
                }

                prgDialog.RecordExtractedEntry(imageFile.TrimStart('\\', '/'));
                completedEntries++;
                prgDialog.UpdateProgress(completedEntries, totalEntries);
                progress?.Report(GetDiscExtractionPercent(completedEntries, totalEntries));
            }
        }

        /// <summary>
        /// Uses integer division: 2 of 3 gives 66, and a total of 0 gives 100.
        /// </summary>
        private static int GetDiscExtractionPercent(long completedEntries, long totalEntries)
            => totalEntries > 0 ? (int)Math.Min(100, completedEntries * 100 / totalEntries) : 100;

        /// <summary>
        /// Returns the full destination path, or null when it would leave the root. Leading
        /// separators are trimmed so Path.Combine doesn't treat the entry as rooted. For example,
        /// root "C:\out" with "..\x" resolves to "C:\x", which does not start with "C:\out\", so
        /// the result is null.
        /// </summary>
        private static string GetDiscExtractionPath(string destinationRoot, string imagePath)
        {
            var relativePath = (imagePath ?? string.Empty)
                .Replace('/', Path.DirectorySeparatorChar)
                .Replace('\\', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var rootPath = Path.GetFullPath(destinationRoot)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            var destinationPath = Path.GetFullPath(Path.Combine(rootPath, relativePath));
            return destinationPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) ? destinationPath : null;
        }

        /// <summary>
        /// Uses platform separators and trims them from both ends. On Windows, "/[Boot]/img.bin"
        /// becomes "[Boot]\img.bin". Null or empty input gives "".
        /// </summary>
        private static string NormalizeArchiveFolderKey(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            return path
                .Replace('/', Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Uses forward slashes and trims them from both ends, for example "\docs\sub\" becomes
        /// "docs/sub". Blank input means no filter.
        /// </summary>
        private static string NormalizeArchiveFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return string.Empty;

            return folderPath.Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// An empty folder filter accepts everything. Otherwise the entry must equal the folder or
        /// sit under it. For example, folder "docs" accepts "docs" and "docs/a.txt" but not
        /// "docs2/a.txt".
        /// </summary>
        private static bool ShouldExtractArchiveEntry(string entryPath, string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return true;

            if (string.IsNullOrWhiteSpace(entryPath))
                return false;

            var normalizedEntryPath = entryPath.Replace('\\', '/').TrimStart('/');
            var normalizedFolderPath = NormalizeArchiveFolderPath(folderPath);
            return normalizedEntryPath.Equals(normalizedFolderPath, StringComparison.OrdinalIgnoreCase)
                || normalizedEntryPath.StartsWith(normalizedFolderPath + "/", StringComparison.OrdinalIgnoreCase);
        }

        private static bool ShouldExtractRequestedEntry(string entryPath, string folderPath,
            IEnumerable<string> selectedArchivePaths)
        {
            if (!ShouldExtractArchiveEntry(entryPath, folderPath))
                return false;

            // A null selection accepts every entry that passes the folder filter, while an empty
            // selection accepts none.
            return selectedArchivePaths == null || IsSelectedArchivePath(entryPath, selectedArchivePaths);
        }

        /// <summary>
        /// The base path is stripped only as a whole leading folder. An entry equal to the base
        /// itself, or one like "projX/a", keeps its full path.
        /// </summary>
        private static string GetExtractionEntryPath(string entryPath, string selectedItemsBasePath)
        {
            var normalized = ExtractionPathSafety.RelativePath(entryPath).Replace('\\', '/');
            var basePath = NormalizeArchiveFolderPath(selectedItemsBasePath);
            if (!string.IsNullOrWhiteSpace(basePath) && normalized.StartsWith(basePath + "/", StringComparison.OrdinalIgnoreCase))
                return normalized.Substring(basePath.Length + 1);
            return normalized;
        }

        /// <summary>
        /// Matches when the entry equals a selected path or lies under it, ignoring case. Selecting
        /// "docs" matches "docs/a.txt" but not "docs2".
        /// </summary>
        private static bool IsSelectedArchivePath(string entryName, IEnumerable<string> selectedArchivePaths)
        {
            var normalizedEntryName = ToArchiveSlashPath(entryName);
            foreach (var selectedPath in selectedArchivePaths)
            {
                var normalizedSelectedPath = ToArchiveSlashPath(selectedPath);
                if (normalizedEntryName.Equals(normalizedSelectedPath, StringComparison.OrdinalIgnoreCase) ||
                    normalizedEntryName.StartsWith(normalizedSelectedPath + "/", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Turns platform separators into '/' and trims them from both ends. Null becomes empty.
        /// </summary>
        private static string ToArchiveSlashPath(string path)
            => (path ?? string.Empty)
                .Replace(Path.DirectorySeparatorChar, '/')
                .Replace(Path.AltDirectorySeparatorChar, '/')
                .Trim('/');

        private static string NormalizeArchivePath(string path)
            => NormalizeArchiveFolderKey(path);

        /// <summary>
        /// Entry names that are blank or exactly "???" fall back to a name derived from the archive
        /// file, so single-stream archives still get a usable name.
        /// </summary>
        private string GetSevenZipEntryDisplayPath(ArchiveFileInfo entry)
        {
            var fileName = entry.FileName;
            fileName = string.IsNullOrWhiteSpace(fileName)
                ? string.Empty
                : fileName.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
            if (!string.IsNullOrWhiteSpace(fileName) && fileName != "???")
                return fileName;

            return GetSingleStreamArchiveDisplayName();
        }

        /// <summary>
        /// For .gz, .bz2 and .z files, the outer extension is dropped, for example "notes.txt.gz"
        /// gives "notes.txt". Other extensions keep the whole file name, for example "backup.xz"
        /// stays "backup.xz". An empty name gives "data".
        /// </summary>
        private string GetSingleStreamArchiveDisplayName()
        {
            var archiveName = Path.GetFileName(ArchivePath) ?? string.Empty;
            var extension = Path.GetExtension(archiveName);
            if (extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".bz2", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".z", StringComparison.OrdinalIgnoreCase))
            {
                var innerName = Path.GetFileNameWithoutExtension(archiveName);
                if (!string.IsNullOrWhiteSpace(innerName))
                    return innerName;
            }

            if (!string.IsNullOrWhiteSpace(archiveName))
                return archiveName;

            return "data";
        }

        /// <summary>
        /// Joins the CAB entry's folder and name, then uses platform separators trimmed at both
        /// ends. A null entry gives an empty path.
        /// </summary>
        private static string GetCabEntryArchivePath(CabFileInfo entry)
        {
            if (entry == null)
                return string.Empty;

            var entryName = entry.Name ?? string.Empty;
            var entryPath = entry.Path ?? string.Empty;
            var combinedPath = string.IsNullOrWhiteSpace(entryPath) ? entryName : Path.Combine(entryPath, entryName);
            return combinedPath.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// CabInfo.OpenRead is given a backslash-separated name whatever the platform separator.
        /// </summary>
        private static string GetCabEntryOpenName(CabFileInfo entry)
            => GetCabEntryArchivePath(entry)
                .Replace('/', '\\')
                .Replace(Path.DirectorySeparatorChar, '\\');

        /// <summary>
        /// Matches by file-name suffix, ignoring case. Only these suffixes send a file to the tar
        /// route.
        /// </summary>
        private static bool IsTarArchivePath(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
                return false;

            var fileName = Path.GetFileName(archivePath);
            return fileName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The subset of tar suffixes that need the LZW decompressor in OpenTarArchive.
        /// </summary>
        private static bool IsTarZArchivePath(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
                return false;

            var fileName = Path.GetFileName(archivePath);
            return fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Picks a decompressor from the file-name suffix. A non-seekable result is copied into a
        /// temporary file that deletes itself on close, and the archive is opened over the final
        /// stream, which it then owns. Any failure disposes what was opened and returns null.
        /// </summary>
        private static IArchive OpenTarArchive(string archivePath)
        {
            var fileName = Path.GetFileName(archivePath);
            Stream fileStream = null;
            Stream tarStream = null;
            FileStream seekableTarFile = null;

            try
            {
                // Both variables start on the raw file. A plain .tar keeps this seekable stream
                // and skips the temporary copy.
                tarStream = fileStream = File.OpenRead(archivePath);
                if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new SharpCompress.Compressors.Deflate.GZipStream(
                        fileStream,
                        SharpCompress.Compressors.CompressionMode.Decompress);
                }
                else if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                         || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                         || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new BZip2InputStream(fileStream);
                }
                else if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                         || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                         || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new XZStream(fileStream);
                }
                else if (IsTarZArchivePath(archivePath))
                {
                    // LZW is not seekable, and tar probing requires random access.
                    tarStream = new ICSharpCode.SharpZipLib.Lzw.LzwInputStream(fileStream) { IsStreamOwner = true };
                    // The LZW stream owns the file, so fileStream is cleared to keep the catch
                    // block from disposing it a second time.
                    fileStream = null;
                }

                // Decompressed streams that cannot seek are spooled to disk, since opening the tar
                // needs a seekable stream.
                if (!tarStream.CanSeek)
                {
                    var tempTarPath = Path.Combine(Path.GetTempPath(),
                        Guid.NewGuid().ToString("N") + ".tar");
                    // A new random name with CreateNew keeps clashes out, and DeleteOnClose
                    // removes the file when the archive finally disposes the stream.
                    seekableTarFile = new FileStream(
                        tempTarPath,
                        FileMode.CreateNew,
                        FileAccess.ReadWrite,
                        FileShare.None,
                        bufferSize: 80 * 1024,
                        FileOptions.DeleteOnClose);
                    // The whole tar is decompressed here, synchronously, before any entry is
                    // listed. The temporary file grows to the full uncompressed size.
                    tarStream.CopyTo(seekableTarFile);
                    seekableTarFile.Position = 0;

                    // The decompressor is done with once its output is copied.
                    tarStream.Dispose();

                    tarStream = seekableTarFile;
                    // From here tarStream alone refers to the temporary file, so the catch block
                    // disposes it exactly once.
                    seekableTarFile = null;
                    fileStream = null;
                }

                // With LeaveStreamOpen false, disposing the archive also disposes the stream and
                // deletes any temporary file.
                var archive = ArchiveFactory.OpenArchive(tarStream, new ReaderOptions { LeaveStreamOpen = false });
                fileStream = null;
                return archive;
            }
            catch
            {
                seekableTarFile?.Dispose();
                // Skips disposing tarStream separately when it is the same object as fileStream,
                // so the raw file stream is disposed once.
                if (!ReferenceEquals(tarStream, fileStream))
                    tarStream?.Dispose();
                fileStream?.Dispose();
                // Null lets the caller raise its own localized error.
                return null;
            }
        }

        /// <summary>
        /// Matches a ".DS_Store" file at any depth and the "__MACOSX" folder with everything inside
        /// it, ignoring case. Blank names never match.
        /// </summary>
        private static bool IsMacOsMetadataEntry(string entryName)
        {
            if (string.IsNullOrWhiteSpace(entryName))
                return false;

            var normalized = entryName.Replace('\\', '/').TrimStart('/');
            return normalized.Equals(".DS_Store", StringComparison.OrdinalIgnoreCase) ||
                   normalized.EndsWith("/.DS_Store", StringComparison.OrdinalIgnoreCase) ||
                   normalized.StartsWith("__MACOSX/", StringComparison.OrdinalIgnoreCase) ||
                   normalized.Equals("__MACOSX", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tries UDF first, then ISO 9660, then a fixed list of other file systems. Position is
        /// reset before each probe and before each constructor, since detection reads from the
        /// stream. It returns null when nothing fits.
        /// </summary>
        private DiscUtils.DiscFileSystem TryDetectFileSystem(Stream stream)
        {
            try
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
                // These types are built through reflection from any constructor that takes a
                // single Stream. The first one that does not throw is returned.
                var fsTypes = new List<Type>
                {
                    typeof(DiscUtils.Ntfs.NtfsFileSystem),
                    typeof(DiscUtils.Fat.FatFileSystem),
                    typeof(DiscUtils.Ext.ExtFileSystem),
                    typeof(DiscUtils.HfsPlus.HfsPlusFileSystem),
                    typeof(DiscUtils.Xfs.XfsFileSystem),
                    typeof(DiscUtils.Btrfs.BtrfsFileSystem)
                };
                foreach (var type in fsTypes)
                {
                    try
                    {
                        stream.Position = 0;
                        var ctor = type.GetConstructor(new[] { typeof(Stream) });
                        if (ctor != null)
                        {
                            return (DiscUtils.DiscFileSystem)ctor.Invoke(new object[] { stream });
                        }
                    }
                    catch (Exception) { }
                }
                return null;
            }
            catch (Exception)
            {
                // An error while probing UDF or ISO 9660 also gives null, which the caller turns
                // into its file-system-missing error.
                return null;
            }
        }
    }
}
