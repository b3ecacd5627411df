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
    /// <summary>Icon file to show, on the machine that makes the program; null for the stub's own icon.</summary>
    [JsonIgnore] public string? IconPath { get; set; }
    /// <summary>The icon's content, which the program carries (SfxDistribution.Create reads it from IconPath).</summary>
    public byte[]? Icon { get; set; }
    public string? Message { get; set; }
}
