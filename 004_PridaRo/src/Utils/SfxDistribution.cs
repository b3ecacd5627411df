using System.Text;
using Newtonsoft.Json;

namespace PridaRo.Utils;

/// <summary>
/// Writes a self-extracting program: the extractor stub (sfx_stub/sfx.exe beside the program, built from sfx/sfx.csproj), then
/// the archive, then the options as JSON (the icon as its content), then a trailer the stub reads from the end of its own file:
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

        if (options.IconPath != null)
            options.Icon = File.ReadAllBytes(options.IconPath);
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
