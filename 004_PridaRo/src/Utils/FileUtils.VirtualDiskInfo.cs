/*
 * Prints a console report for a virtual disk image, and adds helpers that look for .ttf and .otf
 * files inside WIM images and convert XML text to JSON. LoadVirtualDiskInfo opens the disk
 * read-only through DiscUtils, trying a related file name when the first open throws. It then
 * writes its sections in a fixed order: general properties, format headers chosen by file
 * extension, layers, content extents, the first sector, partitions and volumes. The DoShowDumps
 * flag adds extent lists and hex dumps of the first sector and of each detected file system's boot
 * code. All members are static parts of the partial FileUtils class.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Xml;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using PridaRo.Dialogs;
using PridaRo.Models;

namespace PridaRo.Utils
{
    internal static partial class FileUtils
    {
        /// <summary>
        /// Writes everything to Console and returns nothing; every label comes from
        /// StringUtils.GetResString. The disk object opened here is shared by every section below.
        /// The early returns, taken when no disk could be opened, print one message and skip the
        /// whole report. The header GUID, first sector and volume sections catch their own errors
        /// and keep printing, while errors elsewhere, such as in the format-specific headers, are
        /// not caught and leave the method.
        /// </summary>
        public static async Task LoadVirtualDiskInfo(string diskPath, bool DoShowDumps = false)
        {
            // Starts as null and is set by one of the two OpenDisk attempts below; foundSibling
            // records that the second attempt, on the derived path, was the one used.
            var diskInformation = default(DiscUtils.VirtualDisk);
            bool foundSibling = false;
            try
            {
                // The disk is opened read-only, and a null result is treated as a failed open: one
                // message is printed and the report stops.
                diskInformation = DiscUtils.VirtualDisk.OpenDisk(diskPath, FileAccess.Read, false);
                if (diskInformation is null)
                {
                    Console.WriteLine(StringUtils.GetResString("vdPropDiskOpenFailed"));
                    return;
                }
            }
            catch (Exception)
            {
                // When the first open throws, the code retries with a sibling path: the file name
                // returned by StripVirtualDiskPartsNumber, joined back to the original folder. If
                // that file exists, diskPath is replaced by it, so the extension switch and every
                // later section read the sibling rather than the file the caller passed.
                string lookFile = StripVirtualDiskPartsNumber(Path.GetFileName(diskPath));
                string getFile = Path.Combine(Path.GetDirectoryName(diskPath), lookFile);
                if (File.Exists(getFile))
                {
                    diskPath = getFile;
                    try
                    {
                        diskInformation = DiscUtils.VirtualDisk.OpenDisk(diskPath, FileAccess.Read, false);
                        foundSibling = true;
                    }
                    catch
                    {
                        Console.WriteLine(StringUtils.GetResString("vdPropDiskOpenFailed"));
                        return;
                    }
                }
                else
                {
                    // No sibling file exists, so the image is reported with the damaged-disk
                    // message instead of the open-failure one.
                    Console.WriteLine(StringUtils.GetResString("vdPropDiskDamaged"));
                    return;
                }
            }
            // The using declaration ties disposal to the end of the method, so every later
            // section, including the volume manager, can keep reading from this disk.
            using var diskHandle = diskInformation;

            if (foundSibling)
            {
                // Tells the user that the report describes the sibling found by the fallback, not
                // the path originally given.
                Console.WriteLine(StringUtils.GetResString("vdPropVdSparseOpen"));
            }

            // definizioni
            int headerPadding = 48;
            // The left padding width is read from a resource string and must parse as an integer;
            // otherwise int.Parse throws FormatException, which is not caught here. PadLeft
            // right-aligns each label to this width so the values line up in one column.
            // headerPadding (48) is the minimum width of each section title, filled with dashes by
            // PadRight, so a 10-character title gets 38 dashes.
            int HeaderPaddingLeft = int.Parse(StringUtils.GetResString("vdPropCommonDiskInfoSectionPadding"));

            // prepariamo l'intestazione vuota
            Console.WriteLine(StringUtils.GetResString("vdPropGenericHeader").PadRight(headerPadding, '-'));
            Console.WriteLine("");

            // 1) Informazioni generiche al disco
            Console.WriteLine(StringUtils.GetResString("vdPropCapacity").PadLeft(HeaderPaddingLeft) + " " + diskInformation.Capacity.ToString("N0"));
            Console.WriteLine($"{StringUtils.GetResString("vdPropGeometry").PadLeft(HeaderPaddingLeft)} {diskInformation.Geometry}");
            Console.WriteLine($"{StringUtils.GetResString("vdPropBiosGeometry").PadLeft(HeaderPaddingLeft)} {diskInformation.BiosGeometry}");
            Console.WriteLine(StringUtils.GetResString("vdPropSectorSize").PadLeft(HeaderPaddingLeft) + " " + diskInformation.SectorSize.ToString("N0"));
            // The disk signature prints as eight upper-case hex digits, zero-padded, so 0x1A2B
            // prints as 00001A2B.
            Console.WriteLine($"{StringUtils.GetResString("vdPropSignature").PadLeft(HeaderPaddingLeft)} {diskInformation.Signature:X8}");
            // Only a partitioned disk has a partition table to ask for a disk GUID.
            if (diskInformation.IsPartitioned)
            {
                try
                {
                    Console.WriteLine($"{StringUtils.GetResString("vdPropGuid").PadLeft(HeaderPaddingLeft)} {diskInformation.Partitions.DiskGuid}");
                }
                catch
                {
                    // diskInformation.Partitions non restituisce un valore assegnato: segnaliamo
                    Console.WriteLine(StringUtils.GetResString("vdPropGuid").PadLeft(HeaderPaddingLeft) + " No valid partition GUID found.");
                }
            }

            // qui controlliamo le info sul tipo di disco in uso: in base all'estensione mostriamo le intestazioni VHD/VHDX
            string fileExtension = Path.GetExtension(diskPath).ToLower();
            // The extension is lower-cased so .VHD and .vhd match, and it selects which
            // format-specific header is printed. Each case opens the file a second time as a
            // separate format-specific DiskImageFile and disposes it at the end of the case. Any
            // other extension prints nothing here.
            switch (fileExtension)
            {
                case ".vhd":

                    // This constructor sits outside any try, so if it throws, the exception ends
                    // the report.
                    var diskTempFile = new DiscUtils.Vhd.DiskImageFile(diskPath, FileAccess.Read, false);
                    // ora preleva le informazioni
                    var diskVhdInformation = diskTempFile.Information;
                    // Cookie, CreatorApp and FooterChecksum use lower-case x8, while the other hex
                    // values in the report use upper case.
                    Console.WriteLine($"{StringUtils.GetResString("vdPropCommonDiskCookie").PadLeft(HeaderPaddingLeft)} {diskVhdInformation.Cookie:x8}");
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskFeatures").PadLeft(HeaderPaddingLeft) + " " + (VhdFeatureFlags)diskVhdInformation.Features);
                    // The 32-bit version is split into its high and low 16-bit halves and printed
                    // as major.minor, so 0x00010000 gives 1.0 and 0x00050003 gives 5.3. The
                    // creator version below is split the same way.
                    Console.WriteLine($"{StringUtils.GetResString("vdPropCommonDiskFileFormatVersion").PadLeft(HeaderPaddingLeft)} {(diskVhdInformation.FileFormatVersion >> 16) & 0xFFFF}.{diskVhdInformation.FileFormatVersion & 0xFFFF}");
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskCreationTimestamp").PadLeft(HeaderPaddingLeft) + " " + diskVhdInformation.CreationTimestamp);
                    Console.WriteLine($"{StringUtils.GetResString("vdPropCommonDiskCreatorApp").PadLeft(HeaderPaddingLeft)} {diskVhdInformation.CreatorApp:x8}");
                    Console.WriteLine($"{StringUtils.GetResString("vdPropCommonDiskCreatorAppVersion").PadLeft(HeaderPaddingLeft)} {(diskVhdInformation.CreatorVersion >> 16) & 0xFFFF}.{diskVhdInformation.CreatorVersion & 0xFFFF}");
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskCreatorHostOs").PadLeft(HeaderPaddingLeft) + " " + diskVhdInformation.CreatorHostOS);
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskType").PadLeft(HeaderPaddingLeft) + " " + diskVhdInformation.DiskType);
                    Console.WriteLine($"{StringUtils.GetResString("vdPropCommonDiskChecksum").PadLeft(HeaderPaddingLeft)} {diskVhdInformation.FooterChecksum:x8}");
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskUniqueId").PadLeft(HeaderPaddingLeft) + " " + diskVhdInformation.UniqueId);
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskSavedState").PadLeft(HeaderPaddingLeft) + " " + (VhdSavedStateFlags)diskVhdInformation.SavedState);
                    diskTempFile.Dispose();
                    break;

                case ".vhdx":

                    // vhdx
                    var vhdxTempFile = new DiscUtils.Vhdx.DiskImageFile(diskPath, FileAccess.Read, false);
                    // Only the active VHDX header is shown, one field per tree line, with └-
                    // marking the last line.
                    var diskVhdxInformation = vhdxTempFile.Information;
                    Console.WriteLine(StringUtils.GetResString("vdPropVhdActiveHeaderInfo"));
                    Console.WriteLine("\t├- " + StringUtils.GetResString("vdPropSignature") + "\t" + diskVhdxInformation.ActiveHeader.Signature);
                    Console.WriteLine($"\t├- {StringUtils.GetResString("vdPropGenericVersion")}\t{diskVhdxInformation.ActiveHeader.Version}");
                    Console.WriteLine($"\t├- {StringUtils.GetResString("vdPropVhdFileWriteGuid")}\t{diskVhdxInformation.ActiveHeader.FileWriteGuid}");
                    Console.WriteLine($"\t├- {StringUtils.GetResString("vdPropVhdDataWriteGuid")}\t{diskVhdxInformation.ActiveHeader.DataWriteGuid}");
                    Console.WriteLine($"\t├- {StringUtils.GetResString("vdPropVhdLogGuid")}\t{diskVhdxInformation.ActiveHeader.LogGuid}");
                    Console.WriteLine("\t├- " + StringUtils.GetResString("vdPropVhdLogLength") + "\t" + diskVhdxInformation.ActiveHeader.LogLength.ToString("N0"));
                    // LogOffset, and the region and table offsets below, are file positions shown
                    // as 16 hex digits, so 1048576 prints as 0000000000100000.
                    Console.WriteLine("\t├- " + StringUtils.GetResString("vdPropVhdLogOffest") + "\t" + diskVhdxInformation.ActiveHeader.LogOffset.ToString("X16"));
                    Console.WriteLine("\t├- " + StringUtils.GetResString("vdPropVhdLogVersion") + "\t" + diskVhdxInformation.ActiveHeader.LogVersion.ToString("N0"));
                    Console.WriteLine("\t└- " + StringUtils.GetResString("vdPropCommonDiskChecksum") + "\t" + diskVhdxInformation.ActiveHeader.Checksum.ToString("X8"));
                    Console.WriteLine("");
                    Console.WriteLine(StringUtils.GetResString("vdiPropBlockSize") + " " + diskVhdxInformation.BlockSize.ToString("N0"));
                    Console.WriteLine(StringUtils.GetResString("vdPropCommonDiskCreatorApp") + " " + diskVhdxInformation.Creator);
                    Console.WriteLine(StringUtils.GetResString("vdPropLogicalDiskSize") + " " + diskVhdxInformation.DiskSize.ToString("N0"));
                    Console.WriteLine(StringUtils.GetResString("vdPropLogicalSectorSize") + " " + diskVhdxInformation.LogicalSectorSize.ToString("N0"));
                    Console.WriteLine(StringUtils.GetResString("vdPropPhysicalSectorSize") + " " + diskVhdxInformation.PhysicalSectorSize.ToString("N0"));
                    Console.WriteLine(StringUtils.GetResString("vdPropRegions"));
                    // regioni
                    int rCounter = 1;
                    // PadHeader (20) right-aligns the region and metadata labels. rCounter and
                    // rtCounter number the entries from 1 in table order.
                    int PadHeader = 20;
                    foreach (var Region in diskVhdxInformation.RegionTable)
                    {
                        Console.WriteLine($"\t{StringUtils.GetResString("vdPropRegionNumber")}{rCounter}");
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropWellKnownName").PadLeft(PadHeader) + " " + Region.WellKnownName);
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropRegionGuid").PadLeft(PadHeader) + " " + Region.Guid);
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropRequired").PadLeft(PadHeader) + " " + Region.IsRequired);
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropOffset").PadLeft(PadHeader) + " " + Region.FileOffset.ToString("X16"));
                        Console.WriteLine("\t└-" + StringUtils.GetResString("vdPropLength").PadLeft(PadHeader) + " " + Region.Length.ToString("N0"));
                        Console.WriteLine("");
                        rCounter++;
                    }
                    Console.WriteLine(StringUtils.GetResString("vdPropTables"));
                    // table
                    int rtCounter = 1;
                    foreach (var table in diskVhdxInformation.MetadataTable)
                    {
                        Console.WriteLine($"\t{StringUtils.GetResString("vdPropTableNumber")}{rtCounter}");
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropWellKnownName").PadLeft(PadHeader) + " " + table.WellKnownName);
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropTableGuid").PadLeft(PadHeader) + table.ItemId);
                        // These two checks print only a label, chosen by the flag, with no value
                        // after it. Each table therefore shows whether it is user or system
                        // metadata, and whether it belongs to the virtual disk or to the file.
                        if (table.IsUser)
                        {
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropMetdataUser").PadLeft(PadHeader));
                        }
                        else
                        {
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropMetadataSystem").PadLeft(PadHeader));
                        }
                        if (table.IsVirtualDisk)
                        {
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropVhdMetadata").PadLeft(PadHeader));
                        }
                        else
                        {
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropVdFileMetadata").PadLeft(PadHeader));
                        }
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropRequired").PadLeft(PadHeader) + " " + table.IsRequired);
                        Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropOffset").PadLeft(PadHeader) + " " + table.Offset.ToString("X16"));
                        Console.WriteLine("\t└-" + StringUtils.GetResString("vdPropLength").PadLeft(PadHeader) + " " + table.Length.ToString("N0"));
                        Console.WriteLine("");
                        rtCounter++;
                    }
                    vhdxTempFile.Dispose();
                    break;

                // For VMDK only two flags of the read-only image are shown: CanWrite and IsSparse.
                case ".vmdk":
                    // informazioni disco vmdk
                    var vmdkDisk = new DiscUtils.Vmdk.DiskImageFile(diskPath, FileAccess.Read, false);
                    // informazioni
                    Console.WriteLine(StringUtils.GetResString("IsoPropIsWriteable").PadLeft(HeaderPaddingLeft) + " " + vmdkDisk.CanWrite);
                    Console.WriteLine(StringUtils.GetResString("vdiPropDiskTypeInfoIsSparse").PadLeft(HeaderPaddingLeft) + " " + vmdkDisk.IsSparse);
                    vmdkDisk.Dispose();
                    break;

                default:
                    // vuoto
                    break;
            }
            Console.WriteLine();

            // layer
            if (diskInformation.Layers.Count() > 0)
            {
                // layer del disco
                Console.WriteLine(StringUtils.GetResString("vdPropLayersHeader").PadRight(headerPadding, '-'));
                Console.WriteLine("");
                // The layers section appears only when the disk reports at least one layer. Layers
                // are numbered from 1 in the order the disk returns them.
                Console.WriteLine($"{StringUtils.GetResString("vdPropLayers")} {diskInformation.Layers.Count()}");
                Console.WriteLine();
                int lCounter = 1;
                // Layer labels use PadRight, so they are left-aligned in a 24-character column,
                // unlike the right-aligned labels of the general section.
                int padHeader = 24;
                foreach (var Layer in diskInformation.Layers.ToList())
                {
                    Console.WriteLine($"Layer #{lCounter}");
                    Console.WriteLine(StringUtils.GetResString("vdPropCapacity").PadRight(padHeader) + " " + Layer.Capacity.ToString("N0"));
                    Console.WriteLine(StringUtils.GetResString("vdiPropDiskTypeInfoNeedsParent").PadRight(padHeader) + " " + Layer.NeedsParent);
                    Console.WriteLine(StringUtils.GetResString("vdiPropDiskTypeInfoIsSparse").PadRight(padHeader) + " " + Layer.IsSparse);
                    Console.WriteLine($"{StringUtils.GetResString("vdPropGeometry").PadRight(padHeader)} {Layer.Geometry}");
                    Console.WriteLine(StringUtils.GetResString("vdPropExtents") + " " + Layer.Extents.Count().ToString("N0"));
                    Console.WriteLine();
                    // The extent count above is printed in every case, but per-extent details
                    // appear only with DoShowDumps and only when the layer has extents. StoredSize
                    // is the size the extent takes in storage, which can differ from its Capacity
                    // for a sparse extent.
                    if (DoShowDumps && Layer.Extents.Count() > 0)
                    {
                        int eCounter = 1;
                        foreach (var Extent in Layer.Extents.ToList())
                        {
                            Console.WriteLine($"\t{StringUtils.GetResString("vdPropExtentNumber")}{eCounter}:");
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropCapacity").PadRight(padHeader) + " " + Extent.Capacity.ToString("N0"));
                            Console.WriteLine("\t├-" + StringUtils.GetResString("vdPropExtentSize").PadRight(padHeader) + " " + Extent.StoredSize.ToString("N0"));
                            Console.WriteLine("\t└-" + StringUtils.GetResString("vdiPropDiskTypeInfoIsSparse").PadRight(padHeader) + " " + Extent.IsSparse);
                            eCounter++;
                        }
                    }
                    Console.WriteLine();
                }
            }

            // extents reali del disco
            if (DoShowDumps)
            {
                Console.WriteLine(StringUtils.GetResString("vdPropExtentsHeader").PadRight(headerPadding, '-'));
                Console.WriteLine("");
                // Each extent of the content stream prints as a start and end byte offset in 16
                // hex digits. The end is Start + Length, one past the last byte, so an extent at 0
                // with length 512 prints 0000000000000000 - 0000000000000200.
                foreach (var Extent in diskInformation.Content.Extents)
                {
                    Console.WriteLine($"    {Extent.Start:X16} - {Extent.Start + Extent.Length:X16}");
                }
            }

            // mostra file mbr
            if (!DoShowDumps)
            {
                // Without DoShowDumps the first sector is not read; only a resource message is
                // printed, right-aligned to the label column.
                Console.WriteLine(StringUtils.GetResString("vdPropMbrAvailable").PadLeft(HeaderPaddingLeft));
            }
            else
            {
                Console.WriteLine(StringUtils.GetResString("vdPropMbrHeader").PadRight(headerPadding, '-'));
                Console.WriteLine();
                try
                {
                    // corpo MBR
                    diskInformation.Content.Position = 0;
                    // Content is the disk's data stream, shared with the other sections, so its
                    // Position is set to 0 first. The read then takes the first 512 bytes, the
                    // classic MBR sector length, whatever the disk's SectorSize. Any failure here,
                    // such as a disk too short to supply them, is caught below and printed as the
                    // full exception text.
                    byte[] mbrBytes = DiscUtils.Streams.StreamUtilities.ReadExactly(diskInformation.Content, 512);

                    int i = 0;
                    // Each dump row holds 16 bytes: a four-digit hex offset, the bytes as hex
                    // pairs, then a text column. For 512 bytes this gives 32 rows, with offsets
                    // 0000 to 01F0.
                    Console.WriteLine("\t####  0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F  0123456789ABCDEF");
                    Console.WriteLine("\t---- -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- --  ----------------");
                    int bytesPl = 16;
                    int iCnt = 0;
                    while (iCnt < mbrBytes.Length)
                    {
                        // take is the row length, which is 16 except for a final partial row. i
                        // and iCnt both advance by 16, so i is the offset of the row.
                        int take = Math.Min(bytesPl, mbrBytes.Length - iCnt);
                        var ch = new byte[take];
                        Array.Copy(mbrBytes, iCnt, ch, 0, take);
                        // BitConverter.ToString joins the bytes with dashes, as in 55-AA, and
                        // these become spaces, giving 55 AA.
                        string hex = BitConverter.ToString(ch).Replace("-", " ");
                        var asciiBuilder = new StringBuilder();
                        foreach (var b in ch)
                        {
                            char c = (char)b;
                            // Each byte becomes the char with the same code. char.IsControl turns
                            // 0x00–0x1F and 0x7F–0x9F into a dot, so the text column never breaks
                            // a line, and the other bytes print as their character.
                            asciiBuilder.Append(char.IsControl(c) ? '.' : c);
                        }

                        Console.WriteLine("\t" + i.ToString("X4") + " " + hex + "  " + asciiBuilder);
                        i += bytesPl;
                        iCnt += bytesPl;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }

            // partizioni
            Console.WriteLine("");
            // The partitions section always prints; when IsPartitioned is false it shows only the
            // no-partitions message.
            Console.WriteLine(StringUtils.GetResString("vdPropPartitionsHeader").PadRight(headerPadding, '-'));
            Console.WriteLine("");
            if (diskInformation.IsPartitioned)
            {
                Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsFound")} {diskInformation.Partitions.Partitions.Count()}");
                Console.WriteLine("");
                int pCounter = 1;
                foreach (var part in diskInformation.Partitions.Partitions)
                {
                    string?startSector, endSector;
                    // Start and end are byte offsets taken from sector numbers: FirstSector times
                    // SectorSize, and LastSector + 1 times SectorSize, so the end is one past the
                    // last byte. For example, sectors 2048 to 4095 with 512-byte sectors give
                    // 1,048,576 and 2,097,152. Both are padded to 16 characters so the trailing
                    // values line up.
                    startSector = (part.FirstSector * diskInformation.SectorSize).ToString("N0").PadRight(16);
                    endSector = ((part.LastSector + 1) * diskInformation.SectorSize).ToString("N0").PadRight(16);
                    string? sa, ea;
                    sa = "";
                    ea = "";
                    // Only BIOS partitions supply their own Start and End values here. For every
                    // other partition type sa and ea stay empty, and the lines show only the byte
                    // offsets.
                    if (part is DiscUtils.Partitions.BiosPartitionInfo bpart)
                    {
                        sa = bpart.Start.ToString();
                        ea = bpart.End.ToString();
                    }

                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionNumber")} {pCounter}:");
                    // The BIOS type byte is shown as two hex digits next to the type name.
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsType").PadLeft(16)} {part.TypeAsString} ({part.BiosType:X2})");
                    Console.WriteLine("\t" + StringUtils.GetResString("vdPropPartitionsSector").PadLeft(16) + " " + part.SectorCount.ToString("N0"));
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsStart").PadLeft(16)} {startSector} {sa}");
                    Console.WriteLine($"\t{StringUtils.GetResString("vdPropPartitionsEnd").PadLeft(16)} {endSector} {ea}");
                    pCounter++;
                    Console.WriteLine("");
                }
            }
            else
            {
                Console.WriteLine("\t" + StringUtils.GetResString("vdPropNoPartitions"));
                Console.WriteLine();
            }

            // info sui volumi
            try
            {
                Console.WriteLine(StringUtils.GetResString("vdPropVolumesHeader").PadRight(headerPadding, '-'));
                Console.WriteLine("");
                // Volume reporting goes through a VolumeManager given the disk that is already
                // open. The outer catch covers creating the manager and adding the disk. The two
                // inner try blocks let the physical and logical listings fail on their own, each
                // printing the same fixed English message.
                var volMgr = new DiscUtils.VolumeManager();
                volMgr.AddDisk(diskInformation);
                try
                {
                    Console.WriteLine("");
                    Console.WriteLine(StringUtils.GetResString("vdPropPhysicalVolumes").ToUpper());
                    Console.WriteLine("");
                    // Each physical volume prints its identity, type, BIOS type with the name from
                    // BiosPartitionTypes.ToString, size in bytes, disk and partition identities,
                    // geometries and start sector.
                    foreach (var vol in volMgr.GetPhysicalVolumes())
                    {
                        Console.WriteLine($"\t{vol.Identity}");
                        // informazioni per volume
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropPartitionVolumeType")} {vol.VolumeType}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBiosType")} {vol.BiosType:X2} [{DiscUtils.Partitions.BiosPartitionTypes.ToString(vol.BiosType)}]");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolSize")} {vol.Length.ToString("N0")}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskId")} {vol.DiskIdentity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskSig")} {vol.DiskSignature:X8}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolPartition")} {vol.PartitionIdentity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskGeometry")} {vol.PhysicalGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropBiosGeometry")} {vol.BiosGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFirstSector")} {vol.PhysicalStartSector}");
                        Console.WriteLine("");
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("No volumes found.");
                }

                try
                {
                    Console.WriteLine();
                    Console.WriteLine(StringUtils.GetResString("vdPropLogicalVolumes").ToUpper());
                    Console.WriteLine();
                    // Each logical volume is printed with its status. A volume whose status is
                    // Failed skips file-system detection and prints the failed label instead.
                    foreach (var logVol in volMgr.GetLogicalVolumes())
                    {
                        Console.WriteLine($"\t{logVol.Identity}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolBiosType")} {logVol.BiosType:X2} [{DiscUtils.Partitions.BiosPartitionTypes.ToString(logVol.BiosType)}]");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolStatus")} {logVol.Status.ToString()}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolSize")} {logVol.Length.ToString("N0")}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolDiskGeometry")} {logVol.PhysicalGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropBiosGeometry")} {logVol.BiosGeometry}");
                        Console.WriteLine($"\t  {StringUtils.GetResString("vdPropVolFirstSector")} {logVol.PhysicalStartSector}");
                        if (logVol.Status == DiscUtils.LogicalVolumeStatus.Failed)
                        {
                            Console.WriteLine("\t  " + StringUtils.GetResString("vdPropVolFileSystems") + " " + StringUtils.GetResString("vdPropVolFailed"));
                            Console.WriteLine();
                        }
                        else
                        {
                            // DetectFileSystems returns the file-system descriptions that match
                            // the volume. string.Join prints each one through its ToString, and an
                            // empty result leaves the list blank after the label.
                            var fileSystems = DiscUtils.FileSystemManager.DetectFileSystems(logVol);
                            Console.WriteLine("\t  " + StringUtils.GetResString("vdPropVolFileSystems") + " " + string.Join(", ", fileSystems));
                            Console.WriteLine();
                            if (DoShowDumps)
                            {
                                // With DoShowDumps, each detected file system is opened on the
                                // volume to read its boot code, and the using block disposes it
                                // after the dump. The catch for each file system prints the error
                                // message and the loop moves on to the next one.
                                foreach (var hh in fileSystems)
                                {
                                    Console.WriteLine("\t  " + StringUtils.GetResString("vdPropVolBootCode") + " " + hh.Name);
                                    try
                                    {
                                        using (var fs = hh.Open(logVol))
                                        {
                                            var boot = fs.ReadBootCode();
                                            // A null boot code prints the no-boot-code message.
                                            // Otherwise the dump uses the same 16-byte rows as the
                                            // first-sector dump but a six-digit offset, so a
                                            // 512-byte boot sector ends at row 0001F0.
                                            if (boot != null)
                                            {
                                                Console.WriteLine("\t  ######  0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F  0123456789ABCDEF");
                                                Console.WriteLine("\t  ------ -- -- -- -- -- -- -- -- -- -- -- -- -- -- -- --  ----------------");
                                                int bytesPl = 16;
                                                int offset = 0;
                                                int iCnt = 0;
                                                while (iCnt < boot.Length)
                                                {
                                                    int take = Math.Min(bytesPl, boot.Length - iCnt);
                                                    var ch = new byte[take];
                                                    Array.Copy(boot, iCnt, ch, 0, take);
                                                    string hex = BitConverter.ToString(ch).Replace("-", " ");
                                                    var asciiBuilder = new StringBuilder();
                                                    foreach (var b in ch)
                                                    {
                                                        char c = (char)b;
                                                        asciiBuilder.Append(char.IsControl(c) ? '.' : c);
                                                    }

                                                    Console.WriteLine("\t  " + offset.ToString("X6") + " " + hex + "  " + asciiBuilder);
                                                    offset += bytesPl;
                                                    iCnt += bytesPl;
                                                }
                                            }
                                            else
                                            {
                                                Console.WriteLine("\t  " + StringUtils.GetResString("vdPropVolNoBootCode"));
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("\t  " + StringUtils.GetResString("vdPropVolBootCodeFail") + " " + ex.Message);
                                    }
                                    Console.WriteLine();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("No volumes found.");
                }
            }
            catch
            {
                Console.WriteLine("No volumes found.");
            }
        }

        /// <summary>
        /// Lists every file under the image root, recursively, and returns true at the first file
        /// whose lower-cased extension is .ttf or .otf, so Font.TTF also matches. When no such file
        /// exists, or the image holds no files, it returns false.
        /// </summary>
        public static bool SearchForFontFiles(DiscUtils.Wim.WimFileSystem wimFs)
        {
            List<string> fontExtensions = new List<string> { ".ttf", ".otf" };
            bool fontFound = false;

            // Cerca i file con estensioni .ttf e .otf nella radice e nelle sottodirectory
            var files = wimFs.GetFiles("", "*", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                string extension = Path.GetExtension(file).ToLower();
                if (fontExtensions.Contains(extension))
                {
                    // se sono presenti file font
                    return true;
                }
            }
            return fontFound;
        }

        /// <summary>
        /// Collects font files from every image in the WIM, indices 0 to ImageCount - 1, into a map
        /// from bare file name to the full path inside the image. The scan runs as a thread-pool
        /// task through Task.Run, and the map is returned only after that task completes. The
        /// extension is lower-cased before the check, so its case does not matter.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetWimFontFiles(DiscUtils.Wim.WimFile wimFile)
        {
            // prepara estensioni font
            List<string> fontExtensions = new List<string> { ".ttf", ".otf" };
            // The dictionary uses the default case-sensitive string comparer, so Arial.ttf and
            // ARIAL.TTF are kept as separate keys.
            Dictionary<string, string> fontFiles = new Dictionary<string, string>();
            await Task.Run(async () =>
            {
                // Images are scanned in index order. When the same file name appears in several
                // folders or images, the key keeps the first path found and skips the later ones.
                // The stored paths are relative to their own image and carry no image index.
                for (int i = 0; i < wimFile.ImageCount; i++)
                {
                    var wimFs = wimFile.GetImage(i);

                    // cerca i file con estensioni .ttf e .otf nella radice e nelle sottodirectory
                    var files = wimFs.GetFiles("", "*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        string extension = Path.GetExtension(file).ToLower();
                        if (fontExtensions.Contains(extension))
                        {
                            // controlliamo se il nome del file non esiste già
                            string fileName = Path.GetFileName(file);
                            if (!fontFiles.ContainsKey(fileName))
                            {
                                // restituiamo quindi il percorso della prima trovata 
                                fontFiles.Add(fileName, file);
                            }
                        }
                        // The short delay is awaited after every file, font or not, so the total
                        // time grows with the number of files across all images.
                        await Task.Delay(1);
                    }
                }
            });
            return fontFiles;
        }

        /// <summary>
        /// Parses the string into an XmlDocument, so malformed XML throws XmlException before any
        /// conversion. Json.NET then turns the node tree into JSON text, where attributes become
        /// properties prefixed with @ and mixed text appears under #text.
        /// </summary>
        public static string XmlToJson(string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            return Newtonsoft.Json.JsonConvert.SerializeXmlNode(doc);
        }
    }
}
