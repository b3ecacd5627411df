/*
 * Finds El Torito boot images in an ISO stream and exposes each as a named byte range. Read scans
 * the volume descriptors for the boot record, validates the boot catalog it points to, then hands
 * each catalog entry to AddImage. AddImage fixes the image's offset and length, and may enlarge
 * the length from the image's own first sector. OpenImage later turns one of the returned records
 * into a bounded stream over the same ISO. Read restores the stream position before returning, but
 * OpenImage does not move or restore it.
 */
using DiscUtils.Streams;

namespace PridaRo.Utils;

/// <summary>
/// Offset and Length are byte positions inside the ISO stream. Platform is the platform byte of the
/// catalog header or section that listed the entry.
/// </summary>
public sealed class IsoBootImage
{
    public string Path { get; init; } = string.Empty;
    public long Offset { get; init; }
    public long Length { get; init; }
    public byte Platform { get; init; }
}

public static class IsoBootCatalog
{
    #region Methods declaration

    // ECMA-119 volume descriptors at logical sectors 16 and higher. The El Torito
    // boot record carries the LBA (little-endian at offset 71) of the catalog.
    public static IReadOnlyList<IsoBootImage> Read(System.IO.Stream iso, string folder = "[Boot]")
    {
        // AddImage also moves the position, so the finally block restores it for the caller.
        long original = iso.Position;
        List<IsoBootImage> images = new();
        try
        {
            byte[] sector = new byte[2048];
            long bootRecordLba = -1;
            // Descriptors start at byte 32768, which is sector 16 of 2048 bytes. A read never runs
            // past the end of the stream.
            for (long offset = 16L * 2048L; offset + 2048L <= iso.Length; offset += 2048L)
            {
                iso.Position = offset;
                iso.ReadExactly(sector);
                string id = System.Text.Encoding.ASCII.GetString(sector, 1, 5);
                // Anything without the standard identifier ends the descriptor set.
                if (id != "CD001") break;
                if (sector[0] == 0 && System.Text.Encoding.ASCII.GetString(sector, 7, 23) == "EL TORITO SPECIFICATION")
                    bootRecordLba = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(71)) * 2048L;
                // Descriptor type 255 is the set terminator.
                if (sector[0] == 255) break;
            }
            if (bootRecordLba < 0 || bootRecordLba + 2048L > iso.Length) return images;

            iso.Position = bootRecordLba;
            iso.ReadExactly(sector);
            // The validation entry is the first 32 bytes. Its sixteen little-endian words must sum
            // to 0 modulo 65536, byte 0 must be 1, and bytes 30–31 must be 0x55 0xAA. Otherwise
            // the method returns no images.
            int checksum = 0;
            for (int i = 0; i < 32; i += 2)
                checksum += System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(i));
            if (sector[0] != 1 || sector[30] != 0x55 || sector[31] != 0xAA || (checksum & 0xFFFF) != 0)
                return images;

            // The default entry follows at byte 32 and takes its platform from the validation
            // entry.
            AddImage(iso, sector, 32, sector[1], folder, images);
            int index = 64;
            // Section headers start with 0x90, or 0x91 for the final one. Only this single
            // 2048-byte catalog sector is read.
            while (index + 32 <= sector.Length && (sector[index] == 0x90 || sector[index] == 0x91))
            {
                bool last = sector[index] == 0x91;
                byte platform = sector[index + 1];
                int entries = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(index + 2));
                index += 32;
                // Each section header is followed by its own count of 32-byte entries. The count
                // is cut short at the end of the sector.
                for (int i = 0; i < entries && index + 32 <= sector.Length; i++, index += 32)
                    AddImage(iso, sector, index, platform, folder, images);
                if (last) break;
            }
            return images;
        }
        finally
        {
            iso.Position = original;
        }
    }

    /// <summary>
    /// Adds one entry to the list, but only if it is marked bootable with 0x88 and its byte range
    /// fits inside the ISO.
    /// </summary>
    private static void AddImage(System.IO.Stream iso, byte[] catalog, int entry, byte platform, string folder, List<IsoBootImage> images)
    {
        if (catalog[entry] != 0x88) return;
        byte mediaType = (byte)(catalog[entry + 1] & 0x0F);
        uint lba = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(catalog.AsSpan(entry + 8));
        long imageOffset = lba * 2048L;
        // Media types 1 to 3 have fixed sizes, for example 2880 × 512 = 1,474,560. Any other type
        // uses the 16-bit sector count at entry+6 times 512, so a count of 4 gives 2048 bytes.
        long length = mediaType switch
        {
            1 => 1_228_800L,
            2 => 1_474_560L,
            3 => 2_949_120L,
            _ => System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(catalog.AsSpan(entry + 6)) * 512L
        };
        // Images must start at or after sector 16 and have at least one readable 512-byte sector.
        if (imageOffset < 32768 || imageOffset + 512 > iso.Length) return;

        byte[] sector = new byte[512];
        iso.Position = imageOffset;
        iso.ReadExactly(sector);
        long inferred = 0;
        if (mediaType == 4 && sector[510] == 0x55 && sector[511] == 0xAA)
        {
            // For type 4 with a 0x55AA signature, the four 16-byte partition slots at 446 are
            // checked. An entry with type byte 0 is skipped. Each other entry's end is (start +
            // count) × 512, so start 63 and count 1000 give 544,256, and the furthest end is kept.
            for (int partition = 446; partition < 510; partition += 16)
            {
                if (sector[partition + 4] == 0) continue;
                long first = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(partition + 8));
                long count = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(partition + 12));
                inferred = Math.Max(inferred, (first + count) * 512L);
            }
        }
        else if (mediaType == 0)
        {
            // For type 0, a boot sector with the signature and a plausible sector size gives its
            // size as total sectors × bytes per sector. The 16-bit total at offset 19 is used, or
            // the 32-bit total at offset 32 when that is zero.
            int bytesPerSector = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(11));
            if (sector[510] == 0x55 && sector[511] == 0xAA && bytesPerSector is 512 or 1024 or 2048 or 4096)
            {
                long totalSectors = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(19));
                if (totalSectors == 0) totalSectors = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(32));
                inferred = totalSectors * bytesPerSector;
            }
            // If the dword at 8 is 16 and the dword at 12 equals this image's own LBA, the dword
            // at 16 is taken directly as the length. This overrides the boot sector estimate.
            if (System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(8)) == 16 &&
                System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(12)) == lba)
                inferred = System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(16));
        }
        // An inferred size only replaces the catalog size if it is at least as large and still
        // fits in the stream.
        if (inferred >= length && inferred <= iso.Length - imageOffset) length = inferred;
        if (length <= 0 || length > iso.Length - imageOffset) return;

        // Names are numbered by position in the list, giving paths such as "[Boot]\02-UEFI.img".
        string type = platform == 0xEF ? "UEFI" : platform == 0 ? "BIOS" : $"Platform{platform:X2}";
        images.Add(new IsoBootImage
        {
            Path = $"{folder}\\{images.Count + 1:D2}-{type}.img",
            Offset = imageOffset,
            Length = length,
            Platform = platform
        });
    }

    public static System.IO.Stream OpenImage(System.IO.Stream iso, IsoBootImage image)
    {
        // The bound is checked as Offset > Length − image.Length, which avoids the overflow that
        // Offset + Length could cause.
        if (image.Offset < 0 || image.Length <= 0 || image.Offset > iso.Length - image.Length) throw new System.IO.InvalidDataException(StringUtils.GetResString("isoBootImageOutside"));
        return new SubStream(iso, image.Offset, image.Length);
    }

    #endregion
}
