/*
 * Builds file lists of the open archive for export, and writes them as an Excel workbook or an
 * HTML page next to the archive. Rows come from a format-specific reader: SharpZipLib for ZIP, the
 * CAB library, a detected disc-image file system, or the 7-Zip extractor. Otherwise they are
 * mapped from the entry list already loaded into the page. Column sets depend on the details-view
 * preferences in prefs and on ShouldHideSevenZipSolidSizeColumns. Every path reads the shared page
 * state ActiveFile, the Using* format flags, cArcStats/ArcEntries and szpsw, so an archive must be
 * open before any export or comparison call.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls;
using Microsoft.VisualBasic;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Microsoft.Windows.AppNotifications.Builder;
using Microsoft.Windows.Storage.Pickers;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Windows.Storage.Pickers;
using WinUIEx;
using PridaRo.Models;
using PridaRo.Utils;
using static PridaRo.CorePage;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;
using static PridaRo.Utils.UserUtils;
using static System.IO.Path;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics.Imaging;
using Windows.Security.Cryptography;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Builds the column set for the PDF and HTML lists. The name column is always first and
        /// gets weight 3f. Each later call passes a details-view preference, a title and a value
        /// selector, so the order of these calls is the order in which the optional columns can
        /// appear.
        /// </summary>
        private IReadOnlyList<ArchiveFileListPdfColumn> GetExportFileListColumns()
        {
            var columns = new List<ArchiveFileListPdfColumn>
            {
                new()
                {
                    Title = GetResString("exportFileListName"),
                    ValueSelector = entry => entry.FullName,
                    Weight = 3f
                }
            };

            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsDate,
                GetResString("exportFileListDateTime"), entry => entry.DateTime);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsOrigSize,
                GetResString("exportFileListOriginalSize"), entry => entry.OriginalSize);
            // Packed size and ratio also depend on ShouldHideSevenZipSolidSizeColumns, so while
            // that flag is true both columns are left out even if their preferences are on.
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsPackSize && !ShouldHideSevenZipSolidSizeColumns,
                GetResString("exportFileListPackedSize"),
                entry => entry.PackedSize);
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsRatio && !ShouldHideSevenZipSolidSizeColumns,
                GetResString("exportFileListRatio"),
                entry => entry.Ratio);
            // The CRC-32 title is a fixed literal rather than a resource string, so it reads the
            // same in every language.
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsCrc32,
                "CRC-32",
                entry => entry.Crc32);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsAttrib,
                GetResString("exportFileListAttributes"), entry => entry.Attributes);
            // The folder is derived from FullName. For example, "docs\a.txt" gives "docs" and
            // "a.txt" gives an empty string, and a null result is also turned into an empty
            // string.
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsPath,
                GetResString("exportFileListPath"),
                entry => GetDirectoryName(entry.FullName) ?? string.Empty);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsMethod,
                GetResString("exportFileListMethod"), entry => entry.Method);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsHostOs,
                GetResString("exportFileListHostOs"), entry => entry.HostOs);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsFileType,
                GetResString("exportFileListFileType"),
                entry => entry.FileType);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsComment,
                GetResString("exportFileListComment"),
                entry => entry.Comment);

            return columns;
        }

        /// <summary>
        /// Builds the Excel column set. Unlike the PDF list, the name, date, time, original size
        /// and packed size columns are always present, whatever the preferences or the
        /// solid-archive flag. They read the typed Timestamp and byte counts instead of the
        /// preformatted strings, and CellKind marks them as Date, Time or Number cells.
        /// </summary>
        private IReadOnlyList<ArchiveFileListExcelColumn> GetExportFileListExcelColumns()
        {
            var columns = new List<ArchiveFileListExcelColumn>
            {
                new()
                {
                    // Widths are fixed per column, with the name column widest at 48.
                    Title = GetResString("exportFileListName"),
                    ValueSelector = entry => entry.FullName,
                    Width = 48
                },
                new()
                {
                    Title = GetResString("exportFileListExcelDate"),
                    ValueSelector = entry => entry.Timestamp,
                    CellKind = ArchiveFileListExcelCellKind.Date,
                    Width = 14
                },
                new()
                {
                    Title = GetResString("exportFileListExcelTime"),
                    ValueSelector = entry => entry.Timestamp.TimeOfDay,
                    CellKind = ArchiveFileListExcelCellKind.Time,
                    Width = 12
                },
                new()
                {
                    Title = GetResString("exportFileListOriginalSize"),
                    ValueSelector = entry => entry.OriginalSizeBytes,
                    CellKind = ArchiveFileListExcelCellKind.Number,
                    Width = 18
                },
                new()
                {
                    Title = GetResString("exportFileListPackedSize"),
                    ValueSelector = entry => entry.PackedSizeBytes,
                    CellKind = ArchiveFileListExcelCellKind.Number,
                    Width = 18
                }
            };

            // From here on the optional columns match the PDF list, in the same order. The date
            // and size toggles are left out because those columns were added unconditionally
            // above.
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsRatio && !ShouldHideSevenZipSolidSizeColumns,
                GetResString("exportFileListRatio"),
                entry => entry.Ratio);
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsCrc32,
                "CRC-32",
                entry => entry.Crc32);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsAttrib,
                GetResString("exportFileListAttributes"), entry => entry.Attributes);
            AddExportFileListColumnIfEnabled(
                columns,
                prefs.AppearanceLvDetailsPath,
                GetResString("exportFileListPath"),
                entry => GetDirectoryName(entry.FullName) ?? string.Empty);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsMethod,
                GetResString("exportFileListMethod"), entry => entry.Method);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsHostOs,
                GetResString("exportFileListHostOs"), entry => entry.HostOs);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsFileType,
                GetResString("exportFileListFileType"),
                entry => entry.FileType);
            AddExportFileListColumnIfEnabled(columns, prefs.AppearanceLvDetailsComment,
                GetResString("exportFileListComment"),
                entry => entry.Comment);

            return columns;
        }

        /// <summary>
        /// Streams the whole file through SHA-256 and returns the digest as 64 uppercase hex
        /// characters. Errors from opening or reading the file are not caught here.
        /// </summary>
        private static string GetFileSha256(string filePath)
        {
            using var stream = File.OpenRead(filePath);
            return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(stream));
        }

        /// <summary>
        /// Picks the PDF author in three steps: first the trimmed display name from preferences,
        /// then the Windows profile display name, then Environment.UserName as the last resort.
        /// </summary>
        private async Task<string> GetExportPdfAuthorAsync()
        {
            var prefAuthor = prefs?.UserDisplayName?.Trim();
            // A preference that is blank or exactly equal to "---SYSTEM---" (ordinal comparison)
            // is treated as not set, and the lookup moves on to the profile name.
            if (!string.IsNullOrWhiteSpace(prefAuthor) &&
                !string.Equals(prefAuthor, "---SYSTEM---", StringComparison.Ordinal))
                return prefAuthor;

            try
            {
                // Only a non-blank profile name is used, and it is trimmed. An empty result falls
                // through to Environment.UserName.
                var userName = await GetCurrentUserDisplayNameAlt();
                if (!string.IsNullOrWhiteSpace(userName))
                    return userName.Trim();
            }
            catch
            {
                // Intentionally ignored; PDF creation must not fail only
                // because Windows profile metadata is temporarily unavailable.
            }

            return Environment.UserName;
        }

        /// <summary>
        /// Builds a relative, backslash-separated display path from the three name fields of an
        /// ArcEntry. A null entry or null fields become empty strings, so a null entry yields an
        /// empty path.
        /// </summary>
        private static string GetArchiveEntryDisplayPath(ArcEntry entry)
        {
            var full = entry?.FileFullFileName?.Trim() ?? string.Empty;
            var folder = entry?.Filepath?.Trim() ?? string.Empty;
            var name = entry?.Filename?.Trim() ?? string.Empty;

            // If the full name already contains a separator, it is used as is. Otherwise, with no
            // folder, the full name is used, or the bare name when the full name is blank. With a
            // folder, its trailing separators are trimmed and the name (or the full name) is
            // joined with a single backslash, so folder "docs/" and name "a.txt" give
            // "docs\a.txt".
            var result = full.IndexOfAny(['\\', '/']) >= 0
                ? full
                : string.IsNullOrWhiteSpace(folder)
                    ? string.IsNullOrWhiteSpace(full) ? name : full
                    : folder.TrimEnd('\\', '/') + "\\" + (string.IsNullOrWhiteSpace(name) ? full : name);

            // Forward slashes become backslashes and leading backslashes are removed, so
            // "/x/y.txt" ends as "x\y.txt".
            return result.Replace('/', '\\').TrimStart('\\');
        }

        /// <summary>
        /// Does nothing without an active archive path. The workbook goes next to the archive with
        /// its extension changed to .xlsx, replacing any file already at that path, and the info
        /// bar is shown only after the write finishes.
        /// </summary>
        public async Task ExportFileListExcelAsync()
        {
            if (ActiveFile?.Path == null)
                return;

            var xlsxPath = ChangeExtension(ActiveFile.Path, ".xlsx");
            await File.WriteAllBytesAsync(
                xlsxPath,
                ArchiveFileListExcelExport.CreateWorkbook(GetExportFileListExcelColumns(),
                    GetExportFileListEntries()));
            await ShowFileOpenedInfoBarAsync(xlsxPath);
        }

        /// <summary>
        /// Writes the file list as a standalone HTML page next to the archive, with a .html
        /// extension and the same early return when no archive is open.
        /// </summary>
        public async Task ExportFileListHtmlAsync()
        {
            if (ActiveFile?.Path == null)
                return;

            var htmlPath = ChangeExtension(ActiveFile.Path, ".html");
            var eol = "\r\n";
            var columns = GetExportFileListHtmlColumns();
            var entries = GetExportFileListEntries();
            // Every dynamic text put into the page goes through this HTML encoder, with null
            // treated as empty, so archive names containing characters such as < or & cannot break
            // the markup.
            static string Escape(string? value) =>
                System.Net.WebUtility.HtmlEncode(value ?? string.Empty);

            // The $$ raw string makes single braces literal, which lets the CSS rules be written
            // as they are, while double braces mark interpolations. The lang attribute takes the
            // two-letter code of the current UI culture.
            var html = $$"""
                <!doctype html>
                <html lang="{{System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName}}">
                <head>
                    <meta charset="utf-8">
                    <meta name="viewport" content="width=device-width, initial-scale=1">
                    <title>{{Escape(GetResString("exportFileListHtmlTitleContent"))}}</title>
                    <style>
                        :root { color-scheme: light; font-family: "Segoe UI", Arial, sans-serif; color: #17202a; background: #f6f7f9; }
                        body { margin: 0; padding: 28px; }
                        main { max-width: 1280px; margin: 0 auto; background: #fff; border: 1px solid #dde3ea; border-radius: 8px; padding: 24px; box-shadow: 0 8px 28px rgb(12 33 55 / 8%); }
                        h1 { margin: 0 0 18px; font-size: 24px; }
                        .meta { color: #5d6875; margin: 0 0 18px; font-size: 13px; }
                        .meta span { margin-right: 14px; word-break: break-word; }
                        table { width: max-content; min-width: 100%; border-collapse: collapse; font-size: 13px; }
                        thead { display: table-header-group; }
                        th { background: #eaf1f7; color: #213244; text-align: left; border: 1px solid #c9d4e0; padding: 9px 10px; white-space: nowrap; }
                        td { border: 1px solid #d7dee7; padding: 8px 10px; vertical-align: top; white-space: nowrap; }
                        tbody tr:nth-child(even) { background: #f8fafc; }
                        th:first-child, td:first-child { position: sticky; left: 0; z-index: 1; font-weight: 600; }
                        th:first-child { z-index: 2; background: #eaf1f7; }
                    </style>
                </head>
                <body>
                    <main>
                        <h1>{{Escape(GetResString("exportFileListTitle"))}} : {{Escape(ActiveFile.DisplayName)}}</h1>
                        <p class="meta"><span>{{Escape(GetResString("exportFileListArchivePath"))}} : {{Escape(ActiveFile.Path)}}</span><span>ElmeNex XP {{Escape(ApplicationInfo.VersionString)}}</span></p>
                        <table>
                            <thead><tr>{{string.Join("", columns.Select(column => $"<th>{Escape(column.Title)}</th>"))}}</tr></thead>
                            <tbody>
                                {{string.Join(eol, entries.Select((entry, index) =>
                                {
                                    var values = columns.Select(column => column.ValueSelector(entry));
                                    return $"<tr data-row-index=\"{index}\">{string.Join("", values.Select(value => $"<td>{Escape(value)}</td>"))}</tr>";
                                }))}}
                            </tbody>
                        </table>
                    </main>
                </body>
                </html>
                """;

            // The page is written in UTF-8 to match its meta charset declaration.
            await File.WriteAllTextAsync(htmlPath, html, Encoding.UTF8);
            await ShowFileOpenedInfoBarAsync(htmlPath);
        }

        /// <summary>
        /// Reuses the PDF column set but swaps the two size titles for their HTML-specific resource
        /// strings. The columns are matched by comparing their localized title text, and selectors
        /// and weights are copied unchanged.
        /// </summary>
        private IReadOnlyList<ArchiveFileListPdfColumn> GetExportFileListHtmlColumns() =>
            [.. GetExportFileListColumns().Select(column => new ArchiveFileListPdfColumn
            {
                Title = column.Title == GetResString("exportFileListOriginalSize")
                    ? GetResString("exportFileListHtmlOriginalSize")
                    : column.Title == GetResString("exportFileListPackedSize")
                        ? GetResString("exportFileListHtmlPackedSize")
                        : column.Title,
                ValueSelector = column.ValueSelector,
                Weight = column.Weight
            })];

        /// <summary>
        /// Chooses the row source in a fixed order: ZIP, CAB, then disc images other than virtual
        /// disks and WIM. The loaded entry list comes next with directories removed, and 7-Zip is
        /// the last fallback.
        /// </summary>
        private List<ArchiveFileListPdfEntry> GetExportFileListEntries()
        {
            if (UsingZip)
                return GetZipFileListPdfEntries();

            if (UsingCab)
                return GetCabFileListPdfEntries();

            if (UsingIso &&
                !IsVirtualDiskType(ActiveFile.Path) &&
                !IsWimType(Path.GetExtension(ActiveFile.Path)))
            {
                var discEntries = GetDiscImageFileListPdfEntries();
                // An empty disc-image result, for example when no file system is detected, does
                // not stop the export; it falls through to the generic paths below.
                if (discEntries.Count > 0)
                    return discEntries;
            }

            // Prefers the statistics entry list, then ArcEntries, then an empty list.
            var entries = cArcStats?.EntryList ?? ArcEntries ?? [];
            var mapped = entries
                .Where(entry => entry != null && !entry.IsDirectory)
                .Select(CreatePdfEntry)
                .ToList();
            // If mapping produced no rows, the archive is reread through 7-Zip, except for tar and
            // SQX, whose empty list is returned as is.
            if (mapped.Count == 0 &&
                !UsingTar &&
                !IsSqxType(Path.GetExtension(ActiveFile.Path)))
            {
                return GetSevenZipFileListPdfEntries();
            }

            return mapped;
        }

        /// <summary>
        /// Turns the export rows back into ArcEntry objects for comparison. Each object is built
        /// with placeholder constructor arguments and then filled in from the row through the
        /// object initializer.
        /// </summary>
        public IReadOnlyList<PridaRo.Models.ArcEntry> GetArchiveEntriesForComparison()
        {
            try
            {
                return GetExportFileListEntries()
                    .Where(entry => entry != null && !entry.IsDirectory)
                    .Select(entry => new PridaRo.Models.ArcEntry(
                        null, "", "", 0, "", 0, "", 0, "",
                        default, "", "", "", false, false, "", false, "", "", "", "", 1.0f, "", "",
                        0, 0, 0, "", "", 0)
                    {
                        Filename = Path.GetFileName(entry.FullName ?? string.Empty),
                        FileFullFileName = entry.FullName ?? string.Empty,
                        FileDateTime = entry.Timestamp,
                        FileDateTimeFmt = entry.DateTime,
                        FileOrigSize = entry.OriginalSizeBytes,
                        FileOrigSizeFmt = entry.OriginalSize,
                        FilePackSize = entry.PackedSizeBytes,
                        FilePackSizeFmt = entry.PackedSize,
                        FileCRC32 = entry.Crc32,
                        FileExtAttributes = entry.Attributes,
                        HasPassword = entry.HasPassword
                    })
                    .ToList();
            }
            catch
            {
                // If any reader throws, the comparison falls back to the raw loaded list. That
                // list is not filtered, so it can still contain directory entries.
                var entries = cArcStats?.EntryList ?? ArcEntries ?? [];
                return entries.ToList();
            }
        }

        /// <summary>
        /// Reads a disc image straight from disk. It returns an empty list when TryDetectFileSystem
        /// finds no file system, and enumerates all files under the root recursively.
        /// </summary>
        private List<ArchiveFileListPdfEntry> GetDiscImageFileListPdfEntries()
        {
            using var input = File.OpenRead(ActiveFile.Path);
            var fileSystem = TryDetectFileSystem(input);
            if (fileSystem == null)
                return [];

            // ToList materializes the rows while the input stream is still open, because the
            // stream is disposed as soon as the method returns.
            return fileSystem.GetFiles("", "*", SearchOption.AllDirectories)
                .Select(path =>
                {
                    var info = fileSystem.GetFileInfo(path);
                    var fullName = path.Replace('/', '\\').TrimStart('\\');
                    // Disc images store files uncompressed here, so the packed size equals the
                    // original size, the ratio is "0%", the method is "Stored", and no CRC is
                    // filled in.
                    return new ArchiveFileListPdfEntry
                    {
                        IsDirectory = false,
                        FullName = fullName,
                        DateTime = info.LastWriteTime.ToString(),
                        Timestamp = info.LastWriteTime,
                        OriginalSize = FileUtils.FormatSize(info.Length, sSuffixes, pSuffixes),
                        OriginalSizeBytes = info.Length,
                        PackedSize = FileUtils.FormatSize(info.Length, sSuffixes, pSuffixes),
                        PackedSizeBytes = info.Length,
                        Ratio = "0%",
                        Attributes = FileAttrsToString(info.Attributes),
                        Method = "Stored",
                        FileType = GetCachedFileType(fullName)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Lists ZIP file entries through SharpZipLib, skipping entries that are not files. ToList
        /// runs before the ZipFile is disposed.
        /// </summary>
        private List<ArchiveFileListPdfEntry> GetZipFileListPdfEntries()
        {
            using var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(ActiveFile.Path);
            return zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>()
                .Where(entry => entry != null && entry.IsFile)
                .Select(entry =>
                {
                    var fullName = entry.Name.Replace('/', '\\').TrimStart('\\');
                    return new ArchiveFileListPdfEntry
                    {
                        IsDirectory = false,
                        FullName = fullName,
                        DateTime = entry.DateTime.ToString(),
                        Timestamp = entry.DateTime,
                        OriginalSize = FileUtils.FormatSize(entry.Size, sSuffixes, pSuffixes),
                        OriginalSizeBytes = entry.Size,
                        PackedSize = FileUtils.FormatSize(entry.CompressedSize, sSuffixes, pSuffixes),
                        PackedSizeBytes = entry.CompressedSize,
                        Ratio = $"{FileUtils.GetRatio(entry.CompressedSize, entry.Size)}%",
                        Crc32 = entry.Crc.ToString("X8"),
                        Attributes = ZipFileAttrsToString(entry.ExternalFileAttributes, entry.HostSystem),
                        Method = entry.CompressionMethod.ToString(),
                        HostOs = FileGetHostSystem(entry.HostSystem),
                        FileType = GetCachedFileType(fullName),
                        Comment = entry.Comment,
                        HasPassword = entry.IsCrypted
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Lists CAB entries and reports each packed size equal to the original length with a "0%"
        /// ratio. The method and host OS are fixed literals.
        /// </summary>
        private List<ArchiveFileListPdfEntry> GetCabFileListPdfEntries()
        {
            var cab = new Microsoft.Deployment.Compression.Cab.CabInfo(ActiveFile.Path);
            return cab.GetFiles()
                .Select(entry =>
                {
                    var archivePath = GetCabEntryArchivePath(entry).TrimStart('\\', '/');
                    // UTC timestamps are converted to local time; Local and Unspecified values are
                    // kept as they are.
                    var timestamp = entry.LastWriteTime.Kind == DateTimeKind.Utc
                        ? entry.LastWriteTime.ToLocalTime()
                        : entry.LastWriteTime;
                    return new ArchiveFileListPdfEntry
                    {
                        IsDirectory = false,
                        FullName = archivePath,
                        DateTime = timestamp.ToString(),
                        Timestamp = timestamp,
                        OriginalSize = FileUtils.FormatSize(entry.Length, sSuffixes, pSuffixes),
                        OriginalSizeBytes = entry.Length,
                        PackedSize = FileUtils.FormatSize(entry.Length, sSuffixes, pSuffixes),
                        PackedSizeBytes = entry.Length,
                        Ratio = "0%",
                        Attributes = ZipFileAttrsToString((int)entry.Attributes, 0),
                        Method = "MSZIP",
                        HostOs = "Windows",
                        FileType = GetCachedFileType(archivePath)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// The 7-Zip library path has to be set before the extractor is created. The extractor
        /// opens the archive with the password in szpsw only when that value is not empty.
        /// </summary>
        private List<ArchiveFileListPdfEntry> GetSevenZipFileListPdfEntries()
        {
            SevenZip.SevenZipBase.SetLibraryPath(GetSevenZipLibs("--unknown--"));
            using var extractor = string.IsNullOrEmpty(szpsw)
                ? new SevenZip.SevenZipExtractor(ActiveFile.Path)
                : new SevenZip.SevenZipExtractor(ActiveFile.Path, szpsw);

            return extractor.ArchiveFileData
                .Where(entry => !entry.IsDirectory)
                .Select(entry =>
                {
                    var fullName = GetSevenZipEntryDisplayPath(entry);
                    // The ulong sizes are converted to long for the byte columns, while the ratio
                    // below is computed from the raw ulong values. No host OS is set for these
                    // rows.
                    var packed = FileUtils.UlongToLong(entry.PackedSize);
                    var original = FileUtils.UlongToLong(entry.Size);
                    return new ArchiveFileListPdfEntry
                    {
                        IsDirectory = false,
                        FullName = fullName,
                        DateTime = entry.LastWriteTime.ToString(),
                        Timestamp = entry.LastWriteTime,
                        OriginalSize = FileUtils.FormatSize(original, sSuffixes, pSuffixes),
                        OriginalSizeBytes = original,
                        PackedSize = FileUtils.FormatSize(packed, sSuffixes, pSuffixes),
                        PackedSizeBytes = packed,
                        Ratio = $"{FileUtils.GetRatio(entry.PackedSize, entry.Size)}%",
                        Crc32 = entry.Crc.ToString("X8"),
                        Attributes = ZipFileAttrsToString((int)entry.Attributes, 0),
                        Method = entry.Method,
                        FileType = GetCachedFileType(fullName),
                        Comment = entry.Comment
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Maps an already loaded ArcEntry onto an export row. It copies the entry's preformatted
        /// strings as they are and rebuilds only FullName through the display-path helper.
        /// </summary>
        private static ArchiveFileListPdfEntry CreatePdfEntry(ArcEntry entry) => new()
        {
            IsDirectory = entry.IsDirectory,
            FullName = GetArchiveEntryDisplayPath(entry),
            DateTime = entry.FileDateTimeFmt,
            Timestamp = entry.FileDateTime,
            OriginalSize = entry.FileOrigSizeFmt,
            OriginalSizeBytes = entry.FileOrigSize,
            PackedSize = entry.FilePackSizeFmt,
            PackedSizeBytes = entry.FilePackSize,
            Ratio = entry.FileRatioFmt,
            Crc32 = entry.FileCRC32,
            Attributes = entry.FileExtAttributes,
            Method = entry.FileComprMethod,
            HostOs = entry.FileHostOs,
            FileType = entry.FileType,
            Comment = entry.FileComment,
            HasPassword = entry.HasPassword
        };
    }
}
