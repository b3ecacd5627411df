using SevenZip;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace PridaRo.Utils;

public class ComprEnums
{
    public enum zipComprMode
    {
        Add,
        Move,
        Update,
    }

    public enum zipPathStorage
    {
        Relative,
        FullPath,
        NoPath,
        AbsolutePath,
    }

    public enum sevenZipComprMethod { LZMA, LZMA2, PPMd, BZip2, Deflate, Deflate64, Copy }
    /// <summary>
    /// The values are the numeric 7-Zip compression levels, so a cast to int gives the level
    /// directly.
    /// </summary>
    public enum sevenZipComprLevel
    {
        None = 0,
        Fastest = 1,  // Very fast
        Fast = 3,     // Fast
        Normal = 5,   // Normal
        Maximum = 7,  // Maximum
        Ultra = 9     // Ultra
    }
    public enum sevenZipEncryptionAlgo { ZipCrypto, AES128, AES256 }
    public enum zipEncryptionAlgo { PkZip, AES128, AES256 }
    /// <summary>
    /// Brutal (10) is above the 0–9 range. CreateNewZip clamps it to 9.
    /// </summary>
    public enum zipComprLevel
    {
        None = 0,
        Fastest = 1,
        Medium = 3,
        Slower = 5,
        Good = 7,
        Best = 9,
        Brutal = 10,
        // The top entry of the level list: dlgCompression stores it as Insane for CAB/SQX and
        // Perfect for the others, and the callers test Brutal for it (UPX packing).
        Insane = Brutal,
        Perfect = Brutal
    }
    public enum zipSignatureMode { NoSignature, vCard, ZGSign }
    /// <summary>The archive families dlgCompression checks its drop limits for.</summary>
    public enum CompressionMethods { Other, Cab, Sqx }

    /// <summary>
    /// The label is shown to the user, and the tuple carries the exact byte count and the 7-Zip
    /// option string. Every size here is a power-of-two multiple; for example, 3840 MB is 3840 ×
    /// 1,048,576 = 4,026,531,840 bytes.
    /// </summary>
    public static Dictionary<string, (long dictSizeBytes, string optionValue)> Get7zLzmaDictionarySizes()
    {
        return new Dictionary<string, (long, string)>
        {
            ["64 KB"] = (65536L, "64k"),
            ["256 KB"] = (262144L, "256k"),
            ["1 MB"] = (1048576L, "1m"),
            ["2 MB"] = (2097152L, "2m"),
            ["4 MB"] = (4194304L, "4m"),
            ["6 MB"] = (6291456L, "6m"),
            ["8 MB"] = (8388608L, "8m"),
            ["12 MB"] = (12582912L, "12m"),
            ["16 MB"] = (16777216L, "16m"),
            ["24 MB"] = (25165824L, "24m"),
            ["32 MB"] = (33554432L, "32m"),
            ["48 MB"] = (50331648L, "48m"),
            ["64 MB"] = (67108864L, "64m"),
            ["96 MB"] = (100663296L, "96m"),
            ["128 MB"] = (134217728L, "128m"),
            ["256 MB"] = (268435456L, "256m"),
            ["384 MB"] = (402653184L, "384m"),
            ["512 MB"] = (536870912L, "512m"),
            ["768 MB"] = (805306368L, "768m"),
            ["1024 MB"] = (1073741824L, "1024m"),
            ["1536 MB"] = (1610612736L, "1536m"),
            ["2048 MB"] = (2147483648L, "2048m"),
            ["3072 MB"] = (3221225472L, "3072m"),
            ["3840 MB"] = (4026531840L, "3840m")
        };
    }

    public static Dictionary<string, (long dictSizeBytes, string optionValue)> Get7zPpmdDictionarySizes()
    {
        return new Dictionary<string, (long, string)>
        {
            ["1 MB"] = (1048576L, "1m"),
            ["2 MB"] = (2097152L, "2m"),
            ["3 MB"] = (3145728L, "3m"),
            ["4 MB"] = (4194304L, "4m"),
            ["6 MB"] = (6291456L, "6m"),
            ["8 MB"] = (8388608L, "8m"),
            ["12 MB"] = (12582912L, "12m"),
            ["16 MB"] = (16777216L, "16m"),
            ["24 MB"] = (25165824L, "24m"),
            ["32 MB"] = (33554432L, "32m"),
            ["48 MB"] = (50331648L, "48m"),
            ["64 MB"] = (67108864L, "64m"),
            ["96 MB"] = (100663296L, "96m"),
            ["128 MB"] = (134217728L, "128m"),
            ["256 MB"] = (268435456L, "256m"),
            ["384 MB"] = (402653184L, "384m"),
            ["512 MB"] = (536870912L, "512m"),
            ["768 MB"] = (805306368L, "768m"),
            ["1024 MB"] = (1073741824L, "1024m")
        };
    }

    /// <summary>
    /// BZip2 block sizes run from 100 KB to 900 KB in 100 KB steps, with KB taken as 1024 bytes
    /// (100k = 102,400).
    /// </summary>
    public static Dictionary<string, (long dictSizeBytes, string optionValue)> Get7zBzip2DictionarySizes()
    {
        return new Dictionary<string, (long, string)>
        {
            ["100 KB"] = (102400L, "100k"),
            ["200 KB"] = (204800L, "200k"),
            ["300 KB"] = (307200L, "300k"),
            ["400 KB"] = (409600L, "400k"),
            ["500 KB"] = (512000L, "500k"),
            ["600 KB"] = (614400L, "600k"),
            ["700 KB"] = (716800L, "700k"),
            ["800 KB"] = (819200L, "800k"),
            ["900 KB"] = (921600L, "900k")
        };
    }
}

public class ZipProgressEventArgs : EventArgs
{
    public string CurrentFile { get; set; }
    public int CurrentFileIndex { get; set; }
    public int TotalFiles { get; set; }
    public double FileProgress { get; set; }
    public double TotalProgress { get; set; }
}

public class CompressionHelper
{
    // ============================================================
    // Helper: RAM calculation (LZMA / LZMA2)
    // ============================================================
    const long KB = 1024L;
    const long MB = 1024L * 1024L;

    // Conservative tuning factors (MB)
    const double BaseOverheadMB = 128.0;   // GUI, IO buffers, etc.
    /// <summary>
    /// Per-thread cost in MB. Each thread also adds PerThreadPerWordMB for every unit of wordSize.
    /// </summary>
    const double PerThreadBaseMB = 480.375;   // thread-local state
    const double PerThreadPerWordMB = 20.0;      // additional per wordSize unit (conservative)

    /// <summary>
    /// Estimate approximate RAM consumption for LZMA/LZMA2.
    /// - dictionarySizeBytes: dictionary size in bytes
    /// - wordSize: LZMA word size (e.g. 32/64/128/273)
    /// - threads: number of encoder threads
    /// - applyCapPercent: percentage of estimated RAM to actually use/configure
    /// 
    /// NOTE: This is an estimate. Adjust BaseOverheadMB / PerThreadBaseMB / PerThreadPerWordMB
    /// according to your tests for higher precision.
    /// </summary>
    /// <param name="dictSizeBytes">The dictionary size in bytes</param>
    /// <param name="wordSize">The LZMA word size (e.g. 32/64/128/273)</param>
    /// <param name="threads">Number of encoder threads to estimate consumption</param>
    /// <param name="applyCapPercent">Percentage of estimated RAM to actually use in compression process</param>
    public static (long estimatedRamBytes, long appliedLimitBytes) Estimate7zRamConsumption(long dictSizeBytes, int wordSize, int threads, double applyCapPercent = 80.0)
    {
        // convert dict to MB-double
        double dictMB = dictSizeBytes / (double)MB;

        // per-thread component: combine base + (wordSize contribution)
        double perThreadMB = PerThreadBaseMB + PerThreadPerWordMB * wordSize;

        // total = base overhead + per-thread components
        double totalMB = dictMB + BaseOverheadMB + (threads * perThreadMB);

        // Apply cap percent for configuring compressor and as recommended limit
        long appliedLimit = (long)(totalMB * (applyCapPercent / 100.0) * MB);

        // Minimum safe floor: dictionary + small buffer
        long minFloor = dictSizeBytes + (64 * KB); // dict + 64KB

        return (estimatedRamBytes: appliedLimit, appliedLimitBytes: minFloor);
    }

    public static class ZipHelper
    {
        public static event EventHandler<ZipProgressEventArgs> ProgressChanged;

        public static void CreateNewZip(List<string> filePaths, string outputZipPath, int compressionLevel, PathStorageMode pathMode, string baseDirectory = "")
        {
            // Levels outside 0–9, such as zipComprLevel.Brutal (10), are clamped before being
            // passed to SetLevel.
            compressionLevel = Math.Clamp(compressionLevel, 0, 9);
            // Disposing the ZipOutputStream also closes the file stream it wraps.
            using var zipStream = new ZipOutputStream(File.Create(outputZipPath));
            zipStream.SetLevel(compressionLevel);
            int totalFiles = filePaths.Count;

            for (int i = 0; i < totalFiles; i++)
            {
                string filePath = filePaths[i];

                // Entries are marked as MS-DOS hosted so that the Windows attribute bits in
                // ExternalFileAttributes are read as such.
                var entry = new ZipEntry(GetEntryName(filePath, pathMode, baseDirectory))
                {
                    DateTime = File.GetLastWriteTime(filePath),
                    HostSystem = (int)HostSystemID.Msdos,
                    ExternalFileAttributes = GetZipExternalFileAttributes(filePath)
                };

                // PutNextEntry must come before any data for the entry is written, and CloseEntry
                // must come after it.
                zipStream.PutNextEntry(entry);

                using (var fileStream = File.OpenRead(filePath))
                {
                    byte[] buffer = new byte[4096];
                    long fileLength = fileStream.Length;
                    long totalRead = 0;
                    int len;

                    // An empty file never enters this loop, so it raises no progress event.
                    while ((len = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        zipStream.Write(buffer, 0, len);
                        totalRead += len;
                        // The event is static and is raised with a null sender. TotalProgress
                        // counts finished files plus the current file's fraction; for example,
                        // halfway through the 2nd of 4 files gives (1 + 0.5) / 4 = 0.375.
                        ProgressChanged?.Invoke(null, new ZipProgressEventArgs
                        {
                            CurrentFile = filePath,
                            CurrentFileIndex = i + 1,
                            TotalFiles = totalFiles,
                            FileProgress = (double)totalRead / fileLength,
                            TotalProgress = (i + ((double)totalRead / fileLength)) / totalFiles
                        });
                    }
                }
                zipStream.CloseEntry();
            }
            zipStream.Finish();
        }

        /// <summary>
        /// Generate the filename or relative path inside zip
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="mode"></param>
        /// <param name="baseDir"></param>
        /// <returns></returns>
        private static string GetEntryName(string filePath, PathStorageMode mode, string baseDir)
        {
            switch (mode)
            {
                case PathStorageMode.Relative:
                    // Zip entry names use forward slashes.
                    return Path.GetRelativePath(baseDir, filePath).Replace('\\', '/');
                case PathStorageMode.None:
                    return Path.GetFileName(filePath);
                // Example: C:\data\a.txt becomes data/a.txt once its root C:\ is stripped.
                case PathStorageMode.FullWithoutDrive:
                    string fullPath = Path.GetFullPath(filePath);
                    string root = Path.GetPathRoot(fullPath);
                    return fullPath.Substring(root.Length).Replace('\\', '/');
                // Modes not handled above store the bare file name.
                default:
                    return Path.GetFileName(filePath);
            }
        }

        // Windows file attributes visible in Explorer
        private static int GetZipExternalFileAttributes(string filePath)
        {
            // Read Windows file attributes
            var attributes = File.GetAttributes(filePath);

            // 0x37 keeps the bits for ReadOnly (1), Hidden (2), System (4), Directory (0x10) and
            // Archive (0x20).
            return (int)attributes & 0x37; // Filter onlu readonly, hidden, system, directory, archive
        }
    }
}
