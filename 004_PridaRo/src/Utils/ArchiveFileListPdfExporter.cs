/*
 * Builds a printable listing of an archive's files and folders. Export lays out A4-landscape
 * vector pages through SimplePdfDocument: file-table pages of 22 rows, then folder-tree pages of
 * 44 rows, each with a page-number footer and a banner. It reports progress once per page plus one
 * final step for saving. RenderPage instead rasterizes one file-table page with GDI+ and returns
 * JPEG bytes. PdfAImageDocument writes JPEG page images of that kind into a PDF with PDF/A-1b
 * metadata and an sRGB output intent, numbering the objects and building the cross-reference table
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace PridaRo.Utils
{
    internal static class ArchiveFileListPdfExporter
    {
        /// <summary>
        /// Pixel geometry used only by RenderPage. At 150 DPI, 1754 x 1240 pixels become about
        /// 841.9 x 595.2 points under the pixels*72/dpi rule in PdfAImageDocument.Save, close to
        /// the point size Export uses.
        /// </summary>
        private const int PageWidth = 1754;
        private const int PageHeight = 1240;
        private const int Dpi = 150;
        /// <summary>
        /// Pixel offsets for RenderPage. The table starts at HeaderHeight + Margin = 192, and the
        /// footer text sits at 1240 - 54 - 10 = 1176.
        /// </summary>
        private const int Margin = 42;
        private const int HeaderHeight = 150;
        private const int FooterHeight = 54;
        private const int TableHeaderHeight = 48;
        private const int RowHeight = 42;

        /// <summary>
        /// Progress is reported against a total of pageCount + 1: 0 at the start, the 1-based page
        /// number after each page, and the total after Save. For example, 50 entries and 47 tree
        /// rows give 3 + 2 pages, so the calls run 0/6 through 5/6 and then 6/6. writingStarted
        /// fires just before the file is written.
        /// </summary>
        public static void Export(
            string outputPath,
            ArchiveFileListPdfData data,
            Action<int, int>? progress = null,
            Action? writingStarted = null)
        {
            // Sized to fit the page: the last row (i = 21) starts at 102 + 25 + 21*18 = 505 and
            // ends at 523, above the footer at 547.28.
            int rowsPerPage = 22;
            IReadOnlyList<ArchiveFolderTreePdfEntry> folderTreeRows = data.FolderTreeEntries ?? Array.Empty<ArchiveFolderTreePdfEntry>();
            // At least one table page is produced even with no entries, so the header and footer
            // still print. For example, 0 entries give 1 page and 23 entries give 2.
            int fileListPageCount = Math.Max(1, (int)Math.Ceiling((data.Entries?.Count ?? 0) / (double)rowsPerPage));
            // Folder-tree pages hold 44 rows each and appear only when there are tree rows. For
            // example, 47 rows give 2 pages.
            int folderTreePageCount = folderTreeRows.Count == 0
                ? 0
                : (int)Math.Ceiling(folderTreeRows.Count / 44d);
            int pageCount = fileListPageCount + folderTreePageCount;

            // The banner image is loaded only to read its aspect ratio; DrawImage later receives
            // the path. A 600 x 200 banner drawn 105 pt wide gets a height of 35 pt. A missing
            // file gives 0.
            using var banner = LoadImage(data.BannerPath);
            float bannerHeight = banner == null ? 0 : 105f * banner.Height / banner.Width;
            // 841.89 x 595.28 points is A4 in landscape.
            var document = new SimplePdfDocument(841.89f, 595.28f)
            {
                Title = data.ArchiveName,
                Author = data.Author,
                Creator = "ElmeNex X"
            };

            // The page width less 20-pt margins on both sides.
            const float tableWidth = 841.89f - 20 - 20;
            // Caller-supplied columns are used when the list has any items. A null list makes the
            // lifted comparison false, so it falls back to the eleven default columns.
            IReadOnlyList<ArchiveFileListPdfColumn> columns = data.Columns?.Count > 0
                ? data.Columns
                : CreateDefaultColumns(data.ColumnTitles);
            float[] columnWidths = ScaleColumnWidths(columns, tableWidth);
            var fileEntries = data.Entries ?? Array.Empty<ArchiveFileListPdfEntry>();
            progress?.Invoke(0, pageCount + 1);
            for (int pageIndex = 0; pageIndex < fileListPageCount; pageIndex++)
            {
                int page = document.AddPage();
                float top = 20;
                // Header lines split on CRLF or LF, 11 pt apart and 8 pt high. Only the first
                // line, at top 20, is bold.
                foreach (string line in (data.HeaderText ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
                {
                    document.DrawText(page, line, 20, top, 8, top == 20);
                    top += 11;
                }
                // The table starts at a fixed position, whatever the number of header lines.
                top = 102;
                // The header row is 25 pt tall with bold, shaded cells. Data rows follow 18 pt
                // apart, and every second row is tinted.
                DrawTableRow(document, page, columns.Select(column => column.Title).ToArray(), columnWidths, 20, top, 25, 5.5f, true, false);
                int firstRow = pageIndex * rowsPerPage;
                for (int i = 0; i < rowsPerPage && firstRow + i < fileEntries.Count; i++)
                {
                    var entry = fileEntries[firstRow + i];
                    string[] values = columns.Select(column => column.ValueSelector?.Invoke(entry) ?? string.Empty).ToArray();
                    DrawTableRow(document, page, values, columnWidths, 20, top + 25 + i * 18, 18, 5.5f, false, i % 2 == 1);
                }

                // 547.28 is 48 pt above the bottom edge. The banner's x of 716.89 is 841.89 - 20 -
                // 105, so its right edge lines up with the right margin.
                float footerTop = 547.28f;
                // PageFormat receives the 1-based page number as argument 0 and the total page
                // count as argument 1.
                document.DrawText(page, string.Format(data.PageFormat, pageIndex + 1, pageCount), 20, footerTop + 11, 6);
                document.DrawImage(page, data.BannerPath, 716.89f, footerTop, 105, bannerHeight);
                document.DrawText(page, "https://archiver.example", 747.39f, footerTop + 24, 6);
                progress?.Invoke(pageIndex + 1, pageCount + 1);
            }

            // The tree title sits at 20, the root at 40, and entries from 56 at 11-pt steps. The
            // 44th entry starts at 56 + 43*11 = 529, above the footer.
            for (int pageIndex = 0; pageIndex < folderTreePageCount; pageIndex++)
            {
                int page = document.AddPage();
                float top = 20;
                document.DrawText(page, data.FolderTreeTitle, 20, top, 12, true);
                top += 20;
                DrawFolderTreeRoot(document, page, data.FolderTreeRootName, data.FolderTreeRootIconPath, 20, top);
                top += 16;
                int firstRow = pageIndex * 44;
                for (int i = 0; i < 44 && firstRow + i < folderTreeRows.Count; i++)
                {
                    DrawFolderTreeEntry(document, page, folderTreeRows[firstRow + i], data.FolderIconPath, 20, top);
                    top += 11;
                }

                float footerTop = 547.28f;
                // Tree pages continue the numbering after the table pages. With 3 table pages, the
                // first tree page is number 4.
                int treePageNumber = fileListPageCount + pageIndex + 1;
                document.DrawText(page, string.Format(data.PageFormat, treePageNumber, pageCount), 20, footerTop + 11, 6);
                document.DrawImage(page, data.BannerPath, 716.89f, footerTop, 105, bannerHeight);
                document.DrawText(page, "https://archiver.example", 747.39f, footerTop + 24, 6);
                progress?.Invoke(treePageNumber, pageCount + 1);
            }

            writingStarted?.Invoke();
            document.Save(outputPath);
            progress?.Invoke(pageCount + 1, pageCount + 1);
        }

        /// <summary>
        /// Draws one tree line with connectors, indented 16 pt per depth level. For depth 2 and
        /// left 20, the connector is at x 60, the icon at 69 and the name at 80.
        /// </summary>
        private static void DrawFolderTreeEntry(
            SimplePdfDocument document,
            int page,
            ArchiveFolderTreePdfEntry entry,
            string? folderIconPath,
            float left,
            float top)
        {
            float ancestorLeft = left + entry.Depth * 16;
            // For each ancestor level that still has siblings below, a vertical guide is drawn. It
            // runs from top-3 to top+11, 14 pt against an 11-pt row step, so guides on consecutive
            // rows join. Levels beyond the flag list count as having no siblings.
            for (int index = 0; index < entry.Depth; index++)
            {
                if (entry.AncestorHasNext != null
                    && index < entry.AncestorHasNext.Count
                    && entry.AncestorHasNext[index])
                {
                    float x = left + index * 16 + 8;
                    document.DrawLine(page, x, top - 3, x, top + 11, 0.5f);
                }
            }

            float x0 = ancestorLeft + 8;
            // The item's own connector stops at mid-row (top + 5) for the last child. Otherwise it
            // runs to top + 16 so it meets the next row's line.
            document.DrawLine(page, x0, top - 3, x0, top + (entry.IsLast ? 5 : 16), 0.5f);
            document.DrawLine(page, x0, top + 5, x0 + 7, top + 5, 0.5f);
            document.DrawImage(page, folderIconPath, x0 + 9, top, 9, 9);
            document.DrawText(page, entry.Name, x0 + 20, top, 8);
        }

        /// <summary>
        /// The stub at left + 8 lines up with depth-0 connectors (x0 = left + 8). It runs down to
        /// top + 19 and overlaps the first entry's line, which starts 16 - 3 = 13 pt lower.
        /// </summary>
        private static void DrawFolderTreeRoot(
            SimplePdfDocument document,
            int page,
            string name,
            string? iconPath,
            float left,
            float top)
        {
            document.DrawImage(page, iconPath, left, top, 11, 11);
            document.DrawText(page, name, left + 14, top + 1, 9, true);
            document.DrawLine(page, left + 8, top + 11, left + 8, top + 19, 0.5f);
        }

        /// <summary>
        /// The background is filled first so the borders and text are drawn over it. Header rows
        /// (bold) get the blue-grey fill, and alternate rows get a lighter tint.
        /// </summary>
        private static void DrawTableRow(
            SimplePdfDocument document,
            int page,
            IReadOnlyList<string> values,
            IReadOnlyList<float> columnWidths,
            float left,
            float top,
            float height,
            float fontSize,
            bool bold,
            bool alternate)
        {
            if (bold)
            {
                document.FillRectangle(page, left, top, columnWidths.Sum(), height, 225, 232, 242);
            }
            else if (alternate)
            {
                document.FillRectangle(page, left, top, columnWidths.Sum(), height, 245, 247, 250);
            }

            float x = left;
            // Each cell draws its top, bottom and left edges. The right edge is drawn only for the
            // last cell, because every other right edge is the next cell's left edge.
            for (int index = 0; index < columnWidths.Count; index++)
            {
                float width = columnWidths[index];
                document.DrawLine(page, x, top, x + width, top, 0.35f);
                document.DrawLine(page, x, top + height, x + width, top + height, 0.35f);
                document.DrawLine(page, x, top, x, top + height, 0.35f);
                if (index == columnWidths.Count - 1)
                {
                    document.DrawLine(page, x + width, top, x + width, top + height, 0.35f);
                }
                // A null values list yields an empty string for each cell.
                document.DrawText(page, Truncate(values?[index], width, fontSize), x + 2, top + 5, fontSize, bold);
                x += width;
            }
        }

        /// <summary>
        /// Estimates how many characters fit by assuming an average glyph width of 0.55 x the font
        /// size. For a 61.68-pt column at 5.5 pt, that is 3.025 per character, so 20 characters
        /// fit. Longer text is cut to 19 characters plus an ellipsis. At least one character is
        /// kept.
        /// </summary>
        private static string Truncate(string? value, float width, float fontSize)
        {
            string text = value ?? string.Empty;
            int max = Math.Max(1, (int)(width / (fontSize * 0.55f)));
            return text.Length <= max ? text : text.Substring(0, Math.Max(1, max - 1)) + "…";
        }

        /// <summary>
        /// Eleven selectors in fixed order, with titles matched by position. Titles that are
        /// missing, or a null title list, give empty headers. The first column, for the full name,
        /// gets triple weight.
        /// </summary>
        private static IReadOnlyList<ArchiveFileListPdfColumn> CreateDefaultColumns(IReadOnlyList<string> titles)
        {
            Func<ArchiveFileListPdfEntry, string>[] selectors =
            {
                entry => entry.FullName,
                entry => entry.DateTime,
                entry => entry.OriginalSize,
                entry => entry.PackedSize,
                entry => entry.Ratio,
                entry => entry.Crc32,
                entry => entry.Attributes,
                entry => entry.Method,
                entry => entry.HostOs,
                entry => entry.FileType,
                entry => entry.Comment
            };

            return selectors.Select((selector, index) => new ArchiveFileListPdfColumn
            {
                Title = titles != null && index < titles.Count ? titles[index] : string.Empty,
                ValueSelector = selector,
                Weight = index == 0 ? 3 : 1
            }).ToArray();
        }

        /// <summary>
        /// Weights below 0.5 are raised to 0.5 before splitting the width in proportion. With the
        /// defaults, the total weight is 13: the name column gets 3/13 x 801.89 = 185.05 and each
        /// other column 61.68. The last column absorbs any float rounding so the widths sum exactly
        /// to the target.
        /// </summary>
        private static float[] ScaleColumnWidths(IReadOnlyList<ArchiveFileListPdfColumn> columns, float targetWidth)
        {
            float totalWeight = columns.Sum(column => Math.Max(0.5f, column.Weight));
            float[] widths = columns
                .Select(column => targetWidth * Math.Max(0.5f, column.Weight) / totalWeight)
                .ToArray();
            widths[^1] += targetWidth - widths.Sum();
            return widths;
        }

        /// <summary>
        /// Renders one file-table page as a 24-bit JPEG at quality 92. Header text is trimmed with
        /// an ellipsis inside a 1670 x 142 box. Column titles are read from ColumnTitles by index 0
        /// to 10, and every row has an icon.
        /// </summary>
        private static byte[] RenderPage(ArchiveFileListPdfData data, int pageIndex, int pageCount, int rowsPerPage)
        {
            using var bitmap = new Bitmap(PageWidth, PageHeight, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(Dpi, Dpi);
            using var graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            using var font = new Font("Segoe UI", 8f, FontStyle.Regular, GraphicsUnit.Point);
            using var boldFont = new Font("Segoe UI", 7f, FontStyle.Bold, GraphicsUnit.Point);
            using var titleFont = new Font("Segoe UI", 9f, FontStyle.Bold, GraphicsUnit.Point);
            using var pen = new Pen(Color.FromArgb(80, 80, 80));
            using var headerBrush = new SolidBrush(Color.FromArgb(225, 232, 242));
            using var textBrush = new SolidBrush(Color.Black);
            using var format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoClip };
            graphics.DrawString(data.HeaderText ?? string.Empty, titleFont, textBrush, new RectangleF(42, 42, 1670, 142), format);

            const int top = HeaderHeight + Margin;
            const int width = PageWidth - Margin * 2;
            // Fixed design widths summing to 1121 are scaled to 1670 px, about x1.49, so the name
            // column becomes 417 px.
            int[] columns = ScaleWidths(new[] { 280, 105, 86, 86, 58, 78, 74, 80, 72, 92, 110 }, width);
            int x = Margin;
            for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
            {
                var cell = new Rectangle(x, top, columns[columnIndex], TableHeaderHeight);
                graphics.FillRectangle(headerBrush, cell);
                graphics.DrawRectangle(pen, cell);
                graphics.DrawString(data.ColumnTitles[columnIndex], boldFont, textBrush, Inset(cell, 4), format);
                x += columns[columnIndex];
            }

            using Image? fileIcon = LoadImage(data.FileIconPath);
            using Image? folderIcon = LoadImage(data.FolderIconPath);
            int firstRow = pageIndex * rowsPerPage;
            var entries = data.Entries ?? Array.Empty<ArchiveFileListPdfEntry>();
            // Rows are 42 px apart from 240. With 22 rows, the last spans 1122 to 1164, above the
            // footer at 1176.
            for (int i = 0; i < rowsPerPage && firstRow + i < entries.Count; i++)
            {
                ArchiveFileListPdfEntry entry = entries[firstRow + i];
                string[] values =
                {
                    entry.FullName, entry.DateTime, entry.OriginalSize, entry.PackedSize, entry.Ratio,
                    entry.Crc32, entry.Attributes, entry.Method, entry.HostOs, entry.FileType, entry.Comment
                };
                int y = top + TableHeaderHeight + i * RowHeight;
                x = Margin;
                for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    var cell = new Rectangle(x, y, columns[columnIndex], RowHeight);
                    graphics.DrawRectangle(pen, cell);
                    var textBounds = Inset(cell, 4);
                    // The name cell reserves 34 px on the left for a 28-px icon. The folder icon
                    // is used when the entry is a directory, the file icon otherwise. The icon is
                    // skipped when it could not be loaded, but the space is still reserved.
                    if (columnIndex == 0)
                    {
                        Image? icon = entry.IsDirectory ? folderIcon : fileIcon;
                        if (icon != null)
                        {
                            graphics.DrawImage(icon, x + 4, y + 7, 28, 28);
                        }
                        textBounds.X += 34;
                        textBounds.Width -= 34;
                    }
                    graphics.DrawString(values[columnIndex] ?? string.Empty, font, textBrush, textBounds, format);
                    x += columns[columnIndex];
                }
            }

            int footerY = PageHeight - FooterHeight - 10;
            string footer = string.Format(data.PageFormat, pageIndex + 1, pageCount);
            graphics.DrawString(footer, font, textBrush, Margin, footerY);
            using Image? banner = LoadImage(data.BannerPath);
            if (banner != null)
            {
                int logoWidth = 145;
                // Integer arithmetic: a 600 x 200 banner at 145 px wide is 48 px tall. The banner
                // sits in the bottom-right corner inside the margin.
                int logoHeight = logoWidth * banner.Height / banner.Width;
                graphics.DrawImage(banner, PageWidth - Margin - logoWidth, PageHeight - Margin - logoHeight, logoWidth, logoHeight);
            }

            using var stream = new MemoryStream();
            ImageCodecInfo encoder = GetJpegEncoder();
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, 92L);
            bitmap.Save(stream, encoder, parameters);
            return stream.ToArray();
        }

        /// <summary>
        /// Shrinks every side by inset, so the width and height each lose 2 x inset.
        /// </summary>
        private static RectangleF Inset(Rectangle bounds, int inset) =>
            new(bounds.X + inset, bounds.Y + inset, bounds.Width - inset * 2, bounds.Height - inset * 2);

        /// <summary>
        /// Float version of ScaleWidths. The last element takes the remainder left by the
        /// per-element conversion.
        /// </summary>
        private static float[] ScaleWidthsFloat(int[] widths, float targetWidth)
        {
            double scale = targetWidth / (double)widths.Sum();
            float[] scaled = widths.Select(width => (float)(width * scale)).ToArray();
            scaled[^1] += targetWidth - scaled.Sum();
            return scaled;
        }

        /// <summary>
        /// Each width is rounded separately, and the accumulated rounding error is added to the
        /// last column so the total is exactly targetWidth.
        /// </summary>
        private static int[] ScaleWidths(int[] widths, int targetWidth)
        {
            double scale = targetWidth / (double)widths.Sum();
            var scaled = widths.Select(width => (int)Math.Round(width * scale)).ToArray();
            scaled[^1] += targetWidth - scaled.Sum();
            return scaled;
        }

        /// <summary>
        /// Returns null for a blank or nonexistent path. The decoded image is copied into a new
        /// Bitmap, because an image from Image.FromStream depends on its stream, which is disposed
        /// here. The caller owns the returned image.
        /// </summary>
        private static Image? LoadImage(string? path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
            using var source = new MemoryStream(PdfBranding.LoadImageBytes(path!));
            using var image = Image.FromStream(source);
            return new Bitmap(image);
        }

        /// <summary>
        /// First throws InvalidOperationException if no JPEG encoder is registered.
        /// </summary>
        private static ImageCodecInfo GetJpegEncoder() =>
            ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
    }

    /// <summary>
    /// Writes JPEG page images as full-page image XObjects, one page each, in a PDF tagged as
    /// PDF/A-1b.
    /// </summary>
    internal static class PdfAImageDocument
    {
        public static void Save(string outputPath, string title, IReadOnlyList<byte[]> pages, int pixelWidth, int pixelHeight, int dpi)
        {
            // Converts pixels to points at 72 per inch. For example, 1754 px at 150 DPI is 841.92
            // pt.
            float pageWidth = pixelWidth * 72f / dpi;
            float pageHeight = pixelHeight * 72f / dpi;
            byte[] icc = LoadSrgbProfile();
            DateTime createdUtc = DateTime.UtcNow;
            // The same instant is written to the XMP dates in ISO form and to the Info
            // CreationDate in PDF D: form, so both agree.
            string created = createdUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
            // The metadata declares PDF/A part 1, conformance B. It is encoded as UTF-8, while the
            // other objects go through Ascii.
            string xmp = $"<?xpacket begin='\uFEFF' id='W5M0MpCehiHzreSzNTczkc9d'?>" +
                         $"<x:xmpmeta xmlns:x='adobe:ns:meta/'><rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>" +
                         $"<rdf:Description rdf:about='' xmlns:pdfaid='http://www.aiim.org/pdfa/ns/id/' pdfaid:part='1' pdfaid:conformance='B'/>" +
                         $"<rdf:Description rdf:about='' xmlns:xmp='http://ns.adobe.com/xap/1.0/' xmp:CreatorTool='ElmeNex X' xmp:CreateDate='{created}' xmp:ModifyDate='{created}'/>" +
                         $"</rdf:RDF></x:xmpmeta><?xpacket end='w'?>";
            var objects = new List<byte[]>();
            // The catalog and page tree get object numbers 1 and 2 as empty placeholders. Each
            // page needs the tree's number as Parent before the Kids list exists, and both are
            // filled in later at id - 1.
            int catalogId = Add(objects, Array.Empty<byte>());
            int pagesId = Add(objects, Array.Empty<byte>());
            int metadataId = Add(objects, StreamObject(System.Text.Encoding.UTF8.GetBytes(xmp), "/Type /Metadata /Subtype /XML"));
            // /N 3 declares the profile's three RGB components, with DeviceRGB as the alternate.
            int profileId = Add(objects, StreamObject(icc, "/N 3 /Alternate /DeviceRGB"));
            int outputIntentId = Add(objects, Ascii($"<< /Type /OutputIntent /S /GTS_PDFA1 /OutputConditionIdentifier (sRGB IEC61966-2.1) /Info (sRGB IEC61966-2.1) /DestOutputProfile {profileId} 0 R >>"));
            var pageIds = new List<int>();
            // Each page adds three objects: image, content and page. With two pages, objects 6-8
            // and 9-11 are used, and Info becomes 12.
            for (int page = 0; page < pages.Count; page++)
            {
                int imageId = Add(objects, StreamObject(pages[page], $"/Type /XObject /Subtype /Image /Width {pixelWidth} /Height {pixelHeight} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode"));
                // The cm operator scales the unit image square to the full page before Do paints
                // it. Invariant formatting keeps a period as the decimal separator, and 0.###
                // allows up to three decimals.
                string content = FormattableString.Invariant($"q {pageWidth:0.###} 0 0 {pageHeight:0.###} 0 0 cm /Im{page} Do Q");
                int contentId = Add(objects, StreamObject(Ascii(content), string.Empty));
                int pageId = Add(objects, Ascii(FormattableString.Invariant($"<< /Type /Page /Parent {pagesId} 0 R /MediaBox [0 0 {pageWidth:0.###} {pageHeight:0.###}] /Resources << /XObject << /Im{page} {imageId} 0 R >> >> /Contents {contentId} 0 R >>")));
                pageIds.Add(pageId);
            }
            objects[catalogId - 1] = Ascii($"<< /Type /Catalog /Pages {pagesId} 0 R /Metadata {metadataId} 0 R /OutputIntents [{outputIntentId} 0 R] >>");
            objects[pagesId - 1] = Ascii($"<< /Type /Pages /Kids [{string.Join(" ", pageIds.Select(id => $"{id} 0 R"))}] /Count {pageIds.Count} >>");
            int infoId = Add(objects, Ascii($"<< /Title {PdfString(title)} /Author (ElmeNex X) /Creator (ElmeNex X) /CreationDate (D:{createdUtc.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)}Z) >>"));
            WritePdf(outputPath, objects, catalogId, infoId);
        }

        /// <summary>
        /// Takes the first *sRGB*.icm file in the top level of the system folder's
        /// spool\drivers\color directory. It returns an empty array when no file matches.
        /// </summary>
        private static byte[] LoadSrgbProfile()
        {
            string? profile = Directory.EnumerateFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "spool", "drivers", "color"), "*sRGB*.icm", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (profile != null) return File.ReadAllBytes(profile);
            return Array.Empty<byte>();
        }

        /// <summary>
        /// The offsets list starts with a placeholder for object 0, the free entry, so list index
        /// equals object number. Each offset is recorded before its "n 0 obj" line.
        /// </summary>
        private static void WritePdf(string path, List<byte[]> objects, int rootId, int infoId)
        {
            using var file = File.Create(path);
            Write(file, "%PDF-1.4\n%âãÏÓ\n");
            var offsets = new List<long> { 0 };
            for (int index = 0; index < objects.Count; index++)
            {
                offsets.Add(file.Position);
                Write(file, $"{index + 1} 0 obj\n");
                file.Write(objects[index]);
                Write(file, "\nendobj\n");
            }
            long xref = file.Position;
            Write(file, $"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            // Each entry is a 10-digit offset, a 5-digit generation, "n" and " \n", which makes it
            // the 20 bytes the xref format requires. Size counts object 0 as well.
            foreach (long offset in offsets.Skip(1)) Write(file, $"{offset:0000000000} 00000 n \n");
            Write(file, $"trailer\n<< /Size {objects.Count + 1} /Root {rootId} 0 R /Info {infoId} 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        }

        /// <summary>
        /// Returns the 1-based object number, which is the list count after adding.
        /// </summary>
        private static int Add(List<byte[]> objects, byte[] value)
        {
            objects.Add(value);
            return objects.Count;
        }

        /// <summary>
        /// /Length is the raw byte count between the stream and endstream keywords. An empty
        /// dictionary leaves only /Length.
        /// </summary>
        private static byte[] StreamObject(byte[] bytes, string dictionary) =>
            Combine(Ascii($"<< {dictionary} /Length {bytes.Length} >>\nstream\n"), bytes, Ascii("\nendstream"));

        private static byte[] Combine(params byte[][] arrays)
        {
            using var stream = new MemoryStream();
            foreach (var array in arrays) stream.Write(array);
            return stream.ToArray();
        }

        /// <summary>
        /// Latin1 writes each character up to U+00FF as one byte, including the high bytes in the
        /// file header.
        /// </summary>
        private static byte[] Ascii(string value) => System.Text.Encoding.Latin1.GetBytes(value);

        private static void Write(Stream stream, string value) => stream.Write(Ascii(value));

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added before parentheses are not
        /// doubled. For example, a(b)\c becomes (a\(b\)\\c).
        /// </summary>
        private static string PdfString(string value) => "(" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
    }
}
