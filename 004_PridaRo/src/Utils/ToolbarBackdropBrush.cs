/*
 * Provides a XAML brush that draws a blurred, desaturated and tinted copy of what lies behind it,
 * built from a Win2D effect graph over a composition backdrop brush. The dependency properties and
 * Configure both store settings and call UpdateComposition, which builds the effect brush once
 * while connected and afterwards only updates its blur and color parameters. When the effect is
 * disabled, the system turns off advanced effects, or building fails, the composition objects are
 * released and the base class's FallbackColor is shown instead.
 */
using System;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.Effects;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.ViewManagement;

namespace PridaRo.Utils;

public sealed class ToolbarBackdropBrush : XamlCompositionBrushBase
{
    public static readonly DependencyProperty BlurAmountProperty = DependencyProperty.Register(
        nameof(BlurAmount), typeof(double), typeof(ToolbarBackdropBrush),
        new PropertyMetadata(28d, VisualPropertyChanged));

    public static readonly DependencyProperty TintColorProperty = DependencyProperty.Register(
        nameof(TintColor), typeof(Color), typeof(ToolbarBackdropBrush),
        new PropertyMetadata(Colors.White, VisualPropertyChanged));

    public static readonly DependencyProperty TintOpacityProperty = DependencyProperty.Register(
        nameof(TintOpacity), typeof(double), typeof(ToolbarBackdropBrush),
        new PropertyMetadata(0.16d, VisualPropertyChanged));

    public double BlurAmount { get => (double)GetValue(BlurAmountProperty); set => SetValue(BlurAmountProperty, value); }
    public Color TintColor { get => (Color)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }
    public double TintOpacity { get => (double)GetValue(TintOpacityProperty); set => SetValue(TintOpacityProperty, value); }

    /// <summary>
    /// Any property change turns the effect on and folds TintOpacity into the tint's alpha: the
    /// default 0.16 gives (byte)(255 × 0.16) = 40. Blur is clamped to 0..250 and the current
    /// FallbackColor is kept.
    /// </summary>
    private static void VisualPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var brush = (ToolbarBackdropBrush)sender;
        var tint = brush.TintColor;
        tint.A = (byte)(255 * Math.Clamp(brush.TintOpacity, 0, 1));
        brush.Configure(true, (float)Math.Clamp(brush.BlurAmount, 0, 250), tint, brush.FallbackColor);
    }

    /// <summary>
    /// Settings from the last Configure call; they outlive a disconnect and are used again when the
    /// brush reconnects.
    /// </summary>
    private bool useEffect = true;
    private float blurAmount = 28;
    private Color tint = Color.FromArgb(40, 255, 255, 255);
    private CompositionEffectBrush? effectBrush;
    private CompositionEffectFactory? effectFactory;
    private CompositionBackdropBrush? backdrop;
    private UISettings? settings;
    private bool connected;

    /// <summary>
    /// When disabled, Opacity is forced to 1 so the fallback color draws fully; when enabled,
    /// surfaceOpacity is clamped to 0..1.
    /// </summary>
    public void Configure(bool enabled, float blur, Color tintColor, Color fallback, double surfaceOpacity = 1)
    {
        useEffect = enabled;
        blurAmount = blur;
        tint = tintColor;
        FallbackColor = fallback;
        Opacity = enabled ? Math.Clamp(surfaceOpacity, 0, 1) : 1;
        UpdateComposition();
    }

    /// <summary>
    /// UISettings is created per connection so advanced-effects changes can build or release the
    /// effect; OnDisconnected unsubscribes and releases everything.
    /// </summary>
    protected override void OnConnected()
    {
        connected = true;
        settings = new UISettings();
        settings.AdvancedEffectsEnabledChanged += AdvancedEffectsChanged;
        UpdateComposition();
    }

    protected override void OnDisconnected()
    {
        connected = false;
        if (settings is not null) settings.AdvancedEffectsEnabledChanged -= AdvancedEffectsChanged;
        settings = null;
        ReleaseComposition();
    }

    /// <summary>
    /// The settings event is forwarded to the brush's dispatcher queue so the composition work runs
    /// on the brush's own thread.
    /// </summary>
    private void AdvancedEffectsChanged(UISettings sender, object args) =>
        DispatcherQueue.TryEnqueue(UpdateComposition);

    private void UpdateComposition()
    {
        if (!connected) return;
        // The null-conditional comparison also treats a missing settings object as effects being
        // off.
        if (!useEffect || settings?.AdvancedEffectsEnabled != true)
        {
            ReleaseComposition();
            return;
        }

        try
        {
            // Graph, bottom to top: an opaque copy of the tint under the backdrop, blurred with
            // hard edges, cut to 25% saturation, then the tint with its own alpha composited on
            // top.
            if (effectBrush is null)
            {
                var compositor = CompositionTarget.GetCompositorForCurrentThread();
                using var baseColor = new ColorSourceEffect { Name = "Base", Color = Color.FromArgb(255, tint.R, tint.G, tint.B) };
                using var composite = new CompositeEffect
                {
                    Mode = CanvasComposite.SourceOver,
                    Sources =
                    {
                        baseColor,
                        new CompositionEffectSourceParameter("Backdrop")
                    }
                };
                using var blur = new GaussianBlurEffect
                {
                    Name = "Blur",
                    BlurAmount = blurAmount,
                    BorderMode = EffectBorderMode.Hard,
                    Source = composite
                };
                using var tintEffect = new ColorSourceEffect { Name = "Tint", Color = tint };
                using var saturation = new SaturationEffect { Saturation = 0.25f, Source = blur };
                using var finalEffect = new CompositeEffect
                {
                    Mode = CanvasComposite.SourceOver,
                    Sources = { saturation, tintEffect }
                };
                // Naming these three properties as animatable lets later updates change blur and
                // colors through Properties without a new factory; the effect descriptions are
                // only needed for this call, hence the using declarations.
                effectFactory = compositor.CreateEffectFactory(finalEffect, new[]
                {
                    "Blur.BlurAmount", "Tint.Color", "Base.Color"
                });
                backdrop = compositor.CreateBackdropBrush();
                effectBrush = effectFactory.CreateBrush();
                effectBrush.SetSourceParameter("Backdrop", backdrop);
                CompositionBrush = effectBrush;
            }
            // Runs on every update, so new blur or tint values reach an existing brush; Base.Color
            // keeps the tint's RGB with full alpha.
            effectBrush.Properties.InsertScalar("Blur.BlurAmount", blurAmount);
            effectBrush.Properties.InsertColor("Tint.Color", tint);
            effectBrush.Properties.InsertColor("Base.Color", Color.FromArgb(255, tint.R, tint.G, tint.B));
        }
        catch (Exception)
        {
            // A failure while building leaves no half-built brush, and the fallback color is drawn
            // instead.
            ReleaseComposition();
        }
    }

    private void ReleaseComposition()
    {
        // CompositionBrush is cleared before the objects it refers to are disposed.
        CompositionBrush = null!;
        effectBrush?.Dispose();
        effectBrush = null;
        backdrop?.Dispose();
        backdrop = null;
        effectFactory?.Dispose();
        effectFactory = null;
    }
}
