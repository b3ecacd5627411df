/*
 * Creates and extracts SQX archives through a native library. In a 32-bit process the work runs
 * in-process. Extraction calls one export of the bridge DLL, and creation opens a Session over the
 * library, builds a file list and passes packed option structs to the compress export. In a 64-bit
 * process both operations instead start the 32-bit rundll32 on the x86 bridge with quoted
 * arguments, then read the result code back from a temporary marker file. Both paths first reject
 * processes that cannot handle SQX, and a non-zero result code becomes an
 * InvalidOperationException.
 */
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

internal static class SqxNative
{
    private const int Success = 0;
    private const int MaxPath = 260;

    /// <summary>
    /// A null password is passed as an empty string on both paths, and the output folder is created
    /// before either path runs.
    /// </summary>
    internal static void ExtractArchive(string archivePath, string outputPath, string password = "")
    {
        ReleaseChannel.RequireSqxSupport();
        Directory.CreateDirectory(outputPath);
        // In a 64-bit process this resolves to the x64 folder, and that file must exist even
        // though the work then goes to the x86 bridge.
        string bridgePath = Path.Combine(AppContext.BaseDirectory, "Libs",
            Environment.Is64BitProcess ? "x64" : "x86", "SqxBridge.dll");
        if (!File.Exists(bridgePath)) throw new FileNotFoundException(StringUtils.GetResString("sqxBridgeMissing"), bridgePath);
        if (Environment.Is64BitProcess)
        {
            // The SQX library is 32-bit; an x86 helper process runs the
            // operation with explicit paths.
            RunWithX86Bridge("RunSqxExtract", StringUtils.GetResString("sqxOperationExtract"), archivePath, outputPath, password ?? string.Empty);
            return;
        }
        IntPtr module = NativeLibrary.Load(bridgePath);
        try
        {
            var extract = Marshal.GetDelegateForFunctionPointer<ExtractArchiveBridgeDelegate>(
                NativeLibrary.GetExport(module, "SqxExtractArchive"));
            // Any non-zero return is reported with the code formatted into the resource message.
            int result = extract(archivePath, outputPath, password ?? string.Empty);
            if (result != Success)
                throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxExtractionFailed"), result));
        }
        finally
        {
            // Runs after success or failure, so the library is unloaded on every path out of the
            // try.
            NativeLibrary.Free(module);
        }
    }

    internal static void CreateArchive(string archivePath, string sourceFolder, int compressionRate,
        ulong volumeSize = 0, bool solidCompression = true, string password = "")
    {
        ReleaseChannel.RequireSqxSupport();
        // Paths are made absolute first because the in-process path later changes the working
        // directory, which would change how relative paths resolve.
        string path = Path.GetFullPath(archivePath), source = Path.GetFullPath(sourceFolder);
        string parent = Path.GetDirectoryName(path);
        if (!string.IsNullOrWhiteSpace(parent)) Directory.CreateDirectory(parent);
        string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
        // An empty source tree returns before anything is deleted or opened, so an existing
        // archive at the target is kept.
        if (files.Length == 0) return;

        if (Environment.Is64BitProcess)
        {
            // Numbers and the solid flag travel as text: the flag as 1 or 0, and the rate as
            // given, without the clamping used in-process.
            RunWithX86Bridge("RunSqxCompress", StringUtils.GetResString("sqxOperationCreate"), path, source, compressionRate.ToString(),
                solidCompression ? "1" : "0", volumeSize.ToString(), password ?? string.Empty);
            return;
        }

        // The working directory is process-wide, so the lock keeps concurrent calls here from
        // changing it under each other. The finally below restores it.
        lock (CurrentDirectoryLock)
        {
            string oldDirectory = Environment.CurrentDirectory;
            try
            {
                // The archive is opened by file name, so the working directory
                // is set to the archive's folder.
                Environment.CurrentDirectory = parent ?? oldDirectory;
                // File.Delete does not throw when the file is absent. This removes any previous
                // archive before the session opens the target by file name.
                File.Delete(path);
                using var session = Session.Open(Path.GetFileName(path));
                // A missing library or failed init is an error: the old archive is already gone.
                if (session == null)
                    throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeNoResult"), StringUtils.GetResString("sqxOperationCreate")));
                IntPtr fileList = session.InitFileList.Invoke(session.ArchiveHandle);
                if (fileList == IntPtr.Zero) return;
                try
                {
                    foreach (string file in files)
                    {
                        // Entries are relative to the source folder with backslash separators. For
                        // example, source C:\data and file C:\data\sub\a.txt give sub\a.txt.
                        string relative = Path.GetRelativePath(source, file).Replace(Path.DirectorySeparatorChar, '\\');
                        session.AppendFileList.Invoke(session.ArchiveHandle, fileList, relative);
                    }
                    // The rate is clamped, so 7 becomes 5 and -1 becomes 0. Encryption is 0 with
                    // no password and 4 otherwise. Size carries the marshalled struct size,
                    // including every inline text buffer.
                    var options = new SqxCompressOptions
                    {
                        Size = (uint)Marshal.SizeOf<SqxCompressOptions>(),
                        FileFormat = 1,
                        Compression = new SqxForceCompression
                        {
                            CompressionRate = (uint)Math.Clamp(compressionRate, 0, 5),
                            Solid = solidCompression ? 1 : 0,
                            DictionarySize = 10, ExeCompression = 1, TextCompression = 1,
                            MultimediaCompression = 1, AudioCompression = 1, RgbCompression = 1
                        },
                        Encryption = string.IsNullOrEmpty(password) ? 0u : 4u,
                        Password = password ?? string.Empty,
                        RetainFolderStructure = 1,
                        InputPath = source,
                        FileNames = 0,
                        StoreWin32FileTime = 1,
                        TempDirectory = Path.GetTempPath(),
                        VolumeSize = volumeSize,
                        AutoVolumeSize = 0
                    };
                    // A non-success result code of the compression call is raised as an error.
                    int result = session.CompressFiles.Invoke(session.ArchiveHandle, ContinueCallback, IntPtr.Zero, fileList, ref options);
                    if (result != Success)
                        throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeFailed"),
                            StringUtils.GetResString("sqxOperationCreate"), result));
                }
                finally
                {
                    // Releases the file list while the archive handle is still open. The using
                    // declaration disposes the session only after this finally block has run.
                    session.DoneFileList.Invoke(session.ArchiveHandle, fileList);
                }
            }
            finally
            {
                // Restored whether compression succeeded, threw, or returned early.
                Environment.CurrentDirectory = oldDirectory;
            }
        }
    }

    private static readonly object CurrentDirectoryLock = new();
    /// <summary>
    /// Held in a static field so the delegate stays reachable while native code may call it through
    /// its function pointer. A collected delegate would leave that pointer dangling.
    /// </summary>
    private static readonly SqxCallback ContinueCallback = OnCallback;

    /// <summary>
    /// Returns 1 for every callback and ignores both arguments.
    /// </summary>
    private static int OnCallback(IntPtr _, IntPtr __) => 1;

    /// <summary>
    /// Each argument is quoted separately and the marker path is appended last. After the helper
    /// exits, the marker file must hold an integer, with 0 meaning success.
    /// </summary>
    private static void RunWithX86Bridge(string entryPoint, string operationName, params string[] arguments)
    {
        string bridgePath = Path.Combine(AppContext.BaseDirectory, "Libs", "x86", "SqxBridge.dll");
        if (!File.Exists(bridgePath)) throw new FileNotFoundException(StringUtils.GetResString("sqxBridgeX86Missing"), bridgePath);
        // SysWOW64 holds the 32-bit rundll32, which can load the x86 bridge when started from a
        // 64-bit process.
        string rundll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SysWOW64", "rundll32.exe");
        if (!File.Exists(rundll)) throw new FileNotFoundException(StringUtils.GetResString("sqxRundllMissing"), rundll);
        // A fresh GUID per call keeps concurrent operations from reading each other's result
        // files.
        string marker = Path.Combine(Path.GetTempPath(), $"ElmeNexSqx-{Guid.NewGuid():N}.result");
        // The rundll32 form is the quoted DLL path, a comma, then the entry point, for example
        // "…\SqxBridge.dll",RunSqxExtract "a.sqx" "out" "" "…\ElmeNexSqx-….result".
        string processArguments = $"\"{bridgePath}\",{entryPoint}";
        foreach (string argument in arguments)
            processArguments += " " + QuoteProcessArgument(argument);
        processArguments += " " + QuoteProcessArgument(marker);
        try
        {
            using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = rundll,
                Arguments = processArguments,
                UseShellExecute = false,
                CreateNoWindow = true
            })!;
            process.WaitForExit();
            // A missing or non-numeric marker is reported as no result. A numeric non-zero value
            // is reported as a failure with that code.
            if (!(File.Exists(marker) && int.TryParse(File.ReadAllText(marker), out int result)))
                throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeNoResult"), operationName));
            if (result != Success)
                throw new InvalidOperationException(string.Format(StringUtils.GetResString("sqxBridgeFailed"), operationName, result));
        }
        finally
        {
            // Deletes the marker after success and after any exception raised inside the try.
            if (File.Exists(marker)) File.Delete(marker);
        }
    }

    /// <summary>
    /// Quotes one argument by the usual Windows command-line rules. Backslashes stay literal unless
    /// a quote follows them, in which case they are doubled and the quote is escaped.
    /// </summary>
    private static string QuoteProcessArgument(string argument)
    {
        // A null or empty argument becomes a pair of quotes, so it still counts as one argument.
        if (string.IsNullOrEmpty(argument)) return "\"\"";
        var quoted = new System.Text.StringBuilder(argument.Length + 2);
        quoted.Append('"');
        int backslashes = 0;
        foreach (char character in argument)
        {
            if (character == '\\')
            {
                // Backslashes are only counted here, because how many to write depends on the
                // character that follows.
                backslashes++;
                continue;
            }
            if (character == '"')
            {
                // For example, a\"b becomes "a\\\"b": the one backslash is doubled and a third
                // escapes the quote, so the parser yields a\"b again.
                quoted.Append('\\', backslashes * 2 + 1);
                quoted.Append('"');
            }
            else
            {
                quoted.Append('\\', backslashes);
                quoted.Append(character);
            }
            backslashes = 0;
        }
        // Trailing backslashes are doubled because the closing quote follows them, so C:\dir\
        // becomes "C:\dir\\".
        quoted.Append('\\', backslashes * 2);
        quoted.Append('"');
        return quoted.ToString();
    }

    private static System.Diagnostics.ProcessStartInfo WithArguments(this System.Diagnostics.ProcessStartInfo startInfo, params string[] arguments)
    {
        foreach (string argument in arguments) startInfo.ArgumentList.Add(argument);
        return startInfo;
    }

    /// <summary>
    /// Owns the loaded library and the archive handle. Every delegate is valid only while the
    /// library stays loaded, which is why Dispose ends the archive before unloading it.
    /// </summary>
    private sealed class Session : IDisposable
    {
        private readonly IntPtr library;
        internal readonly InitArchiveDelegate InitArchive;
        internal readonly DoneArchiveDelegate DoneArchive;
        internal readonly InitFileListDelegate InitFileList;
        internal readonly AppendFileListDelegate AppendFileList;
        internal readonly DoneFileListDelegate DoneFileList;
        internal readonly ExtractFilesDelegate ExtractFiles;
        internal readonly CompressFilesDelegate CompressFiles;
        internal IntPtr ArchiveHandle;

        private Session(IntPtr library)
        {
            this.library = library;
            // GetExport throws if an export is missing. Open catches that while session is still
            // null and frees the module directly.
            InitArchive = GetDelegate<InitArchiveDelegate>("SqxInitArchive");
            DoneArchive = GetDelegate<DoneArchiveDelegate>("SqxDoneArchive");
            InitFileList = GetDelegate<InitFileListDelegate>("SqxInitFileList");
            AppendFileList = GetDelegate<AppendFileListDelegate>("SqxAppendFileList");
            DoneFileList = GetDelegate<DoneFileListDelegate>("SqxDoneFileList");
            ExtractFiles = GetDelegate<ExtractFilesDelegate>("SqxExtractFiles");
            CompressFiles = GetDelegate<CompressFilesDelegate>("SqxCompressFiles");
        }

        /// <summary>
        /// Returns null when the library file is absent, when resolving exports or the init call
        /// throws, or when init gives a non-zero code or a zero handle.
        /// </summary>
        internal static Session? Open(string archivePath)
        {
            string library = SqxArchive.GetLibraryPath();
            if (!File.Exists(library)) return null;
            IntPtr module = NativeLibrary.Load(library);
            Session? session = null;
            try
            {
                session = new Session(module);
                int result = session.InitArchive(archivePath, ContinueCallback, IntPtr.Zero, out session.ArchiveHandle);
                return result == Success && session.ArchiveHandle != IntPtr.Zero ? session : null;
            }
            catch
            {
                // A constructed session frees the library through Dispose. If construction itself
                // failed, the module is freed directly instead, so within this catch it is
                // released once.
                session?.Dispose();
                if (session is null) NativeLibrary.Free(module);
                return null;
            }
        }

        private T GetDelegate<T>(string name) where T : Delegate =>
            Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));

        public void Dispose()
        {
            // DoneArchive runs only when init produced a handle, and the handle is cleared
            // afterwards.
            if (ArchiveHandle != IntPtr.Zero)
            {
                DoneArchive.Invoke(ArchiveHandle);
                ArchiveHandle = IntPtr.Zero;
            }
            NativeLibrary.Free(library);
        }
    }

    /// <summary>
    /// Pack 1 removes padding so each field sits at the offset the native library reads. Field
    /// order must match the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxForceCompression
    {
        public uint CompressionRate;
        public int Solid;
        public uint DictionarySize, ExeCompression, TextCompression;
        public uint TextMemory, TextOrder, MultimediaCompression, MultimediaChannels;
        public uint AudioCompression, AudioChannels, AudioChannelsWidth, RgbCompression, UltraMatchLink;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct SqxSfxCommand
    {
        public int CreateSfx;
        public uint SfxType, SfxSystem;
        /// <summary>
        /// ByValTStr fields are inline UTF-16 buffers of SizeConst characters, with MaxPath being
        /// 260.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string HintTitle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)] public string HintMessage;
        public uint HintButton;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AboutMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string NormalFolder;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string NormalCommand;
        public int NormalOverwrite, NormalAutoExtract;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string InstallMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string InstallCommand, InstallWaitFor, IconFile, LanguageFile;
        public SqxVersionInfo Version;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct SqxVersionInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string LegalCopyright;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string CompanyName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string FileDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string FileVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string ProductName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)] public string ProductVersion;
    }

    /// <summary>
    /// StdCall delegates are bound at runtime to library exports. Unicode marshals string
    /// parameters as UTF-16 pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate int InitArchiveDelegate(string archiveName, SqxCallback callback, IntPtr parameter, out IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate int ExtractArchiveBridgeDelegate(string archivePath, string outputPath, string password);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DoneArchiveDelegate(IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr InitFileListDelegate(IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate void AppendFileListDelegate(IntPtr archiveHandle, IntPtr fileMaskList, string fileName);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DoneFileListDelegate(IntPtr archiveHandle, IntPtr fileMaskList);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int ExtractFilesDelegate(IntPtr archiveHandle, SqxCallback callback, IntPtr parameter, IntPtr fileMaskList, IntPtr options);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int CompressFilesDelegate(IntPtr archiveHandle, SqxCallback callback, IntPtr parameter,
        IntPtr fileMaskList, ref SqxCompressOptions options);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int SqxCallback(IntPtr parameter, IntPtr callbackInfo);

    /// <summary>
    /// Embeds the compression and SFX structs inline, so its marshalled size, written to Size,
    /// includes all their fixed buffers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct SqxCompressOptions
    {
        public uint Size, FileFormat;
        public SqxForceCompression Compression;
        public SqxSfxCommand Sfx;
        public uint RecoveryData;
        public int ExternalRecoveryData;
        public IntPtr MainComment;
        public uint Encryption;
        public int EncryptHeaders, AvSignature, ExternalAvSignature;
        public uint AvEnvelope;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string SignatureFile;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string Password;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string HeaderPassword;
        public int RetainFolderStructure, RetainDrivePart;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string RelativePath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string InputPath;
        public uint FileNames;
        public int StoreWin32FileTime, StoreAcls, StoreStreams, AutoSaveComments, ExtendedTest;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)] public string TempDirectory;
        public ulong VolumeSize;
        public int AutoVolumeSize, CreateAlwaysNewArchive, ResetArchiveAttribute;
        public uint LogType;
    }
}
