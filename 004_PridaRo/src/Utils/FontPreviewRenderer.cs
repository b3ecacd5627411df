namespace PridaRo.Utils;

internal static class FontPreviewRenderer
{
    /// <summary>
    /// Pixels holds the raw image bytes; Width and Height give its size in pixels.
    /// </summary>
    internal sealed record Preview(byte[] Pixels, int Width, int Height);
}
