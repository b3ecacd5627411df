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
