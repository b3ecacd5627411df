/*
 * Draws a pattern image repeated across the whole panel and clipped to its bounds, as a backdrop
 * that takes no pointer input. SetPattern loads the image and sets the opacity. ArrangeTiles
 * rebuilds the tile grid on every resize and once the image has opened. The bitmap field marks the
 * current image, so events from images replaced by a later SetPattern are ignored.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.UI.Text;

namespace PridaRo.CustomControls;

public sealed class BackgroundPatternPanel : Grid
{
    private BitmapImage bitmap;
    private string source;
    private readonly Canvas tiles = new();

    public BackgroundPatternPanel()
    {
        IsHitTestVisible = false;
        Children.Add(tiles);
        SizeChanged += (_, _) => ArrangeTiles();
    }

    public void SetPattern(string path, int opacity)
    {
        // Converts a percentage to a fraction: 75 becomes 0.75, and 150 is clamped to 1.
        Opacity = Math.Clamp(opacity, 0, 100) / 100d;
        // The same path keeps the existing tiles, so only the opacity changes.
        if (source == path)
            return;
        source = path;
        tiles.Children.Clear();
        bitmap = null;
        if (string.IsNullOrEmpty(path))
            return;
        try
        {
            var image = new BitmapImage { DecodePixelWidth = 1024 };
            bitmap = image;
            image.ImageOpened += (_, _) => { if (bitmap == image) ArrangeTiles(); };
            image.ImageFailed += (_, _) => { if (bitmap == image) { bitmap = null; tiles.Children.Clear(); } };
            // Before loading, the pixel size is zero, so this shows a single 512 by 512
            // placeholder.
            ArrangeTiles();
            image.UriSource = new Uri(path);
        }
        catch (Exception)
        {
            // Resetting the bitmap makes later arrangements draw nothing.
            bitmap = null;
        }
    }

    private void ArrangeTiles()
    {
        tiles.Clip = new Microsoft.UI.Xaml.Media.RectangleGeometry { Rect = new Windows.Foundation.Rect(0, 0, ActualWidth, ActualHeight) };
        tiles.Children.Clear();
        if (bitmap == null)
            return;
        if (bitmap.PixelWidth == 0 || bitmap.PixelHeight == 0)
        {
            tiles.Children.Add(new Image { Source = bitmap, Width = 512, Height = 512 });
            return;
        }
        var width = 512d;
        // Tiles are 512 wide and keep the image's aspect ratio. A 1024 by 200 image gives a height
        // of 100, which is below 128, so the width scales by 1.28 to 655.36 and the height becomes
        // 128.
        var height = width * bitmap.PixelHeight / bitmap.PixelWidth;
        if (height < 128)
        {
            width *= 128 / height;
            height = 128;
        }
        for (var top = 0d; top < ActualHeight; top += height)
            for (var left = 0d; left < ActualWidth; left += width)
            {
                var image = new Image
                {
                    Source = bitmap,
                    Width = width,
                    Height = height,
                    Stretch = Microsoft.UI.Xaml.Media.Stretch.Fill,
                };
                Canvas.SetLeft(image, left);
                Canvas.SetTop(image, top);
                tiles.Children.Add(image);
            }
    }
}
