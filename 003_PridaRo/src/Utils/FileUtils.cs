/*
 * Decides how to treat archive files by extension and, for ZIP archives, scores zip-bomb risk
 * before extraction; it also holds folder, size-formatting, save-picker and download helpers.
 * ScanForBomb enumerates the archive's entries twice: a first pass builds size, ratio and CRC
 * histograms, then a second pass hands each nested .zip entry to ScanNestedZip. ScanNestedZip
 * inflates the entry in memory, fingerprints it, probes its raw headers with
 * TryGetOverlappingZipPayload and IsSelfReplicatingZip, and recurses. One NestedZipScanContext per
 * call carries the node, byte and time budgets and a fingerprint cache across every nested entry.
 * The combined score decides whether the user sees nothing, a warning, or a dialog.
 */
using DiscUtils.Archives;
using DiscUtils.Iso9660;
using MimeTypes;
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using Windows.Storage;
using PridaRo.Dialogs;
using Path = System.IO.Path;
using WinUIEx;


namespace PridaRo.Utils
{
    static class FileUtils
    {
        /// <summary>
        /// Recursion limit for ScanNestedZip. The outer archive's direct .zip members are scanned
        /// at depth 1, and a member reached at depth 50 or deeper is reported as unknown (-1)
        /// without being opened.
        /// </summary>
        private const int MaximumNestedZipDepth = 50;
        /// <summary>
        /// Per-member ceiling of 128 MiB. It is checked against the entry's declared size before
        /// reading and again against the bytes actually inflated, so a header that understates the
        /// size is still caught.
        /// </summary>
        private const long MaximumNestedZipBytesToInspect = 128L * 1024 * 1024;

        /// <summary>
        /// Builds the expected path of the native archive library under the application's base
        /// directory, without checking that the file exists. Linux gets a shared object; every
        /// other operating system takes the architecture branch.
        /// </summary>
        public static string GetSevenZipLibs(string status = "--unknown--")
        {
            string sevenZipLibs = string.Empty;

            if (OperatingSystem.IsLinux())
            {
                sevenZipLibs = Path.Combine(AppContext.BaseDirectory, "Libs", "linux", "7z.so");
            }
            else
            {
                // Keyed by the process architecture rather than the machine's, so a 32-bit process
                // on a 64-bit machine resolves to the x86 folder. Any architecture other than
                // Arm64, X64 and X86 throws instead of returning a path.
                string arch = RuntimeInformation.ProcessArchitecture switch
                {
                    Architecture.Arm64 => "arm64",
                    Architecture.X64 => "x64",
                    Architecture.X86 => "x86",
                    _ => throw new PlatformNotSupportedException("Unsupported 7-Zip process architecture."),
                };
                sevenZipLibs = Path.Combine(AppContext.BaseDirectory, "Libs", arch, "7z.dll");
            }

            return sevenZipLibs;

        }


        /// <summary>
        /// Accepts either a bare extension starting with a dot or a file name or path, from which
        /// the extension is taken. A bare "zip" without its dot is therefore read as a file name
        /// with no extension.
        /// </summary>
        public static bool IsZipType(string ext)
        {

            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);


            // True for the generic ZIP MIME types, any OpenDocument MIME type matched by prefix,
            // the Android package type, or a lowercased hit in ZipLike. Example: ".ODT" lowercases
            // to ".odt", which is in ZipLike, so it passes whatever the MIME table returns.
            if (MimeTypeMap.GetMimeType(ext).Equals("application/zip") ||
                MimeTypeMap.GetMimeType(ext).Equals("application/x-zip") ||
                MimeTypeMap.GetMimeType(ext).StartsWith("application/vnd.oasis.opendocument") ||
                MimeTypeMap.GetMimeType(ext).Equals("application/vnd.android.package-archive") ||
                ZipLike.Contains(ext.ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same extension-or-path normalization as IsZipType, then a case-insensitive
        /// match, so both "Setup.CAB" and ".cab" return true.
        /// </summary>
        public static bool IsCabType(string ext)
        {
            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);

            return ext.Equals(".cab", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The list covers every extension accepted by IsWimType and IsVMType, so a .vhd or .wim is
        /// true here as well as in the narrower check. Comparison is on the lowercased extension,
        /// so ".ISO" matches.
        /// </summary>
        public static bool IsISOType(string ext)
        {
            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);

            if (ext.ToLower().Equals(".iso") || ext.ToLower().Equals(".img") || ext.ToLower().Equals(".bin") ||
                ext.ToLower().Equals(".nrg") || ext.ToLower().Equals(".dmg") || ext.ToLower().Equals(".vhd") ||
                ext.ToLower().Equals(".vhdx") || ext.ToLower().Equals(".vmdk") || ext.ToLower().Equals(".xva") ||
                ext.ToLower().Equals(".vdi") || ext.ToLower().Equals(".wim") || ext.ToLower().Equals(".cmi"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike IsISOType, this does not derive an extension from a path. The argument itself
        /// must be the extension, so "install.wim" returns false while ".WIM" returns true.
        /// </summary>
        public static bool IsWimType(string ext)
        {
            return ext.ToLower().Equals(".wim");
        }

        /// <summary>
        /// Also expects a bare extension with its dot and matches it case-insensitively through
        /// ToLower.
        /// </summary>
        public static bool IsVMType(string ext)
        {
            if (ext.ToLower().Equals(".vhd") || ext.ToLower().Equals(".vhdx") || ext.ToLower().Equals(".vmdk") ||
                ext.ToLower().Equals(".xva") || ext.ToLower().Equals(".vdi"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The only type check here that returns false for null or blank input before StartsWith is
        /// reached; otherwise it normalizes like IsZipType.
        /// </summary>
        public static bool IsSqxType(string ext)
        {
            if (string.IsNullOrWhiteSpace(ext))
                return false;

            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);

            return ext.Equals(".sqx", StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Returns false when a self-containing nested ZIP is found, or when the score reaches 60
        /// with at least one .zip member; every other outcome returns true. A file that cannot be
        /// opened as a ZIP throws out of this method, because nothing here catches it.
        /// </summary>
        public static async Task<bool> ScanForBomb(string fName, Microsoft.UI.Xaml.XamlRoot xlRoot,
            bool showSafeResult = false, Func<dlgZipBombAlert, Task> showAlert = null)
        {
            // Utility helpers are neither the main window nor view models. They therefore provide
            // a per-caller UI boundary so security prompts reliably follow the command that requested them.
            async Task ShowAlert(dlgZipBombAlert alert)
            {
                // A caller-supplied showAlert takes over completely, and in that case the host
                // window is neither restored nor activated.
                if (showAlert != null)
                {
                    await showAlert(alert);
                    return;
                }

                // Without a delegate, the main window is first restored, brought to the front and
                // activated, so a minimized or background window does not hide the prompt.
                if (OperationEnvironment.Window() is WinUIEx.WindowEx hostWindow)
                {
                    hostWindow.Restore();
                    hostWindow.BringToFront();
                    hostWindow.Activate();
                }

                await alert.ShowAsync();
            }

            // Localized unit names from bytes to yottabytes, plural then singular. Both arrays
            // must keep the same nine-step order, because FormatSizeBigInteger indexes both with
            // one suffix index.
            string[] sSuffixes = new[] { StringUtils.GetResString("commonBytesPlural"),
                StringUtils.GetResString("commonKBPlural"), StringUtils.GetResString("commonMBPlural"),
                StringUtils.GetResString("commonGBPlural"), StringUtils.GetResString("commonTBPlural"),
                StringUtils.GetResString("commonPBPlural"), StringUtils.GetResString("commonEBPlural"),
                StringUtils.GetResString("commonZBPlural"), StringUtils.GetResString("commonYBPlural")};

            string[] pSuffixes = new[]{
                StringUtils.GetResString("commonBytesSingular"),StringUtils.GetResString("commonKBSingular"),
                StringUtils.GetResString("commonMBSingular"),StringUtils.GetResString("commonGBSingular"),
                StringUtils.GetResString("commonTBSingular"),StringUtils.GetResString("commonPBSingular"),
                StringUtils.GetResString("commonEBSingular"),StringUtils.GetResString("commonZBSingular"),
                StringUtils.GetResString("commonYBSingular")};

            // Accumulated risk score; the decision thresholds below are 40 and 60.
            // extractionMustBeBlocked stays false unless the final decision sets it.
            int score = 0;
            bool extractionMustBeBlocked = false;

            // This one ZipFile serves both passes: statistics first, then inflating nested .zip
            // members through GetInputStream. It must stay open until the second pass ends.
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new(fName))
            {
                // Histograms keyed by uncompressed size, rounded ratio and CRC, each counting how
                // many file entries share that key. Scoring uses their shared-key totals and their
                // distinct-key counts.
                Dictionary<long, int> squaredFileSize = new();
                Dictionary<double, int> squaredFileRatio = new();
                Dictionary<long, long> squaredCrc32 = new();

                int nestedZip = 0, sameSize = 0, sameRatio = 0;
                long sameCrc = 0;
                long GlobalUnpackedSize = 0;
                bool totalSizeOverflow = false;
                int nonEmptyFileCount = 0;
                int extremelyCompressedFileCount = 0;

                int fileCount = 0;
                // First pass. Directories are skipped and file entries are always counted, but the
                // size-based statistics include only entries whose declared sizes are
                // non-negative.
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry ent in zip)
                {
                    if (!ent.IsDirectory)
                    {
                        fileCount += 1;
                        if (ent.Size >= 0 && ent.CompressedSize >= 0)
                        {
                            try
                            {
                                // checked turns overflow into an exception, so the total pins at
                                // long.MaxValue instead of wrapping negative. Later entries then
                                // keep it pinned.
                                GlobalUnpackedSize = checked(GlobalUnpackedSize + ent.Size);
                            }
                            catch (OverflowException)
                            {
                                // ZIP64 metadata can advertise more data than a long can hold.
                                // Keep the largest representable total and force the high-risk branch.
                                GlobalUnpackedSize = long.MaxValue;
                                totalSizeOverflow = true;
                            }

                            var stFile = ent.Size;
                            // GetRatio gives the whole-number percentage saved; for example, 100
                            // packed bytes of 1,000 give 90. Entries compressed alike therefore
                            // fall into the same ratio bucket.
                            double stRatio = GetRatio(ent.CompressedSize, ent.Size);
                            var stCrc = ent.Crc;

                            if (stFile > 0)
                            {
                                nonEmptyFileCount += 1;
                                // Integer division, so the threshold is 1000:1 or better. Example:
                                // 1,073,741,824 bytes stored in 1,048,576 gives 1024 and counts. A
                                // zero compressed size never counts, which also avoids dividing by
                                // zero.
                                if (ent.CompressedSize > 0 && stFile / ent.CompressedSize >= 1000)
                                    extremelyCompressedFileCount += 1;
                            }

                            // Only members with a .zip extension, in any letter case, are treated
                            // as nested archives. A ZIP-based member with another extension is not
                            // inflated in the second pass.
                            if (Path.GetExtension(ent.Name).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                                nestedZip += 1;

                            if (squaredFileSize.ContainsKey(stFile))
                                squaredFileSize[stFile]++;
                            else
                                squaredFileSize[stFile] = 1;

                            if (squaredFileRatio.ContainsKey(stRatio))
                                squaredFileRatio[stRatio]++;
                            else
                                squaredFileRatio[stRatio] = 1;

                            if (squaredCrc32.ContainsKey(stCrc))
                                squaredCrc32[stCrc]++;
                            else
                                squaredCrc32[stCrc] = 1;
                        }
                    }
                }

                // Sums the members of every bucket holding more than one entry. Example: sizes 10,
                // 10, 10, 20, 30, 30 give 3 + 2 = 5, and the single 20 adds nothing.
                foreach (var syn in squaredFileSize)
                {
                    if (syn.Value > 1)
                        sameSize = sameSize + syn.Value;
                }

                foreach (var syn in squaredFileRatio)
                {
                    if (syn.Value > 1)
                        sameRatio = sameRatio + syn.Value;
                }

                foreach (var syn in squaredCrc32)
                {
                    if (syn.Value > 1)
                        sameCrc = sameCrc + syn.Value;
                }

                // A self-containing ZIP can make a nested child sample look statistically identical
                // to its parent. Detect that before it is promoted to a real container pair.
                bool repeatedNestedZipPayload = IsRepeatedNestedZipPayload(
                    fileCount, nestedZip, nonEmptyFileCount,
                    squaredFileSize.Count, squaredFileRatio.Count, squaredCrc32.Count);

                #region Get all risks zipped

                // PayloadSize is a BigInteger because it sums sizes declared deep inside nested
                // archives, which can exceed a long. DepthCount keeps the deepest level any nested
                // scan reached, including scans that later failed.
                int DepthCount = 0;
                BigInteger PayloadSize = 0;
                bool nestedScanIncomplete = false;
                bool uninspectedLargeHighlyCompressedNestedZip = false;

                bool recursiveZipQuine = false;
                // Created once per call and shared by every nested entry, so the budgets and the
                // fingerprint cache span the whole outer archive rather than each member.
                var nestedScanContext = new NestedZipScanContext();
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry fEntry in zip)
                {
                    if (repeatedNestedZipPayload)
                        break;

                    if (!fEntry.IsDirectory && fEntry.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        (int count, BigInteger size) = await Task.Run(() =>
                        {
                            // The synchronous recursion runs on the thread pool so the caller's
                            // thread is not held. Each task is awaited before the next entry
                            // starts, so the shared context is never used by two scans at once.
                            ScanNestedZip(zip, fEntry, 1, nestedScanContext, out int nestedDepth, out BigInteger nestedSize);
                            return (nestedDepth, nestedSize);
                        });
                        DepthCount = Math.Max(DepthCount, count);
                        // The quine marker is checked first because it is also negative and would
                        // otherwise be read as an ordinary incomplete scan.
                        if (size == NestedZipQuineMarker)
                        {
                            recursiveZipQuine = true;
                            break;
                        }

                        if (size < 0)
                        {
                            nestedScanIncomplete = true;
                            // An unmeasured member still raises the floor if it declares at least
                            // 64 MiB and a ratio of 10 or more. Example: 100 MiB declared and 50
                            // MiB packed gives ratio 50 and sets the flag.
                            uninspectedLargeHighlyCompressedNestedZip |= fEntry.Size >= 64L * 1024 * 1024 &&
                                GetRatio(fEntry.CompressedSize, fEntry.Size) >= 10;
                        }
                        else
                        {
                            PayloadSize += size;
                        }
                    }
                }

                // A self-containing nested ZIP skips all scoring: the file is flagged, a fixed
                // score of 99 is shown with the depth reached, and false is returned.
                if (recursiveZipQuine)
                {
                    dlgZipBombAlert quineAlert = new();
                    quineAlert.XamlRoot = xlRoot;
                    quineAlert.score = 99;
                    quineAlert.msgReport = string.Format(StringUtils.GetResString("dlgZipBombAlertQuineReport"),
                        DepthCount);
                    quineAlert.msgDecision = StringUtils.GetResString("dlgZipBombAlertQuineDecision");
                    OperationEnvironment.SecurityAttention(fName);
                    await ShowAlert(quineAlert);
                    return false;
                }

                // DepthCount stays 1 when the nested .zip members hold no .zip members of their
                // own, so this branch needs at least two levels of nesting. A single nested level
                // is scored with the flat model.
                bool foundNestedZips = DepthCount >= 2;
                if (foundNestedZips)
                {
                    //found nested archives
                    if (nestedZip is >= 4 and < 16)
                        score = score + 5;
                    else if (nestedZip >= 16)
                        score = score + 11;

                    // These tests add points when the number of nested .zip members equals the
                    // count of entries in duplicate CRC or size buckets. Example: 16 nested copies
                    // sharing one CRC and size, depth 6 and a 2 GiB payload score 11 + 11 + 11 +
                    // 33 + 33 = 99.
                    if (nestedZip == sameCrc)
                        score = score + 11;

                    if (nestedZip == sameSize)
                        score = score + 11;

                    if (DepthCount is >= 2 and < 6)
                        score = score + 15;
                    else if (DepthCount >= 6)
                        score = score + 33;

                    if (PayloadSize >= 1L * 1024 * 1024 && PayloadSize < 1L * 1024 * 1024 * 1024)
                        score = score + 15;

                    else if (PayloadSize >= 1L * 1024 * 1024 * 1024)
                        score = score + 33;
                }
                else
                {
                    // A single ordinary ZIP can also wildly exaggerate a tiny identical payload.
                    // Score its threshold crossings cumulatively before the absolute size checks.
                    score += ScoreFlatZipBombRisk(sameCrc, sameSize, sameRatio, GlobalUnpackedSize);
                }

                // Floors that apply to both branches. Math.Max only raises the score, so 32 GiB
                // guarantees 80, 10 GiB or an overflowed declared total guarantees 60, and 4 GiB
                // guarantees 40.
                if (PayloadSize >= 32L * 1024 * 1024 * 1024)
                    score = Math.Max(score, 80);
                else if (PayloadSize >= 10L * 1024 * 1024 * 1024 || totalSizeOverflow)
                    score = Math.Max(score, 60);
                else if (PayloadSize >= 4L * 1024 * 1024 * 1024)
                    score = Math.Max(score, 40);

                // Fires only when every non-empty file is compressed 1000:1 or better and the
                // declared total reaches 1 GiB. An archive with no non-empty files never
                // qualifies.
                bool hugeTotalHighlyCompressedEntries = nonEmptyFileCount > 0 &&
                    nonEmptyFileCount == extremelyCompressedFileCount &&
                    GlobalUnpackedSize >= 1L * 1024 * 1024 * 1024;
                if (hugeTotalHighlyCompressedEntries)
                    score = Math.Max(score, 60);

                if (uninspectedLargeHighlyCompressedNestedZip)
                    score = Math.Max(score, 40);

                // When a nested member could not be measured and nothing else reached 40, the
                // score is set to exactly 20, even if it was lower. The report then says the
                // nested archives were not estimated.
                bool cappedUncertainNestedArchives = nestedScanIncomplete && score < 40;
                if (cappedUncertainNestedArchives)
                    score = 20; // Suspicious, but not enough evidence to justify UI action warnings.

                // Applied last, so no floor or cap can lower the repeated-payload verdict.
                if (repeatedNestedZipPayload)
                    score = 99;

                // A payload figure is printed only when it is a complete sum: not after a failed
                // nested scan, a pinned overflow total, or a skipped second pass.
                bool shouldShowPayloadSize = !nestedScanIncomplete && !totalSizeOverflow &&
                    !repeatedNestedZipPayload;
                #endregion

                #region Messages

                // The repeated-payload notice and the nested count come first. The three duplicate
                // counters follow and are shown even when zero.
                string resultPrev = string.Empty;

                if (repeatedNestedZipPayload)
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertRepeatedNestedPayload") + "\n";

                if (nestedZip > 0)
                    resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertNestedZipsCount"), nestedZip) + "\n";

                resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertSameCrcFiles"), sameCrc) + "\n";
                resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertSameSize"), sameSize) + "\n";
                resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertSameRatio"), sameRatio) + "\n";

                if (hugeTotalHighlyCompressedEntries)
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertExtremeCompression") + "\n";

                if (foundNestedZips)
                {
                    //found nested archives
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertMultipleLevels") + "\n";
                    resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertDepthLevels"), DepthCount) + "\n";
                    if (shouldShowPayloadSize)
                        resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertPayloadSize"), PayloadSize,
                            FormatSizeBigInteger(PayloadSize, sSuffixes, pSuffixes)) + "\n";
                }
                else
                {
                    //single file result
                    if (nestedZip == 0)
                        resultPrev += StringUtils.GetResString("dlgZipBombAlertSimpleFiles") + "\n";

                    if (shouldShowPayloadSize)
                    {
                        // In this branch PayloadSize is positive only when first-level nested .zip
                        // members were inflated. Otherwise the outer archive's declared total is
                        // shown, and FormatSize gives an empty string for zero.
                        if (PayloadSize > 0)
                            resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertPayloadSize"), PayloadSize,
                                FormatSizeBigInteger(PayloadSize, sSuffixes, pSuffixes)) + "\n";
                        else
                            resultPrev += string.Format(StringUtils.GetResString("dlgZipBombAlertDecompressedSize"),
                                FormatSize(Convert.ToInt64(GlobalUnpackedSize), sSuffixes, pSuffixes)) + "\n";
                    }
                }

                // Separates a capped score, where nested archives were not estimated, from an
                // incomplete scan whose other evidence already reached 40 or more.
                if (nestedScanIncomplete)
                    resultPrev += StringUtils.GetResString(cappedUncertainNestedArchives
                        ? "dlgZipBombAlertNestedArchivesNotEstimated"
                        : "dlgZipBombAlertIncompleteScan") + "\n";


                string detEnd = string.Empty;
                #endregion



                Console.WriteLine("Score: " + score.ToString() + "%");

                //block all actions
                extractionMustBeBlocked = score >= 60 && nestedZip > 0;

                if (score < 40)
                    detEnd = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision1"), fName);
                else if (score < 60)
                    detEnd = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision2"), fName);
                else
                    detEnd = string.Format(StringUtils.GetResString("dlgZipBombAlertDecision4"), fName);

                // One line is appended for scores of 40 or more: blocked when the score is 60+ and
                // .zip members exist, uncertain-but-allowed for 40 to 59, and
                // high-score-without-nesting otherwise.
                if (extractionMustBeBlocked)
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertExtractionDisabled") + "\n";
                else if (score >= 40 && score < 60)
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertUncertainExtractionAllowed") + "\n";
                else if (score >= 60)
                    resultPrev += StringUtils.GetResString("dlgZipBombAlertHighScoreWithoutNestedArchives") + "\n";

                // Below 40, the method returns true without a dialog unless showSafeResult asks
                // for one. From 40 to 59, the report goes to SecurityWarning and true is returned.
                // At 60 or more, the file is flagged and the dialog follows.
                if (score < 40)
                {
                    if (!showSafeResult)
                        return true;
                }
                else if (score < 60)
                {
                    OperationEnvironment.SecurityWarning(score, detEnd, resultPrev);
                    return true;
                }
                else if (score >= 60)
                {
                    OperationEnvironment.SecurityAttention(fName);
                }
                var alertDialog = new dlgZipBombAlert();
                alertDialog.XamlRoot = xlRoot;
                alertDialog.score = score;
                alertDialog.msgReport = resultPrev;
                alertDialog.msgDecision = detEnd;
                await ShowAlert(alertDialog);
            }

            // Only a high score with nested .zip members blocks extraction; high scores without
            // them are reported but still allowed.
            return !extractionMustBeBlocked;
        }

        /// <summary>
        /// Per-scan budget shared by the ScanNestedZip calls for one outer archive. It has no
        /// locking, so it relies on ScanForBomb awaiting each nested scan before starting the next.
        /// </summary>
        private sealed class NestedZipScanContext
        {
            /// <summary>
            /// Counts cache misses that passed the size checks. The 513th registration fails and
            /// turns its member into an unknown (-1) result.
            /// </summary>
            private const int MaximumArchiveNodes = 512;
            // Caps the aggregate number of bytes decompressed across all nested archives of one scan.
            private const long MaximumTotalBytesToInspect = 256L * 1024 * 1024;
            /// <summary>
            /// The stopwatch starts when the context is constructed, so the five seconds cover the
            /// whole nested scan, including reads of members that later fail.
            /// </summary>
            private static readonly TimeSpan MaximumScanDuration = TimeSpan.FromSeconds(5);

            private readonly Stopwatch stopwatch = Stopwatch.StartNew();
            private int archiveNodes;
            private long inspectedBytes;

            /// <summary>
            /// Maps the SHA-256 hex fingerprint of an inflated member to its payload sum and the
            /// depth below it. Identical children reached through different parents are then
            /// expanded only once.
            /// </summary>
            public Dictionary<string, (BigInteger Payload, int RelativeDepth)> Cache { get; } =
                new(StringComparer.Ordinal);

            /// <summary>
            /// The node count rises before any check, and the bytes stay counted even when refused.
            /// Example: with 200 MiB registered, a 60 MiB member makes 260 MiB and fails.
            /// </summary>
            public bool TryRegisterArchive(long archiveSize)
            {
                archiveNodes++;
                if (archiveNodes > MaximumArchiveNodes || stopwatch.Elapsed > MaximumScanDuration)
                    return false;

                try { inspectedBytes = checked(inspectedBytes + archiveSize); }
                catch (OverflowException) { return false; }
                return inspectedBytes <= MaximumTotalBytesToInspect;
            }

            /// <summary>
            /// Checked while a member is still being read, before it is registered. Example: with
            /// 250 MiB registered, reading stops once the current member would pass 6 MiB.
            /// </summary>
            public bool CanContinueReading(long bytesReadForCurrentArchive) =>
                stopwatch.Elapsed <= MaximumScanDuration &&
                bytesReadForCurrentArchive <= MaximumTotalBytesToInspect - inspectedBytes;
        }

        /// <summary>
        /// True only for at least four file entries that are all .zip, all non-empty, and share one
        /// size, one ratio and one CRC. Example: four identical 5,000-byte child archives qualify;
        /// three do not.
        /// </summary>
        internal static bool IsRepeatedNestedZipPayload(int fileCount, int nestedZipCount,
            int nonEmptyFileCount, int distinctSizes, int distinctRatios, int distinctCrcs)
        {
            return fileCount >= 4 && nestedZipCount == fileCount && nonEmptyFileCount == fileCount &&
                distinctSizes == 1 && distinctRatios == 1 && distinctCrcs == 1;
        }

        // Flat ZIPs need a risk-specific model: identical compressed ratios are expected in text
        // and executable archives, while repeated stored payloads are what create dangerous user
        // expectations. Score repetition and absolute payload independently so either signal alone
        // can raise the alert.
        internal static int ScoreFlatZipBombRisk(long sameCrc, int sameSize, int sameRatio,
            long unpackedSize)
        {
            // Each repetition counter adds 5 from 4 duplicates and 10 from 8. Example: 8, 8, 8 and
            // 12 GiB give 10 + 10 + 10 + 15 + 60 = 105; the same 12 GiB with no repetition gives
            // 15.
            int score = 0;
            // Repetition means four or more entries sharing a CRC or a size. It gates the ratio
            // bonus, the equality marker and the larger size increments.
            bool hasRepeatedSize = sameCrc >= 4 || sameSize >= 4;

            if (sameCrc >= 4)
                score += sameCrc < 8 ? 5 : 10;
            if (sameSize >= 4)
                score += sameSize < 8 ? 5 : 10;

            // Ratio alone is already a property of common text/code archives, so corroborate it
            // with a repeated compressed size or CRC before applying its modest extra risk.
            if (hasRepeatedSize && sameRatio >= 4)
                score += sameRatio < 8 ? 5 : 10;

            // The classic stored-entry expansion shape: one declared CRC/size/ratio shared by
            // every repeated entry adds a fixed, non-escalating marker.
            if (hasRepeatedSize && sameCrc == sameRatio && sameRatio == sameSize)
                score += 15;

            // Only the highest size threshold crossed adds points.
            if (unpackedSize >= 32L * 1024 * 1024 * 1024)
                score += hasRepeatedSize ? 80 : 20;
            else if (unpackedSize >= 10L * 1024 * 1024 * 1024)
                score += hasRepeatedSize ? 60 : 15;
            else if (unpackedSize >= 4L * 1024 * 1024 * 1024)
                score += hasRepeatedSize ? 40 : 10;

            return score;
        }

        /// <summary>
        /// Distinct from the generic -1 failure value. This marker means a member repeats an
        /// ancestor or has the self-replicating layout, and it stops all further scanning.
        /// </summary>
        private static readonly BigInteger NestedZipQuineMarker = new BigInteger(-2);

        #region SharpZipLib: nested payload size
        /// <summary>
        /// Entry point for a direct child of the outer archive. It starts a fresh ancestor set, so
        /// cycles are detected along a single path.
        /// </summary>
        private static BigInteger ScanNestedZip(ICSharpCode.SharpZipLib.Zip.ZipFile sourceZip,
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry, int depth, NestedZipScanContext context,
            out int depthCount, out BigInteger payloadSize)
        {
            return ScanNestedZip(sourceZip, entry, depth, context,
                new HashSet<string>(StringComparer.Ordinal), out depthCount, out payloadSize);
        }

        /// <summary>
        /// Returns the summed declared uncompressed size of everything inside the member, -1 when
        /// it cannot be fully measured, or the quine marker. payloadSize always equals the return
        /// value.
        /// </summary>
        private static BigInteger ScanNestedZip(ICSharpCode.SharpZipLib.Zip.ZipFile sourceZip,
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry, int depth, NestedZipScanContext context,
            HashSet<string> ancestorFingerprints, out int depthCount, out BigInteger payloadSize)
        {
            depthCount = depth;
            payloadSize = BigInteger.Zero;

            // Protect GUI/preset worker threads from recursive or oversized nested metadata.
            // An uninspectable member is unknown risk, never an empty trusted payload.
            if (depth >= MaximumNestedZipDepth || entry.IsCrypted ||
                entry.Size > MaximumNestedZipBytesToInspect)
            {
                payloadSize = -1;
                return -1;
            }

            try
            {
                using Stream s = sourceZip.GetInputStream(entry);
                using MemoryStream ms = new();

                // Rent may hand back a larger array, and Read fills up to its full length.
                byte[] buffer = ArrayPool<byte>.Shared.Rent(81920);
                try
                {
                    // Use the actually decompressed stream length; the ZIP entry may use zip64
                    // and declare a compressed size greater than Int32.MaxValue even for small data.
                    int read;
                    while ((read = s.Read(buffer)) > 0)
                    {
                        // Written as a subtraction so the comparison cannot overflow. Both limits
                        // are checked before writing, so the stream never grows past 128 MiB or
                        // the remaining shared budget.
                        if (ms.Length > MaximumNestedZipBytesToInspect - read ||
                            !context.CanContinueReading(ms.Length + read))
                        {
                            payloadSize = -1;
                            return -1;
                        }
                        ms.Write(buffer, 0, read);
                    }
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(buffer);
                }

                // Hash the payload itself rather than its parent/path. This detects every distinct
                // wrapper around one repeated child while the memo stays bounded by decompressed
                // nested content, avoiding the explosion of a full recursive-tree expansion.
                string fingerprint = Convert.ToHexString(SHA256.HashData(ms.ToArray()));
                // A member identical to one of its own ancestors is reported with the quine
                // marker, without being cached or opened.
                if (ancestorFingerprints.Contains(fingerprint))
                {
                    payloadSize = NestedZipQuineMarker;
                    return NestedZipQuineMarker;
                }

                // A hit adds the stored relative depth to the current depth and does not spend the
                // node or byte budget again.
                if (context.Cache.TryGetValue(fingerprint, out var cached))
                {
                    depthCount = depth + cached.RelativeDepth;
                    payloadSize = cached.Payload;
                    return payloadSize;
                }

                // Cache misses count against the same per-scan budget as successful expansions.
                if (!context.TryRegisterArchive(ms.Length))
                {
                    payloadSize = -1;
                    return -1;
                }

                // Only ancestors may close a cycle; memoizing an aborted visit would be unsound.
                ancestorFingerprints.Add(fingerprint);

                // Members whose local metadata declares more data than the central directory
                // are summed by their local (possibly ZIP64) sizes.
                ms.Position = 0;
                // When raw headers show overlapping or repeated members, that estimate replaces
                // the entry-by-entry sum and nothing below is opened. The cache stores it with
                // relative depth 0.
                if (TryGetOverlappingZipPayload(ms, out BigInteger overlappingPayloadSize))
                {
                    payloadSize = overlappingPayloadSize;
                    context.Cache[fingerprint] = (payloadSize, 0);
                    return payloadSize;
                }

                ms.Position = 0;
                // Unlike the overlapping case, this result is not cached; the marker propagates up
                // and ends the outer scan.
                if (IsSelfReplicatingZip(ms))
                {
                    // A repeated central-directory member that is itself a ZIP would recursively
                    // materialize an ever larger child. Treat this as the same self-containing
                    // nested-ZIP denial-of-service shape regardless of its declared sizes.
                    payloadSize = NestedZipQuineMarker;
                    return NestedZipQuineMarker;
                }

                ms.Position = 0;
                using ICSharpCode.SharpZipLib.Zip.ZipFile zip = new(ms);
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry e in zip)
                {
                    if (!e.IsDirectory && e.Size >= 0)
                    {
                        if (e.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            int nestedDepth;
                            // Each child gets a copy of the ancestor set. Siblings never see each
                            // other's fingerprints, so identical siblings go through the cache
                            // instead of being flagged as cycles.
                            ScanNestedZip(zip, e, depth + 1, context,
                                new HashSet<string>(ancestorFingerprints, StringComparer.Ordinal),
                                out nestedDepth, out BigInteger b);
                            depthCount = Math.Max(depthCount, nestedDepth);
                            // Checked before the negative test because the marker is also
                            // negative.
                            if (b == NestedZipQuineMarker)
                            {
                                payloadSize = NestedZipQuineMarker;
                                return NestedZipQuineMarker;
                            }

                            // One unmeasured grandchild makes the whole member unknown, and this
                            // partial result is not cached.
                            if (b < 0)
                            {
                                payloadSize = -1;
                                return -1;
                            }

                            payloadSize += b;
                        }
                        else
                        {
                            // Ordinary members add their declared size without being inflated.
                            payloadSize += e.Size;
                        }
                    }
                }

                // Depth is stored relative to this member. Example: scanned at depth 1 with its
                // deepest child at 3, it stores 2, and a later hit at depth 2 reports 4.
                context.Cache[fingerprint] = (payloadSize, depthCount - depth);
                return payloadSize;
            }
            catch (Exception)
            {
                // Any failure while inspecting the member is unknown risk, not evidence of a huge result.
                payloadSize = -1;
                // depthCount keeps whatever deepest level was recorded before the failure.
                return -1;
            }
        }

        /// <summary>
        /// Reads the raw headers of an inflated member. It reports whether at least two
        /// central-directory members point at local headers whose declared uncompressed size equals
        /// the member's own length.
        /// </summary>
        private static bool IsSelfReplicatingZip(MemoryStream archiveStream)
        {
            byte[] data = archiveStream.ToArray();
            if (data.Length < 22)
                return false;

            // Locate the End of Central Directory in the last possible ZIP archive comment window.
            int eocd = -1;
            // Scans backwards from the last position where the 22-byte end-of-central-directory
            // record fits, across the 65,535-byte comment it allows. The first signature found
            // from the end wins.
            for (int i = data.Length - 22; i >= Math.Max(0, data.Length - 65557); i--)
            {
                if (BitConverter.ToUInt32(data, i) == 0x06054B50) { eocd = i; break; }
            }
            if (eocd < 0 || eocd + 22 > data.Length)
                return false;

            // The record holds the entry count at offset 10 and the central-directory start at
            // offset 16. Fewer than two entries cannot form the repeated shape.
            ushort count = BitConverter.ToUInt16(data, eocd + 10);
            uint centralOffset = BitConverter.ToUInt32(data, eocd + 16);
            if (count < 2 || centralOffset >= data.Length)
                return false;

            int offset = (int)centralOffset;
            int identicalZipEntries = 0;
            // Each central header is 46 fixed bytes, followed by name, extra and comment fields
            // whose lengths sit at offsets 28, 30 and 32. Any header that fails to parse ends the
            // check with false.
            for (int i = 0; i < count; i++)
            {
                if (offset < 0 || offset + 46 > data.Length ||
                    BitConverter.ToUInt32(data, offset) != 0x02014B50)
                    return false;

                ushort nameLength = BitConverter.ToUInt16(data, offset + 28);
                ushort extraLength = BitConverter.ToUInt16(data, offset + 30);
                ushort commentLength = BitConverter.ToUInt16(data, offset + 32);
                uint localOffset = BitConverter.ToUInt32(data, offset + 42);

                // The local header must fit its 30 fixed bytes and start with the local-file
                // signature. Its 32-bit uncompressed size sits at offset 22.
                if (localOffset > data.Length - 30 ||
                    BitConverter.ToUInt32(data, (int)localOffset) != 0x04034B50)
                    return false;

                if (BitConverter.ToUInt32(data, (int)localOffset + 22) == data.Length)
                    identicalZipEntries++;

                offset += 46 + nameLength + extraLength + commentLength;
            }

            return identicalZipEntries >= 2;
        }

        /// <summary>
        /// Detects two layouts and returns false when neither applies or a central header is
        /// malformed. The first is two or more members whose local size exceeds the central size;
        /// their local sizes are summed. The second is central entries sharing one unparsable local
        /// offset; it is estimated by multiplication.
        /// </summary>
        private static bool TryGetOverlappingZipPayload(MemoryStream archiveStream,
            out BigInteger payloadSize)
        {
            payloadSize = BigInteger.Zero;
            byte[] data = archiveStream.ToArray();
            if (data.Length < 22)
                return false;

            int eocd = -1;
            for (int i = data.Length - 22; i >= Math.Max(0, data.Length - 65557); i--)
            {
                if (BitConverter.ToUInt32(data, i) == 0x06054B50) { eocd = i; break; }
            }
            if (eocd < 0)
                return false;

            ushort entryCount = BitConverter.ToUInt16(data, eocd + 10);
            // The central-directory start is read unsigned and cast. A value past int.MaxValue
            // turns negative and fails the loop's bounds test.
            int offset = (int)BitConverter.ToUInt32(data, eocd + 16);
            int centralEnd = offset;
            int overlappingMembers = 0;

            // Compare each member's local (possibly ZIP64) size with its central-directory size.
            // Members whose local header cannot be read are counted by their header offset.
            var localHeaderReferences = new Dictionary<uint, int>();
            for (int i = 0; i < entryCount; i++)
            {
                if (offset < 0 || offset + 46 > data.Length ||
                    BitConverter.ToUInt32(data, offset) != 0x02014B50)
                    return false;

                uint centralUncompressedSize = BitConverter.ToUInt32(data, offset + 24);
                ushort nameLength = BitConverter.ToUInt16(data, offset + 28);
                ushort extraLength = BitConverter.ToUInt16(data, offset + 30);
                ushort commentLength = BitConverter.ToUInt16(data, offset + 32);
                uint localHeaderOffset = BitConverter.ToUInt32(data, offset + 42);
                if (localHeaderOffset <= data.Length - 30 &&
                    BitConverter.ToUInt32(data, (int)localHeaderOffset) == 0x04034B50)
                {
                    ushort localNameLength = BitConverter.ToUInt16(data, (int)localHeaderOffset + 26);
                    ushort localExtraLength = BitConverter.ToUInt16(data, (int)localHeaderOffset + 28);
                    int localExtraStart = (int)localHeaderOffset + 30 + localNameLength;

                    // Starts from the 32-bit local size. It is replaced by the 64-bit first field
                    // of a ZIP64 extra block (header ID 1) when that block holds at least 8 bytes.
                    ulong uncompressedSize = BitConverter.ToUInt32(data, (int)localHeaderOffset + 22);

                    int extraOffset = localExtraStart;
                    int extraEnd = localExtraStart + localExtraLength;
                    while (extraOffset + 4 <= extraEnd && extraEnd <= data.Length)
                    {
                        ushort headerId = BitConverter.ToUInt16(data, extraOffset);
                        ushort dataSize = BitConverter.ToUInt16(data, extraOffset + 2);
                        if (extraOffset + 4 + dataSize > extraEnd)
                            return false;

                        if (headerId == 0x0001 && dataSize >= 8)
                        {
                            uncompressedSize = BitConverter.ToUInt64(data, extraOffset + 4);
                            break;
                        }
                        extraOffset += 4 + dataSize;
                    }

                    // Only members whose local size exceeds the central size count, and only their
                    // local sizes are summed.
                    if (uncompressedSize > centralUncompressedSize)
                    {
                        overlappingMembers++;
                        payloadSize += (BigInteger)uncompressedSize;
                    }
                }
                else
                {
                    // Offsets that fail the bounds or signature test are tallied by value, so
                    // repeated references to one offset can be found below.
                    localHeaderReferences.TryGetValue(localHeaderOffset, out int references);
                    localHeaderReferences[localHeaderOffset] = references + 1;
                }

                offset += 46 + nameLength + extraLength + commentLength;
            }

            // One overlapping member is not enough. The caller reads payloadSize only when true is
            // returned.
            if (overlappingMembers >= 2)
                return true;

            // The highest number of central entries sharing one unparsable offset; below 2 there
            // is no repetition to multiply.
            int worstRepeat = localHeaderReferences.Count == 0 ? 0 : localHeaderReferences.Values.Max();
            if (worstRepeat < 2)
                return false;

            // Metadata-only variant: a member is physically present once but referenced by a
            // repeated central-directory entry. Multiply the first non-empty local payload
            // before the central directory by the worst repeat count.
            for (int i = 0; i <= centralEnd - 30; i++)
            {
                // Scans every byte position before the central directory for a local-file
                // signature and uses the first header with a readable, non-zero size.
                if (BitConverter.ToUInt32(data, i) != 0x04034B50)
                    continue;

                if (!TryReadLocalZipUncompressedSize(data, i, out ulong localUncompressedSize))
                    continue;
                if (localUncompressedSize == 0)
                    continue;

                // Example: a first local member declaring 1,000,000 bytes and an offset referenced
                // three times give 3,000,000.
                payloadSize = new BigInteger(localUncompressedSize) * worstRepeat;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bounds-checks one local header and its extra field, then yields the 32-bit size, or the
        /// ZIP64 size when present. It returns false only when the header or the extra field does
        /// not fit.
        /// </summary>
        private static bool TryReadLocalZipUncompressedSize(byte[] data, int localHeaderOffset,
            out ulong uncompressedSize)
        {
            uncompressedSize = 0;
            if (localHeaderOffset < 0 || localHeaderOffset + 30 > data.Length ||
                BitConverter.ToUInt32(data, localHeaderOffset) != 0x04034B50)
                return false;

            ushort localNameLength = BitConverter.ToUInt16(data, localHeaderOffset + 26);
            ushort localExtraLength = BitConverter.ToUInt16(data, localHeaderOffset + 28);
            int localExtraStart = localHeaderOffset + 30 + localNameLength;
            int localExtraEnd = localExtraStart + localExtraLength;
            if (localExtraStart < 0 || localExtraEnd < localExtraStart || localExtraEnd > data.Length)
                return false;

            uncompressedSize = BitConverter.ToUInt32(data, localHeaderOffset + 22);
            int extraOffset = localExtraStart;
            while (extraOffset + 4 <= localExtraEnd)
            {
                ushort headerId = BitConverter.ToUInt16(data, extraOffset);
                ushort dataSize = BitConverter.ToUInt16(data, extraOffset + 2);
                if (extraOffset + 4 + dataSize > localExtraEnd)
                    return false;
                if (headerId == 0x0001 && dataSize >= 8)
                {
                    uncompressedSize = BitConverter.ToUInt64(data, extraOffset + 4);
                    break;
                }
                extraOffset += 4 + dataSize;
            }

            return true;
        }
        #endregion

        #region Folders
        /// <summary>
        /// Creates this app's roaming application-data folder if needed and returns its path;
        /// CreateDirectory does nothing when the folder exists.
        /// </summary>
        public static string GetZGAppData()
        {
            string tPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElmeNex X Alpha");
            Directory.CreateDirectory(tPath);
            return tPath;
        }

        public static string GetDefaultFontName()
        {
            // Uses the system default font when the reported major OS version is 8 or lower, and a
            // fixed font name otherwise.
            return Environment.OSVersion.Version.Major <= 8 ? SystemFonts.DefaultFont.Name : "Segoe UI";
        }

        /// <summary>
        /// Example: 1,536 bytes gives floor(log1024 1536) = 1 and 1.5, printed as "1.5 KB". Zero
        /// returns an empty string before the logarithm, which would be negative infinity.
        /// </summary>
        public static string FormatSize(long fileSize, string[] sSuffixes, string[] pSuffixes)
        {
            if (fileSize == 0)
                return string.Empty;

            string[] SizeSuffixes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            int mag = (int)Math.Floor(Math.Log(fileSize, 1024));
            double adjustedSize = fileSize / Math.Pow(1024, mag);

            return string.Format("{0:0.##} {1}", adjustedSize, SizeSuffixes[mag]);
        }

        /// <summary>
        /// Integer-only counterpart for values beyond a long. A negative value prints as
        /// FormatSize(0), an empty string.
        /// </summary>
        private static string FormatSizeBigInteger(BigInteger fileSize, string[] sSuffixes, string[] pSuffixes)
        {
            if (fileSize < 0)
                return FormatSize(0L, sSuffixes, pSuffixes);

            int suffixIndex = 0;
            BigInteger unit = BigInteger.One;
            // Multiplies the unit by 1024 while the value holds at least one more unit, stopping
            // at the last suffix.
            while (suffixIndex < sSuffixes.Length - 1 && fileSize >= unit * 1024)
            {
                unit *= 1024;
                suffixIndex++;
            }

            BigInteger whole = fileSize / unit;
            // The fraction is truncated to two digits. Example: 1,610,612,736 bytes stops at
            // 1024^3, giving whole 1 and fraction 50, printed as 1.50 with the singular name.
            BigInteger fraction = (fileSize % unit) * 100 / unit;
            string suffix = whole == BigInteger.One ? pSuffixes[suffixIndex] : sSuffixes[suffixIndex];

            // A zero fraction prints no decimals. Otherwise the fraction is zero-padded, so 5
            // prints as .05, and the separator is a literal dot.
            return fraction == BigInteger.Zero
                ? $"{whole} {suffix}"
                : string.Format(CultureInfo.CurrentCulture, "{0}.{1:D2} {2}", whole, fraction, suffix);
        }

        #region SaveFile
        // Proxy for old F5Form.SaveFileDialog: suggested filename + file-type filters.
        // Returns the chosen path, or null if the user cancelled.
        public static async Task<string> SaveFilePath(List<Tuple<string, List<string>>> tFilters, Windows.Storage.Pickers.PickerLocationId idLocation = Windows.Storage.Pickers.PickerLocationId.Downloads
            , string suggestedFileName = null, string defaultFileExtension = null, string commitButtonText = null)
        {
            // Throws InvalidOperationException when no host window exists, because the picker is
            // bound to a window's AppWindow id.
            var picker = new Microsoft.Windows.Storage.Pickers.FileSavePicker((OperationEnvironment.Window() ?? throw new InvalidOperationException("No picker owner is available.")).AppWindow.Id)
            {
                SuggestedStartLocation = ConvertPickerLocationId(idLocation)
            };

            // Only overwrite when the caller supplied one; clearing the relevant fields can make UWP reject an invalid pair.
            if (!string.IsNullOrWhiteSpace(suggestedFileName))
                picker.SuggestedFileName = suggestedFileName;

            if (!string.IsNullOrWhiteSpace(defaultFileExtension))
                picker.DefaultFileExtension = defaultFileExtension;

            if (!string.IsNullOrWhiteSpace(commitButtonText))
                picker.CommitButtonText = commitButtonText;

            // A null filter list adds no file-type choices.
            foreach (var tFilter in tFilters ?? new List<Tuple<string, List<string>>>())
                picker.FileTypeChoices.Add(tFilter.Item1, tFilter.Item2);

            var file = await picker.PickSaveFileAsync();
            return file?.Path;
        }
        #endregion

        #region Location
        /// <summary>
        /// Maps each older picker location to the same-named value of the newer picker API. Any
        /// other value falls back to Unspecified.
        /// </summary>
        private static Microsoft.Windows.Storage.Pickers.PickerLocationId ConvertPickerLocationId(Windows.Storage.Pickers.PickerLocationId idLocation) => idLocation switch
        {
            Windows.Storage.Pickers.PickerLocationId.ComputerFolder => Microsoft.Windows.Storage.Pickers.PickerLocationId.ComputerFolder,
            Windows.Storage.Pickers.PickerLocationId.Desktop => Microsoft.Windows.Storage.Pickers.PickerLocationId.Desktop,
            Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary => Microsoft.Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary,
            Windows.Storage.Pickers.PickerLocationId.Downloads => Microsoft.Windows.Storage.Pickers.PickerLocationId.Downloads,
            Windows.Storage.Pickers.PickerLocationId.MusicLibrary => Microsoft.Windows.Storage.Pickers.PickerLocationId.MusicLibrary,
            Windows.Storage.Pickers.PickerLocationId.Objects3D => Microsoft.Windows.Storage.Pickers.PickerLocationId.Objects3D,
            Windows.Storage.Pickers.PickerLocationId.PicturesLibrary => Microsoft.Windows.Storage.Pickers.PickerLocationId.PicturesLibrary,
            Windows.Storage.Pickers.PickerLocationId.Unspecified => Microsoft.Windows.Storage.Pickers.PickerLocationId.Unspecified,
            Windows.Storage.Pickers.PickerLocationId.VideosLibrary => Microsoft.Windows.Storage.Pickers.PickerLocationId.VideosLibrary,
            _ => Microsoft.Windows.Storage.Pickers.PickerLocationId.Unspecified
        };
        #endregion

        /// <summary>
        /// Prefers the packaged app's local data folder. If ApplicationData cannot be used, it
        /// falls back to the directory of the program path from the command line.
        /// </summary>
        public static string GetZGAppFolder()
        {
            try
            {
                return ApplicationData.Current.LocalFolder.Path;
            }
            catch
            {
                return Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
            }
        }

        /// <summary>
        /// Downloads the dictionary list as text and writes it over dictionaries.json in the app
        /// folder. Request failures and non-success status codes land in the catch.
        /// </summary>
        public static async Task<bool> DownloadDictJson()
        {
            bool result = false;
            string jsonPath = Path.Combine(GetZGAppFolder(), "dictionaries.json");

            using (var client = NetUtils.CreateHttpClient())
            {
                try
                {
                    string url = "https://api.dictionary-source.example/dictionaries.php";

                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    string responseBody = await response.Content.ReadAsStringAsync();

                    File.WriteAllText(jsonPath, responseBody.ToString());
                }
                catch (Exception)
                {
                    result = false;
                }
                finally
                {
                    // Runs after success and failure alike and overrides the catch. The result is
                    // true whenever the file exists, including a copy from an earlier successful
                    // run.
                    result = File.Exists(jsonPath);
                }
            }

            return result;
        }
        #endregion

        #region Files
        /// <summary>
        /// Percentage of space saved, rounded to a whole number, with expansion made positive.
        /// Example: 1,500 packed from 1,000 gives -50, returned as 50. Zero in either size gives 0.
        /// </summary>
        public static double GetRatio(ulong PackSize, ulong OrigSize)
        {
            return OrigSize > 0 & PackSize > 0 ? Math.Abs(Math.Round((1 - (Convert.ToDouble(PackSize) / Convert.ToDouble(OrigSize))) * 100)) : 0;
        }

        /// <summary>
        /// Signed overload with the same formula, so negative sizes also give 0.
        /// </summary>
        public static double GetRatio(long PackSize, long OrigSize)
        {
            return OrigSize > 0 & PackSize > 0 ? Math.Abs(Math.Round((1 - (Convert.ToDouble(PackSize) / Convert.ToDouble(OrigSize))) * 100)) : 0;
        }

        #endregion

        /// <summary>
        /// Evaluated once at type initialization. .sqx is kept only if ReleaseChannel.SupportsSqx
        /// is true at that moment.
        /// </summary>
        public static string[] OpenFileFilters = new[] { ".zip",".7z",".rar",".exe",".xpi",".crx",".apk",".odt",".ods",".odp",".odg",".otg",".otp",
            ".odm",".odf",".odb",".ots",".ott",".oxt",".docx",".xlsx",".pptx",".cbz",".msi",".cab",".deb",".rpm",".lzh",".lha",
            ".sqx",".bz2",".z",".gz",".xz",".cpio",".dmg",".iso",".tar",".tz",".tgz",".taz",".tbz",".tbz2",".txz",".vhd",
            ".vhdx",".vdi",".xva",".vmdk",".vfd",".wim" }.Where(@extension =>
                ReleaseChannel.SupportsSqx || !@extension.Equals(".sqx", StringComparison.OrdinalIgnoreCase)).ToArray();

        /// <summary>
        /// Matched by IsZipType against a lowercased extension, so every entry must be lowercase
        /// and start with a dot.
        /// </summary>
        public static string[] ZipLike = new[] { ".zip", ".xpi", ".crx", ".apk", ".odt", ".ods", ".odp",
            ".odg", ".otg", ".otp", ".odm", ".odf", ".odb", ".ots", ".ott", ".oxt", ".docx", ".xlsx", ".pptx", ".cbz",
            ".mskin", ".wal", ".dsfz", ".wmz", ".pcv", ".sit",".bsz",".wsz",".pak"};



    }
}
