/*
 * Lists the contents of an archive through a native library, loaded at run time from a Libs folder
 * beside the application and chosen by process bitness. OpenForListing loads the library, binds
 * its exports to delegates and opens an archive handle. ReadEntries builds a mask list and an
 * archive list, asks the library to fill the archive list, walks its linked nodes and copies each
 * one into a managed SqxEntry. Dispose closes the handle and unloads the library, so an instance
 * owns both and must be disposed after listing. SqxEntry turns the raw timestamps into a local
 * DateTime.
 */
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

internal sealed class SqxArchive : IDisposable
{
    private const int Success = 0;
    /// <summary>
    /// Module handle from NativeLibrary.Load. Dispose frees it, and after that none of the
    /// delegates below can be called.
    /// </summary>
    private readonly IntPtr library;
    private readonly InitArchiveDelegate initArchive;
    private readonly DoneArchiveDelegate doneArchive;
    private readonly InitFileListDelegate initFileList;
    private readonly AppendFileListDelegate appendFileList;
    private readonly DoneFileListDelegate doneFileList;
    private readonly InitArcFileListDelegate initArcFileList;
    private readonly DoneArcFileListDelegate doneArcFileList;
    private readonly ListFilesDelegate listFiles;
    /// <summary>
    /// The open archive handle; zero means not open, which Dispose checks before closing it.
    /// </summary>
    private IntPtr archiveHandle;

    /// <summary>
    /// Each lookup throws if the export is missing, and OpenForListing's catch turns that into a
    /// null result.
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

    /// <summary>
    /// Returns null for a blank path, a missing library file, a failed open or any exception. Only
    /// a successfully opened archive is returned, and the caller then owns it.
    /// </summary>
    public static SqxArchive? OpenForListing(string archivePath)
    {
        ReleaseChannel.RequireSqxSupport();
        if (string.IsNullOrWhiteSpace(archivePath))
            return null;

        string libraryPath = GetLibraryPath();
        if (!File.Exists(libraryPath))
            return null;

        IntPtr library = NativeLibrary.Load(libraryPath);
        SqxArchive? archive = null;
        try
        {
            archive = new SqxArchive(library);
            int result = archive.initArchive(archivePath, IntPtr.Zero, IntPtr.Zero, out archive.archiveHandle);
            return result == Success && archive.archiveHandle != IntPtr.Zero ? archive : null;
        }
        catch
        {
            // If the constructor threw, no instance exists yet, so the library is freed directly.
            // Otherwise Dispose closes any open handle and frees the library.
            if (archive is not null)
                archive.Dispose();
            else
                NativeLibrary.Free(library);
            return null;
        }
    }

    /// <summary>
    /// Lists every entry that matches the "*.*" mask. The native archive list is copied into a
    /// managed SqxArcList and passed by ref for the library to fill, and its nodes are read by
    /// pointer afterwards. Both native lists are released in finally after the entries are copied
    /// out, so no returned SqxEntry points into native memory.
    /// </summary>
    public IReadOnlyList<SqxEntry> ReadEntries()
    {
        IntPtr fileList = initFileList(archiveHandle);
        IntPtr archiveList = initArcFileList(archiveHandle);
        if (fileList == IntPtr.Zero || archiveList == IntPtr.Zero)
            return Array.Empty<SqxEntry>();

        try
        {
            appendFileList(archiveHandle, fileList, "*.*");
            SqxArcList list = Marshal.PtrToStructure<SqxArcList>(archiveList);
            SqxArcInfo info = new() { Size = (uint)Marshal.SizeOf<SqxArcInfo>() };
            int listResult = listFiles(archiveHandle, fileList, ref list, ref info);
            // The filled copy is written back so the native release sees every listed node.
            Marshal.StructureToPtr(list, archiveList, false);
            if (listResult != Success)
                return Array.Empty<SqxEntry>();

            List<SqxEntry> entries = new();
            IntPtr current = list.Head;
            // Stops at ItemCount or at a null Next, whichever comes first, so a short chain is
            // never read past its end.
            for (uint index = 0; index < list.ItemCount && current != IntPtr.Zero; index++)
            {
                SqxArcListNode node = Marshal.PtrToStructure<SqxArcListNode>(current);
                // Each list node only points to the entry record. That record holds the name as a
                // pointer to a null-terminated UTF-16 string, and a null name pointer becomes an
                // empty name.
                var archiveNode = Marshal.PtrToStructure<SqxArcNode>(node.ArchiveNode);
                entries.Add(new SqxEntry(
                    Marshal.PtrToStringUni(archiveNode.FileName) ?? string.Empty,
                    archiveNode.PackedSize,
                    archiveNode.UnpackedSize,
                    archiveNode.Attributes,
                    archiveNode.DosFileTime,
                    archiveNode.LastWriteTime,
                    archiveNode.Crc,
                    archiveNode.Encrypted != 0));
                current = node.Next;
            }

            return entries;
        }
        finally
        {
            if (archiveList != IntPtr.Zero)
                doneArcFileList(archiveHandle, archiveList);
            if (fileList != IntPtr.Zero)
                doneFileList(archiveHandle, fileList);
        }
    }

    /// <summary>
    /// For a 64-bit process this gives &lt;base&gt;\Libs\x64\sqx20u.dll, and otherwise the x86
    /// folder, so the DLL's bitness must match the process.
    /// </summary>
    public static string GetLibraryPath()
    {
        string architecture = Environment.Is64BitProcess ? "x64" : "x86";
        return Path.Combine(AppContext.BaseDirectory, "Libs", architecture, "sqx20u.dll");
    }

    /// <summary>
    /// The handle is closed before the library is freed, because doneArchive is code inside that
    /// library.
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

    private T GetDelegate<T>(string name) where T : Delegate
        => Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));

    /// <summary>
    /// StdCall with Unicode marshalling passes each string argument as a pointer to UTF-16 text.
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

    /// <summary>
    /// Pack = 1 lays the fields out with no padding, so each struct must match the native layout
    /// byte for byte. Reordering or retyping a field shifts every later offset.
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

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct SqxAvInfo
    {
        public int Present;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string? Id;
        public long Creation;
    }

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
        /// Zero when the file-time block is absent, which makes SqxEntry fall back to the DOS time.
        /// </summary>
        public long LastWriteTime => FileTime.Present == 0 ? 0 : FileTime.LastWrite;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct SqxFileTime
    {
        public int Present;
        public long Creation;
        public long LastAccess;
        public long LastWrite;
    }
}

internal sealed class SqxEntry
{
    public SqxEntry(string name, long packedSize, long unpackedSize, uint attributes, uint dosTime, long fileTime, uint crc, bool encrypted)
    {
        Name = name;
        PackedSize = packedSize;
        UnpackedSize = unpackedSize;
        Attributes = (int)attributes;
        DosTime = dosTime;
        FileTime = fileTime;
        Crc = crc;
        Encrypted = encrypted;
    }

    public string Name { get; }
    public long PackedSize { get; }
    public long UnpackedSize { get; }
    public int Attributes { get; }
    public uint DosTime { get; }
    public long FileTime { get; }
    public uint Crc { get; }
    public bool Encrypted { get; }

    public DateTime LastWriteTime => GetLastWriteTime(FileTime, DosTime);

    /// <summary>
    /// With no file time, the DOS time is used. Otherwise the file time is read two ways, as UTC
    /// converted to local time and as local wall time, and whichever is nearer the DOS time wins,
    /// with ties going to the local reading. For example, DOS 12:00 and file time 12:00 in a UTC+2
    /// zone give 14:00 against 12:00, so 12:00 is returned. With no DOS time, the local reading is
    /// returned.
    /// </summary>
    private static DateTime GetLastWriteTime(long fileTime, uint dosTime)
    {
        DateTime dosDateTime = FromDosDateTime(dosTime);
        if (fileTime <= 0)
            return dosDateTime;

        DateTime utcConversion = DateTime.FromFileTimeUtc(fileTime).ToLocalTime();
        DateTime localUnspecified = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(fileTime), DateTimeKind.Local);
        if (dosDateTime == DateTime.MinValue)
            return localUnspecified;

        TimeSpan utcError = (utcConversion - dosDateTime).Duration();
        TimeSpan localError = (localUnspecified - dosDateTime).Duration();
        return localError <= utcError ? localUnspecified : utcConversion;
    }

    /// <summary>
    /// Unpacks the DOS layout: bits 0–4 hold seconds divided by 2, 5–10 the minute, 11–15 the hour,
    /// 16–20 the day, 21–24 the month and 25–31 the years added to 1980. For example, 0x00210000
    /// gives day 1, month 1, a year offset of 0 and a time of zero.
    /// </summary>
    private static DateTime FromDosDateTime(uint dosTime)
    {
        if (dosTime == 0)
            return DateTime.MinValue;

        int second = (int)(dosTime & 0x1F) * 2;
        int minute = (int)((dosTime >> 5) & 0x3F);
        int hour = (int)((dosTime >> 11) & 0x1F);
        int day = (int)((dosTime >> 16) & 0x1F);
        int month = (int)((dosTime >> 21) & 0x0F);
        int year = (int)((dosTime >> 25) & 0x7F) + 1980;

        // A zero day or month, a day past the end of the month, or 60 or 62 seconds makes the
        // constructor throw. The result then falls back to MinValue, the same as a missing time.
        try
        {
            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
        }
        catch
        {
            return DateTime.MinValue;
        }
    }
}
