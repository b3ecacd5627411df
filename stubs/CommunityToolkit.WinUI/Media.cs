// Stand-in for the toolkit's attached shadows (CommunityToolkit.WinUI.Media, not served): the shadow objects
// with the values XAML sets on them. Nothing here draws the shadow (the toolkit's Effects.Shadow attachment is
// not used by the programs).
using Microsoft.UI.Xaml;
using Windows.UI;

namespace CommunityToolkit.WinUI
{
    public abstract class AttachedShadowBase : DependencyObject
    {
        public double BlurRadius { get; set; } = 12;
        public Color Color { get; set; } = Color.FromArgb(255, 0, 0, 0);
        public string? Offset { get; set; }
        public double Opacity { get; set; } = 1;
    }
}

namespace CommunityToolkit.WinUI.Media
{
    public enum InnerContentClipMode
    {
        None,
        CompositionMaskBrush,
        CompositionGeometricClip
    }

    public sealed class AttachedCardShadow : AttachedShadowBase
    {
        public double CornerRadius { get; set; } = 4;
        public InnerContentClipMode InnerContentClipMode { get; set; }
    }
}
