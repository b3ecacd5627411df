using DiscUtils.Iso9660;
using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Utils;
using SharpCompress.Archives;
using SharpCompress.Readers;

namespace PridaRo.Tests;

public sealed class ArchiveCompressionServiceTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("compress-test").FullName;

    private sealed class Interaction : ICompressionInteraction
    {
        public bool CancelAfterFirstFile;
        public bool IsCancellationRequested { get; private set; }
        public bool IsPaused => false;
        public void ReportPreparing(string entry) { }
        public void ReportDeterminate() { }
        public void ReportProgress(string entry, int done, int total, long bytes, long size) { }
        public void ReportFileProgress(string entry, long bytes, long size) => IsCancellationRequested |= CancelAfterFirstFile;
        public void Notify(string title, string message, CompressionNoticeKind kind) { }
    }

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>A folder "docs" (a.txt, sub/b.txt) and a loose file c.txt.</summary>
    private CompressionParcel Sources(string archiveName)
    {
        string docs = Directory.CreateDirectory(Path.Combine(root, "src", "docs", "sub")).Parent!.FullName;
        File.WriteAllText(Path.Combine(docs, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(docs, "sub", "b.txt"), "beta");
        File.WriteAllText(Path.Combine(root, "src", "c.txt"), "gamma");
        return new CompressionParcel
        {
            cArchivePath = Path.Combine(root, archiveName),
            cFolderPaths = new List<string> { docs },
            cFilePaths = new List<string> { Path.Combine(root, "src", "c.txt") },
            cZipCompressionLevel = ComprEnums.zipComprLevel.Best,
        };
    }

    private static Task Run(CompressionParcel parcel, Interaction? ui = null) =>
        new ArchiveCompressionService(parcel, null, parcel.cArchivePath, false, false, null, ui ?? new Interaction()).RunAsync();

    [Theory]
    [InlineData(ComprEnums.zipPathStorage.Relative, "docs/sub/b.txt")]
    [InlineData(ComprEnums.zipPathStorage.NoPath, "b.txt")]
    [InlineData(ComprEnums.zipPathStorage.FullPath, "src/docs/sub/b.txt")]
    public async Task Zip_WithPassword_StoresEachPathMode(ComprEnums.zipPathStorage mode, string expected)
    {
        CompressionParcel parcel = Sources("out.zip");
        parcel.cZipPathStorage = mode;
        parcel.cUsePassword = true;
        parcel.cPassword = "s3cret";
        parcel.cZipEncryptionAlgo = ComprEnums.zipEncryptionAlgo.AES256;
        await Run(parcel);

        using var zip = new ZipFile(parcel.cArchivePath) { Password = "s3cret" };
        ZipEntry entry = zip.Cast<ZipEntry>().Single(e => e.Name.EndsWith(expected) && (mode != ComprEnums.zipPathStorage.FullPath || e.Name.Length > expected.Length || e.Name == expected));
        Assert.True(entry.IsCrypted);
        Assert.Equal(256, entry.AESKeySize);
        Assert.Equal("beta", new StreamReader(zip.GetInputStream(entry)).ReadToEnd());
        if (mode != ComprEnums.zipPathStorage.FullPath) Assert.Equal(expected, entry.Name);
        Assert.Contains(zip.Cast<ZipEntry>(), e => e.Name.EndsWith("c.txt"));
    }

    [Fact]
    public async Task TarGz_IsReadBack()
    {
        CompressionParcel parcel = Sources("out.tar.gz");
        await Run(parcel);
        using var reader = ReaderFactory.Open(File.OpenRead(parcel.cArchivePath));
        var names = new List<string>();
        while (reader.MoveToNextEntry()) if (!reader.Entry.IsDirectory) names.Add(reader.Entry.Key!);
        names.Sort(StringComparer.Ordinal);
        Assert.Equal(new[] { "c.txt", "docs/a.txt", "docs/sub/b.txt" }, names, StringComparer.Ordinal);
    }

    [Fact]
    public async Task Deb_HoldsControlAndData()
    {
        CompressionParcel parcel = Sources("tool.deb");
        parcel.cLinuxPackageMetadata = new LinuxPackageMetadata
        {
            PackageName = "tool", Version = "1.0", Architecture = "all", Maintainer = "me <me@example.org>",
            Description = "A tool", Section = "utils", Priority = "optional", License = "MIT", Summary = "A tool"
        };
        await Run(parcel);

        byte[] deb = File.ReadAllBytes(parcel.cArchivePath);
        Assert.Equal("!<arch>\n", System.Text.Encoding.ASCII.GetString(deb, 0, 8));
        // ar members: 60-byte header (name 16, size at 48..58), data padded to even length.
        var members = new Dictionary<string, byte[]>();
        for (int pos = 8; pos < deb.Length;)
        {
            string name = System.Text.Encoding.ASCII.GetString(deb, pos, 16).Trim().TrimEnd('/');
            int size = int.Parse(System.Text.Encoding.ASCII.GetString(deb, pos + 48, 10).Trim());
            members[name] = deb.AsSpan(pos + 60, size).ToArray();
            pos += 60 + size + (size % 2);
        }
        Assert.Equal(new[] { "debian-binary", "control.tar.gz", "data.tar.gz" }, members.Keys);
        using var reader = ReaderFactory.Open(new MemoryStream(members["data.tar.gz"]));
        var names = new List<string>();
        while (reader.MoveToNextEntry()) if (!reader.Entry.IsDirectory) names.Add(reader.Entry.Key!);
        Assert.Contains("./docs/sub/b.txt", names);
    }

    [Fact]
    public async Task Iso_IsReadBack()
    {
        CompressionParcel sources = Sources("unused");
        var iso = new IsoCreationParcel
        {
            IsoPath = Path.Combine(root, "disc.iso"),
            FolderPaths = new List<string>(sources.cFolderPaths),
            PathStorage = ComprEnums.zipPathStorage.Relative,
            VolumeIdentifier = "test disc",
        };
        await new ArchiveCompressionService(null, iso, iso.IsoPath, false, false, null, new Interaction()).RunAsync();

        using var stream = File.OpenRead(iso.IsoPath);
        using var reader = new CDReader(stream, true);
        Assert.StartsWith("TEST_DISC", reader.VolumeLabel);
        using var file = reader.OpenFile(@"docs\sub\b.txt", FileMode.Open);
        Assert.Equal("beta", new StreamReader(file).ReadToEnd());
    }

    [Fact]
    public async Task ExtensionWithoutWriter_IsRefused()
    {
        CompressionParcel parcel = Sources("image.wmi");
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Run(parcel));
        Assert.Equal(StringUtils.GetResString("localizedMessageC0221EFF494B"), error.Message);
        Assert.False(File.Exists(parcel.cArchivePath));
    }

    [Fact]
    public async Task CancelledZip_LeavesNoArchive()
    {
        CompressionParcel parcel = Sources("cancel.zip");
        File.WriteAllBytes(parcel.cArchivePath, Array.Empty<byte>());
        await Assert.ThrowsAsync<OperationCanceledException>(() => Run(parcel, new Interaction { CancelAfterFirstFile = true }));
        Assert.False(File.Exists(parcel.cArchivePath));
    }
}
