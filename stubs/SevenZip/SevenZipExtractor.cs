// Stand-in for SevenZipSharp's SevenZipExtractor (namespace SevenZip, not served): reads an archive through
// SharpCompress (7z with or without password, rar, zip, tar, gzip; xz and bzip2 as one stream, as 7-Zip shows
// them). Kinds SharpCompress does not read (ISO, WIM ...) go to the native 7-Zip library through SharpSevenZip,
// on Windows only.
using System.Collections.ObjectModel;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors.BZip2;
using SharpCompress.Compressors.Xz;
using SharpCompress.Readers;
using SharpSevenZip;

namespace SevenZip;

public sealed class SevenZipExtractor : SevenZipBase, IDisposable
{
    private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;

    private readonly string _archivePath;
    private readonly string? _password;
    private IArchive? _archive;
    private List<IArchiveEntry>? _entries;
    private SharpSevenZipExtractor? _native;
    private Func<Stream, Stream>? _singleStream;
    private string _singleStreamMethod = string.Empty;
    private ReadOnlyCollection<ArchiveFileInfo>? _data;

    public SevenZipExtractor(string archiveFullName) : this(archiveFullName, null) { }

    public SevenZipExtractor(string archiveFullName, string? password)
    {
        _archivePath = archiveFullName;
        _password = string.IsNullOrEmpty(password) ? null : password;
    }

    public event EventHandler<FileInfoEventArgs>? FileExtractionStarted;
    public event EventHandler<ProgressEventArgs>? Extracting;

    /// <summary>The archive's entries, read on first use.</summary>
    public ReadOnlyCollection<ArchiveFileInfo> ArchiveFileData => _data ??= Guard(ReadEntries);

    public uint FilesCount => (uint)ArchiveFileData.Count;

    public bool IsSolid
    {
        get
        {
            _ = ArchiveFileData;
            return _native?.IsSolid ?? _archive?.IsSolid ?? false;
        }
    }

    private ReadOnlyCollection<ArchiveFileInfo> ReadEntries()
    {
        try
        {
            _archive = ArchiveFactory.Open(_archivePath, new ReaderOptions { Password = _password });
            _entries = _archive.Entries.ToList();
        }
        catch (InvalidOperationException) when (OpenSingleStream())
        {
            // xz or bzip2: one stream, named after the archive without its last extension, as 7-Zip names it.
            return new List<ArchiveFileInfo>
            {
                new() { Index = 0, FileName = Path.GetFileNameWithoutExtension(_archivePath), Comment = string.Empty,
                        Method = _singleStreamMethod,
                        PackedSize = (ulong)new FileInfo(_archivePath).Length,
                        LastWriteTime = File.GetLastWriteTime(_archivePath) }
            }.AsReadOnly();
        }
        catch (Exception ex) when (OperatingSystem.IsWindows() && ex is InvalidOperationException or InvalidFormatException)
        {
            return ReadNativeEntries();
        }

        // SharpCompress takes some kinds it cannot read (ISO) for an empty tar; 7-Zip reads those on Windows.
        if (_entries.Count == 0 && OperatingSystem.IsWindows() && new FileInfo(_archivePath).Length > 0)
            return ReadNativeEntries();

        return _entries.Select((e, i) => new ArchiveFileInfo
        {
            Index = i,
            FileName = (e.Key ?? string.Empty).Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar),
            LastWriteTime = e.LastModifiedTime ?? default,
            Size = (ulong)Math.Max(0, e.Size),
            PackedSize = (ulong)Math.Max(0, e.CompressedSize),
            Crc = (uint)e.Crc,
            Attributes = (uint)(e.Attrib ?? 0) | (e.IsDirectory ? FILE_ATTRIBUTE_DIRECTORY : 0),
            IsDirectory = e.IsDirectory,
            Encrypted = e.IsEncrypted,
            Comment = string.Empty,
            Method = MethodOf(e)
        }).ToList().AsReadOnly();
    }

    private static string MethodOf(IArchiveEntry entry)
    {
        try
        {
            return entry.CompressionType == CompressionType.None ? "Copy" : entry.CompressionType.ToString();
        }
        catch (InvalidFormatException) when (entry.IsEncrypted)
        {
            // SharpCompress names no method behind 7-Zip's AES layer.
            return "7zAES";
        }
    }

    private bool OpenSingleStream()
    {
        using var probe = File.OpenRead(_archivePath);
        if (XZStream.IsXZStream(probe))
            (_singleStream, _singleStreamMethod) = (input => new XZStream(input), "LZMA2");
        else if (probe.Seek(0, SeekOrigin.Begin) == 0 && BZip2Stream.IsBZip2(probe))
            (_singleStream, _singleStreamMethod) = (input => new BZip2Stream(input, SharpCompress.Compressors.CompressionMode.Decompress, true), "BZip2");
        return _singleStream is not null;
    }

    private ReadOnlyCollection<ArchiveFileInfo> ReadNativeEntries()
    {
        _archive?.Dispose();
        _archive = null;
        _entries = null;
        ApplyLibraryPath();
        _native = _password is null ? new SharpSevenZipExtractor(_archivePath) : new SharpSevenZipExtractor(_archivePath, _password);
        return _native.ArchiveFileData.Select(e => new ArchiveFileInfo
        {
            Index = e.Index, FileName = e.FileName, LastWriteTime = e.LastWriteTime, Size = e.Size, Crc = e.Crc,
            Attributes = e.Attributes, IsDirectory = e.IsDirectory, Encrypted = e.Encrypted, Comment = e.Comment,
            Method = e.Method
        }).ToList().AsReadOnly();
    }

    /// <summary>Writes the entry's data to the stream.</summary>
    public void ExtractFile(int index, Stream stream)
    {
        var data = ArchiveFileData;
        if (index < 0 || index >= data.Count)
            throw new ArgumentOutOfRangeException(nameof(index), "The index must be less than the number of entries.");
        Guard(() =>
        {
            if (_native is not null)
            {
                _native.ExtractFile(index, stream);
                return 0;
            }
            if (_singleStream is not null)
            {
                using var file = File.OpenRead(_archivePath);
                using var input = _singleStream(file);
                input.CopyTo(stream);
                return 0;
            }
            using var entryStream = _entries![index].OpenEntryStream();
            entryStream.CopyTo(stream);
            return 0;
        });
    }

    public void ExtractFile(string fileName, Stream stream) => ExtractFile(IndexOf(fileName), stream);

    public void ExtractFiles(string directory, params int[] indexes) => ExtractToDirectory(directory, indexes);

    public void ExtractFiles(string directory, params string[] fileNames)
        => ExtractToDirectory(directory, fileNames.Select(IndexOf).ToArray());

    public Task ExtractFilesAsync(string directory, params string[] fileNames)
        => Task.Run(() => ExtractFiles(directory, fileNames));

    public void ExtractArchive(string directory)
        => ExtractToDirectory(directory, Enumerable.Range(0, ArchiveFileData.Count).ToArray());

    private int IndexOf(string fileName)
    {
        var data = ArchiveFileData;
        for (int i = 0; i < data.Count; i++)
            if (data[i].FileName == fileName)
                return data[i].Index;
        throw new ArgumentOutOfRangeException(nameof(fileName), $"The archive holds no entry named \"{fileName}\".");
    }

    /// <summary>Writes the entries under the directory at their paths inside the archive.</summary>
    private void ExtractToDirectory(string directory, int[] indexes)
    {
        var data = ArchiveFileData;
        string root = Path.GetFullPath(directory);
        string rootPrefix = root.EndsWith(Path.DirectorySeparatorChar) ? root : root + Path.DirectorySeparatorChar;
        byte lastPercent = 0;
        for (int n = 0; n < indexes.Length; n++)
        {
            var info = data[indexes[n]];
            byte percent = (byte)(n * 100 / indexes.Length);
            var started = new FileInfoEventArgs(info, percent);
            FileExtractionStarted?.Invoke(this, started);
            if (started.Cancel)
                break;

            // A single-stream archive (gzip, bzip2, xz) may not store the inner name; 7-Zip then names the
            // data after the archive.
            string name = string.IsNullOrEmpty(info.FileName) ? Path.GetFileNameWithoutExtension(_archivePath) : info.FileName;
            string target = Path.GetFullPath(Path.Combine(root, name));
            if (!target.StartsWith(rootPrefix, StringComparison.Ordinal))
                throw new SevenZipException($"The entry \"{info.FileName}\" points outside the destination folder.");

            if (info.IsDirectory)
            {
                Directory.CreateDirectory(target);
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                using (var output = File.Create(target))
                    ExtractFile(info.Index, output);
                if (info.LastWriteTime != default)
                    File.SetLastWriteTime(target, info.LastWriteTime);
            }

            byte done = (byte)((n + 1) * 100 / indexes.Length);
            Extracting?.Invoke(this, new ProgressEventArgs(done, (byte)(done - lastPercent)));
            lastPercent = done;
        }
    }

    /// <summary>Runs a read and reports the reader's own failures (bad data, wrong password, unknown kind) as
    /// SevenZipException, as SevenZipSharp does.</summary>
    private static T Guard<T>(Func<T> read)
    {
        try
        {
            return read();
        }
        catch (Exception ex) when (ex is not (SevenZipException or IOException or UnauthorizedAccessException
                                       or OperationCanceledException or ArgumentException))
        {
            throw new SevenZipException(ex.Message, ex);
        }
    }

    public void Dispose()
    {
        _archive?.Dispose();
        _native?.Dispose();
    }
}
