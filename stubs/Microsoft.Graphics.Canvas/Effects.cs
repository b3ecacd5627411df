// Plain stand-in for Win2D's effect classes (Microsoft.Graphics.Canvas.Effects, not served): effect
// descriptions (name, properties, sources) in the WinRT IGraphicsEffect shape that Compositor.CreateEffectFactory
// takes. They do not carry Win2D's Direct2D interop (IGraphicsEffectD2D1Interop), so a compositor refuses them;
// callers then fall back (ToolbarBackdropBrush catches the failure and drops the effect).
using Windows.Graphics.Effects;
using Windows.UI;

namespace Microsoft.Graphics.Canvas
{
    public enum CanvasComposite
    {
        SourceOver, DestinationOver, SourceIn, DestinationIn, SourceOut, DestinationOut, SourceAtop, DestinationAtop,
        Xor, Add, Copy, BoundedCopy, MaskInvert
    }
}

namespace Microsoft.Graphics.Canvas.Effects
{
    public enum EffectBorderMode { Soft, Hard }

    public abstract class EffectBase : IGraphicsEffect, IDisposable
    {
        public string Name { get; set; } = string.Empty;

        public void Dispose() { }
    }

    public sealed class ColorSourceEffect : EffectBase
    {
        public Color Color { get; set; } = Color.FromArgb(255, 0, 0, 0);
    }

    public sealed class CompositeEffect : EffectBase
    {
        public CanvasComposite Mode { get; set; } = CanvasComposite.SourceOver;

        public IList<IGraphicsEffectSource> Sources { get; } = new List<IGraphicsEffectSource>();
    }

    public sealed class GaussianBlurEffect : EffectBase
    {
        public float BlurAmount { get; set; } = 3;

        public EffectBorderMode BorderMode { get; set; } = EffectBorderMode.Soft;

        public IGraphicsEffectSource? Source { get; set; }
    }

    public sealed class SaturationEffect : EffectBase
    {
        public float Saturation { get; set; } = 0.5f;

        public IGraphicsEffectSource? Source { get; set; }
    }
}
