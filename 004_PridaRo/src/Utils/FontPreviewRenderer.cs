namespace PridaRo.Utils;

internal static class FontPreviewRenderer
{
    private const float PreviewFontSize = 20;
    private const int Padding = 4;

    /// <summary>
    /// Draws the font's name in the font itself (the file at <paramref name="path"/>), in the given colour,
    /// at <paramref name="scale"/> times the preview size. The pixels are BGRA, premultiplied, as a
    /// WriteableBitmap holds them.
    /// </summary>
    internal static Preview Render(string path, string name, byte r, byte g, byte b, byte a, float scale)
    {
        using var typeface = SkiaSharp.SKTypeface.FromFile(path)
            ?? throw new InvalidDataException($"Not a font file: {path}");
        using var font = new SkiaSharp.SKFont(typeface, PreviewFontSize * scale) { Subpixel = true, Edging = SkiaSharp.SKFontEdging.Antialias };
        using var paint = new SkiaSharp.SKPaint { Color = new SkiaSharp.SKColor(r, g, b, a), IsAntialias = true };
        string text = Path.GetFileNameWithoutExtension(name);
        if (string.IsNullOrEmpty(text))
            text = typeface.FamilyName;

        int pad = (int)Math.Ceiling(Padding * scale);
        var metrics = font.Metrics;
        int width = Math.Max(1, (int)Math.Ceiling(font.MeasureText(text)) + 2 * pad);
        int height = Math.Max(1, (int)Math.Ceiling(metrics.Descent - metrics.Ascent) + 2 * pad);

        var info = new SkiaSharp.SKImageInfo(width, height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        using var bitmap = new SkiaSharp.SKBitmap(info);
        using (var canvas = new SkiaSharp.SKCanvas(bitmap))
        {
            canvas.Clear(SkiaSharp.SKColors.Transparent);
            canvas.DrawText(text, pad, pad - metrics.Ascent, font, paint);
        }
        return new Preview(bitmap.Bytes, width, height);
    }

    /// <summary>
    /// Pixels holds the raw image bytes; Width and Height give its size in pixels.
    /// </summary>
    internal sealed record Preview(byte[] Pixels, int Width, int Height);
}
