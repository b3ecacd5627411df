/*
 * Edits tar archives, plain or compressed, by rebuilding them. Compressed input (gzip, bzip2, xz
 * or Unix compress, picked by file-name suffix) is decompressed to a temporary plain tar. The kept
 * entries are copied into a second temporary tar, followed by any new entries. That tar is
 * recompressed in the original format and copied over the original file. OpenTarArchive separately
 * gives read access, buffering streams that cannot seek into a temporary file that deletes itself.
 * Entry paths are compared case-insensitively after NormalizeArchivePath.
 */
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Lzw;
using ICSharpCode.SharpZipLib.Tar;
using SevenZip;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Compressors.Xz;
using SharpCompress.Readers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PridaRo.Utils
{
    public static class TarArchiveEditor
    {
        /// <summary>
        /// Decides by file-name suffix alone and never reads the file. Null, empty or blank paths
        /// give false.
        /// </summary>
        public static bool IsTarArchivePath(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath))
            {
                return false;
            }

            string fileName = Path.GetFileName(archivePath);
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
        /// Returns an open archive that owns its stream, or null if opening or decompressing fails
        /// for any reason. The caller must dispose the result to release the file and any temporary
        /// copy.
        /// </summary>
        public static IArchive OpenTarArchive(string archivePath)
        {
            string fileName = Path.GetFileName(archivePath);
            Stream archiveStream = null;
            Stream tarStream = null;
            FileStream tempTarStream = null;

            try
            {
                // Both variables start on the raw file. A plain .tar or an unknown suffix keeps it
                // as the stream handed to ArchiveFactory.
                tarStream = archiveStream = File.OpenRead(archivePath);
                if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new GZipStream(archiveStream, SharpCompress.Compressors.CompressionMode.Decompress);
                }
                else if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new BZip2InputStream(archiveStream);
                }
                else if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
                {
                    tarStream = new XZStream(archiveStream);
                }
                else if (IsTarZArchivePath(archivePath))
                {
                    // The LZW stream owns the file stream, so archiveStream is cleared. The catch
                    // block then disposes the file only through tarStream.
                    tarStream = new LzwInputStream(archiveStream) { IsStreamOwner = true };
                    archiveStream = null;
                }

                // ArchiveFactory.Open reads archives by seeking, so decompressing streams are
                // first copied in full to a temporary file opened with DeleteOnClose. That file
                // disappears as soon as the archive closes it.
                if (!tarStream.CanSeek)
                {
                    tempTarStream = new FileStream(
                        Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.tar"),
                        FileMode.CreateNew,
                        FileAccess.ReadWrite,
                        FileShare.None,
                        81920,
                        FileOptions.DeleteOnClose);
                    tarStream.CopyTo(tempTarStream);
                    tempTarStream.Position = 0;
                    tarStream.Dispose();
                    tarStream = tempTarStream;
                    // Clearing these locals stops the catch block from disposing the temporary
                    // stream twice, since it is now tarStream and is handled there, or disposing
                    // the source file separately.
                    tempTarStream = null;
                    archiveStream = null;
                }

                IArchive result = ArchiveFactory.Open(tarStream, new ReaderOptions { LeaveStreamOpen = false });
                archiveStream = null;
                return result;
            }
            catch
            {
                tempTarStream?.Dispose();
                // Disposes the wrapper only when it is a different object from the raw file
                // stream. This avoids disposing the same stream twice when no decompressor was
                // used.
                if (!ReferenceEquals(tarStream, archiveStream))
                {
                    tarStream?.Dispose();
                }
                archiveStream?.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Removes each selected path and, through the prefix match in IsSelectedArchivePath,
        /// everything under it. Blank selections are dropped, so an all-blank selection rewrites
        /// the archive unchanged.
        /// </summary>
        public static void DeleteEntries(string archivePath, IEnumerable<string> selectedArchivePaths)
        {
            HashSet<string> normalizedPaths = selectedArchivePaths
                .Select(NormalizeArchivePath)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            RewriteArchive(archivePath, normalizedPaths, null, null);
        }

        public static void AddOrUpdateEntries(string archivePath, IDictionary<string, string> files, IDictionary<string, string> directories = null)
        {
            AddOrUpdateEntries(archivePath, files, directories, null);
        }

        /// <summary>
        /// New entries replace existing ones with the same path. A directory key also drops every
        /// old entry beneath it: adding "docs" removes any existing "docs/a.txt". File entries
        /// whose source file does not exist are skipped silently. Two keys that normalize to the
        /// same path, such as "a/b" and "A\b", make ToDictionary throw before anything is written.
        /// </summary>
        public static void AddOrUpdateEntries(
            string archivePath,
            IDictionary<string, string> files,
            IDictionary<string, string> directories,
            Action<string, long, long> progressCallback)
        {
            Dictionary<string, string> normalizedFiles = (files ?? new Dictionary<string, string>())
                .Where(entry => !string.IsNullOrWhiteSpace(entry.Key) && File.Exists(entry.Value))
                .ToDictionary(entry => NormalizeArchivePath(entry.Key), entry => entry.Value, StringComparer.OrdinalIgnoreCase);

            Dictionary<string, string> normalizedDirectories = (directories ?? new Dictionary<string, string>())
                .Where(entry => !string.IsNullOrWhiteSpace(entry.Key))
                .ToDictionary(entry => NormalizeArchivePath(entry.Key).TrimEnd('/') + "/", entry => entry.Value, StringComparer.OrdinalIgnoreCase);

            HashSet<string> excludedPaths = normalizedFiles.Keys
                .Concat(normalizedDirectories.Keys.Select(path => path.TrimEnd('/')))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            RewriteArchive(archivePath, excludedPaths, progressCallback, tar =>
            {
                // New entries go after all retained ones, directories first, then files, each
                // sorted case-insensitively. A directory's time is taken from its source folder
                // when that exists, and from the current time otherwise.
                foreach (var directory in normalizedDirectories.OrderBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase))
                {
                    WriteDirectoryEntry(tar, directory.Key, Directory.Exists(directory.Value) ? Directory.GetLastWriteTime(directory.Value) : DateTime.Now, progressCallback);
                }

                foreach (var file in normalizedFiles.OrderBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase))
                {
                    WriteFileEntry(tar, file.Key, file.Value, progressCallback);
                }
            });
        }

        /// <summary>
        /// Both tar files go in the system temp folder. The recompressed result is written beside
        /// the archive, and only the final File.Copy touches the original. A failure at any earlier
        /// step leaves the original unchanged, and the finally block removes all three temporary
        /// files.
        /// </summary>
        private static void RewriteArchive(
            string archivePath,
            HashSet<string> excludedPaths,
            Action<string, long, long> progressCallback,
            Action<TarOutputStream> writeAdditionalEntries)
        {
            string directoryPath = Path.GetDirectoryName(archivePath) ?? string.Empty;
            string sourceTarPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.source.tar");
            string updatedTarPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.updated.tar");
            string tempArchivePath = Path.Combine(directoryPath, $"{Path.GetFileName(archivePath)}.{Guid.NewGuid():N}.tmp");

            try
            {
                // A missing or zero-length archive starts from an empty tar. AddOrUpdateEntries
                // can therefore create a new archive.
                if (File.Exists(archivePath) && new FileInfo(archivePath).Length > 0)
                {
                    ExtractArchiveToTar(archivePath, sourceTarPath);
                }
                else
                {
                    CreateEmptyTar(sourceTarPath);
                }

                using (FileStream outputFile = File.Create(updatedTarPath))
                {
                    using (TarOutputStream tar = new TarOutputStream(outputFile, Encoding.UTF8))
                    {
                        // The FileStream is disposed by its own using block, so the tar writer
                        // must not close it.
                        tar.IsStreamOwner = false;

                        using (IArchive sourceArchive = ArchiveFactory.Open(File.OpenRead(sourceTarPath), new ReaderOptions { LeaveStreamOpen = false }))
                        {
                            foreach (IArchiveEntry entry in sourceArchive.Entries)
                            {
                                string entryPath = NormalizeArchivePath(entry.Key);
                                // Entries with empty paths, the excluded paths and anything under
                                // an excluded directory are left out of the rebuilt tar.
                                if (string.IsNullOrWhiteSpace(entryPath) || IsSelectedArchivePath(entryPath, excludedPaths))
                                {
                                    continue;
                                }

                                if (entry.IsDirectory)
                                {
                                    WriteDirectoryEntry(tar, entryPath.TrimEnd('/') + "/", entry.LastModifiedTime ?? DateTime.Now, progressCallback);
                                    continue;
                                }

                                WriteArchiveEntry(tar, entry, entryPath, progressCallback);
                            }
                        }

                        writeAdditionalEntries?.Invoke(tar);
                        // Finish writes the tar end-of-archive blocks. It must come after the
                        // additional entries, or those entries would land past the archive's end.
                        tar.Finish();
                    }
                }

                CompressTarToArchive(updatedTarPath, tempArchivePath, archivePath);
                File.Copy(tempArchivePath, archivePath, true);
            }
            finally
            {
                TryDelete(sourceTarPath);
                TryDelete(updatedTarPath);
                TryDelete(tempArchivePath);
            }
        }

        /// <summary>
        /// A plain .tar is copied as is. For other names the decompressor is chosen by suffix, and
        /// an unrecognized suffix copies the raw bytes unchanged.
        /// </summary>
        private static void ExtractArchiveToTar(string archivePath, string tarPath)
        {
            string fileName = Path.GetFileName(archivePath);

            if (fileName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(archivePath, tarPath, true);
                return;
            }

            using (FileStream input = File.OpenRead(archivePath))
            using (FileStream output = File.Create(tarPath))
            {
                Stream decompressedStream = input;
                try
                {
                    if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                        || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
                    {
                        decompressedStream = new GZipStream(input, SharpCompress.Compressors.CompressionMode.Decompress);
                    }
                    else if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                        || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                        || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
                    {
                        decompressedStream = new BZip2InputStream(input);
                    }
                    else if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                        || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                        || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
                    {
                        decompressedStream = new XZStream(input);
                    }
                    else if (IsTarZArchivePath(archivePath))
                    {
                        decompressedStream = new LzwInputStream(input) { IsStreamOwner = false };
                    }

                    decompressedStream.CopyTo(output);
                }
                finally
                {
                    // Only a wrapper is disposed here. The input FileStream is left to its own
                    // using block.
                    if (!ReferenceEquals(decompressedStream, input))
                    {
                        decompressedStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Writes a tar that holds only the end-of-archive marker.
        /// </summary>
        private static void CreateEmptyTar(string tarPath)
        {
            using (FileStream archiveFile = File.Create(tarPath))
            using (TarOutputStream tar = new TarOutputStream(archiveFile, Encoding.UTF8))
            {
                tar.Finish();
            }
        }

        /// <summary>
        /// Picks the output format from the original file name. Plain tar is a copy, gzip and bzip2
        /// use SharpZipLib, Unix compress uses WriteUnixCompressArchive, and every other name goes
        /// through the 7-Zip library.
        /// </summary>
        private static void CompressTarToArchive(string tarPath, string tempArchivePath, string originalArchivePath)
        {
            string fileName = Path.GetFileName(originalArchivePath);

            if (fileName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(tarPath, tempArchivePath, true);
                return;
            }

            if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
            {
                using (FileStream tarInput = File.OpenRead(tarPath))
                using (FileStream outputFile = File.Create(tempArchivePath))
                using (GZipOutputStream gzipOutput = new GZipOutputStream(outputFile))
                {
                    gzipOutput.SetLevel(6);
                    tarInput.CopyTo(gzipOutput);
                    gzipOutput.Finish();
                }

                return;
            }

            if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
            {
                using (FileStream tarInput = File.OpenRead(tarPath))
                using (FileStream outputFile = File.Create(tempArchivePath))
                using (BZip2OutputStream bzip2Output = new BZip2OutputStream(outputFile, 6))
                {
                    tarInput.CopyTo(bzip2Output);
                }

                return;
            }

            if (IsTarZArchivePath(originalArchivePath))
            {
                WriteUnixCompressArchive(tarPath, tempArchivePath);
                return;
            }

            SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("TarArchiveEditor"));

            SevenZipCompressor compressor = new SevenZipCompressor
            {
                CompressionLevel = SevenZip.CompressionLevel.Normal,
                CompressionMode = SevenZip.CompressionMode.Create,
                ArchiveFormat = GetSevenZipSingleStreamFormat(originalArchivePath)
            };

            compressor.CompressFiles(tempArchivePath, new[] { tarPath });
        }

        /// <summary>
        /// Only the xz suffixes map to XZ. Any other name that reaches this point gets Tar, which
        /// wraps the tar file in a further tar container.
        /// </summary>
        private static OutArchiveFormat GetSevenZipSingleStreamFormat(string archivePath)
        {
            string fileName = Path.GetFileName(archivePath);
            if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
            {
                return OutArchiveFormat.XZ;
            }

            return OutArchiveFormat.Tar;
        }

        /// <summary>
        /// Writes the three header bytes, then emits every input byte as a literal code, packed
        /// least-significant bit first. No dictionary matches are ever emitted. nextCode tracks how
        /// many table slots a reader would have assigned, so the code width grows when a reader
        /// expects it to. The width starts at 9 bits and stops at maxBits.
        /// </summary>
        internal static void WriteUnixCompressArchive(string sourcePath, string archivePath)
        {
            const int maxBits = 16;
            const int firstAssignedCode = 256;

            using (FileStream input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream output = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                output.WriteByte(0x1F);
                output.WriteByte(0x9D);
                output.WriteByte((byte)(0x80 | maxBits));

                int codeWidth = 9;
                ulong bitBuffer = 0;
                int bitCount = 0;
                int nextCode = firstAssignedCode;
                bool hasPrevious = false;

                // Appends a code of the current width above the pending bits and writes out every
                // full byte. At most 7 bits stay pending, so a 16-bit code fits easily in the
                // 64-bit buffer. For example, code 0x41 at width 9 writes byte 0x41 and leaves one
                // zero bit pending.
                void WriteCode(int code)
                {
                    bitBuffer |= (ulong)code << bitCount;
                    bitCount += codeWidth;

                    while (bitCount >= 8)
                    {
                        output.WriteByte((byte)(bitBuffer & 0xFF));
                        bitBuffer >>= 8;
                        bitCount -= 8;
                    }
                }

                // Pads any pending bits with zeros up to one byte, then clears the buffer.
                void FlushBits()
                {
                    if (bitCount > 0)
                    {
                        output.WriteByte((byte)(bitBuffer & 0xFF));
                        bitBuffer = 0;
                        bitCount = 0;
                    }
                }

                int value;
                while ((value = input.ReadByte()) != -1)
                {
                    WriteCode(value);

                    // The first byte assigns no slot, so nextCode jumps to 257. Each later byte
                    // adds one slot.
                    if (!hasPrevious)
                    {
                        nextCode = 257;
                        hasPrevious = true;
                        continue;
                    }

                    nextCode++;
                    // The width widens once nextCode passes the largest value the current width
                    // can hold. Worked at width 9 (max 511): byte 1 sets nextCode to 257, and byte
                    // 256 brings it to 512. Bytes 1 to 256 therefore use 9 bits and byte 257
                    // starts 10-bit codes. Pending bits are padded to a byte before each change.
                    int maxCodeWithCurrentWidth = (1 << codeWidth) - 1;
                    if (nextCode > maxCodeWithCurrentWidth && codeWidth < maxBits)
                    {
                        FlushBits();
                        codeWidth++;
                    }
                }

                FlushBits();
            }
        }

        /// <summary>
        /// The tar header states the entry size before the data, so the size is taken from the
        /// source entry. A missing modified time becomes the current time.
        /// </summary>
        private static void WriteArchiveEntry(TarOutputStream tar, IArchiveEntry sourceEntry, string entryPath, Action<string, long, long> progressCallback = null)
        {
            TarEntry tarEntry = TarEntry.CreateTarEntry(entryPath);
            tarEntry.Size = sourceEntry.Size;
            tarEntry.ModTime = sourceEntry.LastModifiedTime ?? DateTime.Now;

            tar.PutNextEntry(tarEntry);

            using (Stream entryStream = sourceEntry.OpenEntryStream())
            {
                CopyStreamWithProgress(entryStream, tar, entryPath, progressCallback);
                tar.CloseEntry();
            }
        }

        /// <summary>
        /// Size and time come from the file on disk when the entry is written, not from when the
        /// call began.
        /// </summary>
        private static void WriteFileEntry(TarOutputStream tar, string entryPath, string sourcePath, Action<string, long, long> progressCallback = null)
        {
            FileInfo fileInfo = new FileInfo(sourcePath);
            TarEntry tarEntry = TarEntry.CreateTarEntry(entryPath);
            tarEntry.Size = fileInfo.Length;
            tarEntry.ModTime = fileInfo.LastWriteTime;

            tar.PutNextEntry(tarEntry);

            using (FileStream input = File.OpenRead(sourcePath))
            {
                CopyStreamWithProgress(input, tar, entryPath, progressCallback);
                tar.CloseEntry();
            }
        }

        /// <summary>
        /// Writes a header-only entry whose path always ends in one slash. It reports progress as 1
        /// of 1, so callers get one event per directory.
        /// </summary>
        private static void WriteDirectoryEntry(TarOutputStream tar, string entryPath, DateTime modifiedTime, Action<string, long, long> progressCallback = null)
        {
            string normalizedPath = NormalizeArchivePath(entryPath).TrimEnd('/') + "/";
            if (string.IsNullOrWhiteSpace(normalizedPath))
            {
                return;
            }

            TarEntry tarEntry = TarEntry.CreateTarEntry(normalizedPath);
            tarEntry.ModTime = modifiedTime;
            tar.PutNextEntry(tarEntry);
            tar.CloseEntry();
            progressCallback?.Invoke(normalizedPath, 1, 1);
        }

        /// <summary>
        /// Without a callback, this is a plain copy. Otherwise it reports after every buffer read,
        /// with total 0 when the source cannot seek, then once more with equal done and total
        /// values. For example, a non-seekable 100-byte stream reports (100, 0) and then (100,
        /// 100).
        /// </summary>
        private static void CopyStreamWithProgress(Stream source, Stream destination, string entryPath, Action<string, long, long> progressCallback)
        {
            if (progressCallback == null)
            {
                source.CopyTo(destination);
                return;
            }

            byte[] buffer = new byte[81920];
            long total = source.CanSeek ? source.Length : 0;
            long processed = 0;
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
                processed += read;
                progressCallback(entryPath, processed, total);
            }

            progressCallback(entryPath, total > 0 ? total : processed, total > 0 ? total : processed);
        }

        /// <summary>
        /// Matches an entry that equals a selection or lies under it. "docs" matches "docs/a.txt"
        /// but not "docs2/a.txt". Both sides are compared without trailing slashes and ignoring
        /// case.
        /// </summary>
        private static bool IsSelectedArchivePath(string entryName, IEnumerable<string> selectedArchivePaths)
        {
            string normalizedEntry = NormalizeArchivePath(entryName).TrimEnd('/');

            foreach (string selectedPath in selectedArchivePaths)
            {
                string normalizedSelection = NormalizeArchivePath(selectedPath).TrimEnd('/');

                if (normalizedEntry.Equals(normalizedSelection, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (normalizedEntry.StartsWith(normalizedSelection + "/", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Suffixes that select the Unix compress (LZW) format.
        /// </summary>
        private static bool IsTarZArchivePath(string archivePath)
        {
            string fileName = Path.GetFileName(archivePath);
            return fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns platform separators into '/' and trims slashes at both ends. On Windows
        /// "\docs\a.txt/" becomes "docs/a.txt". Null becomes an empty string.
        /// </summary>
        private static string NormalizeArchivePath(string path)
        {
            return (path ?? string.Empty)
                .Replace(Path.DirectorySeparatorChar, '/')
                .Replace(Path.AltDirectorySeparatorChar, '/')
                .Trim('/');
        }

        /// <summary>
        /// Swallows every error. A cleanup failure inside a finally block would otherwise replace
        /// the exception that caused the rewrite to fail.
        /// </summary>
        private static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }
    }
}
