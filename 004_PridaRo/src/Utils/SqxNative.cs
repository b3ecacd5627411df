/*
 * Runs SQX extraction and creation through native libraries and chooses the route by process
 * bitness. In a 64-bit process both operations are handed to the 32-bit bridge library, run
 * through the SysWOW64 rundll32; arguments are quoted onto its command line and an integer result
 * is read back from a temporary file. In a 32-bit process, extraction calls the bridge's
 * SqxExtractArchive export in-process. Creation instead opens a Session over the library from
 * SqxArchive.GetLibraryPath, builds a file list, fills SqxCompressOptions and calls the compress
 * export. In-process creation changes the process-wide current directory, so it is serialized on a
 * shared lock, and every native call gets the same static callback.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PridaRo.Utils
{
    internal static class SqxNative
    {
        /// <summary>
        /// The result code that the native exports and the bridge return on success; any other
        /// value is reported as a failure that carries the code.
        /// </summary>
        private const int Success = 0;
        /// <summary>
        /// Character length of the fixed inline string buffers in the marshaled option structs.
        /// </summary>
        private const int MaxPath = 260;
        /// <summary>
        /// Guards Environment.CurrentDirectory, which the whole process shares, while CreateArchive
        /// points it at the archive folder.
        /// </summary>
        private static readonly object CurrentDirectoryLock = new();
        /// <summary>
        /// Kept in a static field so the delegate stays reachable while native code holds its
        /// function pointer; a delegate collected by the garbage collector would leave that pointer
        /// dangling.
        /// </summary>
        private static readonly SqxCallback ContinueCallback = OnCallback;

        /// <summary>
        /// Creates outputPath first, then requires SqxBridge.dll for the process's own bitness. On
        /// a 64-bit process that check uses the x64 folder even though the work goes to the x86
        /// copy, so both files must exist. A null password is passed on as an empty string.
        /// </summary>
        internal static void ExtractArchive(string archivePath, string outputPath, string password = "")
        {
            ReleaseChannel.RequireSqxSupport();
            Directory.CreateDirectory(outputPath);

            var bridgePath = Path.Combine(
                AppContext.BaseDirectory,
                "Libs",
                Environment.Is64BitProcess ? "x64" : "x86",
                "SqxBridge.dll");
            if (!File.Exists(bridgePath))
            {
                throw new FileNotFoundException(StringUtils.GetResString("sqxBridgeMissing"), bridgePath);
            }

            if (Environment.Is64BitProcess)
            {
                RunWithX86Bridge("RunSqxExtract", StringUtils.GetResString("sqxOperationExtract"), archivePath, outputPath, password ?? string.Empty);
                return;
            }

            // The library is loaded for each call and freed in finally, whether the export returns
            // success, returns a failure code or throws.
            var library = NativeLibrary.Load(bridgePath);
            try
            {
                var export = NativeLibrary.GetExport(library, "SqxExtractArchive");
                var extract = Marshal.GetDelegateForFunctionPointer<ExtractArchiveBridgeDelegate>(export);
                var result = extract(archivePath, outputPath, password ?? string.Empty);
                if (result != Success)
                {
                    throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxExtractionFailed"), result));
                }
            }
            finally
            {
                NativeLibrary.Free(library);
            }
        }

        /// <summary>
        /// Creates archivePath from every file under sourceFolder. A source folder with no files
        /// returns without creating or deleting anything.
        /// </summary>
        internal static void CreateArchive(
            string archivePath,
            string sourceFolder,
            int compressionRate,
            ulong volumeSize = 0,
            bool solidCompression = true,
            string password = "")
        {
            ReleaseChannel.RequireSqxSupport();

            // Full paths are fixed before the current directory changes below, because relative
            // paths would otherwise resolve against the archive folder.
            var fullArchivePath = Path.GetFullPath(archivePath);
            var fullSourcePath = Path.GetFullPath(sourceFolder);
            var archiveDirectory = Path.GetDirectoryName(fullArchivePath);
            if (!string.IsNullOrWhiteSpace(archiveDirectory))
            {
                Directory.CreateDirectory(archiveDirectory);
            }

            var sourceFiles = Directory.GetFiles(fullSourcePath, "*", SearchOption.AllDirectories);
            if (sourceFiles.Length == 0)
            {
                return;
            }

            // The bridge takes only strings, so numbers go through ToString and the solid flag
            // becomes "1" or "0"; the arguments are positional, so their order here is part of the
            // call.
            if (Environment.Is64BitProcess)
            {
                RunWithX86Bridge(
                    "RunSqxCompress",
                    StringUtils.GetResString("sqxOperationCreate"),
                    fullArchivePath,
                    fullSourcePath,
                    compressionRate.ToString(),
                    solidCompression ? "1" : "0",
                    volumeSize.ToString(),
                    password ?? string.Empty);
                return;
            }

            lock (CurrentDirectoryLock)
            {
                var previousDirectory = Environment.CurrentDirectory;
                try
                {
                    // Session.Open is given only the file name, so it is relative to this
                    // directory; a path with no folder part keeps the current directory.
                    Environment.CurrentDirectory = archiveDirectory ?? previousDirectory;
                    // Any existing archive is removed first; File.Delete does not throw when the
                    // file is absent.
                    File.Delete(fullArchivePath);

                    using var session = Session.Open(Path.GetFileName(fullArchivePath));
                    if (session is null)
                    {
                        throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeNoResult"), StringUtils.GetResString("sqxOperationCreate")));
                    }

                    var fileList = session.InitFileList(session.ArchiveHandle);
                    if (fileList == nint.Zero)
                    {
                        throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeNoResult"), StringUtils.GetResString("sqxOperationCreate")));
                    }

                    try
                    {
                        foreach (var sourceFile in sourceFiles)
                        {
                            // Entries are paths relative to the source root with backslash
                            // separators, for example "sub\a.txt" for sourceFolder\sub\a.txt.
                            var archiveEntry = Path.GetRelativePath(fullSourcePath, sourceFile)
                                .Replace(Path.DirectorySeparatorChar, '\\');
                            session.AppendFileList(session.ArchiveHandle, fileList, archiveEntry);
                        }

                        // Size carries the marshaled size of the struct, and fields not set here
                        // stay zero or null. CompressionRate is clamped to 0–5, so 9 becomes 5 and
                        // -1 becomes 0. Encryption is 0 only when no password is given.
                        var options = new SqxCompressOptions
                        {
                            Size = (uint)Marshal.SizeOf<SqxCompressOptions>(),
                            FileFormat = 1,
                            Compression = new SqxForceCompression
                            {
                                CompressionRate = (uint)Math.Clamp(compressionRate, 0, 5),
                                Solid = solidCompression ? 1 : 0,
                                DictionarySize = 10,
                                ExeCompression = 1,
                                TextCompression = 1,
                                MultimediaCompression = 1,
                                AudioCompression = 1,
                                RgbCompression = 1
                            },
                            Encryption = string.IsNullOrEmpty(password) ? 0u : 4u,
                            Password = password ?? string.Empty,
                            RetainFolderStructure = 1,
                            InputPath = fullSourcePath,
                            FileNames = 0,
                            StoreWin32FileTime = 1,
                            TempDirectory = Path.GetTempPath(),
                            VolumeSize = volumeSize,
                            AutoVolumeSize = 0
                        };

                        // The static callback is passed with a zero parameter, so each callback
                        // invocation receives no state.
                        var compressResult = session.CompressFiles(session.ArchiveHandle, ContinueCallback, nint.Zero, fileList, ref options);
                        if (compressResult != Success)
                        {
                            throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeFailed"), StringUtils.GetResString("sqxOperationCreate"), compressResult));
                        }
                    }
                    finally
                    {
                        // Releases the file list whether compression succeeded or threw; the
                        // session itself, holding the archive handle and the library, is released
                        // when the using scope ends.
                        session.DoneFileList(session.ArchiveHandle, fileList);
                    }
                }
                finally
                {
                    // Restores the previous current directory even when a step above throws,
                    // before the lock is released.
                    Environment.CurrentDirectory = previousDirectory;
                }
            }
        }

        /// <summary>
        /// Owns one loaded library handle, the delegates bound to its exports by name, and the
        /// archive handle set by Open. ArchiveHandle is a field so that InitArchive can write it
        /// through an out argument.
        /// </summary>
        private sealed class Session : IDisposable
        {
            private readonly nint library;
            internal readonly InitArchiveDelegate InitArchive;
            internal readonly DoneArchiveDelegate DoneArchive;
            internal readonly InitFileListDelegate InitFileList;
            internal readonly AppendFileListDelegate AppendFileList;
            internal readonly DoneFileListDelegate DoneFileList;
            internal readonly ExtractFilesDelegate ExtractFiles;
            internal readonly CompressFilesDelegate CompressFiles;
            internal nint ArchiveHandle;

            /// <summary>
            /// Binding every export here means a missing export throws from the constructor, which
            /// Open catches.
            /// </summary>
            private Session(nint library)
            {
                this.library = library;
                InitArchive = GetDelegate<InitArchiveDelegate>("SqxInitArchive");
                DoneArchive = GetDelegate<DoneArchiveDelegate>("SqxDoneArchive");
                InitFileList = GetDelegate<InitFileListDelegate>("SqxInitFileList");
                AppendFileList = GetDelegate<AppendFileListDelegate>("SqxAppendFileList");
                DoneFileList = GetDelegate<DoneFileListDelegate>("SqxDoneFileList");
                ExtractFiles = GetDelegate<ExtractFilesDelegate>("SqxExtractFiles");
                CompressFiles = GetDelegate<CompressFilesDelegate>("SqxCompressFiles");
            }

            /// <summary>
            /// Returns null when the library file is missing, when InitArchive returns a
            /// non-success code or a zero handle, or when anything throws; callers treat null as
            /// failure.
            /// </summary>
            internal static Session? Open(string archivePath)
            {
                var libraryPath = SqxArchive.GetLibraryPath();
                if (!File.Exists(libraryPath))
                {
                    return null;
                }

                var library = NativeLibrary.Load(libraryPath);
                Session? session = null;
                try
                {
                    session = new Session(library);
                    if (session.InitArchive(archivePath, ContinueCallback, nint.Zero, out session.ArchiveHandle) != Success ||
                        session.ArchiveHandle == nint.Zero)
                    {
                        return null;
                    }

                    return session;
                }
                catch
                {
                    // If the constructor threw, no Session owns the library, so it is freed
                    // directly; otherwise Dispose frees it together with any archive handle.
                    session?.Dispose();
                    if (session is null)
                    {
                        NativeLibrary.Free(library);
                    }
                    return null;
                }
            }

            private T GetDelegate<T>(string name) where T : Delegate
            {
                var export = NativeLibrary.GetExport(library, name);
                return Marshal.GetDelegateForFunctionPointer<T>(export);
            }

            /// <summary>
            /// Closes the archive handle only when one was opened and zeroes it, then frees the
            /// library.
            /// </summary>
            public void Dispose()
            {
                if (ArchiveHandle != nint.Zero)
                {
                    DoneArchive(ArchiveHandle);
                    ArchiveHandle = nint.Zero;
                }
                NativeLibrary.Free(library);
            }
        }

        /// <summary>
        /// Returns 1 for every callback and ignores both arguments.
        /// </summary>
        private static int OnCallback(nint _, nint __)
        {
            return 1;
        }

        /// <summary>
        /// Starts the 32-bit rundll32 on SqxBridge.dll's entryPoint, with the quoted arguments and
        /// a fresh result-file path appended last, then blocks until it exits. The outcome is read
        /// only from that file: a missing file or a non-integer gives the no-result error, and any
        /// value other than Success gives the failure error with that value; the process exit code
        /// is not read. The result file is deleted in finally in every case.
        /// </summary>
        private static void RunWithX86Bridge(string entryPoint, string operationName, params string[] arguments)
        {
            var bridgePath = Path.Combine(
                AppContext.BaseDirectory,
                "Libs",
                "x86",
                "SqxBridge.dll");
            if (!File.Exists(bridgePath))
            {
                throw new FileNotFoundException(StringUtils.GetResString("sqxBridgeX86Missing"), bridgePath);
            }

            var rundll32Path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                "SysWOW64",
                "rundll32.exe");
            if (!File.Exists(rundll32Path))
            {
                throw new FileNotFoundException(StringUtils.GetResString("sqxRundllMissing"), rundll32Path);
            }

            var resultPath = Path.Combine(Path.GetTempPath(), $"ElmeNexSqx-{Guid.NewGuid():N}.result");
            // rundll32 takes the library path and the entry point joined by a comma, and the rest
            // of the line goes to the entry point; each argument is quoted, so one containing
            // spaces stays a single argument.
            var processArguments = $"\"{bridgePath}\",{entryPoint}";
            foreach (var argument in arguments)
            {
                processArguments += " " + QuoteProcessArgument(argument);
            }
            processArguments += " " + QuoteProcessArgument(resultPath);

            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = rundll32Path,
                    Arguments = processArguments,
                    UseShellExecute = false,
                    CreateNoWindow = true
                })!;
                process.WaitForExit();

                int bridgeResult = -1;
                if (!File.Exists(resultPath) ||
                    !int.TryParse(File.ReadAllText(resultPath), out bridgeResult))
                {
                    throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeNoResult"), operationName));
                }

                if (bridgeResult != Success)
                {
                    throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeFailed"), operationName, bridgeResult));
                }
            }
            finally
            {
                if (File.Exists(resultPath))
                {
                    File.Delete(resultPath);
                }
            }
        }

        /// <summary>
        /// Wraps an argument in quotes by the usual Windows command-line rules. Backslashes are
        /// literal unless they precede a quote, so a run before a quote is doubled plus one escape,
        /// and a run at the end is doubled to protect the closing quote. For example a\"b becomes
        /// "a\\\"b", C:\dir\ becomes "C:\dir\\", and an empty or null argument becomes "".
        /// </summary>
        private static string QuoteProcessArgument(string argument)
        {
            if (string.IsNullOrEmpty(argument))
                return "\"\"";

            var builder = new System.Text.StringBuilder(argument.Length + 2);
            builder.Append('"');
            var backslashCount = 0;
            foreach (var character in argument)
            {
                if (character == '\\')
                {
                    backslashCount++;
                    continue;
                }

                if (character == '"')
                {
                    builder.Append('\\', backslashCount * 2 + 1);
                    builder.Append('"');
                    backslashCount = 0;
                    continue;
                }

                // Backslashes followed by any other character are literal and are copied as
                // counted.
                builder.Append('\\', backslashCount);
                builder.Append(character);
                backslashCount = 0;
            }

            builder.Append('\\', backslashCount * 2);
            builder.Append('"');
            return builder.ToString();
        }

        private static ProcessStartInfo WithArguments(this ProcessStartInfo startInfo, params string[] arguments)
        {
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            return startInfo;
        }

        /// <summary>
        /// Signatures of the native exports, all stdcall; those taking strings marshal them as
        /// UTF-16 through CharSet.Unicode.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate void AppendFileListDelegate(nint archiveHandle, nint fileMaskList, string fileName);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CompressFilesDelegate(nint archiveHandle, SqxCallback callback, nint parameter, nint fileMaskList, ref SqxCompressOptions options);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void DoneArchiveDelegate(nint archiveHandle);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void DoneFileListDelegate(nint archiveHandle, nint fileMaskList);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int ExtractArchiveBridgeDelegate(string archivePath, string outputPath, string password);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int ExtractFilesDelegate(nint archiveHandle, SqxCallback callback, nint parameter, nint fileMaskList, nint options);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int InitArchiveDelegate(string archiveName, SqxCallback callback, nint parameter, out nint archiveHandle);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate nint InitFileListDelegate(nint archiveHandle);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SqxCallback(nint parameter, nint callbackInfo);

        /// <summary>
        /// Pack = 1 lays fields out back to back with no padding, so the order and types here have
        /// to match the native structure exactly. String fields become fixed inline UTF-16 buffers
        /// of MaxPath characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SqxCompressOptions
        {
            public uint Size;
            public uint FileFormat;
            public SqxForceCompression Compression;
            /// <summary>
            /// Embedded inline; CreateArchive leaves it at its default value.
            /// </summary>
            public SqxSfxCommand Sfx;
            public uint RecoveryData;
            public int ExternalRecoveryData;
            public nint MainComment;
            public uint Encryption;
            public int EncryptHeaders;
            public int AvSignature;
            public int ExternalAvSignature;
            public uint AvEnvelope;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string SignatureFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string Password;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string HeaderPassword;
            public int RetainFolderStructure;
            public int RetainDrivePart;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string RelativePath;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string InputPath;
            public uint FileNames;
            public int StoreWin32FileTime;
            public int StoreAcls;
            public int StoreStreams;
            public int AutoSaveComments;
            public int ExtendedTest;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string TempDirectory;
            public ulong VolumeSize;
            public int AutoVolumeSize;
            public int CreateAlwaysNewArchive;
            public int ResetArchiveAttribute;
            public uint LogType;
        }

        /// <summary>
        /// Also packed without padding and embedded inline in SqxCompressOptions; the members
        /// CreateArchive does not set stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct SqxForceCompression
        {
            public uint CompressionRate;
            public int Solid;
            public uint DictionarySize;
            public uint ExeCompression;
            public uint TextCompression;
            public uint TextMemory;
            public uint TextOrder;
            public uint MultimediaCompression;
            public uint MultimediaChannels;
            public uint AudioCompression;
            public uint AudioChannels;
            public uint AudioChannelsWidth;
            public uint RgbCompression;
            public uint UltraMatchLink;
        }

        /// <summary>
        /// Embedded inline in SqxCompressOptions, with fixed-size text buffers of 256, 4096 or
        /// MaxPath characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SqxSfxCommand
        {
            public int CreateSfx;
            public uint SfxType;
            public uint SfxSystem;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string HintTitle;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
            public string HintMessage;
            public uint HintButton;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string AboutMessage;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string NormalFolder;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string NormalCommand;
            public int NormalOverwrite;
            public int NormalAutoExtract;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string InstallMessage;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string InstallCommand;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string InstallWaitFor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string IconFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string LanguageFile;
            public SqxVersionInfo Version;
        }

        /// <summary>
        /// Six 40-character inline buffers, embedded at the end of SqxSfxCommand.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct SqxVersionInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string LegalCopyright;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string CompanyName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string FileDescription;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string FileVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string ProductName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string ProductVersion;
        }
    }
}
