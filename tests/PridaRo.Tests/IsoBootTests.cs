using DiscUtils.Iso9660;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class IsoBootTests
{
    [Fact]
    public void Read_lists_the_el_torito_boot_image_and_opens_it()
    {
        byte[] boot = Enumerable.Repeat((byte)0xB1, 2048).ToArray();
        var builder = new CDBuilder { VolumeIdentifier = "BOOT" };
        builder.AddFile("readme.txt", "hello archive\n"u8.ToArray());
        builder.SetBootImage(new MemoryStream(boot), BootDeviceEmulation.NoEmulation, 0);
        using var iso = new MemoryStream();
        builder.Build(iso);

        var images = IsoBootCatalog.Read(iso);
        var image = Assert.Single(images);
        Assert.StartsWith("[Boot]", image.Path);
        using var opened = IsoBootCatalog.OpenImage(iso, image);
        using var copy = new MemoryStream();
        opened.CopyTo(copy);
        Assert.Equal(boot[..512], copy.ToArray()[..512]);
    }

    [Fact]
    public void Read_finds_no_boot_images_in_a_plain_iso()
    {
        using var stream = File.OpenRead(Path.Combine("data", "sample.iso"));
        Assert.Empty(IsoBootCatalog.Read(stream));
    }
}
