/*
 * Runs the native SQX library at runtime to list the contents of an archive. OpenForListing loads
 * the DLL for the process architecture, binds its exports to delegates and opens an archive
 * handle. ReadEntries copies the library's linked list of entries into managed SqxEntry objects.
 * Dispose closes the handle and unloads the library, so the calls go open, read, dispose. SqxEntry
 * reconciles the DOS and 64-bit timestamps of each entry. Extraction is forwarded to SqxNative.
 */
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

/// <summary>
/// P/Invoke tier over the SQX SDK (<c>Libs/&lt;arch&gt;/sqx20u.dll</c>).
/// Loads the DLL dynamically with explicit struct layouts.
/// </summary>
internal sealed class SqxArchive : IDisposable
{
    #region Structs declaration

    /// <summary>
    /// Header of the native linked list: an item count plus head and tail node pointers.
    /// ReadEntries walks it from Head.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxArcList
    {
        public uint ItemCount;
        public IntPtr Head;
        public IntPtr Tail;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxArcListNode
    {
        public IntPtr Next;
        public IntPtr ArchiveNode;
    }

    /// <summary>
    /// Id is an inline buffer of 260 UTF-16 characters. Its size is part of SqxArcInfo's size, so
    /// it must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct SqxAvInfo
    {
        public int Present;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Id;

        public long Creation;
    }

    /// <summary>
    /// Field order and Pack = 1 must match the native layout exactly. Any shift would move every
    /// later field and change the Size value that ReadEntries reports.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxArcInfo
    {
        public uint Size;
        public uint Format;
        public uint MajorVersion;
        public uint MinorVersion;
        public uint DictionarySize;
        public int RecoveryData;
        public uint Encryption;
        public int Solid;
        public uint HostOs;
        public uint TotalFiles;
        public long PackedSize;
        public long UnpackedSize;
        public int Ratio;
        public int HeaderEncrypted;
        public int MultiVolume;
        public int ArchiveComment;
        public int FileComments;
        public SqxAvInfo Antivirus;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxFileTime
    {
        /// <summary>
        /// Present gates the three 64-bit times. LastWriteTime below reads it before using
        /// LastWrite.
        /// </summary>
        public int Present;
        public long Creation;
        public long LastAccess;
        public long LastWrite;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxArcNode
    {
        public IntPtr FileName;
        public uint FileNameLength;
        public IntPtr ExtraName;
        public uint ExtraNameLength;
        public uint FileNameType;
        public long PackedSize;
        public long UnpackedSize;
        public uint DosFileTime;
        public uint Attributes;
        public uint ArchiverVersion;
        public uint Crc;
        public uint HostOs;
        public uint Method;
        public uint CommentLength;
        public IntPtr Comment;
        public int Encrypted;
        public int Tagged;
        public uint MappedMethod;
        public uint ExtendedError;
        public SqxFileTime FileTime;

        /// <summary>
        /// Returns 0 when extended times are absent. SqxEntry then falls back to the DOS timestamp.
        /// </summary>
        public long LastWriteTime => FileTime.Present == 0 ? 0 : FileTime.LastWrite;
    }

    #endregion

    #region Fields declaration

    private const int Success = 0;

    /// <summary>
    /// Module handle owned by this instance and freed in Dispose.
    /// </summary>
    private readonly IntPtr library;
    /// <summary>
    /// Not readonly, because OpenForListing fills it through an out argument and Dispose resets it
    /// to zero.
    /// </summary>
    private IntPtr archiveHandle;
    private readonly InitArchiveDelegate initArchive;
    private readonly DoneArchiveDelegate doneArchive;
    private readonly InitFileListDelegate initFileList;
    private readonly AppendFileListDelegate appendFileList;
    private readonly DoneFileListDelegate doneFileList;
    private readonly InitArcFileListDelegate initArcFileList;
    private readonly DoneArcFileListDelegate doneArcFileList;
    private readonly ListFilesDelegate listFiles;

    #endregion

    #region Delegates

    /// <summary>
    /// Strings are marshalled as UTF-16 because of CharSet.Unicode, and all exports use StdCall.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate int InitArchiveDelegate(string archiveName, IntPtr callback, IntPtr parameter, out IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DoneArchiveDelegate(IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr InitFileListDelegate(IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    private delegate void AppendFileListDelegate(IntPtr archiveHandle, IntPtr fileMaskList, string fileName);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DoneFileListDelegate(IntPtr archiveHandle, IntPtr fileMaskList);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr InitArcFileListDelegate(IntPtr archiveHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int ListFilesDelegate(IntPtr archiveHandle, IntPtr fileMaskList, ref SqxArcList archiveList, ref SqxArcInfo archiveInfo);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DoneArcFileListDelegate(IntPtr archiveHandle, IntPtr archiveList);

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// GetExport throws if any named export is missing. OpenForListing catches that and frees the
    /// library itself.
    /// </summary>
    private SqxArchive(IntPtr library)
    {
        this.library = library;
        initArchive = GetDelegate<InitArchiveDelegate>("SqxInitArchive");
        doneArchive = GetDelegate<DoneArchiveDelegate>("SqxDoneArchive");
        initFileList = GetDelegate<InitFileListDelegate>("SqxInitFileList");
        appendFileList = GetDelegate<AppendFileListDelegate>("SqxAppendFileList");
        doneFileList = GetDelegate<DoneFileListDelegate>("SqxDoneFileList");
        initArcFileList = GetDelegate<InitArcFileListDelegate>("SqxInitArcFileList");
        doneArcFileList = GetDelegate<DoneArcFileListDelegate>("SqxDoneArcFileList");
        listFiles = GetDelegate<ListFilesDelegate>("SqxListFiles");
    }

    #endregion

    #region Methods declaration

    /// <summary>
    /// Returns null for a blank path, a missing DLL, a failed or zero handle from SqxInitArchive,
    /// or any exception. Callers must check for null before use.
    /// </summary>
    public static SqxArchive OpenForListing(string archivePath)
    {
        ReleaseChannel.RequireSqxSupport();

        if (string.IsNullOrWhiteSpace(archivePath)) return null;
        string dll = GetLibraryPath();
        if (!File.Exists(dll)) return null;
        IntPtr library = NativeLibrary.Load(dll);
        SqxArchive archive = null;
        try
        {
            archive = new SqxArchive(library);
            // The out argument writes straight into the new instance's handle field.
            int result = archive.initArchive(archivePath, IntPtr.Zero, IntPtr.Zero, out archive.archiveHandle);
            if (result != Success || archive.archiveHandle == IntPtr.Zero) return null;
            return archive;
        }
        catch
        {
            // If the constructor threw, no instance exists to dispose, so the module is freed
            // directly.
            if (archive != null) archive.Dispose();
            else NativeLibrary.Free(library);
            return null;
        }
    }

    /// <summary>
    /// Needs a handle from OpenForListing. It builds a mask list holding "*.*", lets SqxListFiles
    /// fill the archive list, then walks the nodes. If either list cannot be created it returns an
    /// empty array.
    /// </summary>
    public IReadOnlyList<SqxEntry> ReadEntries()
    {
        IntPtr fileList = initFileList(archiveHandle);
        IntPtr archiveList = initArcFileList(archiveHandle);
        if (fileList == IntPtr.Zero || archiveList == IntPtr.Zero) return Array.Empty<SqxEntry>();
        try
        {
            appendFileList(archiveHandle, fileList, "*.*");
            // Takes a managed copy of the native list header so it can be passed by ref and
            // filled.
            SqxArcList list = Marshal.PtrToStructure<SqxArcList>(archiveList);
            // Size tells the library how large the info struct is.
            SqxArcInfo info = new() { Size = (uint)Marshal.SizeOf<SqxArcInfo>() };
            int listResult = listFiles(archiveHandle, fileList, ref list, ref info);
            // The filled struct is copied back so releasing the native list also frees its nodes.
            Marshal.StructureToPtr(list, archiveList, false);
            if (listResult != Success)
                return Array.Empty<SqxEntry>();

            List<SqxEntry> entries = new();
            IntPtr node = list.Head;
            // The walk stops at ItemCount or at a null Next, whichever comes first.
            for (uint index = 0; index < list.ItemCount && node != IntPtr.Zero; index++)
            {
                SqxArcListNode listNode = Marshal.PtrToStructure<SqxArcListNode>(node);
                // Names are read as null-terminated UTF-16, and FileNameLength is not used. A null
                // name becomes an empty string.
                SqxArcNode item = Marshal.PtrToStructure<SqxArcNode>(listNode.ArchiveNode);
                entries.Add(new SqxEntry(
                    Marshal.PtrToStringUni(item.FileName) ?? string.Empty,
                    item.PackedSize,
                    item.UnpackedSize,
                    item.Attributes,
                    item.DosFileTime,
                    item.LastWriteTime,
                    item.Crc,
                    item.Encrypted != 0));
                node = listNode.Next;
            }
            return entries;
        }
        finally
        {
            // Releases the lists on both the success and failure paths, archive list first.
            if (archiveList != IntPtr.Zero) doneArcFileList(archiveHandle, archiveList);
            if (fileList != IntPtr.Zero) doneFileList(archiveHandle, fileList);
        }
    }

    /// <summary>
    /// In a 64-bit process this is BaseDirectory\Libs\x64\sqx20u.dll.
    /// </summary>
    public static string GetLibraryPath()
    {
        string arch = Environment.Is64BitProcess ? "x64" : "x86";
        return Path.Combine(AppContext.BaseDirectory, "Libs", arch, "sqx20u.dll");
    }

    /// <summary>
    /// Clearing the handle makes a repeated call skip SqxDoneArchive.
    /// </summary>
    public void Dispose()
    {
        if (archiveHandle != IntPtr.Zero)
        {
            doneArchive(archiveHandle);
            archiveHandle = IntPtr.Zero;
        }
        NativeLibrary.Free(library);
    }

    private T GetDelegate<T>(string name) where T : Delegate =>
        Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));

    #endregion
}

/// <summary>
/// Immutable snapshot of one listed entry.
/// </summary>
internal sealed class SqxEntry
{
    #region Properties declaration

    public string Name { get; }
    public long PackedSize { get; }
    public long UnpackedSize { get; }
    public int Attributes { get; }
    public uint DosTime { get; }
    public long FileTime { get; }
    public uint Crc { get; }
    public bool Encrypted { get; }
    public DateTime LastWriteTime => GetLastWriteTime(FileTime, DosTime);

    #endregion

    #region Methods

    public SqxEntry(string name, long packedSize, long unpackedSize, uint attributes, uint dosTime, long fileTime, uint crc, bool encrypted)
    {
        Name = name;
        PackedSize = packedSize;
        UnpackedSize = unpackedSize;
        // Unchecked cast, so an attribute value above int.MaxValue becomes negative.
        Attributes = (int)attributes;
        DosTime = dosTime;
        FileTime = fileTime;
        Crc = crc;
        Encrypted = encrypted;
    }

    /// <summary>
    /// Reads the FILETIME two ways: as UTC converted to local time, or as the raw value labelled
    /// local. It returns whichever is closer to the DOS time, which is local, and ties go to the
    /// raw value. For example, with DOS 10:00, FILETIME 10:00 and a zone of UTC+2, the converted
    /// value is 12:00, 2 hours off, while the raw value is 0 hours off, so the raw value wins.
    /// </summary>
    private static DateTime GetLastWriteTime(long fileTime, uint dosTime)
    {
        DateTime dosDateTime = FromDosDateTime(dosTime);
        // With no FILETIME, the DOS time is returned, which may be DateTime.MinValue.
        if (fileTime <= 0) return dosDateTime;

        DateTime utcAsUtc = DateTime.FromFileTimeUtc(fileTime).ToLocalTime();
        DateTime utcAsLocal = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(fileTime), DateTimeKind.Local);
        // With no DOS time to compare against, the raw value is returned unconverted.
        if (dosDateTime == DateTime.MinValue) return utcAsLocal;

        TimeSpan utcDrift = (utcAsUtc - dosDateTime).Duration();
        return (utcAsLocal - dosDateTime).Duration() <= utcDrift ? utcAsLocal : utcAsUtc;
    }

    /// <summary>
    /// Unpacks the DOS layout: seconds/2 in bits 0–4, minute in 5–10, hour in 11–15, day in 16–20,
    /// month in 21–24, and years since 1980 in 25–31. A low word of 0x53CA gives 10:30:20.
    /// </summary>
    private static DateTime FromDosDateTime(uint dosTime)
    {
        if (dosTime == 0) return DateTime.MinValue;
        int second = (int)(dosTime & 0x1F) * 2;
        int minute = (int)((dosTime >> 5) & 0x3F);
        int hour = (int)((dosTime >> 11) & 0x1F);
        int day = (int)((dosTime >> 16) & 0x1F);
        int month = (int)((dosTime >> 21) & 0x0F);
        int year = (int)((dosTime >> 25) & 0x7F) + 1980;
        // Impossible fields such as month 0 or day 0 make the DateTime constructor throw, and that
        // maps to MinValue.
        try { return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local); }
        catch { return DateTime.MinValue; }
    }

    #endregion
}

internal static class SqxExtractor
{
    #region Methods declaration

    /// <summary>
    /// Forwards to SqxNative, and an omitted password is passed as an empty string.
    /// </summary>
    public static void ExtractArchive(string archivePath, string outputPath, string password = "") =>
        SqxNative.ExtractArchive(archivePath, outputPath, password);

    #endregion
}
