namespace PridaRo.Utils;

/// <summary>
/// UPX packing options for the executables of a "Brutal" compression (dlgUpxOptions); each
/// switch is one UPX command-line option.
/// </summary>
public sealed class UpxOptions
{
    public UpxPreset Preset { get; set; } = UpxPreset.Optimal;
    /// <summary>1..9 (-1 .. -9).</summary>
    public int CompressionLevel { get; set; } = 7;
    public bool UseBest { get; set; }
    public bool UseUltraBrute { get; set; }
    public bool UseLzma { get; set; }
    public bool UseBrute { get; set; }
    public bool UseAllMethods { get; set; }
    public bool UseAllFilters { get; set; }
    /// <summary>--compress-icons=0..3</summary>
    public int CompressIcons { get; set; } = 2;
    public bool CompressExports { get; set; } = true;
    public bool CompressResources { get; set; } = true;
    public bool StripRelocations { get; set; } = true;
    /// <summary>--overlay=copy|strip|skip</summary>
    public string OverlayMode { get; set; } = "copy";
    public bool Force { get; set; }
    public bool Backup { get; set; }

    public static UpxOptions CreateMinimalPreset() => new()
    {
        Preset = UpxPreset.Minimal,
        CompressionLevel = 1,
    };

    public static UpxOptions CreateOptimalPreset() => new()
    {
        Preset = UpxPreset.Optimal,
        CompressionLevel = 9,
        UseBest = true,
        UseLzma = true,
    };

    public static UpxOptions CreateMaximumPreset() => new()
    {
        Preset = UpxPreset.Maximum,
        CompressionLevel = 9,
        UseBest = true,
        UseUltraBrute = true,
        UseLzma = true,
        UseAllMethods = true,
        UseAllFilters = true,
        CompressIcons = 3,
    };
}
