// Stand-in for Win2D's CanvasTextFormat (Microsoft.Graphics.Canvas.Text, not served): only
// GetSystemFontFamilies, the names of the installed font families, read through System.Drawing (GDI+).
using System.Drawing.Text;

namespace Microsoft.Graphics.Canvas.Text;

public static class CanvasTextFormat
{
    public static string[] GetSystemFontFamilies()
    {
        using var fonts = new InstalledFontCollection();
        return fonts.Families.Select(family => family.Name).ToArray();
    }
}
