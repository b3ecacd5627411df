using System.Globalization;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace PridaRo.Utils;

/// <summary>
/// Writes the archive file list as an Excel workbook (.xlsx: one sheet, SpreadsheetML parts in a
/// zip). Optional header lines come first, each in its own row, then the column titles and one
/// row per entry. Number cells stay numbers, dates and times are Excel serial values with a date
/// or time format, everything else is inline text.
/// </summary>
internal static class ArchiveFileListExcelExport
{
    public static byte[] CreateWorkbook(IReadOnlyList<ArchiveFileListExcelColumn> columns,
        IReadOnlyList<ArchiveFileListPdfEntry> entries, IReadOnlyList<string>? headerLines = null)
    {
        StringBuilder rows = new();
        int rowNumber = 0;
        foreach (string line in headerLines ?? Array.Empty<string>())
            rows.Append($"<row r=\"{++rowNumber}\">{TextCell(line)}</row>");
        rows.Append($"<row r=\"{++rowNumber}\">{string.Concat(columns.Select(column => TextCell(column.Title)))}</row>");
        foreach (ArchiveFileListPdfEntry entry in entries)
            rows.Append($"<row r=\"{++rowNumber}\">{string.Concat(columns.Select(column => Cell(column.CellKind, column.ValueSelector(entry))))}</row>");

        string cols = string.Concat(columns.Select((column, index) =>
            $"<col min=\"{index + 1}\" max=\"{index + 1}\" width=\"{column.Width.ToString(CultureInfo.InvariantCulture)}\" customWidth=\"1\"/>"));

        using MemoryStream output = new();
        using (ZipArchive zip = new(output, ZipArchiveMode.Create, true))
        {
            Write(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/><Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/></Types>");
            Write(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Write(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Files\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            Write(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/><Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>");
            // Style 1 shows a date (built-in format 14), style 2 a time (built-in format 21).
            Write(zip, "xl/styles.xml", "<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><fonts count=\"1\"><font/></fonts><fills count=\"1\"><fill/></fills><borders count=\"1\"><border/></borders><cellStyleXfs count=\"1\"><xf/></cellStyleXfs><cellXfs count=\"3\"><xf/><xf numFmtId=\"14\" applyNumberFormat=\"1\"/><xf numFmtId=\"21\" applyNumberFormat=\"1\"/></cellXfs></styleSheet>");
            Write(zip, "xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><cols>{cols}</cols><sheetData>{rows}</sheetData></worksheet>");
        }
        return output.ToArray();
    }

    private static string Cell(ArchiveFileListExcelCellKind kind, object? value) => (kind, value) switch
    {
        (ArchiveFileListExcelCellKind.Number, IConvertible number) when value is not string =>
            $"<c><v>{Convert.ToDouble(number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)}</v></c>",
        (ArchiveFileListExcelCellKind.Date, DateTime date) =>
            $"<c s=\"1\"><v>{date.ToOADate().ToString(CultureInfo.InvariantCulture)}</v></c>",
        (ArchiveFileListExcelCellKind.Time, TimeSpan time) =>
            $"<c s=\"2\"><v>{time.TotalDays.ToString(CultureInfo.InvariantCulture)}</v></c>",
        _ => TextCell(Convert.ToString(value, CultureInfo.CurrentCulture))
    };

    private static string TextCell(string? text) =>
        $"<c t=\"inlineStr\"><is><t xml:space=\"preserve\">{SecurityElement.Escape(text ?? string.Empty)}</t></is></c>";

    private static void Write(ZipArchive zip, string name, string xml)
    {
        using StreamWriter writer = new(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
        writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
        writer.Write(xml);
    }
}
