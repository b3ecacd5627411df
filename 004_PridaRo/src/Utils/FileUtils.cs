/*
 * Classifies archive files by extension and, for ZIP archives, estimates zip-bomb risk before
 * extraction. ScanForBomb reads the central directory twice. The first pass gathers per-entry
 * size, ratio, CRC and duplicate statistics. The second expands each nested .zip in memory through
 * ScanNestedZip, which recurses with one shared NestedZipScanContext for caching and read budgets
 * and reports -1 for an incomplete scan or -2 for a self-containing archive. Byte-level parsers
 * look for header tricks before the library opens an inner archive, and the combined figures
 * become a score that selects a silent pass, a warning or an alert dialog and decides whether
 * extraction is allowed.
 */
using Microsoft.UI.Xaml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PridaRo.Dialogs;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;


namespace PridaRo.Utils
{
    internal static partial class FileUtils
    {
        /// <summary>
        /// Recursion depth at which ScanNestedZip stops and reports -1; the first nested entry is
        /// scanned at depth 1, so at most 49 levels are expanded.
        /// </summary>
        private const int MaximumNestedZipDepth = 50;
        /// <summary>
        /// Cap, in bytes (128 MiB), applied both to an inner entry's declared size and to the bytes
        /// actually buffered while reading it into memory.
        /// </summary>
        private const long MaximumNestedZipBytesToInspect = 128L * 1024 * 1024;
        private const string ZipObfuscationMarker = "PridaRo:Obfuscated";

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetKnownFolderPath(ref Guid id, int flags, IntPtr token, out IntPtr path);

        /// <summary>
        /// Builds the expected path of the native 7-Zip library under the application's Libs
        /// folder; it does not check that the file exists.
        /// </summary>
        public static string GetSevenZipLibs(string status = "--unknown--")
        {
            // Linux uses one fixed file; other systems pick a subfolder by process architecture
            // and throw for any architecture other than Arm64, X64 or X86.
            string dllPath = string.Empty;
            if (OperatingSystem.IsLinux())
            {
                dllPath = Path.Combine(AppContext.BaseDirectory, "Libs", "linux", "7z.so");
            }
            else
            {
                string platformSubfolder = RuntimeInformation.ProcessArchitecture switch
                {
                    Architecture.Arm64 => "arm64",
                    Architecture.X64 => "x64",
                    Architecture.X86 => "x86",
                    _ => throw new PlatformNotSupportedException("Unsupported 7-Zip process architecture."),
                };
                dllPath = Path.Combine(AppContext.BaseDirectory, "Libs", platformSubfolder, "7z.dll");
            }
            return dllPath;
        }

        public static bool IsZipType(string ext)
        {
            // Accepts either an extension or a whole file name: anything not starting with a dot
            // is reduced to its extension, so "a.odt" becomes ".odt".
            if (ext.StartsWith('.') == false) { ext = Path.GetExtension(ext); }

            // ZIP, OpenDocument and Android package MIME types all count as ZIP containers, and
            // the lowercased extension is also looked up in ZipLike for formats the MIME map does
            // not cover.
            if (MimeTypes.MimeTypeMap.GetMimeType(ext).Equals("application/zip") ||
                 MimeTypes.MimeTypeMap.GetMimeType(ext).Equals("application/x-zip") ||
                 MimeTypes.MimeTypeMap.GetMimeType(ext).StartsWith("application/vnd.oasis.opendocument") ||
                 MimeTypes.MimeTypeMap.GetMimeType(ext).Equals("application/vnd.android.package-archive") ||
                 ZipLike.Contains(ext.ToLower()))
            {
                return true;
            }
            else { return false; }
        }

        public static bool IsCabType(string ext)
        {
            // Same normalisation as IsZipType, so both ".CAB" and "setup.cab" match
            // case-insensitively.
            if (!ext.StartsWith('.')) { ext = Path.GetExtension(ext); }

            return ext.Equals(".cab", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsISOType(string ext)
        {
            if (!ext.StartsWith('.')) { ext = Path.GetExtension(ext); }

            // Disc images, virtual-machine disks and .wim all count as image types here, so a .vhd
            // matches this method as well as IsVMType.
            if (ext.ToLower().Equals(".iso") ||
                ext.ToLower().Equals(".img") ||
                ext.ToLower().Equals(".bin") ||
                ext.ToLower().Equals(".nrg") ||
                ext.ToLower().Equals(".dmg") ||
                ext.ToLower().Equals(".vhd") ||
                 ext.ToLower().Equals(".vhdx") ||
                 ext.ToLower().Equals(".vmdk") ||
                 ext.ToLower().Equals(".xva") ||
                 ext.ToLower().Equals(".vdi") ||
                  ext.ToLower().Equals(".wim") ||
                  ext.ToLower().Equals(".cmi"))
            {
                return true;
            }
            else { return false; }
        }

        public static bool IsWimType(string ext)
        {
            // No path normalisation here, so the argument must already be an extension with its
            // leading dot.
            return ext.ToLower().Equals(".wim");
        }

        public static bool IsVMType(string ext)
        {
            // Like IsWimType, expects a bare extension such as ".VHDX"; a full file name never
            // matches.
            if (ext.ToLower().Equals(".vhd") ||
                 ext.ToLower().Equals(".vhdx") ||
                 ext.ToLower().Equals(".vmdk") ||
                 ext.ToLower().Equals(".xva") ||
                 ext.ToLower().Equals(".vdi"))
            {
                return true;
            }
            else { return false; }
        }

        public static bool IsSqxType(string ext)
        {
            // Null, empty or whitespace input returns false before StartsWith could throw on null.
            if (string.IsNullOrWhiteSpace(ext)) { return false; }

            if (!ext.StartsWith('.')) { ext = Path.GetExtension(ext); }

            return ext.Equals(".sqx", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when extraction may go ahead and false when it must be stopped: a detected
        /// quine, or a score of at least 60 with at least one nested .zip. Low scores return at
        /// once unless showSafeResult is set. Medium scores raise a warning without a dialog. High
        /// scores, and low ones when showSafeResult is set, show dialogZipBombAlert through
        /// showAlert or the dialog's own ShowAsync.
        /// </summary>
        public async static Task<bool> ScanForBomb(string fName, XamlRoot xlRoot, bool showSafeResult = false, Func<dlgZipBombAlert, Task>? showAlert = null)
        {
            //Score level
            int MediumLow = 40;
            // Scores below 40 are treated as safe, 40 to 59 as uncertain and 60 or more as
            // dangerous.
            int High = 60;

            // Localised plural and singular unit names, passed to the size formatters when the
            // report text is built.
            string[] sSuffixes = new string[] { StringUtils.GetResString("commonBytesPlural"), StringUtils.GetResString("commonKBPlural"), StringUtils.GetResString("commonMBPlural"), StringUtils.GetResString("commonGBPlural"), StringUtils.GetResString("commonTBPlural"), StringUtils.GetResString("commonPBPlural"), StringUtils.GetResString("commonEBPlural"), StringUtils.GetResString("commonZBPlural"), StringUtils.GetResString("commonYBPlural") };
            string[] pSuffixes = new string[] { StringUtils.GetResString("commonBytesSingular"), StringUtils.GetResString("commonKBSingular"), StringUtils.GetResString("commonMBSingular"), StringUtils.GetResString("commonGBSingular"), StringUtils.GetResString("commonTBSingular"), StringUtils.GetResString("commonPBSingular"), StringUtils.GetResString("commonEBSingular"), StringUtils.GetResString("commonZBSingular"), StringUtils.GetResString("commonYBSingular") };

            int score = 0;
            bool extractionMustBeBlocked = false;

            // The archive stays open until every dialog has been awaited, because the second pass
            // and the nested scans read entry streams from this same ZipFile.
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(fName))
            {
                // Each dictionary maps a size, ratio or CRC to how many entries share it, and the
                // totals are taken after the first pass.
                Dictionary<long, int> sameFileSize = new Dictionary<long, int>();
                Dictionary<double, int> sameFileRatio = new Dictionary<double, int>();
                Dictionary<long, long> sameCRCFiles = new Dictionary<long, long>();

                int NestedZip = 0;
                long SameCrcFile = 0;
                int SameFileSize = 0;
                int SameFileRatio = 0;
                long GlobalUnpackedSize = 0;
                bool totalSizeOverflow = false;
                int nonEmptyFileCount = 0;
                int extremelyCompressedFileCount = 0;
                int totalFiles = 0;

                // First pass gathers statistics only; nothing is decompressed here.
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    if (!entry.IsDirectory)
                    {
                        // Every file entry is counted, including those whose sizes are unknown, so
                        // totalFiles can exceed nonEmptyFileCount.
                        totalFiles++;

                        // Entries with a negative (unknown) size or compressed size add nothing to
                        // the totals or duplicate maps.
                        if (entry.Size >= 0 && entry.CompressedSize >= 0)
                        {
                            try
                            {
                                // Checked addition keeps huge declared sizes from wrapping
                                // negative; on overflow the total is pinned to long.MaxValue and
                                // the flag later forces at least the High score.
                                GlobalUnpackedSize = checked(GlobalUnpackedSize + entry.Size);
                            }
                            catch (OverflowException)
                            {
                                GlobalUnpackedSize = long.MaxValue;
                                totalSizeOverflow = true;
                            }

                            long size = entry.Size;
                            double ratio = GetRatio(entry.CompressedSize, entry.Size);
                            long crc = entry.Crc;

                            if (size > 0)
                            {
                                nonEmptyFileCount++;
                                // Integer division: a 1 GiB entry stored in 1 MiB gives 1024 and
                                // counts as extremely compressed, while 999 MiB in 1 MiB gives 999
                                // and does not.
                                if (entry.CompressedSize > 0 &&
                                    size / entry.CompressedSize >= 1000)
                                {
                                    extremelyCompressedFileCount++;
                                }
                            }

                            // Counts nested archives by the .zip extension only, and only for
                            // entries with known sizes.
                            if (Path.GetExtension(entry.Name).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                            {
                                NestedZip++;
                            }


                            // Each map counts how often a value recurs; an entry matching no other
                            // stays at 1 and is ignored when totals are summed.
                            if (sameFileSize.ContainsKey(size))
                            {
                                sameFileSize[size]++;
                            }
                            else
                            {
                                sameFileSize[size] = 1;
                            }

                            if (sameFileRatio.ContainsKey(ratio))
                            {
                                sameFileRatio[ratio]++;
                            }
                            else
                            {
                                sameFileRatio[ratio] = 1;
                            }

                            if (sameCRCFiles.ContainsKey(crc))
                            {
                                sameCRCFiles[crc]++;
                            }
                            else
                            {
                                sameCRCFiles[crc] = 1;
                            }
                        }
                    }
                }

                // Adds up every entry that shares its size with at least one other, so sizes {100,
                // 100, 100, 200} give SameFileSize = 3, and the ratio and CRC loops below work the
                // same way.
                foreach (var kvp in sameFileSize)
                {
                    if (kvp.Value > 1)
                    {
                        SameFileSize += kvp.Value;
                    }
                }

                foreach (var kvp in sameFileRatio)
                {
                    if (kvp.Value > 1)
                    {
                        SameFileRatio += kvp.Value;
                    }
                }

                foreach (var kvp in sameCRCFiles)
                {
                    if (kvp.Value > 1)
                    {
                        SameCrcFile += kvp.Value;
                    }
                }

                // True when there are at least four entries, all of them non-empty .zip files with
                // a single shared size, ratio and CRC; that case skips nested expansion and forces
                // score 99.
                bool repeatedNestedZipPayload = IsRepeatedNestedZipPayload(totalFiles,
                                                                           NestedZip,
                                                                           nonEmptyFileCount,
                                                                           sameFileSize.Count,
                                                                           sameFileRatio.Count,
                                                                           sameCRCFiles.Count);


                // DepthCount keeps the deepest level any nested branch reached, and PayloadSize
                // sums the payloads of nested scans that completed.
                int DepthCount = 0;
                System.Numerics.BigInteger PayloadSize = System.Numerics.BigInteger.Zero;
                bool nestedScanIncomplete = false;
                bool uninspectedLargeHighlyCompressedNestedZip = false;
                bool recursiveZipQuine = false;
                var nestedScanContext = new NestedZipScanContext();

                // Second pass expands only entries whose names end in .zip; each scan is awaited
                // before the next starts, so the shared context is never used by two scans at
                // once.
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry fEntry in zip)
                {
                    if (repeatedNestedZipPayload)
                    {
                        break;
                    }

                    if (!fEntry.IsDirectory &&
                        fEntry.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        // The recursive scan reads and hashes archive bytes synchronously, so it
                        // runs on a pool thread and the awaiting UI thread stays free.
                        var nestedScan = await Task.Run(() =>
                        {
                            ScanNestedZip(zip,
                                          fEntry,
                                          1,
                                          nestedScanContext,
                                          out int nestedDepthCount,
                                          out System.Numerics.BigInteger nestedPayloadSize);
                            return (depthCount: nestedDepthCount, payloadSize: nestedPayloadSize);
                        });

                        DepthCount = Math.Max(DepthCount, nestedScan.depthCount);

                        // -2 means an archive contains itself somewhere down the chain; scanning
                        // stops, since the total payload cannot be bounded.
                        if (nestedScan.payloadSize == new System.Numerics.BigInteger(-2))
                        {
                            recursiveZipQuine = true;
                            break;
                        }

                        // Any other negative result means the scan gave up on depth, size, budget,
                        // encryption or a parse error, so its size is left out of PayloadSize.
                        if (nestedScan.payloadSize < 0)
                        {
                            nestedScanIncomplete = true;
                            // An unscanned nested entry declaring at least 64 MiB with a ratio of
                            // 10 or more later lifts the score to at least MediumLow.
                            uninspectedLargeHighlyCompressedNestedZip |=
                                fEntry.Size >= 64L * 1024 * 1024 &&
                                GetRatio(fEntry.CompressedSize, fEntry.Size) >= 10.0;
                        }
                        else
                        {
                            PayloadSize += nestedScan.payloadSize;
                        }
                    }
                }

                if (recursiveZipQuine)
                {
                    // A quine always reports the fixed score 99 with its own message pair and
                    // returns false, skipping normal scoring and the generic dialog.
                    dlgZipBombAlert dlg = new dlgZipBombAlert();
                    dlg.XamlRoot = xlRoot;
                    dlg.score = 99;
                    dlg.msgReport = string.Format(StringUtils.GetResString("dlgZipBombAlertQuineReport"), DepthCount);
                    dlg.msgDecision = StringUtils.GetResString("dlgZipBombAlertQuineDecision");

                    OperationEnvironment.SecurityAttention(fName);
                    await (showAlert?.Invoke(dlg) ?? dlg.ShowAsync().AsTask()); // callers that pass no handler get the dialog itself

                    return false;
                }


                // Calcolo punteggio
                bool genuinelyNested = DepthCount >= 2;

                // Depth 2 means a nested .zip itself held another .zip; a single level of nesting
                // is scored as a flat archive. Example: 16 nested zips that all share one CRC and
                // one size, depth 6 and a 2 GiB payload give 11 + 11 + 11 + 33 + 33 = 99.
                if (genuinelyNested)
                {
                    if (NestedZip is >= 4 and < 16) { score += 5; }
                    else if (NestedZip >= 16) { score += 11; }

                    if (NestedZip == SameCrcFile) { score += 11; }
                    if (NestedZip == SameFileSize) { score += 11; }

                    if (DepthCount >= 2 && DepthCount < 6) { score += 15; }
                    else if (DepthCount >= 6) { score += 33; }

                    if (PayloadSize >= 1_048_576L && PayloadSize < 1_073_741_824L) { score += 15; }
                    else if (PayloadSize >= 1_073_741_824L) { score += 33; }
                }
                else
                {
                    // Flat archives cannot recurse; identical compressed entries alone are legitimate.
                    score += ScoreFlatZipBombRisk(SameCrcFile, SameFileSize, SameFileRatio, GlobalUnpackedSize);
                }

                // These floors use the expanded nested payload and apply on both branches, so they
                // can raise a flat archive's score; a total-size overflow alone also lifts the
                // score to High.
                if (PayloadSize >= 34_359_738_368L) { score = Math.Max(score, 80); }  // >= 32 GB
                else if (PayloadSize >= 10_737_418_240L || totalSizeOverflow) { score = Math.Max(score, High); } // >= 10GB, overflow
                else if (PayloadSize >= 4_294_967_296L) { score = Math.Max(score, MediumLow); } // >= 4 GB
                // More than 1000x compression ratio for popular data formats might indicate a zip bomb
                // Exclude small archives from this check to reduce false positives

                bool hasExtremeCompression = nonEmptyFileCount > 0 &&
                                             nonEmptyFileCount == extremelyCompressedFileCount &&
                                             GlobalUnpackedSize >= 1_073_741_824L;

                // Extreme compression requires that every non-empty entry of known size reach the
                // 1000-to-1 cut and that the declared total be at least 1 GiB.
                if (hasExtremeCompression)
                {
                    score = Math.Max(score, High);
                }

                if (uninspectedLargeHighlyCompressedNestedZip)
                {
                    score = Math.Max(score, MediumLow);
                }

                // An incomplete nested scan replaces any score below MediumLow with 20, so the
                // report can still note that nested archives were not estimated.
                if (nestedScanIncomplete && score < MediumLow)
                {
                    score = (MediumLow / 2);
                }

                // The repeated identical nested payload overrides every other figure with 99.
                if (repeatedNestedZipPayload)
                {
                    score = 99;
                }

                // Payload and size lines are added to the report only when no nested scan was cut
                // short, no total overflowed and expansion was not skipped, so partial sums are
                // never shown as sizes.
                bool hasCompleteSizeEvidence = !nestedScanIncomplete &&
                                               !totalSizeOverflow &&
                                               !repeatedNestedZipPayload;

                string msgReport = "";
                if (repeatedNestedZipPayload)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertRepeatedNestedPayload") + "\n";
                }

                if (NestedZip > 0)
                {
                    msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertNestedZipsCount"), NestedZip) + "\n";
                }

                // The three duplicate counts appear in every report, even when they are zero.
                msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertSameCrcFiles"), SameCrcFile) + "\n";
                msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertSameSize"), SameFileSize) + "\n";
                msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertSameRatio"), SameFileRatio) + "\n";

                if (hasExtremeCompression)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertExtremeCompression") + "\n";
                }

                if (genuinelyNested)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertMultipleLevels") + "\n";
                    msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertDepthLevels"), DepthCount) + "\n";
                    if (hasCompleteSizeEvidence)
                    {
                        msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertPayloadSize"), PayloadSize, FormatSizeBigInteger(PayloadSize, sSuffixes, pSuffixes)) + "\n";
                    }
                }
                else
                {
                    // For a flat archive the expanded nested payload is shown when there is one;
                    // otherwise the declared total of the top-level entries is shown.
                    if (NestedZip == 0)
                    {
                        msgReport += StringUtils.GetResString("dlgZipBombAlertSimpleFiles") + "\n";
                    }

                    if (hasCompleteSizeEvidence)
                    {
                        if (PayloadSize > 0)
                        {
                            msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertPayloadSize"), PayloadSize, FormatSizeBigInteger(PayloadSize, sSuffixes, pSuffixes)) + "\n";
                        }
                        else
                        {
                            msgReport += string.Format(StringUtils.GetResString("dlgZipBombAlertDecompressedSize"), FormatSize(Convert.ToInt64(GlobalUnpackedSize), sSuffixes, pSuffixes)) + "\n";
                        }
                    }
                }
                // Below MediumLow the incomplete scan is reported as missing estimates; at or
                // above it, as an incomplete scan.
                if (nestedScanIncomplete)
                {
                    msgReport += StringUtils.GetResString(score < MediumLow
                        ? "dlgZipBombAlertNestedArchivesNotEstimated"
                        : "dlgZipBombAlertIncompleteScan") + "\n";
                }

                string msgDecision = "";

                // The score is written to standard output as a percentage for diagnostics.
                Console.WriteLine("Score: " + score + "%");

                // Blocking needs both a High score and at least one nested .zip, so a high-scoring
                // flat archive is reported but can still be extracted.
                extractionMustBeBlocked = score >= High && NestedZip > 0;

                // The decision text has three tiers that match the thresholds used below to pick
                // the outcome.
                if (score < MediumLow)
                {
                    msgDecision = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision1"), fName);
                }
                else if (score < High)
                {
                    msgDecision = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision2"), fName);
                }
                else
                {
                    msgDecision = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision4"), fName);
                }

                // The extraction line matches the final outcome: blocked, allowed despite
                // uncertainty, or allowed despite a high score with no nested archive.
                if (extractionMustBeBlocked)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertExtractionDisabled") + "\n";
                }
                else if (score >= MediumLow && score < High)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertUncertainExtractionAllowed") + "\n";
                }
                else if (score >= High)
                {
                    msgReport += StringUtils.GetResString("dlgZipBombAlertHighScoreWithoutNestedArchives") + "\n";
                }

                // Low<MediumLow==> do nothing!
                if (score < MediumLow && !showSafeResult)
                {
                    // Low risk with showSafeResult false returns without any dialog or notice.
                    return true;
                }
                else if (score >= MediumLow && score < High) // User warned
                {
                    // Medium risk is passed to OperationEnvironment.SecurityWarning and extraction
                    // proceeds without a dialog.
                    OperationEnvironment.SecurityWarning(score, msgDecision, msgReport);
                    return true;
                }
                else if (score >= High)
                {
                    // High risk is flagged for the file before the dialog is shown; low risk with
                    // showSafeResult set reaches the dialog without this call.
                    OperationEnvironment.SecurityAttention(fName);
                }

                // Reached for high scores, or for low scores when the caller asked to see safe
                // results as well.
                dlgZipBombAlert alertDlg = new dlgZipBombAlert();
                alertDlg.XamlRoot = xlRoot;
                alertDlg.score = score;
                alertDlg.msgReport = msgReport;
                alertDlg.msgDecision = msgDecision;

                await (showAlert?.Invoke(alertDlg) ?? alertDlg.ShowAsync().AsTask());
            }

            // Reached only after a dialog has been awaited, so a low score with showSafeResult set
            // still returns true.
            return !extractionMustBeBlocked;

        }

        /// <summary>
        /// Treats the archive as a fan-out bomb only when every entry is one and the same non-empty
        /// nested zip. Example: five copies of one inner.zip give true, while three copies, or five
        /// zips where one differs in CRC, give false.
        /// </summary>
        internal static bool IsRepeatedNestedZipPayload(int fileCount,
                                                        int nestedZipCount,
                                                        int nonEmptyFileCount,
                                                        int distinctSizes,
                                                        int distinctRatios,
                                                        int distinctCrcs)
        {
            return fileCount >= 4 &&
                   nestedZipCount == fileCount &&
                   nonEmptyFileCount == fileCount &&
                   distinctSizes == 1 &&
                   distinctRatios == 1 &&
                   distinctCrcs == 1;
        }

        // Scores only the duplicate metrics that actually occur, so keeping one
        // compressed size for every entry cannot accumulate to the same maximum
        // as files with matching CRC, size and compression ratio.
        internal static int ScoreFlatZipBombRisk(long sameCrc,
                                                 int sameSize,
                                                 int sameRatio,
                                                 long unpackedSize)
        {
            // A dimension counts as duplicated only when four or more entries share it; ratio
            // matches alone never count, because ratio points need a CRC or size duplicate first.
            int score = 0;
            bool hasDuplicateDimension = sameCrc >= 4 || sameSize >= 4;

            if (sameCrc >= 4)
            {
                // Four to seven matches add 5 points and eight or more add 10; the size and ratio
                // checks below use the same steps.
                score += sameCrc < 8 ? 5 : 10;
            }

            if (sameSize >= 4)
            {
                score += sameSize < 8 ? 5 : 10;
            }

            if (hasDuplicateDimension && sameRatio >= 4)
            {
                score += sameRatio < 8 ? 5 : 10;
            }

            // An extra 15 when the CRC, size and ratio counts are all equal. Example: eight
            // identical files with 12 GiB unpacked give 10 + 10 + 10 + 15 + 60 = 105.
            if (hasDuplicateDimension &&
                sameCrc == sameRatio &&
                sameRatio == sameSize)
            {
                score += 15;
            }

            // Size bands at 4, 10 and 32 GiB add much more when a duplicate dimension is also
            // present; a lone 40 GiB archive of distinct files gets only 20.
            if (unpackedSize >= 34_359_738_368L)
            {
                score += hasDuplicateDimension ? 80 : 20;
            }
            else if (unpackedSize >= 10_737_418_240L)
            {
                score += hasDuplicateDimension ? 60 : 15;
            }
            else if (unpackedSize >= 4_294_967_296L)
            {
                score += hasDuplicateDimension ? 40 : 10;
            }

            return score;
        }

        /// <summary>
        /// Entry point for recursion, starting with an empty chain of ancestor fingerprints; hex
        /// fingerprints are compared ordinally.
        /// </summary>
        private static System.Numerics.BigInteger ScanNestedZip(ICSharpCode.SharpZipLib.Zip.ZipFile sourceZip,
                                                                ICSharpCode.SharpZipLib.Zip.ZipEntry entry,
                                                                int depth,
                                                                NestedZipScanContext context,
                                                                out int depthCount,
                                                                out System.Numerics.BigInteger payloadSize)
        {
            return ScanNestedZip(sourceZip,
                                 entry,
                                 depth,
                                 context,
                                 new HashSet<string>(StringComparer.Ordinal),
                                 out depthCount,
                                 out payloadSize);
        }

        // The depth is part of the returned result: repeated identical nested archives must
        // retain their logical depth even after the first expansion is cached.
        private static System.Numerics.BigInteger ScanNestedZip(ICSharpCode.SharpZipLib.Zip.ZipFile sourceZip,
                                                                ICSharpCode.SharpZipLib.Zip.ZipEntry entry,
                                                                int depth,
                                                                NestedZipScanContext context,
                                                                HashSet<string> ancestorFingerprints,
                                                                out int depthCount,
                                                                out System.Numerics.BigInteger payloadSize)
        {
            // Both the return value and payloadSize carry the same result: a byte total, -1 for a
            // scan that gave up, or -2 for a self-containing archive, and ScanForBomb reads only
            // the out value.
            depthCount = depth;
            payloadSize = System.Numerics.BigInteger.Zero;
            // Encrypted entries cannot be read, and depth or declared-size limits stop before any
            // bytes are read; an unknown (negative) size passes here and is limited while reading.
            if (depth >= MaximumNestedZipDepth ||
                entry.IsCrypted ||
                entry.Size > MaximumNestedZipBytesToInspect)
            {
                payloadSize = -1;
                return -1;
            }

            try
            {
                using (Stream inputEntry = sourceZip.GetInputStream(entry))
                using (var innerZipMemoryStream = new MemoryStream())
                {
                    // A pooled 80 KiB buffer is rented and always returned in the finally block,
                    // even when the read loop exits early.
                    byte[] buffer = System.Buffers.ArrayPool<byte>.Shared.Rent(81920);
                    try
                    {
                        int bytesRead;
                        while ((bytesRead = inputEntry.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // Written as Length > Max - bytesRead so the size test cannot
                            // overflow; the shared context can also stop reading once its own
                            // budget is reached.
                            if (innerZipMemoryStream.Length > MaximumNestedZipBytesToInspect - bytesRead ||
                                !context.CanContinueReading(innerZipMemoryStream.Length + bytesRead))
                            {
                                payloadSize = -1;
                                return -1;
                            }

                            innerZipMemoryStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    finally
                    {
                        System.Buffers.ArrayPool<byte>.Shared.Return(buffer);
                    }

                    // SHA-256 of the full inner archive bytes identifies identical archives
                    // wherever they appear.
                    string fingerprint = Convert.ToHexString(SHA256.HashData(innerZipMemoryStream.ToArray()));
                    // The ancestor set holds only the fingerprints on the path from the top-level
                    // entry, so finding one means the archive holds a copy of itself.
                    if (ancestorFingerprints.Contains(fingerprint))
                    {
                        payloadSize = -2; // A ZIP cannot logically contain itself. This identifies quines.
                        return -2;
                    }

                    // Cached depth is stored relative to where the archive was first scanned.
                    // Example: a cached relative depth 2 found again at depth 3 reports depth 5
                    // while reusing the cached payload.
                    if (context.Cache.TryGetValue(fingerprint, out var cached))
                    {
                        depthCount = depth + cached.depthCount;
                        payloadSize = cached.payloadSize;
                        return payloadSize;
                    }

                    // The archive must be registered with the shared context before it is
                    // expanded; if registration is refused the scan counts as incomplete.
                    if (!context.TryRegisterArchive(innerZipMemoryStream.Length))
                    {
                        payloadSize = -1;
                        return -1;
                    }

                    // Added only after the cache and budget checks, so the fingerprint marks this
                    // archive as an ancestor for everything scanned beneath it.
                    ancestorFingerprints.Add(fingerprint);

                    innerZipMemoryStream.Position = 0;
                    // Overlapping-header archives are sized from their raw headers and cached with
                    // relative depth 0 instead of being opened with the library.
                    if (TryGetOverlappingZipPayload(innerZipMemoryStream, out var overlappedPayloadSize))
                    {
                        payloadSize = overlappedPayloadSize;
                        context.Cache[fingerprint] = (payloadSize, 0);
                        return payloadSize;
                    }

                    innerZipMemoryStream.Position = 0;
                    // A self-replicating archive returns -2 without a cache entry, so -1 and -2
                    // results are never cached.
                    if (IsSelfReplicatingZip(innerZipMemoryStream))
                    {
                        payloadSize = -2;
                        return -2;
                    }

                    // Opened only after the raw checks have passed; the position is reset each
                    // time because each check reads from the start.
                    innerZipMemoryStream.Position = 0;
                    using ZipFile innerZip = new ZipFile(innerZipMemoryStream);
                    foreach (ZipEntry childEntry in innerZip)
                    {
                        if (!childEntry.IsDirectory && childEntry.Size >= 0)
                        {
                            if (childEntry.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                            {
                                // Each child gets its own copy of the ancestor chain, so identical
                                // sibling archives are not taken for quines and are served from
                                // the cache instead.
                                var descendantAncestors = new HashSet<string>(ancestorFingerprints, StringComparer.Ordinal);
                                var nested = ScanNestedZip(innerZip,
                                                           childEntry,
                                                           depth + 1,
                                                           context,
                                                           descendantAncestors,
                                                           out int childDepthCount,
                                                           out var childPayloadSize);
                                // The deepest child wins the reported depth, even when sibling
                                // payloads are summed.
                                depthCount = Math.Max(depthCount, childDepthCount);

                                if (childPayloadSize == -2)
                                {
                                    payloadSize = -2;
                                    return -2;
                                }

                                if (childPayloadSize < 0)
                                {
                                    payloadSize = -1; // Preserve incomplete evidence, but below max-depth bombs.
                                    return -1;
                                }

                                // A nested child adds its expanded payload, while an ordinary file
                                // adds its declared uncompressed size; entries of unknown size add
                                // nothing.
                                payloadSize += childPayloadSize;
                            }
                            else
                            {
                                payloadSize += childEntry.Size;
                            }
                        }
                    }

                    // Stored relative to the current depth so later hits at other depths can
                    // rebuild their absolute depth.
                    context.Cache[fingerprint] = (payloadSize, depthCount - depth);
                    return payloadSize;
                }
            }
            catch (Exception)
            {
                // Any exception while reading or parsing, such as a corrupt inner archive, makes
                // the scan incomplete rather than failing the whole check.
                payloadSize = -1;
                return -1;
            }
        }

        /// <summary>
        /// Parses the ZIP end-of-central-directory record and central directory by hand, and counts
        /// entries whose local header declares an uncompressed size equal to the whole archive's
        /// byte length; two or more such entries mark it as self-replicating.
        /// </summary>
        private static bool IsSelfReplicatingZip(MemoryStream archiveStream)
        {
            byte[] data = archiveStream.ToArray();
            if (data.Length < 22)
            {
                return false;
            }

            int eocd = -1;
            // Searches backward from the last possible record start; 65557 covers the 22-byte
            // record plus the largest 16-bit comment length.
            for (int offset = data.Length - 22; offset >= Math.Max(0, data.Length - 65557); offset--)
            {
                if (BitConverter.ToUInt32(data, offset) == 0x06054b50)
                {
                    eocd = offset;
                    break;
                }
            }

            if (eocd < 0 || eocd + 22 > data.Length)
            {
                return false;
            }

            // The entry count sits at offset 10 and the central directory offset at offset 16 of
            // the record; archives with fewer than two entries are never flagged.
            ushort totalEntries = BitConverter.ToUInt16(data, eocd + 10);
            uint centralDirectoryOffset = BitConverter.ToUInt32(data, eocd + 16);
            if (totalEntries < 2 || centralDirectoryOffset >= data.Length)
            {
                return false;
            }

            // Any bad central or local header signature ends the check with false instead of
            // throwing.
            int cursor = (int)centralDirectoryOffset;
            int entriesWithinTopLevelArchive = 0;
            for (int index = 0; index < totalEntries; index++)
            {
                if (cursor < 0 || cursor + 46 > data.Length ||
                    BitConverter.ToUInt32(data, cursor) != 0x02014b50)
                {
                    return false;
                }

                ushort nameLength = BitConverter.ToUInt16(data, cursor + 28);
                ushort extraLength = BitConverter.ToUInt16(data, cursor + 30);
                ushort commentLength = BitConverter.ToUInt16(data, cursor + 32);
                uint localHeaderOffset = BitConverter.ToUInt32(data, cursor + 42);
                if (localHeaderOffset > data.Length - 30 ||
                    BitConverter.ToUInt32(data, (int)localHeaderOffset) != 0x04034b50)
                {
                    return false;
                }

                // Offset 22 of a local header holds its 32-bit uncompressed size, which is
                // compared with the archive length.
                uint localDataOffset = BitConverter.ToUInt32(data, (int)localHeaderOffset + 22);
                if (localDataOffset == data.Length)
                {
                    entriesWithinTopLevelArchive++;
                }

                // A central directory record is 46 fixed bytes followed by its name, extra field
                // and comment.
                cursor += 46 + nameLength + extraLength + commentLength;
            }

            // At least two entries must claim the archive's full length; one alone is not enough.
            return entriesWithinTopLevelArchive >= 2;
        }

        /// <summary>
        /// Detects archives whose entries share or misstate their data, and on true returns an
        /// estimated payload instead of opening the archive. It succeeds in two ways: at least two
        /// entries whose local header declares a larger uncompressed size than their central
        /// record, or several central records pointing at the same unreadable local header offset.
        /// </summary>
        private static bool TryGetOverlappingZipPayload(MemoryStream archiveStream,
                                                        out System.Numerics.BigInteger payloadSize)
        {
            payloadSize = System.Numerics.BigInteger.Zero;
            byte[] data = archiveStream.ToArray();
            if (data.Length < 22)
            {
                return false;
            }

            int eocd = -1;
            for (int offset = data.Length - 22; offset >= Math.Max(0, data.Length - 65557); offset--)
            {
                if (BitConverter.ToUInt32(data, offset) == 0x06054b50)
                {
                    eocd = offset;
                    break;
                }
            }

            if (eocd < 0)
            {
                return false;
            }

            ushort totalEntries = BitConverter.ToUInt16(data, eocd + 10);
            // Offset 16 of the end record gives the central directory start, which is also where
            // the later scan for local headers stops.
            int cursor = (int)BitConverter.ToUInt32(data, eocd + 16);
            int centralDirectoryOffset = cursor;
            int overlappedEntries = 0;
            // Counts how many central records point at each local header offset that lacks a valid
            // signature; valid headers are not recorded here.
            var localHeaderUsage = new Dictionary<uint, int>();
            for (int index = 0; index < totalEntries; index++)
            {
                if (cursor < 0 || cursor + 46 > data.Length || BitConverter.ToUInt32(data, cursor) != 0x02014b50)
                {
                    return false;
                }

                // Offset 24 of a central record holds its 32-bit uncompressed size, the value the
                // local header's size is compared against.
                uint localDataEnd = BitConverter.ToUInt32(data, cursor + 24);
                ushort nameLength = BitConverter.ToUInt16(data, cursor + 28);
                ushort extraLength = BitConverter.ToUInt16(data, cursor + 30);
                ushort commentLength = BitConverter.ToUInt16(data, cursor + 32);
                uint localHeaderOffset = BitConverter.ToUInt32(data, cursor + 42);
                // An unreadable local header is tallied under its offset and skipped rather than
                // rejecting the archive.
                if (localHeaderOffset > data.Length - 30 ||
                    BitConverter.ToUInt32(data, (int)localHeaderOffset) != 0x04034b50)
                {
                    localHeaderUsage.TryGetValue(localHeaderOffset, out int malformedCount);
                    localHeaderUsage[localHeaderOffset] = malformedCount + 1;
                    cursor += 46 + nameLength + extraLength + commentLength;
                    continue;
                }

                ushort localNameLength = BitConverter.ToUInt16(data, (int)localHeaderOffset + 26);
                ushort localExtraLength = BitConverter.ToUInt16(data, (int)localHeaderOffset + 28);
                int extraOffset = (int)localHeaderOffset + 30 + localNameLength;
                // Starts from the local header's 32-bit uncompressed size and replaces it with the
                // first 8 bytes of a Zip64 extra field (ID 0x0001) when one is present.
                ulong dataEnd = BitConverter.ToUInt32(data, (int)localHeaderOffset + 22);
                int extraEnd = extraOffset + localExtraLength;
                // An extra field that runs past the end of the data is not parsed; one whose
                // sub-record overruns its own declared length rejects the archive.
                while (extraOffset + 4 <= extraEnd && extraEnd <= data.Length)
                {
                    ushort extraId = BitConverter.ToUInt16(data, extraOffset);
                    ushort extraSize = BitConverter.ToUInt16(data, extraOffset + 2);
                    if (extraOffset + 4 + extraSize > extraEnd)
                    {
                        return false;
                    }

                    if (extraId == 0x0001 && extraSize >= 8)
                    {
                        dataEnd = BitConverter.ToUInt64(data, extraOffset + 4);
                        break;
                    }

                    extraOffset += 4 + extraSize;
                }

                // Each entry whose local size exceeds its central size adds the full local size to
                // the estimate.
                if (dataEnd > localDataEnd)
                {
                    overlappedEntries++;
                    payloadSize += new System.Numerics.BigInteger(dataEnd);
                }

                cursor += 46 + nameLength + extraLength + commentLength;
            }

            if (overlappedEntries >= 2)
            {
                // Several empty local headers can legitimately point to one
                // local-header offset. Require massive payload overlap instead
                // of treating every empty archive as an overlapped ZIP.
                return true;
            }

            // With fewer than two records sharing one bad offset there is no reuse to scale, so
            // the archive is not treated as overlapping.
            int maximumLocalHeaderReuse = localHeaderUsage.Count == 0 ?
                0 :
                localHeaderUsage.Values.Max();
            if (maximumLocalHeaderReuse < 2)
            {
                return false;
            }

            int localHeadersEnd = centralDirectoryOffset;
            // Takes the first valid local header before the central directory that declares a
            // nonzero size. Example: a 1 MiB size with four records reusing one offset gives an
            // estimate of 4 MiB.
            for (int cursorToScan = 0; cursorToScan <= localHeadersEnd - 30; cursorToScan++)
            {
                if (BitConverter.ToUInt32(data, cursorToScan) == 0x04034b50 &&
                    TryReadLocalZipUncompressedSize(data,
                                                    cursorToScan,
                                                    out ulong sharedPayloadSize) &&
                    sharedPayloadSize > 0)
                {
                    payloadSize = new System.Numerics.BigInteger(sharedPayloadSize) *
                                  maximumLocalHeaderReuse;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads one local header's uncompressed size, preferring a Zip64 extra value, and returns
        /// false when the header or its extra field runs outside the buffer.
        /// </summary>
        private static bool TryReadLocalZipUncompressedSize(byte[] data,
                                                            int localHeaderOffset,
                                                            out ulong uncompressedSize)
        {
            uncompressedSize = 0;
            if (localHeaderOffset < 0 ||
                localHeaderOffset + 30 > data.Length ||
                BitConverter.ToUInt32(data, localHeaderOffset) != 0x04034b50)
            {
                return false;
            }

            ushort nameLength = BitConverter.ToUInt16(data, localHeaderOffset + 26);
            ushort extraLength = BitConverter.ToUInt16(data, localHeaderOffset + 28);
            int extraOffset = localHeaderOffset + 30 + nameLength;
            int extraEnd = extraOffset + extraLength;
            // Guards the name and extra lengths before the extra field is walked, so a truncated
            // header cannot index past the array.
            if (extraOffset < 0 || extraEnd < extraOffset || extraEnd > data.Length)
            {
                return false;
            }

            // The 32-bit value stays the result unless a Zip64 extra record with at least 8 bytes
            // follows.
            uncompressedSize = BitConverter.ToUInt32(data, localHeaderOffset + 22);
            while (extraOffset + 4 <= extraEnd)
            {
                ushort extraId = BitConverter.ToUInt16(data, extraOffset);
                ushort extraSize = BitConverter.ToUInt16(data, extraOffset + 2);
                if (extraOffset + 4 + extraSize > extraEnd)
                {
                    return false;
                }

                // The first Zip64 record wins; any remaining extra records are not examined.
                if (extraId == 0x0001 && extraSize >= 8)
                {
                    uncompressedSize = BitConverter.ToUInt64(data, extraOffset + 4);
                    break;
                }

                extraOffset += 4 + extraSize;
            }

            return true;
        }


        /// <summary>
        /// Returns a folder under the user's roaming application data; CreateDirectory does nothing
        /// if the folder already exists, so each call is idempotent.
        /// </summary>
        public static string GetZGAppData()
        {
            string dataPath=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElmeNex X Alpha");
            Directory.CreateDirectory(dataPath);

            return dataPath;
        }

        public static string GetDefaultFontName()
        {
            // Systems reporting a major version of 8 or lower use the system default font, and
            // newer ones use Segoe UI.
            if (Environment.OSVersion.Version.Major <= 8)
            {
                return System.Drawing.SystemFonts.DefaultFont.Name;
            }

            return "Segoe UI";
        }

        /// <summary>
        /// Formats a byte count with two optional decimals and English unit names.
        /// </summary>
        public static string FormatSize(long fileSize, string[] sSuffixes, string[] pSuffixes)
        {
            // Zero yields an empty string rather than "0 Bytes".
            if (fileSize == 0) { return string.Empty; }

            string[] sizeSuffixes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            // The power of 1024 picks the unit: 1536 gives index 1 and "1.5 KB", and 5368709120
            // gives index 3 and "5 GB".
            int index = (int)Math.Floor(Math.Log(fileSize, 1024));
            double normalizedSize = fileSize / Math.Pow(1024, index);
            string formattedSize = $"{normalizedSize:0.##} {sizeSuffixes[index]}";

            return formattedSize;
        }
    }
}
