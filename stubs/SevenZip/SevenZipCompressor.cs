// Stand-in for SevenZipSharp's SevenZipCompressor (namespace SevenZip, not served): writes archives through
// SharpSevenZip, the same library under SharpSevenZip names, which drives the native 7-Zip library (7z.dll set
// by SetLibraryPath) and so runs on Windows only.
using SharpSevenZip;
using SharpSevenZip.Exceptions;

namespace SevenZip;

public class SevenZipCompressor : SevenZipBase
{
    public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.SevenZip;
    public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;
    public CompressionMethod CompressionMethod { get; set; } = CompressionMethod.Default;
    public CompressionMode CompressionMode { get; set; } = CompressionMode.Create;
    public bool DirectoryStructure { get; set; } = true;
    public bool PreserveDirectoryRoot { get; set; }
    /// <summary>7-Zip method switches by name ("d", "mt", "s", ...), handed on to SharpSevenZip as they are.</summary>
    public Dictionary<string, string> CustomParameters { get; } = new();

    public event EventHandler<FileNameEventArgs>? FileCompressionStarted;
    public event EventHandler<ProgressEventArgs>? Compressing;
    public event EventHandler<EventArgs>? CompressionFinished;

    public void CompressFiles(string archiveName, params string[] fileFullNames)
        => Run(c => c.CompressFiles(archiveName, fileFullNames));

    public void CompressDirectory(string directory, string archiveName)
        => Run(c => c.CompressDirectory(directory, archiveName));

    /// <summary>Adds files under the given names: key = name inside the archive, value = file on disk.</summary>
    public void CompressFileDictionary(IDictionary<string, string> fileDictionary, string archiveName, string? password = "")
        => Run(c => c.CompressFileDictionary(fileDictionary, archiveName, password ?? string.Empty));

    /// <summary>Writes the streams into the archive stream: key = name inside the archive.</summary>
    public void CompressStreamDictionary(IDictionary<string, Stream> streamDictionary, Stream archiveStream, string? password = "")
        => Run(c => c.CompressStreamDictionary(
            streamDictionary.ToDictionary(p => p.Key, p => new StreamWithAttributes(p.Value, null, null, null)),
            archiveStream, password ?? string.Empty));

    /// <summary>Renames entries by index; an index mapped to null is deleted.</summary>
    public void ModifyArchive(string archiveName, IDictionary<int, string> newFileNames, string? password = "")
        => Run(c => c.ModifyArchive(archiveName, newFileNames, password ?? string.Empty));

    private void Run(Action<SharpSevenZipCompressor> write)
    {
        try
        {
            ApplyLibraryPath();
            var compressor = new SharpSevenZipCompressor
            {
                ArchiveFormat = Enum.Parse<SharpSevenZip.OutArchiveFormat>(ArchiveFormat.ToString()),
                CompressionLevel = Enum.Parse<SharpSevenZip.CompressionLevel>(CompressionLevel.ToString()),
                CompressionMethod = Enum.Parse<SharpSevenZip.CompressionMethod>(CompressionMethod.ToString()),
                CompressionMode = Enum.Parse<SharpSevenZip.CompressionMode>(CompressionMode.ToString()),
                DirectoryStructure = DirectoryStructure,
                PreserveDirectoryRoot = PreserveDirectoryRoot
            };
            foreach (var parameter in CustomParameters)
                compressor.CustomParameters[parameter.Key] = parameter.Value;
            compressor.FileCompressionStarted += (s, e) =>
            {
                var args = new FileNameEventArgs(e.FileName, e.PercentDone);
                FileCompressionStarted?.Invoke(this, args);
                e.Cancel = args.Cancel;
            };
            compressor.Compressing += (s, e) => Compressing?.Invoke(this, new ProgressEventArgs(e.PercentDone, e.PercentDelta));
            compressor.CompressionFinished += (s, e) => CompressionFinished?.Invoke(this, e);
            write(compressor);
        }
        catch (SharpSevenZipException ex)
        {
            throw new SevenZipException(ex.Message, ex);
        }
    }
}
