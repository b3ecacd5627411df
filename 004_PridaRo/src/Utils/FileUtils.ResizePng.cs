using System;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace PridaRo.Utils;

internal static partial class FileUtils
{
    /// <summary>
    /// Decodes a picture and writes it as PNG scaled to percent of its size (the signature picture:
    /// dlgCompression passes 120 / its reduction factor, so the larger side stays under about 145 pixels).
    /// </summary>
    public static async Task ResizeAndSavePngImage(StorageFile source, StorageFile target, int percent)
    {
        using IRandomAccessStream input = await source.OpenAsync(FileAccessMode.Read);
        BitmapDecoder decoder = await BitmapDecoder.CreateAsync(input);
        using SoftwareBitmap bitmap = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
        using IRandomAccessStream output = await target.OpenAsync(FileAccessMode.ReadWrite);
        output.Size = 0;
        BitmapEncoder encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, output);
        encoder.SetSoftwareBitmap(bitmap);
        encoder.BitmapTransform.ScaledWidth = (uint)Math.Max(1, decoder.PixelWidth * percent / 100);
        encoder.BitmapTransform.ScaledHeight = (uint)Math.Max(1, decoder.PixelHeight * percent / 100);
        encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant;
        await encoder.FlushAsync();
    }
}
