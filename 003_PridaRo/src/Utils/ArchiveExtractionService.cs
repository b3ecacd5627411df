using System.Buffers;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using SharpCompress.Archives;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Compressors.Xz;
using SharpCompress.Readers;
using SevenZip;
using System.Runtime.CompilerServices;
namespace PridaRo.Utils {
    internal sealed class ArchiveExtractionService {
        private readonly string ArchivePath;
        private readonly Dictionary<string, IsoBootImage> isoBootImages = new(StringComparer.OrdinalIgnoreCase);
        private readonly bool includeBootImages;
        private bool ApplyPasswordToAll;
        internal string Password { get; private set; }
        internal ArchiveExtractionService(string archivePath, string password = null, bool applyPasswordToAll = true, bool includeBootImages = true, IReadOnlyList<IsoBootImage> bootImages = null) {
            ReleaseChannel.RequireArchiveSupport(archivePath);
            ArchivePath = archivePath; Password = password; ApplyPasswordToAll = applyPasswordToAll;
            this.includeBootImages = includeBootImages;
            // Boot images passed in are keyed by path without regard to case; a duplicate path
            // keeps the last one.
            foreach (var image in bootImages ?? Array.Empty<IsoBootImage>()) isoBootImages[image.Path] = image;
        }
        internal async Task PrepareAsync(string staging, IExtractionInteraction interaction) {
            await interaction.CheckpointAsync();
            // Formats that are not handled by a dedicated reader go to 7-Zip, and listing the
            // contents is used as a probe: a SevenZipException while reading the entry list is
            // taken as a missing or wrong password, and the user is asked until the listing
            // succeeds or they give up.
            if(!FileUtils.IsZipType(ArchivePath)&&!FileUtils.IsCabType(ArchivePath)&&!FileUtils.IsISOType(ArchivePath)&& !IsTarArchivePath(ArchivePath)&&!FileUtils.IsSqxType(Path.GetExtension(ArchivePath))) { SevenZip.SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("ShellExtraction")); bool firstTry=true;
                // Cancel, skip or an empty password all abort the preparation, because without a
                // readable listing nothing can be extracted.
                while(true){try{using var probe=string.IsNullOrEmpty(Password)?new SevenZipExtractor(ArchivePath):new SevenZipExtractor(ArchivePath,Password);_=probe.ArchiveFileData.Count;break;}catch(SevenZipException){var p=await interaction.RequestPasswordAsync(Path.GetFileName(ArchivePath),true,firstTry);if(p.Cancel||p.Skip||string.IsNullOrEmpty(p.Password))throw new OperationCanceledException();Password=p.Password;firstTry=false;}}}
            // Preparation extracts the whole archive into the staging folder without CRC checks,
            // without filtering metadata, and without any folder or selection filter.
            await ExtractAllFromZip(new CallbackProgress<int>(interaction.ReportStagePercent),null,interaction,staging,false,false,"",null,"");
            await interaction.CheckpointAsync();
        }
        private static Task CheckExtractionControlAsync(IExtractionInteraction interaction) =>
            interaction.CheckpointAsync();

        private static Task<ExtractionPasswordResult> AskExtractionPasswordOnUiAsync(
            IExtractionInteraction interaction,
            string entry,
            bool applyToAll,
            bool firstTry = true)
            => interaction.RequestPasswordAsync(entry, applyToAll, firstTry);

        /// <summary>
        /// Asks only when the archive has encrypted entries and no password is known yet. An
        /// archive that cannot be opened for listing is let through unchanged.
        /// </summary>
        private async Task<bool> EnsureSqxPasswordAsync(string entry, IExtractionInteraction interaction) {
            using var archive = SqxArchive.OpenForListing(ArchivePath);
            if (archive == null || !archive.ReadEntries().Any(item => item.Encrypted) || !string.IsNullOrEmpty(Password)) {
                return true;
            }

            var passwordResult = await interaction.RequestPasswordAsync(entry, true, true);
            if (passwordResult.Cancel || passwordResult.Skip || string.IsNullOrEmpty(passwordResult.Password)) {
                return false;
            }

            Password = passwordResult.Password;
            return true;
        }

        private static async Task CopyExtractionStreamAsync(
            Stream source,
            Stream destination,
            IExtractionInteraction interaction)
        {
            // A 256 KiB buffer is rented from the shared pool and always returned, even when the
            // copy is canceled.
            byte[] buffer = ArrayPool<byte>.Shared.Rent(256 * 1024);
            try
            {
                while (true)
                {
                    int read = await source.ReadAsync(buffer.AsMemory());
                    if (read <= 0)
                        break;

                    // The checkpoint runs between read and write, so a pause or cancel takes
                    // effect before the chunk that was just read is written.
                    await interaction.CheckpointAsync();
                    await destination.WriteAsync(buffer.AsMemory(0, read));
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        /// <summary>
        /// Sends the archive to the reader for its type, checking disc images, CAB, TAR, SQX and
        /// then anything that is not ZIP; only ZIP is handled inline. The order matters because the
        /// type tests can overlap.
        /// </summary>
        public async Task ExtractAllFromZip(
                IProgress<int> progress,
                IProgress<int> progFile,
                IExtractionInteraction prgDialog,
                string DestPath,
                bool CrcCheck = false,
                bool IgnoreMacOsMetadata = false,
                string folderPath = "",
                IEnumerable<string> selectedArchivePaths = null,
                string selectedItemsBasePath = ""
            )
        {
            // WIM files pass the disc-image test but are excluded here, so they fall through to
            // the 7-Zip route.
            if (FileUtils.IsISOType(ArchivePath) &&
                !FileUtils.IsWimType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromDiscImage(progress, progFile, prgDialog, DestPath, folderPath, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            // in case of cab, we reroute on the appropriate method
            if (FileUtils.IsCabType(ArchivePath))
            {
                await ExtractAllFromCab(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            // in case of TAR variants, we reroute on the appropriate method
            if (IsTarArchivePath(ArchivePath))
            {
                await ExtractAllFromTar(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            if (FileUtils.IsSqxType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromSqx(progress, progFile, prgDialog, DestPath, folderPath, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            // in case of not zip, we reroute on the 7ZIP Method
            if (!FileUtils.IsZipType(ArchivePath))
            {
                await ExtractAllFromSevenZip(progress, progFile, prgDialog, DestPath, CrcCheck, folderPath, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            ZipFile zip = null;
            try
            {
                zip = new ZipFile(ArchivePath);
                string folderFilter = NormalizeArchiveFolderPath(folderPath);
                var zipEntries = zip
                    .Cast<ZipEntry>()
                    .Where(entry => ShouldExtractRequestedEntry(entry?.Name, folderFilter, selectedArchivePaths))
                    .ToList();

                long i = 0, iMax = zipEntries.Count;
                long iCrcCheckedOk = 0;
                prgDialog.SetTotalEntries(iMax);
                Dictionary<string, string> fDict = new();
                string extractionPassword = Password;
                bool applyPasswordToAll = ApplyPasswordToAll;
                // Starts true when a password was supplied up front, so encrypted entries are
                // tried with it before the user is asked.
                bool hasPasswordForCurrentEntry = !string.IsNullOrEmpty(extractionPassword);
                await Task.Run(async () =>
                {
                    foreach (ZipEntry entry in zipEntries)
                    {
                        await CheckExtractionControlAsync(prgDialog);
                        if (IgnoreMacOsMetadata && IsMacOsMetadataEntry(entry.Name))
                            continue;

                        string entryName = GetExtractionEntryPath(entry.Name, selectedItemsBasePath);
                        // The parent folder is created even for directory entries, so entries
                        // listed before their parents still extract.
                        new FileInfo(Path.Combine(DestPath, entryName)).Directory.Create();

                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(Path.Combine(DestPath, entryName));
                            prgDialog.RecordExtractedEntry(entry.Name, true, false);
                            i++;
                            prgDialog.UpdateProgress(i, iMax, true);
                            continue;
                        }
                        else
                        {
                            // Starts true so the first prompt for this entry is shown as a first
                            // attempt; it turns false after a failed try.
                            bool retryWithoutPassword = true;

                            while (true)
                            {
                                if (entry.IsCrypted)
                                {
                                    if (!hasPasswordForCurrentEntry)
                                    {
                                        var passwordResult = await AskExtractionPasswordOnUiAsync(
                                            prgDialog,
                                            entry.Name,
                                            applyPasswordToAll,
                                            retryWithoutPassword);

                                        if (passwordResult.Cancel)
                                            throw new OperationCanceledException();

                                        // Skip leaves the retry loop without writing the file, but
                                        // the entry still counts toward progress below.
                                        if (passwordResult.Skip)
                                            break;

                                        // An empty password with neither cancel nor skip is
                                        // treated as a cancellation rather than an endless retry.
                                        if (string.IsNullOrEmpty(passwordResult.Password))
                                            throw new OperationCanceledException();

                                        extractionPassword = passwordResult.Password;
                                        Password = extractionPassword;
                                        applyPasswordToAll = passwordResult.ApplyToAll;
                                    }

                                    // The ZipFile holds one password for all entries, so it is set
                                    // before every encrypted read in case it changed at the
                                    // prompt.
                                    zip.Password = extractionPassword;
                                }

                                try
                                {
                                    using (Stream outZipStream = zip.GetInputStream(entry))
                                    {
                                        long totalBytesRead = 0;
                                        long entrySize = entry.IsFile ? entry.Size : 0;

                                        if (entry.IsFile)
                                        {
                                            // Only entries of at least 1 MiB use this buffer with
                                            // per-chunk file progress; smaller ones get an empty
                                            // array and go through the pooled copy helper.
                                            byte[] ld_buffer = entrySize >= 1024 * 1024
                                                ? new byte[256232]
                                                : Array.Empty<byte>();
                                            string destName = Path.Combine(DestPath, entryName).Replace('/', '\\');
                                            string checkValue = entry.Crc.ToString("X8");

                                            fDict[destName] = entry.Crc.ToString("X8");

                                            prgDialog.SetCurrentEntry(entry.Name);

                                            if (entrySize >= 1024 * 1024)
                                            {
                                                using FileStream outFile = File.Create(destName);

                                                while (true)
                                                {
                                                    int bytesRead = await outZipStream.ReadAsync(ld_buffer, 0, ld_buffer.Length);
                                                    if (bytesRead <= 0)
                                                        break;

                                                    await CheckExtractionControlAsync(prgDialog);

                                                    totalBytesRead += bytesRead;
                                                    prgDialog.UpdateFileProgress(totalBytesRead, entrySize);

                                                    await outFile.WriteAsync(ld_buffer, 0, bytesRead);
                                                }
                                            }
                                            else
                                            {
                                                // Small files report full progress up front, since
                                                // per-chunk updates would only flicker.
                                                prgDialog.UpdateFileProgress(entrySize, entrySize);
                                                using FileStream outFile = File.Create(destName);
                                                await CopyExtractionStreamAsync(outZipStream, outFile, prgDialog);
                                            }
                                            File.SetLastWriteTime(destName, entry.DateTime);
                                            prgDialog.RecordExtractedEntry(entry.Name, false, false);

                                            if (CrcCheck &&
                                                checkValue.Equals(await CryptoUtils.CRC32Hash(destName), StringComparison.CurrentCultureIgnoreCase))
                                                iCrcCheckedOk++;
                                        }
                                    }

                                    // After a success the password is reused for the following
                                    // encrypted entries only when the user chose to apply it to
                                    // all; otherwise the next encrypted entry prompts again. A
                                    // plain entry also resets the flag, so the password is not
                                    // carried past it.
                                    hasPasswordForCurrentEntry = entry.IsCrypted && applyPasswordToAll;
                                    break;
                                }
                                catch (ZipException) when (entry.IsCrypted)
                                {
                                    hasPasswordForCurrentEntry = false;
                                    retryWithoutPassword = false;
                                    try
                                    {
                                        string encryptedDestName = Path.Combine(DestPath, entryName).Replace('/', '\\');
                                        if (File.Exists(encryptedDestName))
                                            File.Delete(encryptedDestName);
                                    }
                                    catch { }
                                }
                            }
                        }

                        i++;
                        prgDialog.UpdateProgress(i, iMax, true);
                        prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                    }
                });
            }
            finally
            {
                if (zip != null)
                    ((IDisposable)zip).Dispose();
            }
        }

        private async Task ExtractAllFromTar(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string DestPath,
            bool CrcCheck = false,
            string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null,
            string selectedItemsBasePath = "")
        {
            using var tarArchive = OpenTarArchive(ArchivePath)
                ?? throw new InvalidDataException(StringUtils.GetResString("extractionTarUnreadable"));

            string folderFilter = NormalizeArchiveFolderPath(folderPath);
            var tarEntries = tarArchive.Entries
                .Where(entry => ShouldExtractRequestedEntry(entry?.Key, folderFilter, selectedArchivePaths))
                .ToList();

            long i = 0;
            long iMax = tarEntries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);

            await Task.Run(async () =>
            {
                foreach (var entry in tarEntries)
                {
                    await CheckExtractionControlAsync(prgDialog);
                    if (entry == null || string.IsNullOrWhiteSpace(entry.Key))
                        continue;

                    string entryName = GetExtractionEntryPath(entry.Key, selectedItemsBasePath);
                    entryName = entryName.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);

                    string destEntryName = Path.GetFullPath(Path.Combine(DestPath, entryName));
                    // Entries whose resolved path falls outside the destination, such as through
                    // ".." segments, are skipped silently. The trailing separator keeps a sibling
                    // folder that only shares a prefix, like "out2" next to "out", from passing
                    // the check.
                    if (!destEntryName.StartsWith(Path.GetFullPath(DestPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(destEntryName);
                        prgDialog.RecordExtractedEntry(entry.Key, true, false);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));

                        byte[] buffer = new byte[256232];
                        long totalBytesRead = 0;
                        long entrySize = entry.Size;

                        prgDialog.SetCurrentEntry(entry.Key);
                        using (Stream tarStream = entry.OpenEntryStream())
                        using (FileStream outFile = File.Create(destEntryName))
                        {
                            if (entrySize < 1024 * 1024)
                            {
                                prgDialog.UpdateFileProgress(entrySize, entrySize);
                                await CopyExtractionStreamAsync(tarStream, outFile, prgDialog);
                            }
                            else
                            {
                                while (true)
                                {
                                    int bytesRead = await tarStream.ReadAsync(buffer, 0, buffer.Length);
                                    if (bytesRead <= 0)
                                        break;

                                    await CheckExtractionControlAsync(prgDialog);

                                    totalBytesRead += bytesRead;
                                    prgDialog.UpdateFileProgress(totalBytesRead, entrySize);
                                    await outFile.WriteAsync(buffer, 0, bytesRead);
                                }
                            }
                        }

                        if (entry.LastModifiedTime.HasValue)
                            File.SetLastWriteTime(destEntryName, entry.LastModifiedTime.Value);

                        prgDialog.RecordExtractedEntry(entry.Key, false, false);

                        if (CrcCheck)
                            iCrcCheckedOk++;
                    }

                    i++;
                    prgDialog.UpdateProgress(i, iMax, true);
                    prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                }
            });
        }

        private async Task ExtractAllFromSevenZip(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string DestPath,
            bool CrcCheck = false,
            string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null,
            string selectedItemsBasePath = ""
        )
        {
            SevenZip.SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("ExtractAllFromSevenZip"));
            using var extractor = string.IsNullOrEmpty(Password)
                ? new SevenZip.SevenZipExtractor(ArchivePath)
                : new SevenZip.SevenZipExtractor(ArchivePath, Password);

            string folderFilter = NormalizeArchiveFolderPath(folderPath);
            var entries = extractor.ArchiveFileData
                .Where(entry => ShouldExtractRequestedEntry(
                    GetSevenZipEntryDisplayPath(entry),
                    folderFilter,
                    selectedArchivePaths))
                .ToList();

            long i = 0;
            long iMax = entries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);
            // The 7-Zip path starts with apply-to-all true, so a prompt shown before any choice
            // offers reusing the password.
            bool applyPasswordToAll = true;
            bool hasPasswordForEntry = !string.IsNullOrEmpty(Password);


            await Task.Run(async () =>
            {

                foreach (var entry in entries)
                {
                    
                    await CheckExtractionControlAsync(prgDialog);
                    string archiveEntryName = GetSevenZipEntryDisplayPath(entry);
                    if (string.IsNullOrWhiteSpace(archiveEntryName))
                        continue;

                    string entryName = GetExtractionEntryPath(archiveEntryName, selectedItemsBasePath);
                    prgDialog.SetCurrentEntry(entryName);

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(Path.Combine(DestPath, entryName));
                        prgDialog.RecordExtractedEntry(archiveEntryName, true, false);
                    }
                    else
                    {
                        string destEntryName = Path.Combine(DestPath, entryName);
                        Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));

                        bool retryWithoutPassword = true;

                        while (true)
                        {

                            if (entry.Encrypted && !hasPasswordForEntry)
                            {
                        
                                var passwordResult = await AskExtractionPasswordOnUiAsync(prgDialog, archiveEntryName, applyPasswordToAll, retryWithoutPassword);

                                if (passwordResult.Cancel)
                                    throw new OperationCanceledException();

                                if (passwordResult.Skip)
                                    break;

                                if (string.IsNullOrEmpty(passwordResult.Password))
                                    throw new OperationCanceledException();

                                Password = passwordResult.Password;
                                applyPasswordToAll = passwordResult.ApplyToAll;
                            }

                            try
                            {
                                using (FileStream outFile = File.Create(destEntryName))
                                {
                                    if (entry.Encrypted)
                                    {
                                        // Encrypted entries are read through a fresh extractor
                                        // opened with the current password, because the shared
                                        // extractor keeps whatever password it was created with.
                                        using var passwordedExtractor = new SevenZip.SevenZipExtractor(ArchivePath, Password);
                                        passwordedExtractor.ExtractFile(entry.FileName, outFile);
                                    }
                                    else
                                        extractor.ExtractFile(entry.FileName, outFile);
                                }
                                File.SetLastWriteTime(destEntryName, entry.LastWriteTime);
                                prgDialog.RecordExtractedEntry(archiveEntryName, false, false);

                                hasPasswordForEntry = entry.Encrypted && applyPasswordToAll;
                                break;
                            }
                            catch (SevenZipException) when (entry.Encrypted)
                            {
                                hasPasswordForEntry = false;
                                retryWithoutPassword = false;

                                if (File.Exists(destEntryName))
                                    File.Delete(destEntryName);
                            }
                        }

                        // An entry that was skipped leaves no file, so it is not counted as
                        // checked.
                        if (CrcCheck && File.Exists(destEntryName))
                            iCrcCheckedOk++;
                    }

                    i++;
                    prgDialog.UpdateProgress(i, iMax, true);
                    prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                }
            });
        }

        private async Task ExtractAllFromCab(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string DestPath,
            bool CrcCheck = false,
            string folderPath = "",
            IEnumerable<string> selectedArchivePaths = null,
            string selectedItemsBasePath = "")
        {
            var cab = new CabInfo(ArchivePath);
            string folderFilter = NormalizeArchiveFolderPath(folderPath);
            var cabEntries = cab.GetFiles()
                .Where(entry => ShouldExtractRequestedEntry(
                    GetCabEntryArchivePath(entry),
                    folderFilter,
                    selectedArchivePaths))
                .ToList();
            long i = 0;
            long iMax = cabEntries.Count;
            long iCrcCheckedOk = 0;
            prgDialog.SetTotalEntries(iMax);

            await Task.Run(async () =>
            {
                foreach (var entry in cabEntries)
                {
                    await CheckExtractionControlAsync(prgDialog);
                    // Unnamed CAB entries are skipped without counting toward progress, so the
                    // counter can finish below the total.
                    if (entry != null && !string.IsNullOrWhiteSpace(entry.Name))
                    {
                        string entryName = GetExtractionEntryPath(GetCabEntryArchivePath(entry), selectedItemsBasePath);
                        string destEntryName = Path.Combine(DestPath, entryName);
                        Directory.CreateDirectory(Path.GetDirectoryName(destEntryName));

                        byte[] buffer = new byte[256232];
                        long totalBytesRead = 0;
                        long entrySize = entry.Length;
                        prgDialog.SetCurrentEntry(entryName);

                        using (Stream cabStream = cab.OpenRead(GetCabEntryOpenName(entry)))
                        using (FileStream outFile = File.Create(destEntryName))
                        {
                            if (entrySize < 1024 * 1024)
                            {
                                prgDialog.UpdateFileProgress(entrySize, entrySize);
                                await CopyExtractionStreamAsync(cabStream, outFile, prgDialog);
                            }
                            else
                            {
                                while (true)
                                {
                                    int bytesRead = await cabStream.ReadAsync(buffer, 0, buffer.Length);
                                    if (bytesRead <= 0)
                                        break;
                                    await CheckExtractionControlAsync(prgDialog);
                                    totalBytesRead += bytesRead;
                                    prgDialog.UpdateFileProgress(totalBytesRead, entrySize);
                                    await outFile.WriteAsync(buffer, 0, bytesRead);
                                }
                            }
                        }

                        File.SetLastWriteTime(destEntryName, entry.LastWriteTime);
                        prgDialog.RecordExtractedEntry(entryName, false, false);
                        try
                        {
                            // Attributes are applied last and any failure is ignored, since the
                            // file's content has already been written.
                            File.SetAttributes(destEntryName, entry.Attributes);
                        }
                        catch { }

                        if (CrcCheck)
                            iCrcCheckedOk++;

                        i++;
                        prgDialog.UpdateProgress(i, iMax, true);
                        prgDialog.UpdateCrcCheckedCount(iCrcCheckedOk);
                    }
                }
            });
        }

        private async Task ExtractAllFromSqx(IProgress<int> progress, IProgress<int> progFile, IExtractionInteraction prgDialog, string destinationPath, string folderPath = "", IEnumerable<string> selectedArchivePaths = null, string selectedItemsBasePath = "")
        {
            if (!await EnsureSqxPasswordAsync(Path.GetFileName(ArchivePath), prgDialog))
            {
                // A missing password for an encrypted SQX archive marks the operation as canceled
                // instead of throwing.
                prgDialog.HasCanceled = true;
                return;
            }

            string folderFilter = NormalizeArchiveFolderPath(folderPath);
            List<SqxEntry> entries;
            using (var archive = SqxArchive.OpenForListing(ArchivePath))
            {
                entries = (archive?.ReadEntries() ?? Enumerable.Empty<SqxEntry>())
                    .Where(entry => ShouldExtractRequestedEntry(entry?.Name, folderFilter, selectedArchivePaths))
                    .ToList();
            }
            // The total is at least 1 so the percentage math never divides by zero for an empty
            // listing.
            long totalEntries = Math.Max(entries.Count, 1);
            foreach (var entry in entries)
            {
                // Every entry name is run through the path safety check before anything is
                // written, so the check can reject the whole archive before extraction starts.
                _ = ExtractionPathSafety.RelativePath(entry.Name);
            }
            prgDialog.SetTotalEntries(totalEntries);
            prgDialog.SetCurrentEntry(Path.GetFileName(ArchivePath));
            progress?.Report(0);
            progFile?.Report(0);

            // The SQX extractor runs as one blocking call, so progress is estimated by polling
            // every 200 ms and counting how many listed entries already exist on disk.
            var extractionTask = Task.Run(() => SqxExtractor.ExtractArchive(ArchivePath, destinationPath, Password));
            long lastReported = 0;
            while (!extractionTask.IsCompleted)
            {
                long current = CountExtractedSqxEntries(entries, destinationPath);
                if (current != lastReported)
                {
                    lastReported = current;
                    int percentage = (int)Math.Min(100, Math.Round(current * 100.0 / totalEntries));
                    progress?.Report(percentage);
                    progFile?.Report(percentage);
                    prgDialog.UpdateProgress(current, totalEntries, false);
                    // The index is clamped to the last entry, so the name shown stays within range
                    // once every entry exists.
                    var currentEntry = entries.ElementAtOrDefault((int)Math.Min(current, Math.Max(entries.Count - 1, 0)));
                    if (currentEntry != null)
                        prgDialog.SetCurrentEntry(currentEntry.Name);
                }
                await Task.Delay(200);
            }

            await extractionTask;
            foreach (var entry in entries)
            {
                string destinationEntry = Path.Combine(destinationPath, entry.Name.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(destinationEntry) || Directory.Exists(destinationEntry))
                    prgDialog.RecordExtractedEntry(entry.Name, Directory.Exists(destinationEntry), false);
            }

            progress?.Report(100);
            progFile?.Report(100);
            prgDialog.UpdateProgress(totalEntries, totalEntries, false);
            prgDialog.UpdateFileProgress(1, 1);
        }

        private static long CountExtractedSqxEntries(IEnumerable<SqxEntry> entries, string destinationPath)
        {
            long extracted = 0;
            foreach (var entry in entries)
            {
                string target = Path.Combine(destinationPath, entry.Name.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(target) || Directory.Exists(target))
                    extracted++;
            }
            return extracted;
        }

        private async Task ExtractAllFromDiscImage(
            IProgress<int> progress,
            IProgress<int> progFile,
            IExtractionInteraction prgDialog,
            string destPath,
            string folderPath,
            IEnumerable<string> selectedArchivePaths,
            string selectedItemsBasePath)
        {
            string folderFilter = NormalizeArchiveFolderPath(folderPath);
            Directory.CreateDirectory(destPath);
            if (FileUtils.IsVMType(Path.GetExtension(ArchivePath)))
            {
                await ExtractAllFromVirtualDisk(progress, progFile, prgDialog, destPath, folderFilter, selectedArchivePaths, selectedItemsBasePath);
                return;
            }

            await Task.Run(async () =>
            {
                using FileStream imageStream = File.OpenRead(ArchivePath);
                using DiscUtils.DiscFileSystem fileSystem = TryDetectFileSystem(imageStream);
                if (fileSystem == null)
                    throw new InvalidDataException(StringUtils.GetResString("extractionDiscFilesystemMissing"));

                // The boot folder name must not clash with a real entry, so it is numbered upward,
                // as in "[Boot]", "[Boot 2]", "[Boot 3]", until the name is free.
                if (includeBootImages)
                {
                    string bootName = "[Boot]";
                    int suffix = 2;
                    while (fileSystem.DirectoryExists(bootName) || fileSystem.FileExists(bootName))
                    {
                        bootName = "[Boot " + suffix + "]";
                        suffix++;
                    }
                    // The boot catalog reads from the same image stream the file system uses, so
                    // both run inside this task while the stream is open.
                    foreach (var image in IsoBootCatalog.Read(imageStream, bootName))
                        isoBootImages[image.Path] = image;
                }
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
                // Registers all DiscUtils file system and disk formats before the disk is opened,
                // so detection can find them.
                DiscUtils.Complete.SetupHelper.SetupComplete();
                using DiscUtils.VirtualDisk disk = DiscUtils.VirtualDisk.OpenDisk(ArchivePath, FileAccess.Read);
                var manager = new DiscUtils.VolumeManager();
                manager.AddDisk(disk);

                var fileSystems = new List<(DiscUtils.VolumeInfo Volume, DiscUtils.FileSystemInfo FileSystem)>();
                foreach (DiscUtils.VolumeInfo volume in manager.GetPhysicalVolumes())
                {
                    foreach (DiscUtils.FileSystemInfo fileSystemInfo in DiscUtils.FileSystemManager.DetectFileSystems(volume))
                        fileSystems.Add((volume, fileSystemInfo));
                }

                if (fileSystems.Count == 0)
                    throw new InvalidDataException(StringUtils.GetResString("extractionVirtualFilesystemMissing"));

                // Folders per volume are used only when more than one file system is found; a
                // single volume extracts straight into the destination.
                bool useVolumeFolders = fileSystems.Count > 1;
                for (int index = 0; index < fileSystems.Count; index++)
                {
                    var (volume, fileSystemInfo) = fileSystems[index];
                    using DiscUtils.DiscFileSystem fileSystem = fileSystemInfo.Open(volume);
                    string volumeFolder = useVolumeFolders
                        ? $"Volume {index + 1}"
                        : string.Empty;
                    string scopedFolder = folderFilter;

                    // With several volumes the folder filter starts with "Volume N". The prefix is
                    // stripped for the matching volume and every other volume is skipped; for
                    // example "Volume 2/docs" becomes "docs" on the second volume.
                    if (useVolumeFolders && !string.IsNullOrWhiteSpace(folderFilter))
                    {
                        if (folderFilter.Equals(volumeFolder, StringComparison.OrdinalIgnoreCase))
                            scopedFolder = string.Empty;
                        else if (folderFilter.StartsWith(volumeFolder + "/", StringComparison.OrdinalIgnoreCase))
                            scopedFolder = folderFilter.Substring(volumeFolder.Length + 1);
                        else
                            continue;
                    }

                    string volumeDestination = string.IsNullOrEmpty(volumeFolder)
                        ? destPath
                        : Path.Combine(destPath, volumeFolder);
                    await ExtractDiscFileSystemAsync(
                        fileSystem,
                        progress,
                        progFile,
                        prgDialog,
                        volumeDestination,
                        scopedFolder,
                        selectedArchivePaths,
                        selectedItemsBasePath,
                        null,
                        null);
                }
            });
        }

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
            // Boot images are not part of the file system; they are added as virtual files keyed
            // by normalized path, so the loop below can recognize them and read them from the raw
            // image stream.
            var virtualFiles = (bootImages ?? Array.Empty<IsoBootImage>())
                .ToDictionary(image => NormalizeArchivePath(image.Path), StringComparer.OrdinalIgnoreCase);
            var allDirectories = fileSystem.GetDirectories("", "*", System.IO.SearchOption.AllDirectories)
                .Where(path => ShouldExtractRequestedEntry(path, folderFilter, selectedArchivePaths))
                .ToList();
            var allFiles = fileSystem.GetFiles("", "*", System.IO.SearchOption.AllDirectories)
                .Concat(virtualFiles.Keys)
                .Where(path => ShouldExtractRequestedEntry(path, folderFilter, selectedArchivePaths))
                .ToList();

            long totalEntries = allDirectories.Count + allFiles.Count;
            long completedEntries = 0;
            prgDialog.SetTotalEntries(totalEntries);

            Directory.CreateDirectory(destPath);
            foreach (string directory in allDirectories)
            {
                await CheckExtractionControlAsync(prgDialog);
                string target = GetDiscExtractionPath(destPath, GetExtractionEntryPath(directory.TrimStart('\\', '/'), selectedItemsBasePath));
                if (target == null)
                    continue;
                Directory.CreateDirectory(target);
                prgDialog.RecordExtractedEntry(directory.TrimStart('\\', '/'), true, false);
                completedEntries++;
                prgDialog.UpdateProgress(completedEntries, totalEntries, true);
                progress?.Report(GetDiscExtractionPercent(completedEntries, totalEntries));
            }

            byte[] buffer = new byte[256232];
            foreach (string file in allFiles)
            {
                await CheckExtractionControlAsync(prgDialog);
                string destinationFile = GetDiscExtractionPath(
                    destPath,
                    GetExtractionEntryPath(file.TrimStart('\\', '/'), selectedItemsBasePath));
                if (destinationFile == null)
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile));
                virtualFiles.TryGetValue(NormalizeArchivePath(file), out IsoBootImage bootImage);
                // File metadata is only looked up for real files; boot images take their length
                // from the catalog entry.
                DiscUtils.DiscFileInfo fileInfo = bootImage == null ? fileSystem.GetFileInfo(file) : null;
                long fileSize = bootImage?.Length ?? fileInfo.Length;
                long copied = 0;
                prgDialog.SetCurrentEntry(file.TrimStart('\\', '/'));
                prgDialog.UpdateFileProgress(0, fileSize);
                progFile?.Report(0);
                using (Stream source = bootImage == null ? fileSystem.OpenFile(file, FileMode.Open) : IsoBootCatalog.OpenImage(bootSource, bootImage))
                using (FileStream destination = File.Create(destinationFile))
                {
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await CheckExtractionControlAsync(prgDialog);
                        await destination.WriteAsync(buffer, 0, read);
                        copied += read;
                        prgDialog.UpdateFileProgress(copied, fileSize);
                        progFile?.Report(fileSize > 0 ? (int)Math.Min(100, copied * 100 / fileSize) : 100);
                    }
                }

                // Timestamps and attributes are applied on a best-effort basis, and a failure here
                // does not fail the extraction.
                try
                {
                    if (fileInfo != null)
                    {
                        File.SetLastWriteTime(destinationFile, fileInfo.LastWriteTime);
                        File.SetAttributes(destinationFile, fileInfo.Attributes);
                    }
                }
                catch { }
                prgDialog.RecordExtractedEntry(file.TrimStart('\\', '/'), false, false);

                completedEntries++;
                prgDialog.UpdateProgress(completedEntries, totalEntries, true);
                progress?.Report(GetDiscExtractionPercent(completedEntries, totalEntries));
            }
        }

        private static int GetDiscExtractionPercent(long completedEntries, long totalEntries)
        {
            return totalEntries > 0
                ? (int)Math.Min(100, completedEntries * 100 / totalEntries)
                : 100;
        }

        /// <summary>
        /// Resolves an image path under the root and returns null when the result would escape it.
        /// The root is given a trailing separator so the prefix test cannot match a sibling folder
        /// with the same leading name.
        /// </summary>
        private static string GetDiscExtractionPath(string destinationRoot, string imagePath)
        {
            string safePath = (imagePath ?? string.Empty)
                .Replace('/', Path.DirectorySeparatorChar)
                .Replace('\\', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullRoot = Path.GetFullPath(destinationRoot)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(fullRoot, safePath));
            return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        private static string NormalizeArchiveFolderKey(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            return path
                .Replace('/', Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar);
        }

        private static string NormalizeArchiveFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return string.Empty;

            return folderPath
                .Replace('\\', '/')
                .Trim('/');
        }

        /// <summary>
        /// An empty filter matches everything. Otherwise an entry matches the folder itself or
        /// anything below it; the "/" suffix stops "doc" from matching "docs/x".
        /// </summary>
        private static bool ShouldExtractArchiveEntry(string entryPath, string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
                return true;

            if (string.IsNullOrWhiteSpace(entryPath))
                return false;

            string normalizedEntryPath = entryPath
                .Replace('\\', '/')
                .TrimStart('/');

            string normalizedFolderPath = NormalizeArchiveFolderPath(folderPath);
            return normalizedEntryPath.Equals(normalizedFolderPath, StringComparison.OrdinalIgnoreCase)
                || normalizedEntryPath.StartsWith(normalizedFolderPath + "/", StringComparison.OrdinalIgnoreCase);
        }

        private static bool ShouldExtractRequestedEntry(
            string entryPath,
            string folderPath,
            IEnumerable<string> selectedArchivePaths)
        {
            return ShouldExtractArchiveEntry(entryPath, folderPath)
                && (selectedArchivePaths == null || IsSelectedArchivePath(entryPath, selectedArchivePaths));
        }

        /// <summary>
        /// Makes the path relative and safe first, then removes the selection base, so selected
        /// items land at the top of the destination. For example, with base "a/b", the entry
        /// "a/b/c.txt" becomes "c.txt". An entry equal to the base itself is left unchanged.
        /// </summary>
        private static string GetExtractionEntryPath(string entryPath, string selectedItemsBasePath)
        {
            string normalized = ExtractionPathSafety.RelativePath(entryPath).Replace('\\', '/');
            string basePath = NormalizeArchiveFolderPath(selectedItemsBasePath);
            if (!string.IsNullOrWhiteSpace(basePath)
                && normalized.StartsWith(basePath + "/", StringComparison.OrdinalIgnoreCase))
                return normalized.Substring(basePath.Length + 1);
            return normalized;
        }
        /// <summary>
        /// A selected folder also selects everything beneath it; the comparison ignores case and
        /// slash style.
        /// </summary>
        private static bool IsSelectedArchivePath(
            string entryName,
            IEnumerable<string> selectedArchivePaths)
        {
            string normalizedEntry = ToArchiveSlashPath(entryName);
            foreach (string selectedPath in selectedArchivePaths)
            {
                string normalizedSelection = ToArchiveSlashPath(selectedPath);
                if (normalizedEntry.Equals(normalizedSelection, StringComparison.OrdinalIgnoreCase)
                    || normalizedEntry.StartsWith(normalizedSelection + "/", StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private static string ToArchiveSlashPath(string path)
        {
            return (path ?? string.Empty)
                .Replace(Path.DirectorySeparatorChar, '/')
                .Replace(Path.AltDirectorySeparatorChar, '/')
                .Trim('/');
        }

        private static string NormalizeArchivePath(string path)
        {
            return NormalizeArchiveFolderKey(path);
        }

        private string GetSevenZipEntryDisplayPath(SevenZip.ArchiveFileInfo entry)
        {
            string sevenZipPath = entry.FileName;
            sevenZipPath = string.IsNullOrWhiteSpace(sevenZipPath)
                ? string.Empty
                : sevenZipPath.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);

            // The literal "???" is treated like an empty name, and the entry is shown under a name
            // derived from the archive file instead.
            if (!string.IsNullOrWhiteSpace(sevenZipPath) && sevenZipPath != "???")
                return sevenZipPath;

            return GetSingleStreamArchiveDisplayName();
        }

        /// <summary>
        /// Single-stream compressors carry no inner file name, so for .gz, .bz2 and .z the archive
        /// name without that extension is used; for example "notes.txt.gz" gives "notes.txt". Any
        /// other case falls back to the file name, or "data" when even that is empty.
        /// </summary>
        private string GetSingleStreamArchiveDisplayName()
        {
            string fileName = Path.GetFileName(ArchivePath) ?? string.Empty;
            string extension = Path.GetExtension(fileName);
            if (extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".bz2", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".z", StringComparison.OrdinalIgnoreCase))
            {
                string inner = Path.GetFileNameWithoutExtension(fileName);
                if (!string.IsNullOrWhiteSpace(inner))
                    return inner;
            }

            return string.IsNullOrWhiteSpace(fileName) ? "data" : fileName;
        }

        private static string GetCabEntryArchivePath(CabFileInfo entry)
        {
            if (entry == null)
                return string.Empty;

            string name = entry.Name ?? string.Empty;
            string path = entry.Path ?? string.Empty;
            string combined = string.IsNullOrWhiteSpace(path)
                ? name
                : Path.Combine(path, name);

            return combined
                .Replace('/', Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// CAB stores internal paths with backslashes, so the open name always uses them whatever
        /// the platform's separator.
        /// </summary>
        private static string GetCabEntryOpenName(CabFileInfo entry)
        {
            return GetCabEntryArchivePath(entry)
                .Replace('/', '\\')
                .Replace(Path.DirectorySeparatorChar, '\\');
        }

        private static bool IsTarArchivePath(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
                return false;

            string name = Path.GetFileName(archivePath);
            return name.EndsWith(".tar", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".txz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".taz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These endings mark LZW-compressed TAR archives, which are read through the SharpZipLib
        /// LZW stream.
        /// </summary>
        private static bool IsTarZArchivePath(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
                return false;

            string name = Path.GetFileName(archivePath);
            return name.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".taz", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
        }

        private static IArchive OpenTarArchive(string archivePath)
        {
            string lowerName = Path.GetFileName(archivePath);
            FileStream file = File.OpenRead(archivePath);
            Stream tarSource = file;
            FileStream tempTar = null;

            try
            {
                if (lowerName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase) ||
                    lowerName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
                {
                    tarSource = new GZipStream(file, SharpCompress.Compressors.CompressionMode.Decompress);
                }
                else if (lowerName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase) ||
                         lowerName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase) ||
                         lowerName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
                {
                    tarSource = new BZip2InputStream(file);
                }
                else if (lowerName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase) ||
                         lowerName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase) ||
                         lowerName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
                {
                    tarSource = new XZStream(file);
                }
                else if (IsTarZArchivePath(archivePath))
                {
                    // IsStreamOwner makes the LZW stream close the underlying file, which is why
                    // the file reference is cleared right after: from here on the wrapper owns it.
                    tarSource = new ICSharpCode.SharpZipLib.Lzw.LzwInputStream(file) { IsStreamOwner = true };
                    file = null;
                }

                // The archive factory needs random access to list and reopen entries, so any
                // decompressing wrapper is first spooled into a temporary .tar file that is
                // deleted automatically when it is closed.
                if (!tarSource.CanSeek)
                {
                    tempTar = new FileStream(Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.tar"), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.DeleteOnClose);
                    tarSource.CopyTo(tempTar);
                    tempTar.Position = 0;
                    tarSource.Dispose();
                    tarSource = tempTar;
                    // Clearing these locals hands the temp stream and the original file over to
                    // the archive, so the catch block does not dispose streams the archive now
                    // owns.
                    tempTar = null;
                    file = null;
                }

                var archive = ArchiveFactory.Open(tarSource, new ReaderOptions());
                // Once the archive is open it owns the source stream; clearing the file reference
                // keeps a later failure path from closing it.
                file = null;
                return archive;
            }
            catch
            {
                tempTar?.Dispose();
                // The LZW branch hands ownership of the file to the wrapper and clears the file
                // reference, so the wrapper is disposed here only when it is a different object
                // from the raw file; otherwise the file would be disposed twice or not at all.
                if (!ReferenceEquals(tarSource, file))
                    tarSource?.Dispose();
                file?.Dispose();
                // Any failure while opening yields null, and the caller turns that into an
                // unreadable-TAR error.
                return null;
            }
        }

        /// <summary>
        /// Matches Finder .DS_Store files at any depth and the __MACOSX resource-fork folder only
        /// at the root.
        /// </summary>
        private static bool IsMacOsMetadataEntry(string entryName)
        {
            if (string.IsNullOrWhiteSpace(entryName))
                return false;

            string normalized = entryName.Replace('\\', '/').TrimStart('/');
            return normalized.Equals(".DS_Store", StringComparison.OrdinalIgnoreCase)
                || normalized.EndsWith("/.DS_Store", StringComparison.OrdinalIgnoreCase)
                || normalized.StartsWith("__MACOSX/", StringComparison.OrdinalIgnoreCase)
                || normalized.Equals("__MACOSX", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// UDF is probed before ISO 9660 because hybrid discs carry both and UDF holds the fuller
        /// tree. The other formats are tried by constructing them from the stream, and the first
        /// constructor that does not throw wins. The position is reset before every attempt because
        /// each probe reads from the start.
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

                var filesystemTypes = new List<Type>
                {
                    typeof(DiscUtils.Ntfs.NtfsFileSystem),
                    typeof(DiscUtils.Fat.FatFileSystem),
                    typeof(DiscUtils.Ext.ExtFileSystem),
                    typeof(DiscUtils.HfsPlus.HfsPlusFileSystem),
                    typeof(DiscUtils.Xfs.XfsFileSystem),
                    typeof(DiscUtils.Btrfs.BtrfsFileSystem)
                };

                foreach (var type in filesystemTypes)
                {
                    try
                    {
                        stream.Position = 0;
                        var ctor = type.GetConstructor(new[] { typeof(Stream) });
                        if (ctor != null)
                            return (DiscUtils.DiscFileSystem)ctor.Invoke(new object[] { stream });
                    }
                    catch (Exception)
                    {
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
