using System;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace PridaRo.Utils;

internal static partial class FileUtils
{
    /// <summary>
    /// Decodes a picture and writes it as PNG scaled down so its larger side is at most maxSide
    /// pixels (the signature picture, dlgCompression).
    /// </summary>
    public static async Task ResizeAndSavePngImage(StorageFile source, StorageFile target, int maxSide)
    {
        using IRandomAccessStream input = await source.OpenAsync(FileAccessMode.Read);
        BitmapDecoder decoder = await BitmapDecoder.CreateAsync(input);
        double scale = Math.Min(1.0, maxSide / (double)Math.Max(decoder.PixelWidth, decoder.PixelHeight));
        using IRandomAccessStream output = await target.OpenAsync(FileAccessMode.ReadWrite);
        output.Size = 0;
        BitmapEncoder encoder = await BitmapEncoder.CreateForTranscodingAsync(output, decoder);
        encoder.BitmapTransform.ScaledWidth = (uint)Math.Max(1, Math.Round(decoder.PixelWidth * scale));
        encoder.BitmapTransform.ScaledHeight = (uint)Math.Max(1, Math.Round(decoder.PixelHeight * scale));
        encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant;
        await encoder.FlushAsync();
    }
}
