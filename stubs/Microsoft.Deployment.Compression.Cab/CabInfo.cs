// Stand-in for WiX DTF's Microsoft.Deployment.Compression.Cab.CabInfo and CabFileInfo (not served): reads the
// file list of a cabinet and the data of its files, for folders stored plain or compressed with MSZIP.
// Other compression kinds (Quantum, LZX) and files spanning several cabinets throw NotSupportedException.
using System.Text;

namespace Microsoft.Deployment.Compression.Cab;

/// <summary>A cabinet file on disk.</summary>
public class CabInfo
{
    private const ushort RESERVE_PRESENT = 0x0004, PREV_CABINET = 0x0001, NEXT_CABINET = 0x0002;
    private const ushort NAME_IS_UTF = 0x80;

    internal sealed record Folder(long DataOffset, int DataBlocks, int CompressionType, int DataReserve);

    public CabInfo(string path)
    {
        FullName = System.IO.Path.GetFullPath(path);
    }

    public string FullName { get; }

    /// <summary>Reads the cabinet's directory: every file it holds, in stored order.</summary>
    public IList<CabFileInfo> GetFiles()
    {
        using var stream = File.OpenRead(FullName);
        var reader = new BinaryReader(stream);
        if (reader.ReadUInt32() != 0x4643534D) // "MSCF"
            throw new InvalidDataException($"{FullName} is not a cabinet file.");
        reader.ReadUInt32();                 // reserved
        reader.ReadUInt32();                 // cabinet size
        reader.ReadUInt32();                 // reserved
        uint filesOffset = reader.ReadUInt32();
        reader.ReadUInt32();                 // reserved
        reader.ReadUInt16();                 // version
        int folderCount = reader.ReadUInt16();
        int fileCount = reader.ReadUInt16();
        ushort flags = reader.ReadUInt16();
        reader.ReadUInt32();                 // set id, cabinet index
        int folderReserve = 0, dataReserve = 0;
        if ((flags & RESERVE_PRESENT) != 0)
        {
            int headerReserve = reader.ReadUInt16();
            folderReserve = reader.ReadByte();
            dataReserve = reader.ReadByte();
            stream.Seek(headerReserve, SeekOrigin.Current);
        }
        if ((flags & PREV_CABINET) != 0) { ReadString(reader, false); ReadString(reader, false); }
        if ((flags & NEXT_CABINET) != 0) { ReadString(reader, false); ReadString(reader, false); }

        var folders = new Folder[folderCount];
        for (int i = 0; i < folderCount; i++)
        {
            folders[i] = new Folder(reader.ReadUInt32(), reader.ReadUInt16(), reader.ReadUInt16() & 0x000F, dataReserve);
            stream.Seek(folderReserve, SeekOrigin.Current);
        }

        stream.Seek(filesOffset, SeekOrigin.Begin);
        var files = new List<CabFileInfo>(fileCount);
        for (int i = 0; i < fileCount; i++)
        {
            uint length = reader.ReadUInt32();
            uint folderOffset = reader.ReadUInt32();
            ushort folderIndex = reader.ReadUInt16();
            ushort date = reader.ReadUInt16();
            ushort time = reader.ReadUInt16();
            ushort attributes = reader.ReadUInt16();
            string name = ReadString(reader, (attributes & NAME_IS_UTF) != 0);
            Folder? folder = folderIndex < folders.Length ? folders[folderIndex] : null; // 0xFFFD-0xFFFF: spans cabinets
            files.Add(new CabFileInfo(this, name, length, folder, folderOffset, DosDateTime(date, time), attributes));
        }
        return files;
    }

    /// <summary>Opens a file of the cabinet by its path inside it (backslash-separated); null if there is none.</summary>
    public Stream? OpenRead(string fileName)
    {
        string wanted = fileName.Replace('/', '\\').TrimStart('\\');
        foreach (var file in GetFiles())
            if (string.Equals(file.CabPath, wanted, StringComparison.OrdinalIgnoreCase))
                return file.OpenRead();
        return null;
    }

    private static string ReadString(BinaryReader reader, bool utf8)
    {
        var bytes = new List<byte>();
        for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
            bytes.Add(b);
        return (utf8 ? Encoding.UTF8 : Encoding.Latin1).GetString(bytes.ToArray());
    }

    private static DateTime DosDateTime(ushort date, ushort time)
    {
        try
        {
            return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F,
                time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2, DateTimeKind.Local);
        }
        catch (ArgumentOutOfRangeException)
        {
            return DateTime.MinValue;
        }
    }
}

/// <summary>One file inside a cabinet.</summary>
public class CabFileInfo
{
    private const FileAttributes StoredAttributes =
        FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive;

    private readonly CabInfo _cabinet;
    private readonly CabInfo.Folder? _folder;
    private readonly long _folderOffset;

    internal CabFileInfo(CabInfo cabinet, string cabPath, long length, CabInfo.Folder? folder, long folderOffset,
        DateTime lastWriteTime, int attributes)
    {
        _cabinet = cabinet;
        _folder = folder;
        _folderOffset = folderOffset;
        CabPath = cabPath;
        int slash = cabPath.LastIndexOf('\\');
        Name = slash < 0 ? cabPath : cabPath[(slash + 1)..];
        Path = slash < 0 ? string.Empty : cabPath[..slash];
        Length = length;
        LastWriteTime = lastWriteTime;
        var stored = (FileAttributes)attributes & StoredAttributes;
        Attributes = stored == 0 ? FileAttributes.Normal : stored;
    }

    /// <summary>The path inside the cabinet, as stored (backslash-separated).</summary>
    internal string CabPath { get; }

    /// <summary>The file's name, without its folder.</summary>
    public string Name { get; }

    /// <summary>The folder inside the cabinet (backslash-separated), empty at the root.</summary>
    public string Path { get; }

    /// <summary>The cabinet's path followed by the path inside it.</summary>
    public string FullName => System.IO.Path.Combine(_cabinet.FullName, CabPath);

    public long Length { get; }

    public FileAttributes Attributes { get; }

    public DateTime LastWriteTime { get; }

    /// <summary>Opens the file's uncompressed data.</summary>
    public Stream OpenRead()
    {
        if (_folder is null)
            throw new NotSupportedException($"{CabPath} continues in another cabinet; spanned cabinets are not supported.");
        if (_folder.CompressionType is not (0 or 1))
            throw new NotSupportedException($"{CabPath} is compressed with a kind this reader does not support (only stored and MSZIP).");
        return new CabFolderStream(_cabinet.FullName, _folder, _folderOffset, Length);
    }

    public override string ToString() => FullName;
}
