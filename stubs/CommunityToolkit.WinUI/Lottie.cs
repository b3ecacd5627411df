// Stand-in for CommunityToolkit.WinUI.Lottie (not served). The toolkit's LottieVisualSource turns Lottie JSON
// into a Composition animation; that renderer is not reproduced here: this source reads and keeps the JSON but
// makes no visual, so an AnimatedVisualPlayer using it shows its fallback content.
using System.Text.Json;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;

namespace CommunityToolkit.WinUI.Lottie;

[Flags]
public enum LottieVisualOptions
{
    None = 0,
    Optimize = 1,
    SetDimensions = 2,
    IncludeDiagnostics = 4,
    BindableThemeProperties = 8,
    All = Optimize | SetDimensions | IncludeDiagnostics | BindableThemeProperties
}

public sealed class LottieVisualSource : IAnimatedVisualSource
{
    public LottieVisualOptions Options { get; set; }

    /// <summary>The Lottie document last loaded.</summary>
    public JsonDocument? Document { get; private set; }

    public async Task SetSourceAsync(StorageFile file)
    {
        string json = await FileIO.ReadTextAsync(file);
        Document = JsonDocument.Parse(json);
    }

    public IAnimatedVisual? TryCreateAnimatedVisual(Compositor compositor, out object diagnostics)
    {
        diagnostics = "Lottie rendering is not available in this build.";
        return null;
    }
}
