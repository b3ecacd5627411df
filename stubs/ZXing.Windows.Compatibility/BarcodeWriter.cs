// Stand-in for ZXing.Windows.Compatibility.BarcodeWriter (ZXing.Net.Bindings.Windows.Compatibility, not served):
// ZXing.Net's barcode writer with a renderer that draws the encoded matrix into a System.Drawing bitmap
// (black modules on white).
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Windows.Compatibility;

public class BarcodeWriter : BarcodeWriter<Bitmap>
{
    public BarcodeWriter() => Renderer = new BitmapRenderer();
}

public class BitmapRenderer : IBarcodeRenderer<Bitmap>
{
    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
        => Render(matrix, format, content, new EncodingOptions());

    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
    {
        const int Black = unchecked((int)0xFF000000), White = unchecked((int)0xFFFFFFFF);
        var pixels = new int[matrix.Width * matrix.Height];
        for (int y = 0; y < matrix.Height; y++)
            for (int x = 0; x < matrix.Width; x++)
                pixels[y * matrix.Width + x] = matrix[x, y] ? Black : White;

        var bitmap = new Bitmap(matrix.Width, matrix.Height, PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, matrix.Width, matrix.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try
        {
            for (int y = 0; y < matrix.Height; y++)
                Marshal.Copy(pixels, y * matrix.Width, data.Scan0 + y * data.Stride, matrix.Width);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
        return bitmap;
    }
}
