/*
 * Settable data holders describing one comparison export: title, two-part header, summary, column
 * headers and widths, legend and rows. Each row may carry icon image bytes and a jagged array of
 * values with text, color and an Absent flag; Rows is created with the object.
 */
namespace PridaRo.Utils;

internal sealed class ComparisonExportValue
{
    public string? Text { get; set; }
    public string? Color { get; set; }
    public bool Absent { get; set; }
}

internal sealed class ComparisonExportRow
{
    public byte[]? Icon { get; set; }
    public ComparisonExportValue[][]? Cells { get; set; }
}

internal sealed class ComparisonExportData
{
    public string? Title { get; set; }
    public string? HeaderPrefix { get; set; }
    public string? HeaderSubject { get; set; }
    public string? Summary { get; set; }
    public string[]? Headers { get; set; }
    public float[]? Widths { get; set; }
    public ComparisonExportValue[]? Legend { get; set; }
    public List<ComparisonExportRow> Rows { get; } = new();
}
