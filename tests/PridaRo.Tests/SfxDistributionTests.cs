using System.Text;
using PridaRo.Utils;

namespace PridaRo.Tests;

// MainWindow's "Create self-extracting archive": the program is the stub, the archive, the options
// and a trailer the stub reads back from its own end.
public class SfxDistributionTests
{
    [Fact]
    public void The_program_carries_the_archive_and_the_options_after_the_stub()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string stub = Path.Combine(dir, "sfx.exe"), archive = Path.Combine(dir, "photos.zip"), exe = Path.Combine(dir, "photos.exe");
        File.WriteAllBytes(stub, Encoding.ASCII.GetBytes("MZ-stub"));
        File.WriteAllBytes(archive, Encoding.ASCII.GetBytes("PK-archive-bytes"));

        SfxDistribution.Create(stub, archive, exe, new SfxPackageOptions { Message = "Hello", DestinationFolder = SfxDestinationFolder.Downloads });

        byte[] program = File.ReadAllBytes(exe);
        using var trailer = new BinaryReader(new MemoryStream(program, program.Length - 28, 28));
        long offset = trailer.ReadInt64(), length = trailer.ReadInt64();
        int configLength = trailer.ReadInt32();
        Assert.Equal(SfxDistribution.Marker, Encoding.ASCII.GetString(trailer.ReadBytes(8)));
        Assert.Equal("MZ-stub", Encoding.ASCII.GetString(program, 0, (int)offset));
        Assert.Equal("PK-archive-bytes", Encoding.ASCII.GetString(program, (int)offset, (int)length));
        string config = Encoding.UTF8.GetString(program, (int)(offset + length), configLength);
        Assert.Contains("\"Message\":\"Hello\"", config);
        Assert.Contains("\"DestinationFolder\":3", config);
    }

    [Fact]
    public void The_built_stub_leads_the_program_and_the_icon_travels_as_its_content()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string archive = Path.Combine(dir, "a.zip"), icon = Path.Combine(dir, "app.ico"), exe = Path.Combine(dir, "a.exe");
        File.WriteAllBytes(archive, [1, 2, 3]);
        byte[] iconBytes = [0, 0, 1, 0, 42];
        File.WriteAllBytes(icon, iconBytes);

        SfxDistribution.Create(archive, exe, new SfxPackageOptions { IconPath = icon });

        byte[] program = File.ReadAllBytes(exe), stub = File.ReadAllBytes(SfxDistribution.StubPath);
        Assert.Equal(stub, program[..stub.Length]);
        string rest = Encoding.UTF8.GetString(program, stub.Length, program.Length - stub.Length);
        Assert.Contains($"\"Icon\":\"{Convert.ToBase64String(iconBytes)}\"", rest);
        Assert.DoesNotContain(dir, rest);
    }

    [Fact]
    public void Without_the_stub_nothing_is_written()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string archive = Path.Combine(dir, "a.zip"), exe = Path.Combine(dir, "a.exe");
        File.WriteAllBytes(archive, [1, 2, 3]);

        Assert.Throws<FileNotFoundException>(() => SfxDistribution.Create(Path.Combine(dir, "missing.exe"), archive, exe, new SfxPackageOptions()));
        Assert.False(File.Exists(exe));
    }
}
