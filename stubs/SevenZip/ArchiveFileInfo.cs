// Stand-in for SevenZipSharp's ArchiveFileInfo (namespace SevenZip, not served): one entry of an archive,
// with names in the form 7-Zip gives them (path separators of this system, no trailing separator).
namespace SevenZip;

public struct ArchiveFileInfo
{
    public int Index { get; set; }
    public string FileName { get; set; }
    public DateTime LastWriteTime { get; set; }
    public ulong Size { get; set; }
    public ulong PackedSize { get; set; }
    public uint Crc { get; set; }
    public uint Attributes { get; set; }
    public bool IsDirectory { get; set; }
    public bool Encrypted { get; set; }
    public string Comment { get; set; }
    public string Method { get; set; }

    public override string ToString() => FileName;
}
