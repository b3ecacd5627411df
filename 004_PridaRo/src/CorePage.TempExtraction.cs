/*
 * Extracts one entry, named by fPath, from the archive or disk image open as ActiveFile into the
 * session temp folder CurrentSession, and returns the path of the written file. ExtractFileToTemp
 * picks a branch from the active file's extension: ZIP, SQX, Unix .z, 7-Zip, CAB, TAR, VDI,
 * VHD/VHDX, WIM, .img_ and ISO. TAR extraction, CAB name matching, file system probing and a
 * fallback .z decoder sit in separate helpers. Many failure paths return an empty string, but some
 * early exits return the precomputed target path without writing anything, so callers check
 * File.Exists. The email viewer path extracts a message this way, then in mailbox mode unpacks
 * that message's listed attachments into a sibling folder before opening a viewer window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Lzw;
using SevenZip;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Text;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using static System.Net.Mime.MediaTypeNames;
using DispatcherQueueTimer = Microsoft.UI.Dispatching.DispatcherQueueTimer;
using Windows.ApplicationModel.DataTransfer;


namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// The result is produced by the File.Exists check at the end for most branches. The
        /// boot-image branch and a .img_ match return directly. Exits for a refused password, a
        /// missing ZIP entry, an empty single-stream 7z result or an unresolved CAB name return
        /// outputPath unchecked.
        /// </summary>
        async Task<string> ExtractFileToTemp(string fPath)
        {
            // Checked before any I/O, so while this flag is set no branch below writes anything.
            if (IsExtractionBlockedByZipBomb)
            {
                return string.Empty;
            }

            string extractionPath;
            // Default target and the value returned by several early exits. In mailbox mode it
            // carries the hash prefix built by GetTempExtractedPath.
            string outputPath = GetTempExtractedPath(fPath);

            // The branch is chosen from the active archive's extension, not from fPath's, so every
            // entry of one archive goes through the same branch.
            string extn = System.IO.Path.GetExtension(this.ActiveFile.Name);


            // ISO: check whether the entry is a boot image
            if (UsingIso && isoBootImages.TryGetValue(NormalizeArchivePath(fPath), out Utils.IsoBootImage bootImage))
            {
                // Boot image: read it directly from the ISO
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(outputPath));
                
                // Boot images are matched by normalized path in isoBootImages before any other
                // branch, so they never reach the ISO file system readers further down. The ISO is
                // reopened from disk on each call.
                using (FileStream isoStream = File.OpenRead(ActiveFile.Path))
                using (Stream imageStream = Utils.IsoBootCatalog.OpenImage(isoStream, bootImage))
                using (FileStream destStream = File.Create(outputPath))
                {
                    await imageStream.CopyToAsync(destStream);
                }
                
                // Returned without the final File.Exists check because the file was just created
                // above.
                return outputPath;
            }


            if (FileUtils.IsZipType(extn))
            {
                using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new(ActiveFile.Path))
                {
                    // If EnsurePasswordAcquired reports false, nothing is extracted and the
                    // precomputed path is returned.
                    if (!await EnsurePasswordAcquired(zip, fPath))
                        return outputPath;

                    string entryPath = fPath;
                    if (this.IsObfuscationActive && mDeobfuscationList != null)
                    {
                        // When both conditions hold, the name shown for fPath is mapped back to a
                        // stored entry name. The INI lookup by value is used, and the first key it
                        // returns is taken.
                        entryPath = FileUtils.IniRetrieveKeyByValue(this.DeObFile, fPath, true)[0];
                    }

                    // ZIP entry names use '/' as separator, so platform separators are converted
                    // before the lookup. A null result means no entry has that exact name.
                    var entry = zip.GetEntry(entryPath.Replace(System.IO.Path.DirectorySeparatorChar, '/'));
                    if (entry == null)
                        return outputPath;

                    string filename = entry.Name;
                    // Only the length of this buffer is used, as the 4096-byte buffer size for
                    // CopyToAsync.
                    byte[] buffer = new byte[4096];

                    Stream zipStream = zip.GetInputStream(entry);

                    // Mailbox mode keeps the hash-prefixed path, so messages with the same file
                    // name in different folders get separate files. Otherwise only the entry's
                    // file name is kept under CurrentSession.
                    extractionPath = IsMailboxBackupMode
                        ? outputPath
                        : System.IO.Path.Combine(this.CurrentSession, System.IO.Path.GetFileName(filename));
                    string directoryName = System.IO.Path.GetDirectoryName(extractionPath);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // File.Create truncates any earlier copy with the same name, so a repeated
                    // open overwrites it.
                    using (FileStream outputStream = File.Create(extractionPath))
                    {
                        await zipStream.CopyToAsync(outputStream, buffer.Length);
                    }
                    outputPath = extractionPath;
                    
                }
            }
            else if (FileUtils.IsSqxType(extn))
            {
                // Sqx archive entry: extract the whole archive to the session
                // temp folder and return the path matching fPath.
                if (!await PrepareInlineArchiveOpenerPasswordAsync(null, fPath))
                    return outputPath;

                // Task.Run moves the extractor call off the calling thread, and the await resumes
                // here once it finishes.
                await Task.Run(() => SqxExtractor.ExtractArchive(ActiveFile.Path, CurrentSession, szpsw));

                // Archive-style '/' separators become the platform separator so the relative path
                // can be joined to CurrentSession.
                string normalized = NormalizeArchivePath(fPath).Replace('/', System.IO.Path.DirectorySeparatorChar);
                string extracted = System.IO.Path.Combine(CurrentSession, normalized);
                if (!File.Exists(extracted))
                {
                    // Fallback for entries whose relative path does not match: match by name.
                    extracted = Directory.EnumerateFiles(CurrentSession, System.IO.Path.GetFileName(fPath),
                        SearchOption.AllDirectories).FirstOrDefault();
                }

                if (string.IsNullOrEmpty(extracted) || !File.Exists(extracted))
                    return string.Empty;

                outputPath = extracted;
            }
            else if (extn.Equals(".z", StringComparison.OrdinalIgnoreCase))
            {
                // Only the file name of fPath is used, because a .z file holds a single stream.
                extractionPath = Path.Combine(CurrentSession, System.IO.Path.GetFileName(fPath));
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(extractionPath));

                using (FileStream inputStream = new FileStream(
                    ActiveFile.Path,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read))
                using (FileStream outputStream = File.Create(extractionPath))
                {
                    try
                    {
                        LzwInputStream lzwInput = new LzwInputStream(inputStream);
                        // With IsStreamOwner false, disposing the LZW stream leaves inputStream
                        // open. The catch below needs it open to rewind and decode again.
                        lzwInput.IsStreamOwner = false;
                        using (LzwInputStream lzwStream = lzwInput)
                        {
                            await lzwStream.CopyToAsync(outputStream);
                        }
                    }
                    catch (LzwException)
                    {
                        // Rewind the input and drop any partial output from the failed library
                        // decode before retrying with the local decoder.
                        inputStream.Position = 0;
                        outputStream.SetLength(0);

                        // The fallback decoder reads synchronously, so it runs on a pool thread. A
                        // false result means the header or a code was not valid.
                        bool decoded = await Task.Run(() => ExtractUnixCompressStream(inputStream, outputStream));

                        if (!decoded)
                            return string.Empty;
                    }

                    outputPath = extractionPath;
                }
            }
            else if (FileUtils.Is7zType(extn))
            {
                // The native 7-Zip library path must be set before the first SevenZipExtractor is
                // constructed.
                SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs(string.Empty));
                // The password overload is used only when szpsw holds a non-empty value.
                using (SevenZipExtractor ex7 = string.IsNullOrEmpty(this.szpsw) ? new SevenZipExtractor(ActiveFile.Path) : new SevenZipExtractor(ActiveFile.Path, this.szpsw))
                {
                    string target = System.IO.Path.Combine(CurrentSession, Path.GetFileName(fPath));
                    string dir = Path.GetDirectoryName(target);

                    // Single-stream archives are unpacked into a new folder named by a GUID. The
                    // first file found there is taken as the content, so fPath does not select the
                    // entry.
                    if (IsSingleStreamArchive(ActiveFile?.Name))
                    {
                        string tempDirectory = Path.Combine(CurrentSession, Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(tempDirectory);
                        ex7.ExtractArchive(tempDirectory);

                        string extracted = Directory
                            .EnumerateFiles(tempDirectory, "*", SearchOption.AllDirectories)
                            .FirstOrDefault();
                        if (string.IsNullOrEmpty(extracted) || !File.Exists(extracted))
                            return outputPath;

                        // Move with overwrite replaces an earlier copy at target, and the GUID
                        // folder is then removed.
                        File.Move(extracted, target, true);
                        Directory.Delete(tempDirectory, true);
                    }
                    else
                    {
                        using (FileStream fs = File.Create(target))
                        {
                            // Multi-entry archives extract just the entry named fPath, streaming
                            // it into the target file.
                            ex7.ExtractFile(fPath, fs);
                        }
                    }

                    outputPath = target;
                }
            }
            else if (FileUtils.IsCabType(System.IO.Path.GetExtension(this.ActiveFile.Name)))
            {
                CabInfo cab = new(ActiveFile.Path);

                extractionPath = System.IO.Path.Combine(this.CurrentSession, Path.GetFileName(fPath));

                // The requested name is matched against three name forms of each CAB file. A null
                // or blank result means no match, and the precomputed path is returned.
                string entryName = ResolveCabEntryName(cab, fPath);
                if (string.IsNullOrWhiteSpace(entryName))
                    return outputPath;

                using (Stream input = cab.OpenRead(entryName))
                {
                    // OpenRead may yield null; in that case nothing is written.
                    if (input == null)
                        return outputPath;

                    using (FileStream output = File.Create(extractionPath))
                    {
                        await input.CopyToAsync(output);
                        outputPath = extractionPath;
                    }
                }
            }
            else if (IsTarArchivePath(ActiveFile.Path))
            {
                // outputPath is passed as the fallback that the helper returns when the archive
                // cannot be opened or the entry is missing.
                outputPath = await ExtractTarEntryToTemp(fPath, outputPath);
            }
            else if (FileUtils.IsVdiType(ActiveFile.Name))
            {
                string vdiArchivePath = ActiveFile.Path;
                string searchPath = fPath;
                
                // Prepare output path
                outputPath = System.IO.Path.Combine(this.CurrentSession, System.IO.Path.GetFileName(searchPath));

                // Any exception from opening the image, reading partitions or copying is
                // swallowed, and the final File.Exists check decides the result.
                try
                {
                    using (FileStream fs = File.OpenRead(vdiArchivePath))
                    {
                        // Ownership.None keeps fs under this method's using block rather than
                        // handing it to the disk object.
                        var disk = new DiscUtils.Vdi.Disk(fs, DiscUtils.Streams.Ownership.None);
                        foreach (var partInfo in disk.Partitions.Partitions)
                        {
                            using (Stream partitionStream = partInfo.Open())
                            {
                                // Utiliser la méthode générique de détection
                                var fileSystem = TryDetectFileSystem(partitionStream);
                                if (fileSystem == null) continue;

                                // The loop does not stop at a match. If several partitions hold
                                // the same path, each copy overwrites outputPath and the last
                                // partition wins.
                                if (fileSystem.FileExists(searchPath))
                                {
                                    using (var s = fileSystem.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                                    using (var outFs = File.Create(outputPath))
                                    {
                                        s.CopyTo(outFs);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (FileUtils.IsVhdType(ActiveFile.Name))
            {
                string archivePath = ActiveFile.Path;
                string searchPath = fPath;
                
                // Prepare output path
                outputPath = System.IO.Path.Combine(this.CurrentSession, System.IO.Path.GetFileName(searchPath));

                try
                {
                    using (FileStream fs = File.OpenRead(archivePath))
                    {
                        DiscUtils.VirtualDisk disk;
                        // Only the .vhd and .vhdx suffixes are handled; any other name accepted by
                        // IsVhdType returns an empty string.
                        if (archivePath.EndsWith(".vhd", StringComparison.OrdinalIgnoreCase))
                            disk = new DiscUtils.Vhd.Disk(fs, DiscUtils.Streams.Ownership.None);
                        else if (archivePath.EndsWith(".vhdx", StringComparison.OrdinalIgnoreCase))
                            disk = new DiscUtils.Vhdx.Disk(fs, DiscUtils.Streams.Ownership.None);
                        else
                            return string.Empty;

                        foreach (var partInfo in disk.Partitions.Partitions)
                        {
                            using (Stream partitionStream = partInfo.Open())
                            {
                                var fileSystem = TryDetectFileSystem(partitionStream);
                                if (fileSystem == null) continue;

                                if (fileSystem.FileExists(searchPath))
                                {
                                    using (var s = fileSystem.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                                    using (var outFs = File.Create(outputPath))
                                    {
                                        s.CopyTo(outFs);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (System.IO.Path.GetExtension(ActiveFile.Name).ToLower() == ".wim")
            {
                string vdiArchivePath = ActiveFile.Path;
                string searchPath = fPath;
                
                // Prepare output path
                outputPath = System.IO.Path.Combine(this.CurrentSession, System.IO.Path.GetFileName(searchPath));

                try
                {
                    using (FileStream fs = File.OpenRead(vdiArchivePath))
                    {
                        var wimFile = new DiscUtils.Wim.WimFile(fs);
                        // Only image index 0 of the WIM is searched.
                        var fs1 = wimFile.GetImage(0);

                        if (!fs1.FileExists(searchPath))
                            return string.Empty;

                        using (var s = fs1.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                        using (var outFs = File.Create(outputPath))
                        {
                            s.CopyTo(outFs);
                        }                    
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (System.IO.Path.GetExtension(ActiveFile.Name).ToLower() == ".img_")
            {
                string archivePath = ActiveFile.Path;
                string searchPath = fPath;

                // Chemin de sortie temporaire
                outputPath = Path.Combine(CurrentSession, Path.GetFileName(searchPath));

                using (FileStream fs = File.OpenRead(archivePath))
                {
                    // The .img_ file is opened with the VDI disk reader. This branch has no catch,
                    // so read errors propagate to the caller.
                    var disk = new DiscUtils.Vdi.Disk(fs, DiscUtils.Streams.Ownership.None);
                    foreach (var partInfo in disk.Partitions.Partitions)
                    {
                        using (var partitionStream = partInfo.Open())
                        {
                            var fs1 = TryDetectFileSystem(partitionStream);
                            if (fs1 == null) continue;

                            if (fs1.FileExists(searchPath))
                            {
                                using (var srcStream = fs1.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                                using (var outFs = File.Create(outputPath))
                                {
                                    srcStream.CopyTo(outFs);
                                }
                                // Returns at the first partition whose file system contains the
                                // path.
                                return outputPath;
                            }
                        }
                    }
                }
            }
            else if (FileUtils.IsISOType(ActiveFile.Name))
            {
                string archivePath = ActiveFile.Path;
                string searchPath = fPath;

                outputPath = Path.Combine(CurrentSession, Path.GetFileName(searchPath));

                try
                {
                    using (var isoStream = File.OpenRead(archivePath))
                {
                    bool found = false;

                    // Try ISO 9660 (standard CD/DVD format)
                    try
                    {
                        // The three readers below share isoStream and are tried in turn: ISO 9660
                        // with Joliet names, then UDF, then HFS+. Each later reader runs only if
                        // no earlier one found the file.
                        var cdReader = new DiscUtils.Iso9660.CDReader(isoStream, true);
                        if (cdReader.FileExists(searchPath))
                        {
                            using (var s = cdReader.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                            using (var outFs = File.Create(outputPath))
                            {
                                s.CopyTo(outFs);
                            }
                            found = true;
                        }
                    }
                    catch 
                    { 
                        // A reader that throws has moved the stream, so it is rewound before the
                        // next format is tried.
                        isoStream.Position = 0; 
                    }

                    // Try UDF (used in some ISOs)
                    if (!found)
                    {
                        try
                        {
                            var udfReader = new DiscUtils.Udf.UdfReader(isoStream);
                            if (udfReader.FileExists(searchPath))
                            {
                                using (var s = udfReader.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                                using (var outFs = File.Create(outputPath))
                                {
                                    s.CopyTo(outFs);
                                }
                                found = true;
                            }
                        }
                        catch 
                        { 
                            isoStream.Position = 0; 
                        }
                    }

                    // Try HFS+ (Mac ISOs)
                    if (!found)
                    {
                        try
                        {
                            var hfsReader = new DiscUtils.HfsPlus.HfsPlusFileSystem(isoStream);
                            if (hfsReader.FileExists(searchPath))
                            {
                                using (var s = hfsReader.OpenFile(searchPath, FileMode.Open, FileAccess.Read))
                                using (var outFs = File.Create(outputPath))
                                {
                                    s.CopyTo(outFs);
                                }
                                found = true;
                            }
                        }
                        catch { }
                    }
                }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Unsupported extension: an error InfoBar is shown and nothing is extracted.
                ShowInfoBar(StringUtils.GetResString("localizedMessage18F6FEFF82B4"), StringUtils.GetResString("localizedMessageC679F97DE380"), InfoBarSeverity.Error, true, "", "");
                return string.Empty;
            }

            // An existing file at outputPath counts as success, even if an earlier branch
            // swallowed an exception.
            bool success = File.Exists(outputPath);
            return success ? outputPath : string.Empty;
        }

        /// <summary>
        /// Finds a TAR entry by normalized path and copies it to CurrentSession under its file
        /// name. It returns fallbackOutputPath when the archive or the entry is unavailable.
        /// </summary>
        private async Task<string> ExtractTarEntryToTemp(string entryPath, string fallbackOutputPath)
        {
            // OpenTarArchive may return null, for example when the file cannot be read as TAR. The
            // using declaration disposes the archive when the method returns.
            using var tarArchive = OpenTarArchive(ActiveFile.Path);
            if (tarArchive == null)
                return fallbackOutputPath;

            string normalizedEntryPath = NormalizeArchivePath(entryPath);
            // Directories are skipped, and keys are compared after normalization and ignoring
            // case. The first match wins.
            var entry = tarArchive.Entries.FirstOrDefault(tarEntry =>
                !tarEntry.IsDirectory &&
                NormalizeArchivePath(tarEntry.Key).Equals(normalizedEntryPath, StringComparison.OrdinalIgnoreCase));

            if (entry == null)
                return fallbackOutputPath;

            // Only the entry's file name is kept, so entries with equal names from different
            // folders share one temp path.
            string extractionPath = Path.Combine(CurrentSession, Path.GetFileName(entry.Key));
            Directory.CreateDirectory(Path.GetDirectoryName(extractionPath));

            using (Stream tarStream = entry.OpenEntryStream())
            using (FileStream outputStream = File.Create(extractionPath))
            {
                await tarStream.CopyToAsync(outputStream);
            }

            // The entry's modification time is copied to the temp file when the archive stores
            // one.
            if (entry.LastModifiedTime.HasValue)
                File.SetLastWriteTime(extractionPath, entry.LastModifiedTime.Value);

            return extractionPath;
        }

        /// <summary>
        /// Returns the name to pass to CabInfo.OpenRead for requestedName, or null when the input
        /// is null or blank or nothing matches.
        /// </summary>
        private static string ResolveCabEntryName(CabInfo cabInfo, string requestedName)
        {
            if (cabInfo == null || string.IsNullOrWhiteSpace(requestedName))
                return null;

            string normalizedRequested = NormalizeArchivePath(requestedName);

            foreach (var file in cabInfo.GetFiles())
            {
                // Whichever form matches (the open name, the short Name or the FullName), the open
                // name is what gets returned. That keeps the value usable with OpenRead.
                string openName = GetCabEntryOpenName(file);

                if (NormalizeArchivePath(openName).Equals(normalizedRequested, StringComparison.OrdinalIgnoreCase))
                    return openName;

                if (NormalizeArchivePath(file.Name).Equals(normalizedRequested, StringComparison.OrdinalIgnoreCase))
                    return openName;

                if (NormalizeArchivePath(file.FullName).Equals(normalizedRequested, StringComparison.OrdinalIgnoreCase))
                    return openName;
            }

            return null;
        }

        private async Task OpenSelectedEmailViewer()
        {
            // The as cast yields null for no selection or a non-ArcEntry item, and in that case
            // nothing opens.
            ArcEntry entry = lv1.SelectedItem as ArcEntry;

            if (entry != null)
            {
                await OpenEmailViewer(entry);
            }
        }

        private async Task OpenEmailViewer(ArcEntry entry)
        {
            // Directories and null entries have no content to show.
            if (entry == null || entry.IsDirectory)
            {
                return;
            }

            // The full relative name is preferred so the archive lookup can tell apart equal file
            // names in different folders. Filename is used when no full name is set.
            string entryPath = string.IsNullOrWhiteSpace(entry.FileFullFileName)
                ? entry.Filename
                : entry.FileFullFileName;

            // An empty result or a missing file is treated as failure, which also covers the early
            // exits that return an unwritten path.
            string extractedPath = await ExtractFileToTemp(entryPath);
            if (string.IsNullOrWhiteSpace(extractedPath) || !File.Exists(extractedPath))
            {
                ShowInfoBar(StringUtils.GetResString("localizedMessageF23CEC729757"), StringUtils.GetResString("localizedMessage77757F7C4AFD"), InfoBarSeverity.Error, true, "", "");
                return;
            }

            // Attachments are only unpacked in mailbox mode; otherwise the viewer gets an empty
            // folder path.
            string mailboxAttachmentsFolder = IsMailboxBackupMode
                ? await ExtractMailboxAttachmentsToTempAsync(entryPath, extractedPath)
                : string.Empty;

            // Keep the displayed message selected in the file list.
            lv1.SelectedItem = entry;

            // Each viewer is kept in emailViewerWindows while open, and its Closed handler removes
            // it again.
            EmailViewerWindow viewer = new EmailViewerWindow(mWindow);
            emailViewerWindows.Add(viewer);
            viewer.Closed += (_, _) => emailViewerWindows.Remove(viewer);
            // The window is activated before LoadEmailAsync, so it is already shown while the
            // message loads.
            viewer.ActivateModal();
            await viewer.LoadEmailAsync(extractedPath, entry.Filename, ActiveFile?.Path, mailboxAttachmentsFolder);
        }

        /// <summary>
        /// Unpacks the attachments recorded for one mailbox message into a folder next to the
        /// extracted message and returns that folder. It returns an empty string when the message
        /// has none.
        /// </summary>
        private async Task<string> ExtractMailboxAttachmentsToTempAsync(string messageEntryPath, string extractedMessagePath)
        {
            // Backslashes become '/' because the path is used in this form for the "/messages/"
            // test and as the dictionary key.
            string normalizedMessagePath = messageEntryPath.Replace('\\', '/');
            // Only .eml files inside a "/messages/" folder are treated as mailbox messages.
            if (normalizedMessagePath.IndexOf("/messages/", StringComparison.OrdinalIgnoreCase) < 0 ||
                !normalizedMessagePath.EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            if (!mailboxAttachmentsByMessage.TryGetValue(normalizedMessagePath, out List<string> attachmentEntries) || attachmentEntries.Count == 0)
            {
                return string.Empty;
            }

            // Example: an extracted message at CurrentSession\AB12_msg.eml gets the folder
            // CurrentSession\AB12_msg_attachments.
            string destinationFolder = Path.Combine(
                Path.GetDirectoryName(extractedMessagePath),
                Path.GetFileNameWithoutExtension(extractedMessagePath) + "_attachments");

            // Extraction is skipped only when the folder holds at least as many files as there are
            // attachment entries. Take stops the count there. Example: with 3 entries and 2 files,
            // all 3 are extracted again.
            bool needsExtraction = !Directory.Exists(destinationFolder) ||
                Directory.EnumerateFiles(destinationFolder).Take(attachmentEntries.Count).Count() != attachmentEntries.Count;

            if (!needsExtraction)
            {
                return destinationFolder;
            }

            // The active file is read as a ZIP archive, with UTF-8 for entry names. leaveOpen
            // false lets the archive close the file stream.
            using var archiveStream = File.OpenRead(ActiveFile.Path);
            using var archive = new System.IO.Compression.ZipArchive(
                archiveStream,
                System.IO.Compression.ZipArchiveMode.Read,
                leaveOpen: false,
                Encoding.UTF8);

            Directory.CreateDirectory(destinationFolder);

            foreach (string requestedPath in attachmentEntries)
            {
                System.IO.Compression.ZipArchiveEntry archiveEntry = archive.GetEntry(requestedPath);
                // Listed attachments missing from the archive are skipped without error.
                if (archiveEntry == null)
                {
                    continue;
                }

                // Attachments are stored under their bare names, and File.Create overwrites a file
                // of the same name.
                string attachmentPath = Path.Combine(destinationFolder, Path.GetFileName(archiveEntry.Name));
                await using Stream source = archiveEntry.Open();
                await using FileStream destination = File.Create(attachmentPath);
                await source.CopyToAsync(destination);
            }

            return destinationFolder;
        }

        /// <summary>
        /// Probes a partition or image stream for a readable file system and returns the first
        /// reader that opens it, or null.
        /// </summary>
        DiscUtils.DiscFileSystem TryDetectFileSystem(Stream stream)
        {
            try
            {
                // Every probe starts from offset 0 because each Detect call or constructor reads
                // from the stream's current position.
                stream.Position = 0;
                // UDF and ISO 9660 are checked with Detect first. Only on a positive result is a
                // reader built, again from offset 0.
                if (DiscUtils.Udf.UdfReader.Detect(stream))
                {
                    stream.Position = 0;
                    return new DiscUtils.Udf.UdfReader(stream);
                }

                stream.Position = 0;
                if (DiscUtils.Iso9660.CDReader.Detect(stream))
                {
                    stream.Position = 0;
                    return new DiscUtils.Iso9660.CDReader(stream, joliet: true);
                }

                // Liste des FS à tester (par ordre de probabilité)
                var fsTypes = new List<Type>
                {
                    typeof(DiscUtils.Ntfs.NtfsFileSystem),
                    typeof(DiscUtils.Fat.FatFileSystem),
                    typeof(DiscUtils.Ext.ExtFileSystem),
                    typeof(DiscUtils.HfsPlus.HfsPlusFileSystem),
                    typeof(DiscUtils.Xfs.XfsFileSystem),
                    typeof(DiscUtils.Btrfs.BtrfsFileSystem)
                };

                // For the remaining types there is no Detect step. The first one whose constructor
                // completes without throwing is returned, so list order decides ties.
                foreach (var type in fsTypes)
                {
                    try
                    {
                        stream.Position = 0;
                        // Only a public constructor taking exactly one Stream is used; a type
                        // without one is skipped.
                        var ctor = type.GetConstructor(new Type[] { typeof(Stream) });
                        if (ctor != null)
                        {
                            // A failing constructor throws through Invoke, and the empty catch
                            // moves on to the next type.
                            return (DiscUtils.DiscFileSystem)ctor.Invoke(new object[] { stream });
                        }
                    }
                    catch { }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the Unix compress (.Z) LZW format directly. It returns false for a bad header or
        /// an invalid code, and true at the end of input.
        /// </summary>
        private static bool ExtractUnixCompressStream(Stream inputStream, Stream outputStream)
        {
            int magic1 = inputStream.ReadByte();
            int magic2 = inputStream.ReadByte();
            int flags = inputStream.ReadByte();
            // The stream must start with the bytes 0x1F 0x9D followed by a flags byte. A missing
            // third byte reads as -1 and is rejected.
            if (magic1 != 0x1F || magic2 != 0x9D || flags < 0)
                return false;

            // The low five flag bits give the maximum code width, which must be between 9 and 16.
            // For example, flags 0x90 mean 16 bits with block mode on.
            int maxBits = flags & 0x1F;
            if (maxBits < 9 || maxBits > 16)
                return false;

            // Codes 0 to 255 always stand for their single byte. Longer strings are added above
            // them as decoding proceeds.
            var table = new Dictionary<int, byte[]>();
            for (int i = 0; i < 256; i++)
                table[i] = [(byte)i];

            // With the block-mode flag (0x80), code 256 is the clear code, so new entries start at 257.
            bool blockMode = (flags & 0x80) != 0;
            int nextCode = blockMode ? 257 : 256;
            // Codes start 9 bits wide and grow up to maxBits.
            int codeWidth = 9;
            // bitBuffer holds bytes read but not yet consumed, and bitCount is how many of its low
            // bits are valid.
            ulong bitBuffer = 0;
            int bitCount = 0;
            // Counts the bits consumed in the current group of eight codes, which AlignCodeGroup
            // uses to find the padding.
            long groupBitsUsed = 0;

            int ReadCode()
            {
                while (bitCount < codeWidth)
                {
                    int next = inputStream.ReadByte();
                    if (next < 0)
                        return -1;
                    // Bytes are appended above the bits already held, so codes are taken least
                    // significant bit first.
                    bitBuffer |= (ulong)(byte)next << bitCount;
                    bitCount += 8;
                }

                // The low codeWidth bits form the code. At 9 bits the mask is 0x1FF.
                int code = (int)(bitBuffer & ((1UL << codeWidth) - 1));
                bitBuffer >>= codeWidth;
                bitCount -= codeWidth;
                groupBitsUsed += codeWidth;
                return code;
            }

            // Skips the padding to the end of the current group of eight codes (codeWidth bytes)
            // and drops any buffered bits.
            void AlignCodeGroup()
            {
                int groupBits = codeWidth * 8;
                int rem = (int)(groupBitsUsed % groupBits);
                if (rem != 0)
                {
                    // Example at 9 bits: after 3 codes, rem is 27 and 4 bytes have been read,
                    // leaving bitCount at 5. That gives (72 - 27 - 5) / 8 = 5 skipped bytes,
                    // completing the 9-byte group.
                    int skipBytes = (groupBits - rem - bitCount) / 8;
                    for (int i = 0; i < skipBytes; i++)
                        inputStream.ReadByte();
                }
                groupBitsUsed = 0;
                bitBuffer = 0;
                bitCount = 0;
            }

            // An input holding only the header decodes to empty output and counts as success.
            int current = ReadCode();
            if (current < 0)
                return true;

            // The first code must be a literal byte, because no longer strings exist yet.
            if (!table.TryGetValue(current, out byte[] previous))
                return false;

            outputStream.Write(previous, 0, previous.Length);

            int code;
            while ((code = ReadCode()) >= 0)
            {
                // In block mode, code 256 clears the table. The width returns to 9, and entries
                // above 256 are removed.
                if (blockMode && code == 256)
                {
                    AlignCodeGroup();
                    codeWidth = 9;
                    nextCode = 257;
                    foreach (int key in table.Keys.Where(k => k > 256).ToList())
                        table.Remove(key);

                    // The code after a clear is written as-is and becomes previous, with no table
                    // entry added, just like the very first code.
                    code = ReadCode();
                    if (code < 0)
                        break;
                    if (!table.TryGetValue(code, out previous))
                        return false;
                    outputStream.Write(previous, 0, previous.Length);
                    continue;
                }

                byte[] entry;
                // A code equal to nextCode is not in the table yet. It decodes to previous plus
                // previous's first byte; any other unknown code is invalid.
                if (table.TryGetValue(code, out byte[] existing))
                    entry = existing;
                else if (code == nextCode)
                    entry = previous.Concat(new[] { previous[0] }).ToArray();
                else
                    return false;

                outputStream.Write(entry, 0, entry.Length);

                // The table stops growing at 2^maxBits entries (65536 for 16 bits). Later codes
                // are then decoded against the fixed table.
                if (nextCode < (1 << maxBits))
                {
                    // Each new entry is the previous string plus the first byte of the current
                    // one.
                    table[nextCode++] = previous.Concat(new[] { entry[0] }).ToArray();
                    // Once nextCode passes the current width, e.g. 512 at 9 bits, the width grows
                    // by one and the rest of the current code group is skipped to realign on the next one.
                    if (nextCode > (1 << codeWidth) - 1 && codeWidth < maxBits)
                    {
                        AlignCodeGroup();
                        codeWidth++;
                    }
                }

                previous = entry;
            }

            // End of input ends decoding, and any leftover bits shorter than a code are ignored.
            return true;
        }

        /// <summary>
        /// Builds the default temp path for an entry. It uses the file name alone, or in mailbox
        /// mode a 16-hex-digit SHA-256 prefix of the entry path plus the file name.
        /// </summary>
        private string GetTempExtractedPath(string fPath)
        {
            if (!IsMailboxBackupMode)
            {
                return Path.Combine(CurrentSession, Path.GetFileName(fPath));
            }

            // Backslashes are normalized first, so the same entry written with either separator
            // gets the same prefix. A null path hashes as empty text.
            string normalizedPath = (fPath ?? string.Empty).Replace('\\', '/');
            // The first 16 hex digits (64 bits) of the UTF-8 path hash tell apart equal file names
            // from different mailbox folders.
            string hashPrefix = Convert.ToHexString(
                System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(normalizedPath)))[..16];

            return Path.Combine(CurrentSession, hashPrefix + "_" + Path.GetFileName(normalizedPath));
        }
    }

}
