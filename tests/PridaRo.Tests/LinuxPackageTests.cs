using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class LinuxPackageTests
{
    private static LinuxPackageMetadata Metadata() => new()
    {
        PackageName = "hello", Version = "1.0", Release = "1", Architecture = "all", Maintainer = "Test <test@example.org>",
        Summary = "Hello", Description = "Hello\nSecond line", License = "MIT", Section = "utils", Priority = "optional",
    };

    private static List<LinuxPackageEntry> Entries(string dir)
    {
        string source = Path.Combine(dir, "readme.txt");
        File.WriteAllText(source, "hello archive\n");
        return
        [
            new() { PackagePath = "usr/share/hello", IsDirectory = true, Mode = 0x1ED, LastWriteTime = DateTime.Now },
            new() { PackagePath = "usr/share/hello/readme.txt", SourcePath = source, Size = 14, Mode = 0x1A4, LastWriteTime = DateTime.Now },
        ];
    }

    [Fact]
    public void Deb_holds_the_control_file_and_the_data_in_ar_members()
    {
        string dir = Directory.CreateTempSubdirectory("pr-deb-").FullName, deb = Path.Combine(dir, "hello.deb");
        DebPackageBuilder.Build(deb, Metadata(), Entries(dir), (_, _, _) => { }, () => false);

        var members = ReadAr(File.ReadAllBytes(deb));
        Assert.Equal(["debian-binary", "control.tar.gz", "data.tar.gz"], members.Keys);
        Assert.Equal("2.0\n", Encoding.ASCII.GetString(members["debian-binary"]));
        Assert.Contains("Package: hello\n", Encoding.UTF8.GetString(TarFile(members["control.tar.gz"], "./control")).Replace("\r\n", "\n"));
        Assert.Equal("hello archive\n", Encoding.UTF8.GetString(TarFile(members["data.tar.gz"], "./usr/share/hello/readme.txt")));
    }

    [Fact]
    public void Deb_is_not_written_when_canceled()
    {
        string dir = Directory.CreateTempSubdirectory("pr-deb-").FullName, deb = Path.Combine(dir, "hello.deb");
        DebPackageBuilder.Build(deb, Metadata(), Entries(dir), (_, _, _) => { }, () => true);
        Assert.False(File.Exists(deb));
    }

    [Fact]
    public void Rpm_has_the_lead_headers_and_a_gzip_cpio_payload()
    {
        string dir = Directory.CreateTempSubdirectory("pr-rpm-").FullName, rpm = Path.Combine(dir, "hello.rpm");
        var metadata = Metadata();
        metadata.Release = "10";                // the strings before the build time then end off a 4-byte boundary
        RpmPackageBuilder.Build(rpm, metadata, Entries(dir), (_, _, _) => { }, () => false);

        byte[] bytes = File.ReadAllBytes(rpm);
        Assert.Equal(new byte[] { 0xED, 0xAB, 0xEE, 0xDB }, bytes[..4]);
        int offset = 96;
        var signature = Tags(bytes, offset);
        offset = SkipHeader(bytes, offset);
        offset = (offset + 7) / 8 * 8;          // the signature is padded to 8 bytes
        int headerStart = offset;
        Assert.Equal(0, Tags(bytes, headerStart)[1006].Offset % 4);   // int32 data is aligned
        offset = SkipHeader(bytes, offset);
        using var payload = new GZipInputStream(new MemoryStream(bytes, offset, bytes.Length - offset));
        byte[] cpioBytes = ReadAll(payload);
        string cpio = Encoding.UTF8.GetString(cpioBytes);
        Assert.StartsWith("070701", cpio);
        Assert.Contains("usr/share/hello/readme.txt\0", cpio);
        Assert.Contains("hello archive\n", cpio);
        Assert.Contains("TRAILER!!!", cpio);
        Assert.Equal(bytes.Length - headerStart, signature[1000].Value);   // main header and payload
        Assert.Equal(cpioBytes.Length, signature[1007].Value);             // the uncompressed payload

        // newc records: each name and each file's data padded to 4 bytes from the archive start
        var records = new List<(string Name, string Data)>();
        for (int at = 0; records.LastOrDefault().Name != "TRAILER!!!";)
        {
            Assert.Equal("070701", cpio.Substring(at, 6));
            int fileSize = Convert.ToInt32(cpio.Substring(at + 54, 8), 16), nameSize = Convert.ToInt32(cpio.Substring(at + 94, 8), 16);
            string name = cpio.Substring(at + 110, nameSize - 1);
            at = (at + 110 + nameSize + 3) / 4 * 4;
            records.Add((name, cpio.Substring(at, fileSize)));
            at = (at + fileSize + 3) / 4 * 4;
        }
        Assert.Equal([("usr/share/hello/", ""), ("usr/share/hello/readme.txt", "hello archive\n"), ("TRAILER!!!", "")], records);
    }

    // An rpm header's index: tag -> (offset into its data store, the int32 found there)
    private static Dictionary<int, (int Offset, int Value)> Tags(byte[] bytes, int offset)
    {
        static int Int32(byte[] bytes, int at) => System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(at));
        int count = Int32(bytes, offset + 8), store = offset + 16 + count * 16;
        var tags = new Dictionary<int, (int Offset, int Value)>();
        for (int entry = offset + 16; entry < store; entry += 16)
            tags[Int32(bytes, entry)] = (Int32(bytes, entry + 8), Int32(bytes, store + Int32(bytes, entry + 8)));
        return tags;
    }

    private static int SkipHeader(byte[] bytes, int offset)
    {
        Assert.Equal(new byte[] { 0x8E, 0xAD, 0xE8, 0x01 }, bytes[offset..(offset + 4)]);
        int count = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(offset + 8));
        int size = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(offset + 12));
        return offset + 16 + count * 16 + size;
    }

    private static Dictionary<string, byte[]> ReadAr(byte[] ar)
    {
        Assert.Equal("!<arch>\n", Encoding.ASCII.GetString(ar, 0, 8));
        var members = new Dictionary<string, byte[]>();
        for (int offset = 8; offset + 60 <= ar.Length;)
        {
            string name = Encoding.ASCII.GetString(ar, offset, 16).Trim().TrimEnd('/');
            int size = int.Parse(Encoding.ASCII.GetString(ar, offset + 48, 10).Trim());
            members[name] = ar[(offset + 60)..(offset + 60 + size)];
            offset += 60 + size + (size & 1);
        }
        return members;
    }

    private static byte[] TarFile(byte[] tarGz, string name)
    {
        using var tar = new TarInputStream(new GZipInputStream(new MemoryStream(tarGz)), Encoding.UTF8);
        for (TarEntry? entry; (entry = tar.GetNextEntry()) != null;)
            if (entry.Name == name) return ReadAll(tar);
        throw new FileNotFoundException(name);
    }

    private static byte[] ReadAll(Stream stream)
    {
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
