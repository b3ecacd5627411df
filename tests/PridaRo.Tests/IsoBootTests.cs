using DiscUtils;
using DiscUtils.Fat;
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

    [Fact]
    public void Validate_reads_the_efi_fat_image_and_wants_a_pe_loader()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("pr-efi-").FullName, "efi.img");
        using (var image = File.Create(path))
        using (var fat = FatFileSystem.FormatFloppy(image, FloppyDiskType.HighDensity, "EFI"))
        {
            fat.CreateDirectory("EFI\\BOOT");
            using var loader = fat.OpenFile("EFI\\BOOT\\BOOTX64.EFI", FileMode.Create, FileAccess.Write);
            loader.Write("MZ"u8);
        }
        var options = new IsoBootOptions { Mode = IsoBootMode.Uefi, EfiImagePath = path };
        IsoBootHelper.Validate(options);

        using (var image = File.Open(path, FileMode.Open))
        using (var fat = new FatFileSystem(image))
        using (var loader = fat.OpenFile("EFI\\BOOT\\BOOTX64.EFI", FileMode.Open, FileAccess.Write))
            loader.Write("ZM"u8);
        Assert.Throws<InvalidDataException>(() => IsoBootHelper.Validate(options));
    }
}
