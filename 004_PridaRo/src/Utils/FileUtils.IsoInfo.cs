/*
 * Reads optical and virtual disk images with DiscUtils and either prints a report or returns a
 * single fact or byte array. LoadIsoInfo prints a localized console report in two stages. The
 * first stage lists file system details from a UDF or ISO 9660 reader over a raw file stream. The
 * second lists partitions and volumes from a VirtualDisk opened on the same path, and it calls
 * IsAppleDisc along the way. The other helpers each open the image again: they detect UDF, test
 * for or extract the El Torito boot image, read UDF boot code, read the first 512 bytes of a disk,
 * or strip a hyphenated suffix from a file name.
 */
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Partitions;
using DiscUtils.Streams;
using DiscUtils.Udf;
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace PridaRo.Utils
{
    internal static partial class FileUtils
    {/// <summary>
     /// Loads image file information.
     /// </summary>
     /// <param name="isoPath">Image file path.</param>
     /// <param name="DoShowDumps">Set to True to show image file info dump.</param>
     /// <param name="UseUTCTime">Set to True to use Coordinated Universal Time for file time settings.</param>
        public static async Task LoadIsoInfo(string isoPath, bool DoShowDumps = false, bool UseUTCTime = false)
        {
            // Builds the report in a fixed order: a header, then file system details from
            // whichever of UDF or ISO 9660 is detected first, then the virtual disk's partitions
            // and volumes. A UDF read failure or a disk that cannot be opened ends the method
            // early, so later sections print only when the earlier ones got that far.
            int columnWidth;
            var isoFileInfo = new FileInfo(isoPath);
            // The label width comes from a resource string, and int.Parse throws if that resource
            // is not an integer. Every property label below is right-aligned to this width with
            // PadLeft, so all values line up in one column.
            columnWidth = int.Parse(StringUtils.GetResString("vdPropCommonDiskInfoSectionPadding"));
            using FileStream isoStream = File.OpenRead(isoPath);
            {
                // The header is padded with dashes to 48 characters, so a 10-character title
                // becomes a 48-character ruled line.
                Console.WriteLine($"{StringUtils.GetResString("vdPropGenericHeader").PadRight(48, '-')}");
                // UDF is tested before ISO 9660, so an image carrying both is reported only as
                // UDF. If neither test matches, this section stays empty and control goes straight
                // to the virtual disk part.
                if (UdfReader.Detect(isoStream))
                {
                    try
                    {
                        // Build a UDF reader.
                        UdfReader isoReader = new UdfReader(isoStream);
                        // Counts files by enumerating recursively from the root, which walks every
                        // directory record before anything else is printed.
                        long nFiles = isoReader.GetFiles("", "*.*", SearchOption.AllDirectories).Count();
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropFiles").PadLeft(columnWidth)} {nFiles.ToString("N0")}");
                        long nDirs = isoReader.GetDirectories("", "*.*", SearchOption.AllDirectories).Count();
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropDirs").PadLeft(columnWidth)} {nDirs.ToString("N0")}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropFileSystem").PadLeft(columnWidth)} UDF");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropFriendlyName").PadLeft(columnWidth)} {isoReader.FriendlyName.ToString()}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropVolIdentifier").PadLeft(columnWidth)} {isoReader.VolumeLabel}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropIsWriteable").PadLeft(columnWidth)} {isoReader.CanWrite.ToString()}");
                        // The size is the length of the image file on the host, not a figure read
                        // from the file system. N0 formatting groups the digits, so 4700372992
                        // prints as 4,700,372,992 under a culture that uses commas.
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropSize").PadLeft(columnWidth)} {isoFileInfo.Length.ToString("N0")}");
                        // The times come from the host file's metadata, and UseUTCTime switches
                        // both the values and their labels to the UTC forms.
                        if (!UseUTCTime)
                        {
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropCreationTime").PadLeft(columnWidth)} {isoFileInfo.CreationTime}");
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropLastAccessTime").PadLeft(columnWidth)} {isoFileInfo.LastAccessTime}");
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropLastWriteTime").PadLeft(columnWidth)} {isoFileInfo.LastWriteTime}");
                        }
                        else
                        {
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropCreationTimeUtc").PadLeft(columnWidth)} {isoFileInfo.CreationTimeUtc}");
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropLastAccessTimeUtc").PadLeft(columnWidth)} {isoFileInfo.LastAccessTimeUtc}");
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropLastWriteTimeUtc").PadLeft(columnWidth)} {isoFileInfo.LastWriteTimeUtc}");
                        }
                        // A null result from ReadBootCode selects the "no boot code" message below
                        // instead of the dump.
                        var udfBootCode = isoReader.ReadBootCode();
                        if (udfBootCode != null)
                        {
                            Console.WriteLine("UDF Boot Code is available.");
                            if (DoShowDumps)
                            {
                                Console.WriteLine();
                                Console.WriteLine($"\t{StringUtils.GetResString("IsoPropBootImageDump")}");
                                // Wraps the boot code array in a stream so the same 16-byte row
                                // loop used for the El Torito image can read it.
                                using (MemoryStream biStream = new MemoryStream(udfBootCode))
                                {
                                    biStream.Seek(0, SeekOrigin.Begin);
                                    Console.WriteLine("\t######  0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F  0123456789ABCDEF");
                                    Console.WriteLine("\t------ -----------------------------------------------  ----------------");
                                    int address = 0;
                                    // Each pass prints one row: a six-digit hex offset, sixteen
                                    // two-digit hex bytes, then sixteen characters with control
                                    // bytes shown as dots. For example, bytes 0x41 0x0A at offset
                                    // 0x20 appear in row 000020 as "41 0A" and "A.".
                                    for (int i = 0; i < biStream.Length; i += 16)
                                    {
                                        // A fresh zeroed 16-byte buffer is allocated for every
                                        // row, and all 16 entries are printed.
                                        byte[] buffer = new byte[16];
                                        await biStream.ReadAsync(buffer);
                                        StringBuilder hexString = new StringBuilder();
                                        StringBuilder asciiString = new StringBuilder();
                                        for (int j = 0; j < buffer.Length; j++)
                                        {
                                            hexString.Append(buffer[j].ToString("X2") + " ");
                                            char c = (char)buffer[j];
                                            // Bytes are cast straight to char, so 0x80 to 0x9F
                                            // count as control codes and show as dots, while 0xA0
                                            // to 0xFF print as Latin-1 characters.
                                            asciiString.Append(char.IsControl(c) ? '.' : c);
                                        }
                                        Console.WriteLine("\t" + $"{address.ToString("X6")} {hexString.ToString()} {asciiString.ToString()}");
                                        // The offset advances by the buffer size, matching the
                                        // loop step of 16.
                                        address += buffer.Length;
                                    }
                                }
                            }
                        }
                        else
                            Console.WriteLine($"\t{StringUtils.GetResString("IsoPropNoUdfBootCode")}");
                    }
                    catch (Exception ex)
                    {
                        // Any exception from building or querying the UDF reader prints its
                        // message and returns, so the partition and volume sections are skipped
                        // for this image.
                        Console.WriteLine($"\t{StringUtils.GetResString("IsoPropOpenFailure")} {ex.Message}");
                        return;
                    }
                }
                else if (CDReader.Detect(isoStream))
                {
                    // Build an Dvd reader.
                    CDReader isoReader = new(isoStream, true);
                    // The reader above is created with its Joliet argument set to true. Unlike the
                    // UDF branch, this branch has no try, so a read error here propagates to the
                    // caller.
                    long nFiles = isoReader.GetFiles("", "*.*", SearchOption.AllDirectories).Count();
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropFiles").PadLeft(columnWidth)} {nFiles.ToString("N0")}");
                    long nDirs = isoReader.GetDirectories("", "*.*", SearchOption.AllDirectories).Count();
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropDirs").PadLeft(columnWidth)} {nDirs.ToString("N0")}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropVolIdentifier").PadLeft(columnWidth)} {isoReader.VolumeLabel}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropFileSystem").PadLeft(columnWidth)} ISO 9660");
                    // Maps the active variant to a localized name. A value outside these four
                    // cases prints no variant line.
                    switch (isoReader.ActiveVariant)
                    {
                        case Iso9660Variant.None:
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropIsoVariant").PadLeft(columnWidth)} {StringUtils.GetResString("IsoPropVariantNone")}");
                            break;
                        case Iso9660Variant.RockRidge:
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropIsoVariant").PadLeft(columnWidth)} {StringUtils.GetResString("IsoPropVariantRockRidge")}");
                            break;
                        case Iso9660Variant.Joliet:
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropIsoVariant").PadLeft(columnWidth)} {StringUtils.GetResString("IsoPropVariantJoliet")}");
                            break;
                        case Iso9660Variant.Iso9660:
                            Console.WriteLine($"{StringUtils.GetResString("IsoPropIsoVariant").PadLeft(columnWidth)} {StringUtils.GetResString("IsoPropVariantIso9660")}");
                            break;
                    }
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropIsWriteable").PadLeft(columnWidth)} {isoReader.CanWrite.ToString()}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropSize").PadLeft(columnWidth)} {isoFileInfo.Length.ToString("N0")}");
                    // Sector and cluster counts and sizes are printed as the ISO 9660 reader
                    // exposes them, each formatted with N0.
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropTotalSectors").PadLeft(columnWidth)} {isoReader.TotalSectors.ToString("N0")}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropSectorSize").PadLeft(columnWidth)} {isoReader.SectorSize.ToString("N0")}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropTotalClusters").PadLeft(columnWidth)} {isoReader.TotalClusters.ToString("N0")}");
                    Console.WriteLine($"{StringUtils.GetResString("IsoPropClusterSize").PadLeft(columnWidth)} {isoReader.ClusterSize.ToString("N0")}");
                    if (!UseUTCTime)
                    {
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropCreationTime").PadLeft(columnWidth)} {isoFileInfo.CreationTime}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropLastAccessTime").PadLeft(columnWidth)} {isoFileInfo.LastAccessTime}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropLastWriteTime").PadLeft(columnWidth)} {isoFileInfo.LastWriteTime}");
                    }
                    else
                    {
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropCreationTimeUtc").PadLeft(columnWidth)} {isoFileInfo.CreationTimeUtc}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropLastAccessTimeUtc").PadLeft(columnWidth)} {isoFileInfo.LastAccessTimeUtc}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropLastWriteTimeUtc").PadLeft(columnWidth)} {isoFileInfo.LastWriteTimeUtc}");
                    }
                    // Emulation, start and load segment are read only when the reader reports a
                    // boot image; otherwise a single "no boot image" message is printed.
                    if (isoReader.HasBootImage)
                    {
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropBootEmulation").PadLeft(columnWidth)} {isoReader.BootEmulation.ToString()}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropBootImageStart").PadLeft(columnWidth)} {isoReader.BootImageStart.ToString()}");
                        Console.WriteLine($"{StringUtils.GetResString("IsoPropBootLoadSegment").PadLeft(columnWidth)} {isoReader.BootLoadSegment.ToString()}");
                        if (DoShowDumps)
                        {
                            Console.WriteLine();
                            Console.WriteLine($"\t{StringUtils.GetResString("IsoPropBootImageDump")}");
                            // OpenBootImage yields a stream over the boot image, which is dumped
                            // in the same 16-byte row layout as the UDF boot code. The stream is
                            // disposed when the dump ends.
                            using (Stream biStream = isoReader.OpenBootImage())
                            {
                                // Rewinds before reading so the first row is at offset 000000.
                                biStream.Seek(0, SeekOrigin.Begin);
                                Console.WriteLine("\t######  0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F  0123456789ABCDEF");
                                Console.WriteLine("\t------ -----------------------------------------------  ----------------");
                                int address = 0;
                                for (int i = 0; i < biStream.Length; i += 16)
                                {
                                    byte[] buffer = new byte[16];
                                    await biStream.ReadAsync(buffer);
                                    StringBuilder hexString = new StringBuilder();
                                    StringBuilder asciiString = new StringBuilder();
                                    for (int j = 0; j < buffer.Length; j++)
                                    {
                                        hexString.Append(buffer[j].ToString("X2") + " ");
                                        char c = (char)buffer[j];
                                        asciiString.Append(char.IsControl(c) ? '.' : c);
                                    }
                                    Console.WriteLine("\t" + $"{address.ToString("X6")} {hexString.ToString()} {asciiString.ToString()}");
                                    address += buffer.Length;
                                }
                            }
                        }
                    }
                    else
                        Console.WriteLine($"\t{StringUtils.GetResString("IsoPropNoBootImage")}");
                }
            }

            // The second stage opens the image again by path as a VirtualDisk, separate from the
            // FileStream above, in order to list partitions and volumes.
            VirtualDisk? vDisk = null;
            try
            {
                vDisk = VirtualDisk.OpenDisk(isoPath, FileAccess.Read, false);

                // A null from OpenDisk prints an open-failure message, and an exception prints a
                // damaged-disk message. Both paths return before any partition output.
                if (vDisk == null)
                {
                    Console.WriteLine($"{StringUtils.GetResString("vdPropDiskOpenFailed")}");
                    return;
                }
            }
            catch
            {
                Console.WriteLine($"{StringUtils.GetResString("vdPropDiskDamaged")}");
                return;
            }
            Console.WriteLine($"");
            // IsAppleDisc opens the file again to look for Apple partition entries, and a match
            // only adds a one-line note.
            if (IsAppleDisc(isoPath))
                Console.WriteLine($"{StringUtils.GetResString("isoPropHfsImage")}");
            // From here headers use a fixed width of 48 and partition fields a width of 16,
            // instead of the resource-driven width.
            columnWidth = 48;
            Console.WriteLine($"{StringUtils.GetResString("vdPropPartitionsHeader").PadRight(columnWidth, '-')}");
            Console.WriteLine($"");
            if (vDisk.IsPartitioned)
            {
                // Prints the number of entries in the disk's partition table before the
                // per-partition blocks.
                Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsFound")} {vDisk.Partitions.Partitions.Count }");
                Console.WriteLine($"");
                // Partitions are numbered from 1 in the order the partition table lists them.
                int cnt = 1;
                foreach (PartitionInfo pi in vDisk.Partitions.Partitions)
                {
                    // Byte offsets are sector numbers times the disk sector size, and the end uses
                    // LastSector + 1, so it is the first byte past the partition. With FirstSector
                    // 2048, LastSector 4095 and 512-byte sectors, the start is 1,048,576 and the
                    // end is 2,097,152.
                    string? partitionStart = (pi.FirstSector * vDisk.SectorSize).ToString("N0").PadRight(16);
                    string? partitionEnd = ((pi.LastSector + 1) * vDisk.SectorSize).ToString("N0").PadRight(16);
                    string chsStart = "";
                    string chsEnd = "";
                    // Only BIOS partitions supply CHS start and end values. For any other
                    // partition type both CHS strings stay empty, and the lines show byte offsets
                    // alone.
                    if (pi as BiosPartitionInfo is BiosPartitionInfo)
                    {
                        chsStart = ((BiosPartitionInfo)pi!).Start.ToString();
                        chsEnd = ((BiosPartitionInfo)pi!).End.ToString();
                    }
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionNumber")} {cnt.ToString()}:");
                    // Prints the type name followed by the BIOS type byte as two hex digits, so a
                    // type byte of 7 shows as "07".
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsType").PadLeft(16)} {pi.TypeAsString} ({pi.BiosType.ToString("X2")})");
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsSector").PadLeft(16)} {pi.SectorCount.ToString("N0")}");
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsStart").PadLeft(16)} {partitionStart} {chsStart}");
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsEnd").PadLeft(16)} {partitionEnd} {chsEnd}");
                    cnt++;
                    Console.WriteLine($"");
                }
            }
            else
            {
                Console.WriteLine($"\t{StringUtils.GetResString("vdPropNoPartitions")}");
                Console.WriteLine();
            }
            // The outer try covers creating the VolumeManager and adding the disk. The two inner
            // tries mean that a failure while listing physical volumes still lets the logical
            // volume listing run, and every handler prints the same "no volumes" message.
            try
            {
                Console.WriteLine($"{StringUtils.GetResString("vdPropVolumesHeader").PadRight(columnWidth, '-')}");
                VolumeManager volMgr = new VolumeManager();
                volMgr.AddDisk(vDisk);
                try
                {
                    Console.WriteLine($"");
                    Console.WriteLine($"{StringUtils.GetResString("vdPropPhysicalVolumes").ToUpper()}");
                    Console.WriteLine($"");
                    // Each physical volume the manager reports gets an identity line followed by
                    // indented properties.
                    foreach (PhysicalVolumeInfo pvi in volMgr.GetPhysicalVolumes())
                    {
                        Console.WriteLine($"\t{pvi.Identity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropPartitionVolumeType")} {pvi.VolumeType}");
                        // The BIOS type appears both as two hex digits and as the DiscUtils
                        // descriptive name for that code.
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBiosType")} {pvi.BiosType:X2} [{BiosPartitionTypes.ToString(pvi.BiosType)}]");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolSize")} {pvi.Length.ToString("N0")}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskId")} {pvi.DiskIdentity}");
                        // The disk signature is padded to eight hex digits.
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskSig")} {pvi.DiskSignature:X8}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolPartition")} {pvi.PartitionIdentity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskGeometry")} {pvi.PhysicalGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropBiosGeometry")} {pvi.BiosGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFirstSector")} {pvi.PhysicalStartSector}");
                        Console.WriteLine($"");
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropNoVolumesFound")}");
                }
                try
                {
                    Console.WriteLine();
                    Console.WriteLine($"{StringUtils.GetResString("vdPropLogicalVolumes").ToUpper()}");
                    Console.WriteLine();
                    // Logical volumes are listed after the physical ones, and each one that did
                    // not fail is probed for file systems below.
                    foreach (LogicalVolumeInfo lvi in volMgr.GetLogicalVolumes())
                    {
                        Console.WriteLine($"\t{lvi.Identity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBiosType")} {lvi.BiosType:X2} [{BiosPartitionTypes.ToString(lvi.BiosType)}]");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolStatus")} {lvi.Status}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolSize")} {lvi.Length.ToString("N0")}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskGeometry")} {lvi.PhysicalGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropBiosGeometry")} {lvi.BiosGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFirstSector")} {lvi.PhysicalStartSector}");
                        // A failed logical volume is reported and skipped with continue, so file
                        // system detection and boot code dumps run only on volumes that did not
                        // fail.
                        if (lvi.Status == LogicalVolumeStatus.Failed)
                        {
                            Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFileSystems")} {StringUtils.GetResString("vdPropVolFailed")}");
                            Console.WriteLine();
                            continue;
                        }
                        // DetectFileSystems can return several candidates for one volume, and all
                        // their names are joined with commas. An empty result prints nothing after
                        // the label.
                        var systems = FileSystemManager.DetectFileSystems(lvi);
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFileSystems")} {string.Join(", ", systems)}");
                        Console.WriteLine();
                        // With dumps enabled, each detected file system is opened on the volume in
                        // turn and its boot code is printed. Failures are caught per file system,
                        // so the remaining ones are still tried.
                        if (DoShowDumps)
                        {
                            foreach (var system in systems)
                            {
                                Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBootCode")} {system.Name}");
                                try
                                {
                                    using (var fs = system.Open(lvi))
                                    {
                                        var bootCode = fs.ReadBootCode();
                                        if (bootCode != null)
                                        {
                                            Console.WriteLine("\t  ######  0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F  0123456789ABCDEF");
                                            Console.WriteLine("\t  ------ -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- --  ----------------");
                                            // Rows are cut from the array with Array.Copy, so the
                                            // final row holds only the remaining bytes. A 446-byte
                                            // boot code gives 27 full rows and a last row of 14
                                            // bytes at offset 0001B0.
                                            int BytesPerLine = 16;
                                            int address = 0;
                                            {
                                                int i = 0;
                                                while (i < bootCode.Length)
                                                {
                                                    // Math.Min limits the last row to the bytes that
                                                    // remain, so no copy runs past the end of the array.
                                                    int length = Math.Min(BytesPerLine, bootCode.Length - i);
                                                    var line = new byte[length];
                                                    Array.Copy(bootCode, i, line, 0, length);

                                                    // BitConverter.ToString gives hyphen-separated pairs
                                                    // such as "EB-3C-90", and replacing the hyphens
                                                    // yields "EB 3C 90".
                                                    var hexReps = BitConverter.ToString(line).Replace("-", " ");
                                                    var ascReps = new StringBuilder();

                                                    for (int j = 0; j < line.Length; ++j)
                                                    {
                                                        char c = (char)line[j];
                                                        ascReps.Append((char.IsControl(c) ? '.' : c));
                                                    }

                                                    Console.WriteLine("\t  " + $"{address.ToString("X6")} {hexReps}  {ascReps}");

                                                    // Address and index both step by the full row width,
                                                    // even after a short final row, where the index step
                                                    // only serves to end the loop.
                                                    address += BytesPerLine;
                                                    i += BytesPerLine;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolNoBootCode")}");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Prints the exception message from opening the file system or
                                    // reading its boot code, then moves on to the next file
                                    // system.
                                    Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBootCodeFail")} {ex.Message}");
                                }

                                Console.WriteLine();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropNoVolumesFound")}");
                }
            }
            catch
            {
               // Catches failures from creating the volume manager or adding the disk, and prints
               // the same message as the inner handlers.
               Console.WriteLine($"\t{StringUtils.GetResString("vdPropNoVolumesFound")}");
            }
            return;
        }
/// <summary>
/// Returns a clean file name based upon source name.
/// </summary>
/// <param name="inFile">Source file name.</param>
/// <returns>Clean name, undersources removed.</returns>
        public static string StripVirtualDiskPartsNumber(string inFile)
        {
            // The match starts at the first hyphen and lazily extends up to the position just
            // before the final extension, and that span is removed. "disk-s001.vmdk" becomes
            // "disk.vmdk", "a-b-c.vhd" becomes "a.vhd", and a name with no hyphen or no extension
            // is returned unchanged.
            string regexPattern = "-.*?(?=\\.\\w+$)";
            string result = Regex.Replace(inFile, regexPattern, string.Empty);
            return result;
        }
        /// <summary>
        /// Extract UDF image boot code.
        /// </summary>
        /// <param name="diskPath"></param>
        /// <returns>Bot code.</returns>
        public static async Task<byte[]> UdfExtractBootCode(string diskPath)
        {
            using FileStream isoStream = File.OpenRead(diskPath);
            using UdfReader isoReader = new UdfReader(isoStream);
            // Returns what ReadBootCode gives, which is null when the volume holds no boot code.
            // The reader and stream are disposed as the method exits, and any exception from
            // opening or parsing propagates to the caller.
            return isoReader.ReadBootCode();
        }
        /// <summary>
        /// Extract MBR sector from disk image.
        /// </summary>
        /// <param name="diskPath"></param>
        /// <returns>MBR code.</returns>
        public static byte[]? VirtualDiskExtractMbr(string diskPath)
        {
            byte[] bBootCode;
            try
            {
                // The image is opened read-only through whichever virtual disk format DiscUtils
                // recognizes, so the first sector comes from the disk's content stream, not from
                // the raw container file.
                var vDisk = VirtualDisk.OpenDisk(diskPath, FileAccess.Read, false);

                vDisk.Content.Position = 0;
                // ReadExactly needs all 512 bytes. A shorter disk, a null disk or any other
                // exception lands in the catch and yields null.
                bBootCode = StreamUtilities.ReadExactly(vDisk.Content, 512);

                vDisk.Dispose();
                return bBootCode;
            }
            catch
            {
                // For byte[]? the default is null, which tells the caller that no sector could be
                // read.
                return default;
            }
        }
        /// <summary>
        /// Parses a disk img file and return True if contains a bootabl Eltorito boot 
        /// catalog; otherwise False.
        /// </summary>
        /// <param name="diskPath">Source file path.</param>
        /// <returns>True if the image file has Bootable El Torito boot catalog;
        /// otherwise False</returns>
        public static bool IsoHasBootIMage(string diskPath)
        {
            try
            {
                using FileStream guessStream = new FileStream(diskPath, FileMode.Open, FileAccess.Read);
                // Building the reader parses the ISO 9660 descriptors, so a file that is not ISO
                // 9660 throws, and the catch turns that into false.
                CDReader isoReader = new CDReader(guessStream, true);
                if (isoReader.HasBootImage)
                    return true;
                else
                    return false;
            }
            catch
            {
                // Any failure, including an unopenable path, is reported as false.
                return false;
            }
        }
        /// <summary>
        /// Check existence of the UDF descriptors in a ISO image file.
        /// </summary>
        /// <param name="diskPath"></param>
        /// <returns>True if the image file contains UDF end or recognition descriptors;
        /// otherwise false.</returns>
        public static bool IsoUsesUdf(string diskPath)
        {
            using FileStream isoStream = File.OpenRead(diskPath);
            // Detection reads the stream, and an unopenable path throws to the caller instead of
            // returning false.
            return UdfReader.Detect(isoStream);
        }
        /// <summary>
        /// Extracts bootable image from an El Torito enabled image file.
        /// </summary>
        /// <param name="diskPath"></param>
        public static byte[]? IsoExtractBootImage(string diskPath)
        {
            try
            {
                using FileStream guessStream = new FileStream(diskPath, FileMode.Open, FileAccess.Read);
                CDReader isoReader = new CDReader(guessStream, true);
                using var imgStream = new MemoryStream();
                // Copies the whole boot image into memory and returns it as an array. Any
                // exception on the way, including one from an image without a boot entry, is
                // caught and yields null.
                isoReader.OpenBootImage().CopyTo(imgStream);
                var bImage = imgStream.ToArray();
                isoReader.Dispose();
                return bImage;
            }
            catch
            {
                return default;
            }
        }
        /// <summary>
        /// Returns True if the source disk is an ISO/R disk that uses HFS+ instead of
        /// ISO9660 File System.
        /// </summary>
        /// <param name="diskPath">Source file path.</param>
        /// <returns>Returns boolean True if the source disk is an ISO/R disk that uses HFS+ instead of
        /// ISO9660 File System; otherwise False.</returns>
        public static bool IsAppleDisc(string diskPath)
        {
            // Starts as false and is set to true by the first matching partition.
            bool bRetVal = false;
            using FileStream fileStream = File.OpenRead(diskPath);
            // Scans every partition table DiscUtils finds on the raw file, comparing each
            // partition's type name case-insensitively under the current culture.
            if (PartitionTable.IsPartitioned(fileStream))
                foreach (PartitionTable pt in PartitionTable.GetPartitionTables(fileStream))
                    foreach (PartitionInfo pi in pt.Partitions)
                        if (pi.TypeAsString.Equals("Apple_Free", StringComparison.CurrentCultureIgnoreCase) || pi.TypeAsString.Equals("Apple_Free", StringComparison.CurrentCultureIgnoreCase))
                        {
                            bRetVal = true;
                            // The break leaves only the innermost loop, so later tables are still
                            // scanned, but the flag is never reset and the result stays true.
                            break;
                        }
            return bRetVal;
        }
    }
}
