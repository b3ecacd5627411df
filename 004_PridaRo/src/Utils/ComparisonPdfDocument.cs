/*
 * Draws comparison pages into a PDF with PDFsharp and saves it. Callers add pages with AddPage,
 * keep the returned index, and pass it to the drawing methods; each page keeps one XGraphics open
 * until Save or Dispose. Text is set in Fira Code or Segoe UI through ComparisonFontResolver,
 * which the static constructor installs process-wide, and fonts are cached per size, weight and
 * header flag.
 */
using System.Globalization;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PridaRo.Utils;

internal sealed class ComparisonPdfDocument : IDisposable
{
    static ComparisonPdfDocument()
    {
        // Runs once before the type is first used, so the resolver is set before any font below is
        // built.
        GlobalFontSettings.FontResolver = new ComparisonFontResolver();
    }

    private readonly PdfDocument document = new();
    private readonly List<XGraphics> pages = new();
    /// <summary>
    /// Each combination of size, boldness and header family is built once and reused.
    /// </summary>
    private readonly Dictionary<(float Size, bool Bold, bool Header), XFont> fonts = new();
    private readonly float width;
    private readonly float height;

    public ComparisonPdfDocument(float width, float height, string title)
    {
        this.width = width;
        this.height = height;
        document.Info.Title = title ?? string.Empty;
        document.Info.Creator = "ElmeNex X";
    }

    /// <summary>
    /// Page size comes from the constructor in points; the returned index addresses this page in
    /// every other method.
    /// </summary>
    public int AddPage()
    {
        PdfPage page = document.AddPage();
        page.Width = XUnit.FromPoint(width);
        page.Height = XUnit.FromPoint(height);
        pages.Add(XGraphics.FromPdfPage(page));
        return pages.Count - 1;
    }

    private XFont Font(float size, bool bold, bool header = false)
    {
        if (!fonts.TryGetValue((size, bold, header), out XFont? font))
        {
            font = new XFont(header ? "Segoe UI" : "Fira Code", size,
                bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
                new XPdfFontOptions(PdfFontEncoding.Unicode));
            fonts.Add((size, bold, header), font);
        }

        return font;
    }

    /// <summary>
    /// Measures with the first page's graphics, so at least one page must exist; the body font is
    /// used, never the header font.
    /// </summary>
    public float MeasureText(string text, float size = 9, bool bold = false)
    {
        return (float)pages[0].MeasureString(text ?? string.Empty, Font(size, bold)).Width;
    }

    public void DrawText(int page, string text, float x, float y,
        float size = 10, bool bold = false, byte red = 0, byte green = 0, byte blue = 0)
    {
        // DrawString draws a single line, so carriage returns are dropped and line feeds become
        // spaces.
        pages[page].DrawString((text ?? string.Empty).Replace("\r", "").Replace('\n', ' '),
            Font(size, bold), new XSolidBrush(XColor.FromArgb(red, green, blue)),
            new XPoint(x, y), XStringFormats.TopLeft);
    }

    public void FillRectangle(int page, float x, float y, float width, float height, byte red, byte green, byte blue)
    {
        pages[page].DrawRectangle(new XSolidBrush(XColor.FromArgb(red, green, blue)), x, y, width, height);
    }

    /// <summary>
    /// The subject starts where the measured width of the prefix plus a space ends, so the regular
    /// prefix and bold subject read as one line.
    /// </summary>
    public void DrawHeader(int page, string prefix, string subject, float x, float y)
    {
        string first = prefix + " ";
        pages[page].DrawString(first, Font(22.5f, false, true), XBrushes.Black, new XPoint(x, y), XStringFormats.TopLeft);
        double prefixWidth = pages[page].MeasureString(first, Font(22.5f, false, true)).Width;
        pages[page].DrawString(subject, Font(22.5f, true, true), XBrushes.Black, new XPoint(x + prefixWidth, y), XStringFormats.TopLeft);
    }

    public void DrawRoundedRectangle(int page, float x, float y, float width, float height, float radius)
    {
        // PDFsharp takes the corner ellipse's width and height, hence twice the radius; the
        // outline is a fixed light grey 0.75-point pen.
        pages[page].DrawRoundedRectangle(new XPen(XColor.FromArgb(204, 204, 204), 0.75),
            x, y, width, height, radius * 2, radius * 2);
    }

    public void DrawLine(int page, float x1, float y1, float x2, float y2, float width)
    {
        pages[page].DrawLine(new XPen(XColors.Black, width), x1, y1, x2, y2);
    }

    public void DrawImage(int page, byte[] bytes, float x, float y, float width, float height)
    {
        using MemoryStream stream = new(bytes);
        using XImage image = XImage.FromStream(stream);
        pages[page].DrawImage(image, x, y, width, height);
    }

    /// <summary>
    /// Splits on line feeds, then fills each line greedily one text element at a time, so combined
    /// characters are never split; width is measured at size 9 whatever size will be drawn. An
    /// element wider than width still goes on its own line, and an empty source line yields an
    /// empty string.
    /// </summary>
    public IEnumerable<string> WrapText(string text, float width, bool bold = false)
    {
        foreach (string sourceLine in (text ?? string.Empty).Replace("\r", "").Split('\n'))
        {
            StringBuilder line = new();
            TextElementEnumerator elements = StringInfo.GetTextElementEnumerator(sourceLine);
            while (elements.MoveNext())
            {
                string element = elements.GetTextElement();
                if (line.Length > 0 && MeasureText(line + element, 9, bold) > width)
                {
                    yield return line.ToString();
                    line.Clear();
                }

                line.Append(element);
            }

            yield return line.ToString();
        }
    }

    /// <summary>
    /// Graphics are disposed first so their drawing is finished before saving, and the list is
    /// cleared so a later Dispose does not dispose them again; no page can be drawn on after this.
    /// </summary>
    public void Save(string path)
    {
        foreach (XGraphics graphics in pages)
        {
            graphics.Dispose();
        }

        pages.Clear();
        document.Save(path);
    }

    public void Dispose()
    {
        foreach (XGraphics graphics in pages)
        {
            graphics.Dispose();
        }

        document.Dispose();
    }
}

internal sealed class ComparisonFontResolver : IFontResolver
{
    /// <summary>
    /// Maps the two families to face names and asks for italic to be simulated, since no italic
    /// faces are supplied; other families get null.
    /// </summary>
    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
    {
        if (familyName.Equals("Fira Code", StringComparison.OrdinalIgnoreCase))
        {
            return new FontResolverInfo(bold ? "FiraCode-Bold" : "FiraCode-Regular", false, italic);
        }

        if (familyName.Equals("Segoe UI", StringComparison.OrdinalIgnoreCase))
        {
            return new FontResolverInfo(bold ? "SegoeUI-Semibold" : "SegoeUI-Regular", false, italic);
        }

        return null;
    }

    /// <summary>
    /// Segoe UI faces load from the system Fonts folder; any other face loads from a Fonts folder
    /// beside the application as faceName.ttf, e.g. FiraCode-Bold.ttf.
    /// </summary>
    public byte[] GetFont(string faceName)
    {
        if (faceName.StartsWith("SegoeUI-", StringComparison.Ordinal))
        {
            string file = faceName == "SegoeUI-Semibold" ? "seguisb.ttf" : "segoeui.ttf";
            return File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), file));
        }

        string path = Path.Combine(AppContext.BaseDirectory, "Fonts", faceName + ".ttf");
        return File.ReadAllBytes(path);
    }
}
