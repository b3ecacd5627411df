// Stand-in for SevenZipSharp's SevenZipBase, enums, event arguments and SevenZipException (namespace SevenZip,
// not served). The native library path is kept and handed to SharpSevenZip when an archive is written.
using SharpSevenZip;

namespace SevenZip;

public abstract class SevenZipBase
{
    private static string? _libraryPath;
    private static string? _appliedLibraryPath;

    /// <summary>Sets the path of the native 7-Zip library (7z.dll) used to write archives.</summary>
    public static void SetLibraryPath(string libraryPath) => _libraryPath = libraryPath;

    internal static void ApplyLibraryPath()
    {
        if (_libraryPath is null || _libraryPath == _appliedLibraryPath)
            return;
        SharpSevenZipBase.SetLibraryPath(_libraryPath);
        _appliedLibraryPath = _libraryPath;
    }
}

public class SevenZipException : Exception
{
    public SevenZipException() { }
    public SevenZipException(string message) : base(message) { }
    public SevenZipException(string message, Exception innerException) : base(message, innerException) { }
}

public enum OutArchiveFormat { SevenZip, Zip, GZip, BZip2, Wim, Tar, XZ }

public enum CompressionLevel { None, Fast, Low, Normal, High, Ultra }

public enum CompressionMethod { Copy, Deflate, Deflate64, BZip2, Lzma, Lzma2, Ppmd, Default }

public enum CompressionMode { Create, Append }

public class ProgressEventArgs : EventArgs
{
    public ProgressEventArgs(byte percentDone, byte percentDelta)
    {
        PercentDone = percentDone;
        PercentDelta = percentDelta;
    }

    public byte PercentDone { get; }
    public byte PercentDelta { get; }
}

public class FileNameEventArgs : EventArgs
{
    public FileNameEventArgs(string fileName, byte percentDone)
    {
        FileName = fileName;
        PercentDone = percentDone;
    }

    public string FileName { get; }
    public byte PercentDone { get; }
    public bool Cancel { get; set; }
}

public class FileInfoEventArgs : EventArgs
{
    public FileInfoEventArgs(ArchiveFileInfo fileInfo, byte percentDone)
    {
        FileInfo = fileInfo;
        PercentDone = percentDone;
    }

    public ArchiveFileInfo FileInfo { get; }
    public byte PercentDone { get; }
    public bool Cancel { get; set; }
}
