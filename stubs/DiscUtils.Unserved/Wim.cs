// Stand-in for DiscUtils.Wim (not served): WimFile and its images, read through the native 7-Zip library by
// SharpSevenZip (the 7z.dll the programs ship at <program folder>/Libs/<arch>/7z.dll; Windows only). Images are
// numbered as 7-Zip numbers them: GetImage(i) is 7-Zip's image i + 1, listed by 7-Zip under the folder "i + 1" when
// the file holds more than one image and at its root when it holds one; an image's VolumeLabel is that number.
// 7-Zip hands over no NT security descriptor, so GetSecurity gives null, as DiscUtils does for an entry without one.
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using DiscUtils.Streams;
using SharpSevenZip;

namespace DiscUtils.Wim;

public class WimFile
{
    private readonly Stream _stream;
    private readonly IReadOnlyList<ArchiveFileInfo> _items;

    public WimFile(Stream stream)
    {
        _stream = stream;
        // The header's image count (dwImageCount at 0x2C) tells whether 7-Zip lists images under numbered folders.
        byte[] header = new byte[0x30];
        stream.Position = 0;
        stream.ReadExactly(header);
        if (!header.AsSpan(0, 8).SequenceEqual("MSWIM\0\0\0"u8))
            throw new InvalidDataException("Not a WIM file.");
        ImageCount = BitConverter.ToInt32(header, 0x2C);
        using SharpSevenZipExtractor extractor = Open();
        _items = extractor.ArchiveFileData;
    }

    public int ImageCount { get; }

    public WimFileSystem GetImage(int index)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, ImageCount);
        string number = (index + 1).ToString();
        string prefix = ImageCount > 1 ? number + "\\" : string.Empty;
        var entries = new Dictionary<string, ArchiveFileInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (ArchiveFileInfo item in _items)
        {
            string name = item.FileName.Replace('/', '\\');
            // An alternate data stream is listed as "file:stream"; it is not a file of the image.
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.Length > prefix.Length
                && !Path.GetFileName(name).Contains(':'))
                entries[name[prefix.Length..]] = item;
        }
        return new WimFileSystem(this, entries, number);
    }

    private static bool _libraryPathSet;

    private SharpSevenZipExtractor Open()
    {
        // SharpSevenZip refuses a library path change once the library is loaded, so it is set once.
        if (!_libraryPathSet)
        {
            SharpSevenZipBase.SetLibraryPath(Path.Combine(AppContext.BaseDirectory, "Libs",
                RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(), "7z.dll"));
            _libraryPathSet = true;
        }
        _stream.Position = 0;
        return new SharpSevenZipExtractor(_stream, true, InArchiveFormat.Wim);
    }

    /// <summary>The entry's data, unpacked by 7-Zip into a temporary file that goes when the stream is closed.</summary>
    internal SparseStream Extract(int index)
    {
        var data = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 81920,
            FileOptions.DeleteOnClose);
        lock (_stream)
        {
            using SharpSevenZipExtractor extractor = Open();
            extractor.ExtractFile(index, data);
        }
        data.Position = 0;
        return SparseStream.FromStream(data, Ownership.Dispose);
    }
}

/// <summary>An image of a WIM file: a read-only file system over 7-Zip's listing of it.</summary>
public sealed class WimFileSystem : DiscFileSystem
{
    private readonly WimFile _file;
    private readonly Dictionary<string, ArchiveFileInfo> _entries;
    private readonly string _label;

    internal WimFileSystem(WimFile file, Dictionary<string, ArchiveFileInfo> entries, string label)
    {
        _file = file;
        _entries = entries;
        _label = label;
    }

    private static NotSupportedException ReadOnly => new("WIM images are read-only.");

    private static string Normalize(string path)
    {
        string p = (path ?? string.Empty).Replace('/', '\\').Trim('\\');
        return p == "." ? string.Empty : p;
    }

    private ArchiveFileInfo Entry(string path) => _entries.TryGetValue(Normalize(path), out ArchiveFileInfo entry)
        ? entry
        : throw new FileNotFoundException("No such file or folder in the WIM image.", path);

    /// <summary>The folders or files below path (its direct children, or all with AllDirectories) whose name matches
    /// the wildcard pattern ("*.*" matches names without a dot too, as in DiscUtils).</summary>
    private IEnumerable<string> Search(string path, string pattern, SearchOption option, bool directories)
    {
        string folder = Normalize(path);
        if (folder.Length > 0 && !DirectoryExists(folder))
            throw new DirectoryNotFoundException($"The WIM image has no folder \"{path}\".");
        string prefix = folder.Length > 0 ? folder + "\\" : string.Empty;
        var name = new Regex("^" + Regex.Escape(pattern is null or "*.*" ? "*" : pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
            RegexOptions.IgnoreCase);
        return _entries.Where(e => e.Value.IsDirectory == directories
                && e.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && e.Key.Length > prefix.Length
                && (option == SearchOption.AllDirectories || !e.Key[prefix.Length..].Contains('\\'))
                && name.IsMatch(Path.GetFileName(e.Key)))
            .Select(e => e.Key).ToList();
    }

    public override string VolumeLabel => _label;

    public WindowsFileInformation GetFileStandardInformation(string path)
    {
        ArchiveFileInfo entry = Entry(path);
        return new WindowsFileInformation
        {
            CreationTime = entry.CreationTime.ToUniversalTime(),
            LastAccessTime = entry.LastAccessTime.ToUniversalTime(),
            LastWriteTime = entry.LastWriteTime.ToUniversalTime(),
            ChangeTime = entry.LastWriteTime.ToUniversalTime(),
            FileAttributes = GetAttributes(path)
        };
    }

    public RawSecurityDescriptor? GetSecurity(string path) => null;

    public override string FriendlyName => "Microsoft WIM";
    public override bool CanWrite => false;
    public override long Size => UsedSpace;
    public override long UsedSpace => _entries.Values.Where(e => !e.IsDirectory).Sum(e => (long)e.Size);
    public override long AvailableSpace => 0;
    public override bool DirectoryExists(string path) => Normalize(path).Length == 0
        || _entries.TryGetValue(Normalize(path), out ArchiveFileInfo entry) && entry.IsDirectory;
    public override bool FileExists(string path) => _entries.TryGetValue(Normalize(path), out ArchiveFileInfo entry) && !entry.IsDirectory;
    public override IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption) => Search(path, searchPattern, searchOption, true);
    public override IEnumerable<string> GetFiles(string path, string searchPattern, SearchOption searchOption) => Search(path, searchPattern, searchOption, false);
    public override IEnumerable<string> GetFileSystemEntries(string path) => GetFileSystemEntries(path, "*");
    public override IEnumerable<string> GetFileSystemEntries(string path, string searchPattern) =>
        Search(path, searchPattern, SearchOption.TopDirectoryOnly, true).Concat(Search(path, searchPattern, SearchOption.TopDirectoryOnly, false));

    public override SparseStream OpenFile(string path, FileMode mode, FileAccess access)
    {
        if (mode != FileMode.Open || access != FileAccess.Read)
            throw ReadOnly;
        ArchiveFileInfo entry = Entry(path);
        return entry.IsDirectory ? throw new UnauthorizedAccessException($"\"{path}\" is a folder.") : _file.Extract(entry.Index);
    }

    public override FileAttributes GetAttributes(string path) => Normalize(path).Length == 0
        ? FileAttributes.Directory
        : (FileAttributes)Entry(path).Attributes | (Entry(path).IsDirectory ? FileAttributes.Directory : 0);
    public override DateTime GetCreationTimeUtc(string path) => Entry(path).CreationTime.ToUniversalTime();
    public override DateTime GetLastAccessTimeUtc(string path) => Entry(path).LastAccessTime.ToUniversalTime();
    public override DateTime GetLastWriteTimeUtc(string path) => Entry(path).LastWriteTime.ToUniversalTime();
    public override long GetFileLength(string path) => (long)Entry(path).Size;
    public override void CopyFile(string sourceFile, string destinationFile, bool overwrite) => throw ReadOnly;
    public override void CreateDirectory(string path) => throw ReadOnly;
    public override void DeleteDirectory(string path) => throw ReadOnly;
    public override void DeleteFile(string path) => throw ReadOnly;
    public override void MoveDirectory(string sourceDirectoryName, string destinationDirectoryName) => throw ReadOnly;
    public override void MoveFile(string sourceName, string destinationName, bool overwrite) => throw ReadOnly;
    public override void SetAttributes(string path, FileAttributes newValue) => throw ReadOnly;
    public override void SetCreationTimeUtc(string path, DateTime newTime) => throw ReadOnly;
    public override void SetLastAccessTimeUtc(string path, DateTime newTime) => throw ReadOnly;
    public override void SetLastWriteTimeUtc(string path, DateTime newTime) => throw ReadOnly;
}
