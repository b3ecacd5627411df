using PridaRo.Utils;

namespace PridaRo.Tests;

public sealed class UpxOptionsAndVCardTests
{
    [Fact]
    public void UpxPresets_RiseFromMinimalToMaximum()
    {
        UpxOptions minimal = UpxOptions.CreateMinimalPreset(), optimal = UpxOptions.CreateOptimalPreset(), maximum = UpxOptions.CreateMaximumPreset();
        Assert.Equal((UpxPreset.Minimal, 1, false), (minimal.Preset, minimal.CompressionLevel, minimal.UseBest));
        Assert.Equal((UpxPreset.Optimal, 9, true, false), (optimal.Preset, optimal.CompressionLevel, optimal.UseBest, optimal.UseUltraBrute));
        Assert.Equal((UpxPreset.Maximum, true, true, 3), (maximum.Preset, maximum.UseUltraBrute, maximum.UseAllFilters, maximum.CompressIcons));
    }

    [Fact]
    public void VCard_WritesTheSetFieldsOnly()
    {
        string card = new VCard().SetName("Ada").SetLastName("Lovelace").SetCompany("Engines; Ltd").SetCellphone("+1 555").GetVCardContent();
        Assert.Equal("BEGIN:VCARD\r\nVERSION:3.0\r\nN:Lovelace;Ada;;;\r\nFN:Ada Lovelace\r\nORG:Engines\\; Ltd\r\nTEL;TYPE=CELL:+1 555\r\nEND:VCARD\r\n", card);
    }
}

[Collection(ProcessWideState.Name)]
public sealed class SignaturePictureTests
{
    [Fact]
    public async Task The_picked_picture_and_the_cached_profile_picture_each_become_the_vCards_photo()
    {
        // The program's data folder (FileUtils.GetZGAppData) is under ApplicationData, which on Linux follows XDG_CONFIG_HOME.
        string home = Directory.CreateTempSubdirectory("pr-userpic-").FullName, previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            File.WriteAllBytes(Path.Combine(FileUtils.GetZGAppData(), "userpic.png"), [1, 2, 3]);
            File.WriteAllBytes(Path.Combine(FileUtils.GetZGAppData(), "user.png"), [4, 5, 6]);
            foreach (var (name, base64) in new[] { ("userpic.png", "AQID"), ("user.png", "BAUG") })
                Assert.Contains("PHOTO;ENCODING=b;TYPE=JPEG:" + base64 + "\r\n",
                    new VCard().SetName("Ada").SetImage(await UserUtils.UserPicToBase64String(name)).GetVCardContent());
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        }
    }
}
