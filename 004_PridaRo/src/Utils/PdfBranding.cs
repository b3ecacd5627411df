/*
 * Supplies image bytes for PDF output: SVG files are rendered to PNG through Svg.Skia and
 * SkiaSharp, and other formats are read as raw bytes. The logo is rendered once on first use and
 * cached through Lazy, and LoadImageBytes returns that cached copy for the logo path.
 */
using System;
using System.IO;
using Svg.Skia;

namespace PridaRo.Utils;

internal static class PdfBranding
{
    public static string LogoPath => Path.Combine(AppContext.BaseDirectory, "Assets", "svg", "homelogo-light.svg");

    private static readonly Lazy<byte[]> Logo = new(() => RasterizeSvg(LogoPath));
    public static byte[] LogoBytes => Logo.Value;

    public static byte[] LoadImageBytes(string path)
    {
        if (!Path.GetExtension(path).Equals(".svg", StringComparison.OrdinalIgnoreCase))
            return File.ReadAllBytes(path);

        if (!string.Equals(path, LogoPath, StringComparison.OrdinalIgnoreCase))
            return RasterizeSvg(path);

        return LogoBytes;
    }

    /// <summary>
    /// Renders at a fixed width of 1640 pixels on white, with height scaled to keep the aspect
    /// ratio; bounds of 820×200 give scale 2 and height 400.
    /// </summary>
    private static byte[] RasterizeSvg(string path)
    {
        using var svg = new SKSvg();
        var picture = svg.Load(path) ?? throw new InvalidDataException($"Unable to load SVG image: {path}");
        var bounds = picture.CullRect;
        const float targetWidth = 1640;
        var scale = targetWidth / bounds.Width;
        var height = (int)Math.Ceiling(bounds.Height * scale);

        using var surface = SkiaSharp.SKSurface.Create(new SkiaSharp.SKImageInfo((int)targetWidth, height));
        surface.Canvas.Clear(SkiaSharp.SKColors.White);
        surface.Canvas.Scale(scale);
        surface.Canvas.Translate(-bounds.Left, -bounds.Top);
        surface.Canvas.DrawPicture(picture);
        using var image = surface.Snapshot();
        using var encoded = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
        return encoded.ToArray();
    }
}
