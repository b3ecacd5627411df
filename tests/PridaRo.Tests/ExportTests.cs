using System.IO.Compression;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class ExportTests
{
    private static readonly ArchiveFileListPdfEntry[] Entries =
    [
        new() { FullName = "readme.txt", OriginalSize = "14 B", OriginalSizeBytes = 14, PackedSizeBytes = 12, Crc32 = "1A2B3C4D", Timestamp = new DateTime(2026, 1, 2, 3, 4, 5) },
        new() { FullName = @"docs\it's notes.txt", OriginalSize = "18 B", OriginalSizeBytes = 18, PackedSizeBytes = 18 },
    ];

    private static readonly ArchiveFileListPdfColumn[] Columns =
    [
        new() { Title = "Name", ValueSelector = entry => entry.FullName },
        new() { Title = "Size", ValueSelector = entry => entry.OriginalSize },
    ];

    private static readonly ArchiveFolderTreePdfEntry[] Folders = [new() { Name = "docs", Depth = 1, IsLast = true, AncestorHasNext = [] }];

    private static string Output(string extension) => Path.Combine(Directory.CreateTempSubdirectory("pr-export-").FullName, "list" + extension);

    [Fact]
    public void Text_lists_each_entry_and_the_folder_tree()
    {
        string path = Output(".txt");
        ArchiveFileListTextExporter.Export(path, "sample.zip", Entries, Columns, "Folders", "sample.zip", Folders);
        string[] lines = File.ReadAllLines(path);
        Assert.Contains("[1] Name: readme.txt", lines);
        Assert.Contains("    Size: 18 B", lines);
        Assert.Equal("`-- docs", lines[^1]);
    }

    [Fact]
    public void Html_carries_the_entries_as_page_data()
    {
        string path = Output(".html");
        ArchiveFileListHtmlExporter.Export(path, new ArchiveFileListHtmlData { ArchiveName = "sample.zip", Entries = Entries, Columns = Columns });
        string html = File.ReadAllText(path);
        Assert.StartsWith("<!", html.TrimStart('\uFEFF'));
        Assert.Contains("readme.txt", html);
        Assert.Contains("sample.zip", html);
    }

    [Fact]
    public void Xml_and_json_hold_every_file_and_folder()
    {
        string xml = Output(".xml"), json = Output(".json");
        var details = new Dictionary<string, string> { ["Archive type"] = "ZIP" };
        ArchiveFileListStructuredExporter.Export(xml, ArchiveFileListStructuredFormat.Xml, "sample.zip", details, Entries, Folders);
        ArchiveFileListStructuredExporter.Export(json, ArchiveFileListStructuredFormat.Json, "sample.zip", details, Entries, Folders);

        Assert.Equal(2, XDocument.Load(xml).Descendants("files").Single().Elements().Count());
        using var document = JsonDocument.Parse(File.ReadAllText(json));
        var files = document.RootElement.GetProperty("files");
        Assert.Equal(["readme.txt", "it's notes.txt"], files.EnumerateArray().Select(file => file.GetProperty("fileName").GetString()));
        Assert.Equal("docs", document.RootElement.GetProperty("folderTree")[0].GetProperty("name").GetString());
    }

    [Fact]
    public void Sql_script_runs_in_sqlite_and_keeps_quoted_names()
    {
        string path = Output(".sql");
        ArchiveFileListStructuredExporter.Export(path, ArchiveFileListStructuredFormat.Sql, "sample.zip", new Dictionary<string, string>(), Entries, Folders);
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using (var script = connection.CreateCommand()) { script.CommandText = File.ReadAllText(path); script.ExecuteNonQuery(); }
        using var query = connection.CreateCommand();
        query.CommandText = "SELECT original_size_bytes FROM archive_file_list_files WHERE file_name = $name";
        query.Parameters.AddWithValue("$name", "it's notes.txt");
        Assert.Equal(18L, query.ExecuteScalar());
    }

    [Fact]
    public void Comparison_html_embeds_the_fira_code_fonts_and_the_rows()
    {
        string path = Output(".html");
        var data = new ComparisonExportData
        {
            Title = "a.zip vs b.zip", Summary = "1 difference", Headers = ["Name", "a.zip", "b.zip"], Widths = [2, 1, 1],
            Legend = [new() { Text = "Changed", Color = "#f0a000" }],
        };
        data.Rows.Add(new ComparisonExportRow { Cells = [[new() { Text = "readme.txt" }], [new() { Text = "14 B" }], [new() { Text = "absent", Absent = true }]] });
        ComparisonTableExporter.SaveHtml(data, path);
        string html = File.ReadAllText(path);
        Assert.Contains("<title>a.zip vs b.zip</title>", html);
        Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Fonts", "FiraCode-Bold.ttf"))), html);
        Assert.Contains("\"Text\":\"readme.txt\"", html);
    }

    [Fact]
    public void Excel_workbook_keeps_sizes_as_numbers_and_dates_as_dates()
    {
        ArchiveFileListExcelColumn[] columns =
        [
            new() { Title = "Name", ValueSelector = entry => entry.FullName },
            new() { Title = "Size", ValueSelector = entry => entry.OriginalSizeBytes, CellKind = ArchiveFileListExcelCellKind.Number },
            new() { Title = "Date", ValueSelector = entry => entry.Timestamp, CellKind = ArchiveFileListExcelCellKind.Date },
        ];
        byte[] workbook = ArchiveFileListExcelExport.CreateWorkbook(columns, Entries, ["Archive: sample.zip"]);

        using var zip = new ZipArchive(new MemoryStream(workbook));
        XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        var rows = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml")!.Open()).Descendants(main + "row").ToList();
        Assert.Equal(4, rows.Count); // header line, titles, two entries
        var first = rows[2].Elements(main + "c").ToList();
        Assert.Equal("readme.txt", first[0].Value);
        Assert.Equal("14", first[1].Element(main + "v")!.Value);
        Assert.Equal("1", (string?)first[2].Attribute("s"));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5).ToOADate(), double.Parse(first[2].Value, System.Globalization.CultureInfo.InvariantCulture), 6);
    }
}
