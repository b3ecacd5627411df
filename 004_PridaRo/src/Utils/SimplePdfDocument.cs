/*
 * Builds a PDF in memory from drawing calls and writes it out in one pass. Each Draw or Fill
 * method turns its arguments into PDF content operators and appends them as text to that page's
 * command list, while images are kept aside per page as JPEG bytes. Callers give coordinates with
 * the origin at the top left and y growing downward; each method flips y against the page height
 * because PDF measures upward from the bottom. Save then numbers the objects, links the pages,
 * fonts and images, and writes the header, the objects, the cross-reference table and the trailer.
 * Pages are created on demand, so drawing on any non-negative index grows the page list up to it.
 */
using System.Text;

namespace PridaRo.Utils;

internal sealed class SimplePdfDocument
{
    /// <summary>
    /// The default size is A4 in PDF points, where one point is 1/72 inch.
    /// </summary>
    private const float DefaultPageWidth = 595.28f;
    private const float DefaultPageHeight = 841.89f;
    /// <summary>
    /// Holds one list of operator strings per page. Save joins each list with newlines to make that
    /// page's content stream.
    /// </summary>
    private readonly List<List<string>> _pages = new();
    /// <summary>
    /// Kept parallel to _pages because AddPage grows both lists together, so the same index finds a
    /// page's commands and its images.
    /// </summary>
    private readonly List<List<PdfImage>> _pageImages = new();
    private readonly float _pageWidth;
    private readonly float _pageHeight;

    public SimplePdfDocument(float pageWidth = DefaultPageWidth, float pageHeight = DefaultPageHeight)
    {
        _pageWidth = pageWidth;
        _pageHeight = pageHeight;
    }

    public string? Title { get; set; }
    public string? Author { get; set; }
    public string? Creator { get; set; }
    public string? Keywords { get; set; }
    public int PageCount => _pages.Count;

    /// <summary>
    /// Returns the zero-based index of the new page, which the drawing methods take as pageIndex.
    /// </summary>
    public int AddPage()
    {
        _pages.Add(new List<string>());
        _pageImages.Add(new List<PdfImage>());
        return _pages.Count - 1;
    }

    public void DrawText(int pageIndex, string text, float x, float y, float fontSize = 10, bool bold = false,
        byte red = 0, byte green = 0, byte blue = 0)
    {
        EnsurePage(pageIndex);
        string encoded = EncodePdfString(text ?? string.Empty);
        // Puts the baseline one font size below y, so y acts as the top of the text. For example,
        // page height 841.89, y 100 and size 10 give a pdfY of 731.89.
        float pdfY = _pageHeight - y - fontSize;
        // The q/Q pair keeps the fill colour set by rg from carrying over to later commands.
        // Colour channels become fractions from 0 to 1, so 255 gives 1 and 128 gives 0.502. F2 is
        // the bold font and F1 the regular one that Save declares on every page. Invariant
        // formatting keeps '.' as the decimal separator in every culture.
        _pages[pageIndex].Add(FormattableString.Invariant(
            $"q {red / 255f:0.###} {green / 255f:0.###} {blue / 255f:0.###} rg BT /{(bold ? "F2" : "F1")} {fontSize:0.##} Tf 1 0 0 1 {x:0.##} {pdfY:0.##} Tm {encoded} Tj ET Q"));
    }

    public void DrawLine(int pageIndex, float x1, float y1, float x2, float y2, float width = 1)
    {
        EnsurePage(pageIndex);
        // Only the two y values are flipped. The width set by w has no q/Q around it, so it stays
        // in effect for later strokes on the page.
        _pages[pageIndex].Add(FormattableString.Invariant(
            $"{width:0.##} w {x1:0.##} {_pageHeight - y1:0.##} m {x2:0.##} {_pageHeight - y2:0.##} l S"));
    }

    public void DrawProgressRing(int pageIndex, float centerX, float centerY, float radius,
        float percentage, byte trackRed, byte trackGreen, byte trackBlue,
        byte valueRed, byte valueGreen, byte valueBlue, float width = 6)
    {
        EnsurePage(pageIndex);
        // Values outside 0–100 are pinned, so 150 draws a full ring and a negative value draws
        // only the track.
        percentage = Math.Clamp(percentage, 0, 100);

        // The track is drawn first as a full circle so that the value arc paints over it. The
        // value arc starts at -90°, which is the top of the circle when y grows downward, and runs
        // clockwise by percentage × 3.6 degrees. So 25 gives 90° and ends at the right-hand side.
        DrawArc(pageIndex, centerX, centerY, radius, 0, 360, trackRed, trackGreen, trackBlue, width);
        if (percentage > 0)
        {
            DrawArc(pageIndex, centerX, centerY, radius, -90, percentage * 3.6f, valueRed, valueGreen, valueBlue, width);
        }
    }

    public void FillRectangle(int pageIndex, float x, float y, float width, float height,
        byte red, byte green, byte blue)
    {
        EnsurePage(pageIndex);
        // y is the rectangle's top edge, but PDF needs the bottom-left corner, so the height is
        // subtracted as well.
        float pdfY = _pageHeight - y - height;
        _pages[pageIndex].Add(FormattableString.Invariant(
            $"q {red / 255f:0.###} {green / 255f:0.###} {blue / 255f:0.###} rg {x:0.##} {pdfY:0.##} {width:0.##} {height:0.##} re f Q"));
    }

    /// <summary>
    /// Draws the arc as cubic Bézier curves of at most 90° each; at that size the 4/3·tan(θ/4)
    /// control-point rule stays close to a true circle, and a 360° sweep becomes four segments.
    /// Angles are in degrees in the caller's y-down space. The path is stroked in the RG colour
    /// with round line caps (1 J), all inside q/Q.
    /// </summary>
    private void DrawArc(int pageIndex, float centerX, float centerY, float radius,
        float startAngle, float sweepAngle, byte red, byte green, byte blue, float width)
    {
        const float KappaApproximationFactor = 4f / 3f;
        StringBuilder path = new(FormattableString.Invariant(
            $"q {red / 255f:0.###} {green / 255f:0.###} {blue / 255f:0.###} RG {width:0.##} w 1 J "));
        bool started = false;
        float remainingSweep = sweepAngle;
        float currentStart = startAngle;

        // The tolerance ends the loop once float subtraction leaves only rounding residue.
        while (Math.Abs(remainingSweep) > 0.001f)
        {
            // Takes up to 90° per step and keeps the sweep's sign, so a negative sweep runs the
            // other way.
            float segmentSweep = Math.Sign(remainingSweep) * Math.Min(Math.Abs(remainingSweep), 90f);
            float start = currentStart * MathF.PI / 180f;
            float end = (currentStart + segmentSweep) * MathF.PI / 180f;
            // This is the control-arm factor. θ·π/720 is θ/4 in radians, so θ = 90° gives
            // 4/3·tan(π/8) ≈ 0.552 of the radius.
            float alpha = KappaApproximationFactor * MathF.Tan(Math.Abs(segmentSweep) * MathF.PI / 720f) * Math.Sign(segmentSweep);

            float startX = centerX + radius * MathF.Cos(start);
            float startY = centerY + radius * MathF.Sin(start);
            float endX = centerX + radius * MathF.Cos(end);
            float endY = centerY + radius * MathF.Sin(end);
            // The control points lie along the tangent (−sin, cos) at each end: the start point's
            // is pushed forward and the end point's is pulled back.
            float startControlX = startX - radius * MathF.Sin(start) * alpha;
            float startControlY = startY + radius * MathF.Cos(start) * alpha;
            float endControlX = endX + radius * MathF.Sin(end) * alpha;
            float endControlY = endY - radius * MathF.Cos(end) * alpha;

            // Only the first segment issues a moveto; each later segment continues from the
            // previous end point.
            if (!started)
            {
                path.Append(FormattableString.Invariant($"{startX:0.##} {_pageHeight - startY:0.##} m "));
                started = true;
            }

            path.Append(FormattableString.Invariant(
                $"{startControlX:0.##} {_pageHeight - startControlY:0.##} {endControlX:0.##} {_pageHeight - endControlY:0.##} {endX:0.##} {_pageHeight - endY:0.##} c "));

            currentStart += segmentSweep;
            remainingSweep -= segmentSweep;
        }

        path.Append("S Q");
        _pages[pageIndex].Add(path.ToString());
    }

    public void DrawImage(int pageIndex, string imagePath, float x, float y, float width, float height)
    {
        // A blank or missing path draws nothing instead of throwing.
        if (string.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
            return;

        DrawImage(pageIndex, PdfBranding.LoadImageBytes(imagePath), x, y, width, height);
    }

    public void DrawImage(int pageIndex, byte[] imageBytes, float x, float y, float width, float height)
    {
        if (imageBytes is null || imageBytes.Length == 0)
            return;

        EnsurePage(pageIndex);
        using MemoryStream imageStream = new(imageBytes, writable: false);
        using var image = System.Drawing.Image.FromStream(imageStream);
        // Redraws the image onto a white 24-bit RGB bitmap, which flattens any transparency to
        // white. The result then matches the DeviceRGB, 8-bit, DCTDecode header that
        // BuildImageStream writes for the JPEG bytes saved below.
        using var normalized = new System.Drawing.Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        using (var graphics = System.Drawing.Graphics.FromImage(normalized))
        {
            graphics.Clear(System.Drawing.Color.White);
            graphics.DrawImage(image, 0, 0, image.Width, image.Height);
        }

        using var buffer = new MemoryStream();
        normalized.Save(buffer, System.Drawing.Imaging.ImageFormat.Jpeg);

        // The name /Im{n} belongs to this page only: n is the image's position in the page's list,
        // and Save reuses that position when it builds the page's XObject resources.
        int imageIndex = _pageImages[pageIndex].Count;
        _pageImages[pageIndex].Add(new PdfImage(buffer.ToArray(), normalized.Width, normalized.Height));
        float pdfY = _pageHeight - y - height;
        // cm scales the unit image square to width × height and places its bottom-left corner at
        // (x, pdfY).
        _pages[pageIndex].Add(FormattableString.Invariant(
            $"q {width:0.##} 0 0 {height:0.##} {x:0.##} {pdfY:0.##} cm /Im{imageIndex} Do Q"));
    }

    public void Save(string filePath)
    {
        using FileStream output = File.Create(filePath);
        Save(output);
    }

    /// <summary>
    /// Returns without writing when the stream is null. A document with no pages gets one blank
    /// page, which changes the document itself. Object ids are 1-based positions in objects, so
    /// AddObject, and each objects.Count read right after an Add, give the id of the object just
    /// appended.
    /// </summary>
    public void Save(Stream output)
    {
        if (output is null)
            return;
        if (_pages.Count == 0)
            AddPage();

        List<byte[]> objects = new();
        // The catalog and the page tree are reserved as empty placeholders, so they get ids 1 and
        // 2 for pages to point to. Their bodies are filled in once every page id is known. The
        // fonts and then the info dictionary take ids 3 to 5.
        int catalogId = AddObject(objects, string.Empty);
        int pagesId = AddObject(objects, string.Empty);
        int regularFontId = AddObject(objects, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
        int boldFontId = AddObject(objects, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
        int infoId = AddObject(objects, BuildInfoDictionary());
        List<int> pageIds = new();

        for (int pageIndex = 0; pageIndex < _pages.Count; pageIndex++)
        {
            List<string> commands = _pages[pageIndex];
            List<PdfImage> images = _pageImages[pageIndex];
            List<string> imageEntries = new();

            // Each image stream is appended before the page's content, so its id is known when the
            // resource entry is built.
            for (int imageIndex = 0; imageIndex < images.Count; imageIndex++)
            {
                PdfImage image = images[imageIndex];
                objects.Add(BuildImageStream(image));
                int imageDocumentId = objects.Count;
                imageEntries.Add($"/Im{imageIndex} {imageDocumentId} 0 R");
            }

            // Latin1 maps each char from 0 to 255 to the same byte, which keeps the WinAnsi codes
            // that EncodePdfString put into the strings.
            byte[] content = Encoding.Latin1.GetBytes(string.Join("\n", commands));
            objects.Add(BuildStream(content));
            int contentId = objects.Count;
            int pageId = AddObject(objects, $"<< /Type /Page /Parent {pagesId} 0 R " +
                $"/MediaBox [0 0 {_pageWidth.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)} {_pageHeight.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}] " +
                $"/Resources << /Font << /F1 {regularFontId} 0 R /F2 {boldFontId} 0 R >> /XObject << {string.Join(" ", imageEntries)} >> >> /Contents {contentId} 0 R >>");
            pageIds.Add(pageId);
        }

        // The index is id − 1 because ids count from 1.
        objects[catalogId - 1] = Ascii($"<< /Type /Catalog /Pages {pagesId} 0 R >>");
        objects[pagesId - 1] = Ascii($"<< /Type /Pages /Kids [{string.Join(" ", pageIds.Select(id => $"{id} 0 R"))}] /Count {pageIds.Count} >>");

        using MemoryStream pdf = new();
        WriteAscii(pdf, "%PDF-1.7\n%âãÏÓ\n");
        // The leading 0 stands for object 0, the free head of the xref table. The loop adds the
        // byte offset of every object, which is why Skip(1) leaves that 0 out when the entries are
        // written.
        var offsets = new List<long> { 0 };
        for (int index = 0; index < objects.Count; index++)
        {
            offsets.Add(pdf.Position);
            WriteAscii(pdf, $"{index + 1} 0 obj\n");
            pdf.Write(objects[index]);
            WriteAscii(pdf, "\nendobj\n");
        }

        long xrefPosition = pdf.Position;
        // Each entry holds a 10-digit offset, a 5-digit generation number and a type letter,
        // making a fixed 20 bytes per line. /Size also counts object 0.
        WriteAscii(pdf, $"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (long offset in offsets.Skip(1))
            WriteAscii(pdf, FormattableString.Invariant($"{offset:0000000000} 00000 n \n"));
        WriteAscii(pdf, $"trailer\n<< /Size {objects.Count + 1} /Root {catalogId} 0 R /Info {infoId} 0 R >>\n" +
            $"startxref\n{xrefPosition}\n%%EOF\n");
        // The PDF is built in memory first so that Position gives exact byte offsets whatever the
        // output stream's own position or seekability.
        pdf.Position = 0;
        pdf.CopyTo(output);
    }

    private string BuildInfoDictionary()
    {
        List<string> values = new();
        AddInfo(values, "Title", Title);
        AddInfo(values, "Author", Author);
        AddInfo(values, "Creator", Creator);
        AddInfo(values, "Keywords", Keywords);
        // CreationDate uses local time with no time-zone suffix.
        values.Add("/CreationDate " + EncodePdfString("D:" + DateTime.Now.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)));
        return "<< " + string.Join(" ", values) + " >>";
    }

    private static void AddInfo(List<string> values, string key, string? value)
    {
        // Blank values leave the key out completely instead of writing an empty entry.
        if (!string.IsNullOrWhiteSpace(value))
            values.Add("/" + key + " " + EncodePdfString(value));
    }

    private static string EncodePdfString(string value)
    {
        StringBuilder result = new("(");
        // Drops CR and turns LF into a space, so the text is always one line. '(', ')' and '\' get
        // a backslash because they delimit PDF literal strings.
        string normalized = value.Replace("\r", string.Empty).Replace('\n', ' ');
        foreach (char character in normalized)
        {
            char encoded = (char)ToWinAnsiByte(character);
            if (encoded is '(' or ')' or '\\')
                result.Append('\\');
            result.Append(encoded);
        }
        return result.Append(')').ToString();
    }

    /// <summary>
    /// Maps a char to a byte for the WinAnsiEncoding fonts. The listed characters get their codes
    /// in the 128–159 range, any other char up to 255 keeps its own value, and everything else
    /// becomes '?'.
    /// </summary>
    private static byte ToWinAnsiByte(char character)
    {
        return character switch
        {
            '€' => 128,
            '‚' => 130,
            'ƒ' => 131,
            '„' => 132,
            '…' => 133,
            '†' => 134,
            '‡' => 135,
            'ˆ' => 136,
            '‰' => 137,
            'Š' => 138,
            '‹' => 139,
            'Œ' => 140,
            'Ž' => 142,
            '‘' => 145,
            '’' => 146,
            '“' => 147,
            '”' => 148,
            '•' => 149,
            '–' => 150,
            '—' => 151,
            '˜' => 152,
            '™' => 153,
            'š' => 154,
            '›' => 155,
            'œ' => 156,
            'ž' => 158,
            'Ÿ' => 159,
            _ when character <= 255 => (byte)character,
            _ => (byte)'?'
        };
    }

    private void EnsurePage(int pageIndex)
    {
        // Grows the page list until pageIndex exists. For example, index 2 on an empty document
        // adds pages 0, 1 and 2.
        while (_pages.Count <= pageIndex)
            AddPage();
    }

    private static int AddObject(List<byte[]> objects, string value)
    {
        objects.Add(Ascii(value));
        return objects.Count;
    }

    private static byte[] BuildStream(byte[] content)
    {
        using MemoryStream stream = new();
        // /Length is the exact byte count of the content, not counting the newlines around it.
        WriteAscii(stream, $"<< /Length {content.Length} >>\nstream\n");
        stream.Write(content);
        WriteAscii(stream, "\nendstream");
        return stream.ToArray();
    }

    private static byte[] BuildImageStream(PdfImage image)
    {
        string header = $"<< /Type /XObject /Subtype /Image /Width {image.Width} /Height {image.Height} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {image.Bytes.Length} >>\nstream\n";
        // Joined as bytes rather than text, so the JPEG data passes through no text encoding.
        return Combine(Ascii(header), image.Bytes, Ascii("\nendstream"));
    }

    private static byte[] Combine(params byte[][] arrays)
    {
        using MemoryStream stream = new();
        foreach (byte[] array in arrays)
            stream.Write(array);
        return stream.ToArray();
    }

    /// <summary>
    /// Uses Latin1, so chars from 128 to 255 in headers and strings are written as single bytes.
    /// </summary>
    private static byte[] Ascii(string value) => Encoding.Latin1.GetBytes(value);
    private static void WriteAscii(Stream stream, string value) => stream.Write(Ascii(value));

    /// <summary>
    /// Holds one JPEG and its pixel size. The pixel size goes into the image header, while the
    /// drawn size comes from the cm operator.
    /// </summary>
    private sealed class PdfImage
    {
        public PdfImage(byte[] bytes, int width, int height)
        {
            Bytes = bytes;
            Width = width;
            Height = height;
        }

        public byte[] Bytes { get; }
        public int Width { get; }
        public int Height { get; }
    }
}
