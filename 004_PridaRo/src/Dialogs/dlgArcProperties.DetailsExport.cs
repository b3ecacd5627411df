/*
 * Gathers and exports the details shown by the archive properties dialog. LoadIsoDetails probes a
 * disc image for UDF and ISO 9660, reads volume and boot fields through DiscUtils, scans the raw
 * volume descriptors for Joliet and Rock Ridge markers, and fills the IsoDetails collection that
 * the ISO export buttons read back. Generic exports rebuild label/value pairs from the dialog's
 * own text blocks and ratio gauges, optionally adding a SHA-256 computed under a blocking popup.
 * Every export first asks for a save path, then writes plain text, a PDF or a QR PNG; only the
 * generic export buttons report the outcome in the InfoBar.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using ElmeNex.BetterProgressBar;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public partial class dlgArcProperties : ContentDialog
    {
        /// <summary>
        /// Rebuilds both the keyed dictionary and the bound IsoDetails list from scratch, so
        /// calling it again for another image leaves no stale rows. Exceptions from opening or
        /// parsing the file are not caught here and reach the caller.
        /// </summary>
        private void LoadIsoDetails(string isoPath)
        {
            dIsoDetails = new Dictionary<string, string>();
            IsoDetails.Clear();

            // One stream serves both detectors and both readers, so its position is rewound to 0
            // after each probe; a detector leaves it wherever it stopped reading.
            using var stream = File.OpenRead(isoPath);
            var isUdf = DiscUtils.Udf.UdfReader.Detect(stream);
            stream.Position = 0;
            var isIso9660 = DiscUtils.Iso9660.CDReader.Detect(stream);
            stream.Position = 0;

            // When an image carries both file systems, the UDF block runs first and the ISO 9660
            // block then overwrites the shared keys (file system, volume identifier, volume id),
            // so ISO values win there while the UDF block-count row is kept.
            if (isUdf)
            {
                // Keys are localized display strings, so two resource keys that resolve to the
                // same text would share one row.
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailFileSystem")] = isIso9660 ? "ISO 9660 + UDF" : "UDF";
                var udf = new DiscUtils.Udf.UdfReader(stream);
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailVolumeIdentifier")] = udf.VolumeLabel;
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailVolumeId")] = udf.VolumeId.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailVolumeSizeBlocks")] = udf.Size.ToString();
            }

            if (isIso9660)
            {
                // CDReader.Detect and the UDF reader may have moved the stream, so it is rewound
                // before the ISO reader is built on it.
                stream.Position = 0;
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailFileSystem")] = isUdf ? "ISO 9660 + UDF" : "ISO 9660";
                var reader = new DiscUtils.Iso9660.CDReader(stream, true);
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailVolumeIdentifier")] = reader.VolumeLabel ?? string.Empty;
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailVolumeId")] = reader.VolumeId.ToString();
                // Space figures go through TryAddIsoDetail because some readers throw
                // NotSupportedException for them; the row is then simply left out.
                TryAddIsoDetail("dlgArcPropIsoDetailUsedSpace", () => reader.UsedSpace);
                TryAddIsoDetail("dlgArcPropIsoDetailAvailableSpace", () => reader.AvailableSpace);
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailBootEmulation")] = reader.BootEmulation.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailHasBootImage")] = reader.HasBootImage ? StringUtils.GetResString("commonYes") : StringUtils.GetResString("commonNo");
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailBootImageStart")] = reader.BootImageStart.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailBootLoadSegment")] = reader.BootLoadSegment.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailWritable")] = reader.CanWrite ? StringUtils.GetResString("commonYes") : StringUtils.GetResString("commonNo");
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailTotalSectors")] = reader.TotalSectors.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailSectorSize")] = reader.SectorSize.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailTotalClusters")] = reader.TotalClusters.ToString();
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailClusterSize")] = reader.ClusterSize.ToString();
                // GetIsoExtensions reads the raw sectors itself and moves the stream position;
                // nothing reads from the reader afterwards, so the shifted position is not
                // restored.
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailExtensions")] = GetIsoExtensions(stream);
            }

            // Neither detector matched, so only a single file-system row holding the localized
            // "unknown" text is shown.
            if (!isUdf && !isIso9660)
            {
                dIsoDetails[GetIsoDetailString("dlgArcPropIsoDetailFileSystem")] = GetIsoDetailString("dlgArcPropIsoDetailUnknown");
            }

            foreach (var detail in dIsoDetails)
            {
                IsoDetails.Add(new IsoDetail { Key = detail.Key, Value = detail.Value });
            }
        }

        /// <summary>
        /// Only NotSupportedException is swallowed; any other exception from the factory propagates
        /// out of LoadIsoDetails. A null value is stored as an empty string rather than skipped.
        /// </summary>
        private void TryAddIsoDetail(string resourceKey, Func<object?> valueFactory)
        {
            try
            {
                dIsoDetails[GetIsoDetailString(resourceKey)] = valueFactory()?.ToString() ?? string.Empty;
            }
            catch (NotSupportedException)
            {
                // Some ISO readers can detect the filesystem without exposing free-space details.
            }
        }

        /// <summary>
        /// Falls back to the raw resource key when no localized string is found, so a missing
        /// resource still produces a readable, unique row label.
        /// </summary>
        private static string GetIsoDetailString(string resourceKey)
        {
            return StringUtils.GetResString(resourceKey) ?? resourceKey;
        }

        /// <summary>
        /// Walks the ISO 9660 volume descriptor set, which starts at sector 16 with 2048-byte
        /// sectors, checking at most 128 sectors (16 through 143). The walk stops at a short read,
        /// at a sector without the "CD001" identifier, or at a type-255 set terminator. Only type-2
        /// (supplementary) descriptors are tested for Joliet. Returns a comma-joined list, or the
        /// localized "none detected" text when the list is empty.
        /// </summary>
        private static string GetIsoExtensions(Stream isoStream)
        {
            var extensions = new List<string>();
            var descriptor = new byte[2048];

            for (int sector = 16; sector < 144; sector++)
            {
                // Multiplying by 2048L keeps the byte offset in 64-bit arithmetic.
                isoStream.Position = sector * 2048L;
                if (isoStream.Read(descriptor, 0, descriptor.Length) != descriptor.Length)
                    break;

                if (Encoding.ASCII.GetString(descriptor, 1, 5) != "CD001")
                    break;

                // The terminator test comes after the Joliet test, so a terminator sector itself
                // is still inspected but never matches because its type is not 2.
                if (descriptor[0] == 2 && IsJolietDescriptor(descriptor))
                    extensions.Add("Joliet");

                if (descriptor[0] == 255)
                    break;
            }

            // The same buffer is handed over as scratch space; HasRockRidgeExtension restarts from
            // sector 16 on its own, so the buffer's current contents don't matter.
            if (HasRockRidgeExtension(isoStream, descriptor))
                extensions.Add("Rock Ridge");

            return extensions.Count == 0
                ? GetIsoDetailString("dlgArcPropIsoDetailNoneDetected")
                : string.Join(", ", extensions.Distinct());
        }

        /// <summary>
        /// Compares bytes 88 to 90 of a supplementary descriptor against fixed values: the first
        /// two must match exactly and the third may take any of three values.
        /// </summary>
        private static bool IsJolietDescriptor(byte[] descriptor)
        {
            return descriptor[88] == 0x25 && descriptor[89] == 0x2f &&
                   (descriptor[90] == 0x40 || descriptor[90] == 0x43 || descriptor[90] == 0x45);
        }

        /// <summary>
        /// Finds the first type-1 (primary) descriptor, follows its root directory pointer and
        /// checks the root record's system-use area for a fixed four-byte pattern. Returns false on
        /// a short read, a terminator before any primary descriptor, or a root record shorter than
        /// 34 bytes.
        /// </summary>
        private static bool HasRockRidgeExtension(Stream isoStream, byte[] descriptor)
        {
            isoStream.Position = 16 * 2048L;
            while (isoStream.Read(descriptor, 0, descriptor.Length) == descriptor.Length)
            {
                if (descriptor[0] == 1 && Encoding.ASCII.GetString(descriptor, 1, 5) == "CD001")
                {
                    // Offset 158 is read with BitConverter and treated as the root directory's
                    // starting sector; multiplying by 2048L gives its byte position.
                    var rootOffset = BitConverter.ToInt32(descriptor, 158);
                    isoStream.Position = rootOffset * 2048L;
                    var rootRecord = new byte[2048];
                    // Byte 0 of a directory record is its length; below 34 there is no room for
                    // the fixed fields plus a one-byte name.
                    if (isoStream.Read(rootRecord, 0, rootRecord.Length) != rootRecord.Length || rootRecord[0] < 34)
                        return false;

                    var nameLength = rootRecord[32];
                    // The name starts at byte 33 and is followed by a padding byte when its length
                    // is even. Example: name length 1 gives 33 + 1 + 0 = 34; name length 2 gives
                    // 33 + 2 + 1 = 36.
                    var systemUseOffset = 33 + nameLength + ((nameLength % 2) == 0 ? 1 : 0);
                    // The bounds test keeps every byte checked (up to offset + 5) inside the
                    // record length held in byte 0.
                    return systemUseOffset + 6 < rootRecord[0] && rootRecord[systemUseOffset] == 0x53 &&
                           rootRecord[systemUseOffset + 1] == 0x50 && rootRecord[systemUseOffset + 4] == 0xbe &&
                           rootRecord[systemUseOffset + 5] == 0xef;
                }

                if (descriptor[0] == 255)
                    return false;
            }

            return false;
        }

        private string BuildIsoDetailsExportText()
        {
            return BuildExportText(GetIsoDetailString("dlgArcPropIsoDetailsExportTitle"), GetIsoDetailsForExport());
        }

        /// <summary>
        /// Returns a snapshot copy, so the export is unaffected by IsoDetails being rebuilt while
        /// it runs.
        /// </summary>
        private List<IsoDetail> GetIsoDetailsForExport()
        {
            return IsoDetails.ToList();
        }

        /// <summary>
        /// Labels come from the dialog's header text blocks with any trailing colons trimmed,
        /// because BuildExportText adds its own ": " separator. The SHA-256 row is only present
        /// when a non-blank hash is passed; the TXT export never passes one.
        /// </summary>
        private List<IsoDetail> GetGenericDetailsForExport(string? sha256 = null)
        {
            var details = new List<IsoDetail>
            {
                new IsoDetail { Key = dlgPathTxt.Text.TrimEnd(':'), Value = dlgPathTxtValue.Text },
                new IsoDetail { Key = dlgContentsTxt.Text.TrimEnd(':'), Value = dlgContentsTxtValue.Text },
                new IsoDetail { Key = dlgSizeTxt.Text.TrimEnd(':'), Value = dlgSizeTxtValue.Text },
                new IsoDetail { Key = dlgWriteTimeTxt.Text.TrimEnd(':'), Value = dlgWriteTxtValue.Text },
                new IsoDetail { Key = dlgAttrsTxt.Text.TrimEnd(':'), Value = dlgAttrsTxtValue.Text }
            };

            if (!string.IsNullOrWhiteSpace(sha256))
            {
                details.Add(new IsoDetail { Key = "SHA-256", Value = sha256 });
            }

            // The compression-ratio entry must stay last: ExportIsoDetailsPdf drops the final row
            // whenever compression data is supplied and draws ratio rings in its place.
            details.Add(new IsoDetail
            {
                Key = dlgArcPropCompressionRatioHeader.Text.TrimEnd(':'),
                Value = $"{txtMinRatio.Text}: {Math.Round(rgMinRatio.Value)}%{Environment.NewLine}{txtAvgRatio.Text}: {Math.Round(rgAvgRatio.Value)}%{Environment.NewLine}{txtMaxRatio.Text}: {Math.Round(rgMaxRatio.Value)}%"
            });

            return details;
        }

        /// <summary>
        /// Only prompts when the file-type list is empty or null; otherwise it returns false
        /// without asking. The "not calculated" and "cancelled" buttons both yield false, so only
        /// the button tagged "calculated" leads to hashing.
        /// </summary>
        private async Task<bool> ShouldAddSha256ToGenericPdfAsync()
        {
            if (lExt?.Count > 0)
                return false;

            WindowMessageBox messageDialog = new WindowMessageBox(StringUtils.GetResString("dlgArcPropGenericPdfNotePrompt"));
            messageDialog.AddButton(new Button() { Content = StringUtils.GetResString("localizedMessage1619F1317D3C"), Tag = "calculated" });
            messageDialog.AddButton(new Button() { Content = StringUtils.GetResString("localizedMessage0D05083EC388"), Tag = "notcalculated" });
            messageDialog.AddButton(new Button() { Content = StringUtils.GetResString("localizedMessage07520A3AFC26"), Tag = "cancelled" });

            var selection = await messageDialog.ShowAsync();
            return (string)selection == "calculated";
        }

        /// <summary>
        /// Produces the same header and rows as the PDF, then appends one "type: description" line
        /// per entry in lExt under the file-types header when that list has items.
        /// </summary>
        private string BuildGenericDetailsExportText()
        {
            var sb = new StringBuilder(BuildExportText(GetGenericExportTitle(), GetGenericDetailsForExport()));

            if (lExt?.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine($"{dlgArcPropFileTypesHeader.Text.TrimEnd(':')}:");
                foreach (var fileType in lExt)
                {
                    sb.AppendLine($"{fileType.fFileType}: {fileType.fDisplayText}");
                }
            }

            return sb.ToString();
        }

        private string GetGenericExportTitle()
        {
            return dlgArcPropGenericPdfTitle.Text;
        }

        /// <summary>
        /// Layout: title line, file name line, a blank line, then one "Key: Value" line per detail
        /// in list order. ActiveFile must be set before this is called.
        /// </summary>
        private string BuildExportText(string title, IReadOnlyList<IsoDetail> details)
        {
            var sb = new StringBuilder();
            sb.AppendLine(title);
            sb.AppendLine(ActiveFile.Name);
            sb.AppendLine();

            foreach (var detail in details)
            {
                sb.Append(detail.Key);
                sb.Append(": ");
                sb.AppendLine(detail.Value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns false both when the picker is dismissed (blank path) and on any exception, so
        /// callers cannot tell a cancel from a write failure.
        /// </summary>
        private async Task<bool> ExportDetailsTxtAsync(string outputName, string content)
        {
            try
            {
                var outputPath = await PridaRo.Utils.FileUtils.SaveFilePath(
                    new List<Tuple<string, List<string>>>
                    {
                        new Tuple<string, List<string>>("TXT", new List<string> { ".txt" })
                    }, PickerLocationId.DocumentsLibrary, outputName, ".txt");

                if (string.IsNullOrWhiteSpace(outputPath))
                    return false;

                await File.WriteAllTextAsync(outputPath, content);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The optional arguments are only used by the generic export; the ISO export passes
        /// details alone, so no rows are dropped and no rings or file types are drawn.
        /// </summary>
        private async Task<bool> ExportDetailsPdfAsync(string outputName, string title, IReadOnlyList<IsoDetail> details, CompressionRatioPdfData? compressionRatios = null, IReadOnlyList<ExtEntry>? fileTypes = null, string? fileTypesHeader = null)
        {
            try
            {
                var outputPath = await PridaRo.Utils.FileUtils.SaveFilePath(
                    new List<Tuple<string, List<string>>>
                    {
                        new Tuple<string, List<string>>("PDF", new List<string> { ".pdf" })
                    }, PickerLocationId.DocumentsLibrary, outputName, ".pdf");

                if (string.IsNullOrWhiteSpace(outputPath))
                    return false;

                // ActiveFile.Name is read on the calling thread and passed as a plain string, so
                // the background PDF work uses no dialog state.
                var fileName = ActiveFile.Name;
                await Task.Run(() => ExportIsoDetailsPdf(outputPath, title, fileName, details, compressionRatios, fileTypes, fileTypesHeader));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the TXT and PDF exports this does not catch exceptions;
        /// dlgArcPropIsoExportQr_Click swallows them instead. A dismissed picker returns without
        /// writing anything.
        /// </summary>
        private async Task ExportDetailsQrAsync(string outputName, string content)
        {
            var outputPath = await PridaRo.Utils.FileUtils.SaveFilePath(
                new List<Tuple<string, List<string>>>
                {
                    new Tuple<string, List<string>>("PNG", new List<string> { ".png" })
                }, PickerLocationId.DocumentsLibrary, outputName, ".png");

            if (string.IsNullOrWhiteSpace(outputPath))
                return;

            await Task.Run(() =>
            {
                // The QR image is fixed at 600 by 600, and the bitmap is disposed once it is
                // saved.
                using var qrBitmap = GenerateQrCodeBitmap(content, 600, 600);
                qrBitmap.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            });
        }

        private async void dlgArcPropGenericExportTxt_Click(object sender, RoutedEventArgs e)
        {
            var exported = await ExportDetailsTxtAsync(
                Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-generic.txt",
                BuildGenericDetailsExportText());

            // A dismissed save picker also returns false, so cancelling shows the failure bar.
            ShowGenericExportResult(exported);
        }

        private async void dlgArcPropGenericExportPdf_Click(object sender, RoutedEventArgs e)
        {
            string? sha256 = null;
            // The hash is computed before the save picker opens, so a large file is read
            // completely even if the user then cancels the save.
            if (await ShouldAddSha256ToGenericPdfAsync())
            {
                sha256 = await CalculateSha256WithProgressAsync();
            }

            // Raw gauge values go to the rings, while the last details row, which holds the
            // rounded text, is dropped by the PDF builder.
            var compressionData = new CompressionRatioPdfData(
                rgMinRatio.Value,
                rgAvgRatio.Value,
                rgMaxRatio.Value,
                txtMinRatio.Text,
                txtAvgRatio.Text,
                txtMaxRatio.Text,
                dlgArcPropCompressionRatioHeader.Text.TrimEnd(':'));

            var exported = await ExportDetailsPdfAsync(
                Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-generic.pdf",
                GetGenericExportTitle(),
                GetGenericDetailsForExport(sha256),
                compressionData,
                lExt?.ToList(),
                dlgArcPropFileTypesHeader.Text);

            ShowGenericExportResult(exported);
        }

        /// <summary>
        /// Shared by both generic export buttons; Visibility is set alongside IsOpen because the
        /// Closed handler collapses the bar again.
        /// </summary>
        private void ShowGenericExportResult(bool exported)
        {
            dlgArcPropExportInfoBar.Severity = exported ? InfoBarSeverity.Success : InfoBarSeverity.Error;
            dlgArcPropExportInfoBar.Title = StringUtils.GetResString(exported
                ? "dlgArcPropExportInfoBarSuccessTitle"
                : "dlgArcPropExportInfoBarFailureTitle");
            dlgArcPropExportInfoBar.Message = StringUtils.GetResString(exported
                ? "dlgArcPropExportInfoBarSuccessMessage"
                : "dlgArcPropExportInfoBarFailureMessage");
            dlgArcPropExportInfoBar.Visibility = Visibility.Visible;
            dlgArcPropExportInfoBar.IsOpen = true;
        }

        private void dlgArcPropExportInfoBar_Closed(InfoBar sender, InfoBarClosedEventArgs args)
        {
            dlgArcPropExportInfoBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The ISO export handlers ignore the result, so they show no success or failure message.
        /// </summary>
        private async void dlgArcPropIsoExportTxt_Click(object sender, RoutedEventArgs e)
        {
            await ExportDetailsTxtAsync(
                Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-details.txt",
                BuildIsoDetailsExportText());
        }

        private async void dlgArcPropIsoExportPdf_Click(object sender, RoutedEventArgs e)
        {
            await ExportDetailsPdfAsync(
                Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-details.pdf",
                GetIsoDetailString("dlgArcPropIsoDetailsExportTitle"),
                GetIsoDetailsForExport());
        }

        private async void dlgArcPropIsoExportQr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ExportDetailsQrAsync(
                    Path.GetFileNameWithoutExtension(ActiveFile.Name) + "-details-qr.png",
                    BuildIsoDetailsExportText());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lays out an A4-sized page in points. After the header y is 42 + 30 + 20 + 18 = 110, and
        /// each row adds 28; a new page starts when y + 22 exceeds 800, so rows at 110 to 754 (24
        /// rows) fit on the first page and the 25th, at 782, moves to page two with y reset to 42.
        /// Only the first page carries the title band and file name.
        /// </summary>
        private static void ExportIsoDetailsPdf(string outputPath, string title, string fileName, IReadOnlyList<IsoDetail> details, CompressionRatioPdfData? compressionRatios = null, IReadOnlyList<ExtEntry>? fileTypes = null, string? fileTypesHeader = null)
        {
            var document = new SimplePdfDocument(595.28f, 841.89f)
            {
                Title = title,
                Creator = "ElmeNex X"
            };
            var page = document.AddPage();
            float y = 42f;

            document.FillRectangle(page, 0f, 0f, 595f, 8f, 58, 76, 110);
            document.DrawText(page, title, 42f, y, 18f, true);
            y += 30f;
            document.DrawText(page, fileName, 42f, y, 11f);
            y += 20f;
            document.DrawLine(page, 42f, y, 553f, y, 0.75f);
            y += 18f;

            // Drops the last detail because, in the generic export, it is the compression-ratio
            // text that the rings replace; Math.Max keeps an empty list from giving a negative
            // count.
            var rows = compressionRatios is null
                ? details
                : details.Take(Math.Max(0, details.Count - 1));

            foreach (var detail in rows)
            {
                if (y + 22f > 800f)
                {
                    page = document.AddPage();
                    y = 42f;
                }

                document.FillRectangle(page, 42f, y - 5f, 511f, 21f, 247, 248, 250);
                document.DrawText(page, detail.Key, 50f, y, 9.5f, true);
                document.DrawText(page, detail.Value, 192f, y, 9.5f);
                y += 28f;
            }

            if (compressionRatios is not null)
            {
                y += 6f;
                document.DrawText(page, compressionRatios.Header, 42f, y, 11f, true);
                // The ring centres sit 54 points below the section header and the next content
                // starts 66 points below the centres, which leaves room for the 32-point radius
                // and the labels 47 points below.
                y += 54f;
                DrawCompressionRing(document, page, 145f, y, compressionRatios.Minimum, compressionRatios.MinimumLabel, 205, 205, 205);
                DrawCompressionRing(document, page, 298f, y, compressionRatios.Average, compressionRatios.AverageLabel, 58, 76, 110);
                DrawCompressionRing(document, page, 451f, y, compressionRatios.Maximum, compressionRatios.MaximumLabel, 255, 153, 0);
                y += 66f;
            }

            if (fileTypes is not null && fileTypes.Count > 0)
            {
                // Checks for room for the header plus one row before drawing the file-types
                // header, so the header is not left alone at the bottom of a page.
                if (y + 32f > 800f)
                {
                    page = document.AddPage();
                    y = 42f;
                }

                // The caller's header text is used as given, without trimming a trailing colon.
                document.DrawText(page, fileTypesHeader ?? StringUtils.GetResString("localizedMessage910E52360A94"), 42f, y, 11f, true);
                y += 18f;

                foreach (var fileType in fileTypes)
                {
                    if (y + 22f > 800f)
                    {
                        page = document.AddPage();
                        y = 42f;
                    }

                    document.FillRectangle(page, 42f, y - 5f, 511f, 21f, 247, 248, 250);
                    document.DrawImage(page, fileType.fIconBytes, 50f, y - 2f, 14f, 14f);
                    document.DrawText(page, fileType.fFileType, 72f, y, 9.5f, true);
                    document.DrawText(page, fileType.fDisplayText, 307f, y, 9.5f);
                    y += 24f;
                }
            }

            document.Save(outputPath);
        }

        /// <summary>
        /// Draws a grey track with a coloured arc, radius 32 and stroke 6, then roughly centres the
        /// text by width estimates. Example: 45.456 is formatted as "45.46%" (6 characters), drawn
        /// 6 × 2.8 = 16.8 points left of the centre; label offsets are capped at 52 points, so long
        /// labels extend further to the right.
        /// </summary>
        private static void DrawCompressionRing(SimplePdfDocument document, int page, float centerX, float centerY, double value, string label, byte red, byte green, byte blue)
        {
            document.DrawProgressRing(page, centerX, centerY, 32f, (float)value, 205, 205, 205, red, green, blue, 6f);
            var valueText = value.ToString("0.##") + "%";
            document.DrawText(page, valueText, centerX - (valueText.Length * 2.8f), centerY - 5f, 10.5f, true);
            var labelX = centerX - Math.Min(52f, label.Length * 2.55f);
            document.DrawText(page, label, labelX, centerY + 47f, 9.5f);
        }

        /// <summary>
        /// Shows a non-dismissable popup sized to the whole XamlRoot with a translucent backdrop
        /// while the hash runs. Task.Yield lets the popup render before hashing starts, and the
        /// finally block closes it even if hashing throws, in which case the exception reaches the
        /// caller.
        /// </summary>
        private async Task<string> CalculateSha256WithProgressAsync()
        {
            var progressPanel = new StackPanel { Spacing = 12 };
            progressPanel.Children.Add(new BetterProgressBar
            {
                IsIndeterminate = true,
                ProgressState = ProgressBarState.Available,
                ShowPercentage = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                SyncTaskbar = true
            });
            progressPanel.Children.Add(new TextBlock
            {
                Text = StringUtils.GetResString("localizedMessage069B12E82E3A"),
                TextWrapping = TextWrapping.Wrap
            });

            var dialogContent = new Grid
            {
                Width = XamlRoot.Size.Width,
                Height = XamlRoot.Size.Height,
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(96, 0, 0, 0))
            };

            dialogContent.Children.Add(new Border
            {
                Width = 360,
                Padding = new Thickness(20),
                Background = new SolidColorBrush(Microsoft.UI.Colors.White),
                CornerRadius = new CornerRadius(8),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new StackPanel
                {
                    Spacing = 12,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = "SHA-256",
                            FontSize = 18,
                            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold
                        },
                        progressPanel
                    }
                }
            });

            var progressDialog = new Popup
            {
                XamlRoot = XamlRoot,
                Child = dialogContent,
                IsLightDismissEnabled = false
            };
            progressDialog.IsOpen = true;
            await Task.Yield();

            try
            {
                return await CryptoUtils.CalcHashByAlgoName(3, ActiveFile, false);
            }
            finally
            {
                progressDialog.IsOpen = false;
            }
        }

        /// <summary>
        /// The count timer is stopped whenever the dialog closes; a rename happens only when the
        /// primary button closed it.
        /// </summary>
        private async void ContentDialog_Closed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            dlgCountTimer.Stop();

            if (args.Result != ContentDialogResult.Primary)
                return;

            // The update timer is paused during the rename and restarted at 500 ms afterwards; if
            // the name is unchanged or RenameAsync throws, the method leaves before the restart.
            if (updateTimer != null)
                updateTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // The new path keeps the original extension and directory, so the text box edits only
            // the base name. The comparison ignores case, so a change in letter case alone is not
            // treated as a rename here.
            string newFullPath = Path.Combine(Path.GetDirectoryName(ActiveFile.Path), dlgArcPropFileName.Text + Path.GetExtension(ActiveFile.Name));
            if (string.Equals(aDisplayFilePath, newFullPath, StringComparison.OrdinalIgnoreCase))
                return; // Nothing changed

            await ActiveFile.RenameAsync(dlgArcPropFileName.Text + Path.GetExtension(ActiveFile.Name));

            if (updateTimer != null)
                updateTimer.Change(500, 500);
        }

        private void dlgArcPropFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            string txt = (sender as TextBox).Text;

            // The comparison is ordinal and case-sensitive, so changing only the letter case does
            // enable the button, even though ContentDialog_Closed ignores such a change.
            dlgArcPropRenBtn.IsEnabled = !txt.Equals(aDisplayNameNoExt) && !txt.Equals(string.Empty);
        }

        private async void dlgArcPropRenBtn_Click(object sender, RoutedEventArgs e)
        {
            string newName = dlgArcPropFileName.Text;
            if (newName.Equals(aDisplayNameNoExt))
                return; // Nothing changed

            // A null result leaves the dialog showing the old path; on success the whole dialog is
            // reloaded from the new file's path.
            var tDestFile = await ArchiveService.RenameArchiveFile(aDisplayFilePath, dlgArcPropFileName.Text, Path.GetExtension(aDisplayName));
            if (tDestFile != null)
            {
                // The current dialog's contents are reloaded from the renamed path.
                dlgArcProperties currentDialog = this;
                await currentDialog.UpdateDialogContentAsync(tDestFile.Path);

            }
        }

        private void dlgPathTxtValue_PointerEntered(object sender, PointerRoutedEventArgs e)
        {

        }

        private void dlgPathTxtValue_PointerExited(object sender, PointerRoutedEventArgs e)
        {

        }

        private async void dlgPathTxtValue_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Explorer is only launched when its executable exists at that fixed path; the /select
            // argument asks it to open the folder with the file highlighted.
            if (File.Exists(@"c:\windows\explorer.exe"))
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process() { StartInfo = { UseShellExecute = true, FileName = "explorer.exe", Arguments = "/select,\"" + Path.Combine(ActiveFile.Path, ActiveFile.Name) + "\"" } };
                p.Start();
            }

            // Marking the tap handled keeps it from bubbling to parent elements.
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Renders the text as a PNG in a temporary location and returns it as a StorageFile. Any
        /// failure, from rendering, the temp path or the file lookup, returns null instead of
        /// throwing.
        /// </summary>
        private async Task<StorageFile> GenerateQrCode(string inHash, int cWidth = 100, int cHeight = 100, int cMargin = 3)
        {
            try
            {
                using (System.Drawing.Bitmap qrImage = GenerateQrCodeBitmap(inHash, cWidth, cHeight, cMargin))
                {
                    string filePath = await PridaRo.Utils.FileUtils.TempFileFolderName(PickerLocationId.DocumentsLibrary, true);
                    qrImage.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                    return await StorageFile.GetFileFromPathAsync(filePath);
                }
            }
            catch { }
            return null;
        }
    }
}
