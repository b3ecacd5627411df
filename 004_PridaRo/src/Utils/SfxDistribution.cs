using System.Text;
using Newtonsoft.Json;

namespace PridaRo.Utils;

/// <summary>
/// What the self-extractor does when it runs (the choices of MainWindow's SFX dialog).
/// </summary>
public sealed class SfxPackageOptions
{
    public bool AutoStart { get; set; }
    public SfxFileListMode FileListMode { get; set; }
    public bool ShowReadme { get; set; }
    public bool CloseOnSuccess { get; set; }
    public SfxDestinationFolder DestinationFolder { get; set; }
    public string? DestinationSubpath { get; set; }
    public string? RunAfterPath { get; set; }
    /// <summary>Icon file to show; null for the stub's own icon.</summary>
    public string? IconPath { get; set; }
    public string? Message { get; set; }
}

/// <summary>
/// Writes a self-extracting program: the extractor stub (sfx_stub/sfx.exe beside the program), then
/// the archive, then the options as JSON, then a trailer the stub reads from the end of its own file:
/// archive offset (8 bytes), archive length (8), options length (4), the marker "PRDSFX01".
/// </summary>
public static class SfxDistribution
{
    public const string Marker = "PRDSFX01";

    public static string StubPath => Path.Combine(AppContext.BaseDirectory, "sfx_stub", "sfx.exe");

    public static void Create(string archivePath, string destinationPath, SfxPackageOptions options) =>
        Create(StubPath, archivePath, destinationPath, options);

    public static void Create(string stubPath, string archivePath, string destinationPath, SfxPackageOptions options)
    {
        if (!File.Exists(stubPath))
            throw new FileNotFoundException("The self-extractor stub is missing.", stubPath);

        byte[] config = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(options));
        using var output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write);
        using (var stub = File.OpenRead(stubPath))
            stub.CopyTo(output);
        long archiveOffset = output.Position;
        using (var archive = File.OpenRead(archivePath))
            archive.CopyTo(output);
        long archiveLength = output.Position - archiveOffset;
        output.Write(config);
        using var trailer = new BinaryWriter(output, Encoding.ASCII, leaveOpen: true);
        trailer.Write(archiveOffset);
        trailer.Write(archiveLength);
        trailer.Write(config.Length);
        trailer.Write(Encoding.ASCII.GetBytes(Marker));
    }
}
