using System;
using System.Collections.Generic;
using System.IO;

namespace PridaRo.Utils;

/// <summary>
/// Reads the El Torito boot catalogue of an ISO image and lists each bootable image as a virtual
/// file. The stream position is restored on every exit path.
/// </summary>
public static class IsoBootCatalog
{
	/// <summary>
	/// Returns an empty list when no boot record, a bad catalogue or no valid entries are found; it
	/// never throws for a non-bootable image.
	/// </summary>
	public static IReadOnlyList<IsoBootImage> Read(Stream iso, string folder = @"[Boot]")
	{
		long originalPosition = iso.Position;
		List<IsoBootImage> images = new();

		try
		{
			byte[] sector = new byte[2048];
			long catalogOffset = -1;

			// ECMA-119 volume descriptors begin at file system sector 16.
			for (long offset = 16L * 2048L; offset + 2048L <= iso.Length; offset += 2048L)
			{
				iso.Position = offset;
				iso.ReadExactly(sector);
				// Any sector without the "CD001" identifier ends the descriptor set, so a
				// truncated or non-ISO stream stops here.
				if (Encoding.ASCII.GetString(sector, 1, 5) != "CD001") break;
				if (sector[0] == 0 && Encoding.ASCII.GetString(sector, 7, 23) == "EL TORITO SPECIFICATION")
					catalogOffset = BinaryPrimitives.ReadUInt32LittleEndian(sector.AsSpan(71)) * 2048L;
				if (sector[0] == 255) break;
			}

			// Also rejects a catalogue pointer that lies past the end of the stream.
			if (catalogOffset < 0 || catalogOffset + 2048L > iso.Length) return images;
			iso.Position = catalogOffset;
			iso.ReadExactly(sector);
			int sum = 0;
			// The validation entry's sixteen little-endian words must sum to zero modulo 65536, so
			// any corruption of the checksum word fails this test.
			for (int i = 0; i < 32; i += 2) sum += BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(i));
			if (sector[0] != 1 || sector[30] != 0x55 || sector[31] != 0xAA || (sum & 0xFFFF) != 0) return images;
			// The default entry always follows the 32-byte validation entry, and its platform
			// comes from the validation entry's byte 1.
			AddImage(iso, sector, 32, sector[1], folder, images);

			// Section headers start at byte 64. 0x90 means more sections follow and 0x91 marks the
			// last one; any other byte ends the scan.
			for (int entry = 64; entry + 32 <= sector.Length; )
			{
				byte header = sector[entry];
				if (header != 0x90 && header != 0x91) break;
				bool last = header == 0x91;
				byte platform = sector[entry + 1];
				int count = BinaryPrimitives.ReadUInt16LittleEndian(sector.AsSpan(entry + 2));
				entry += 32;
				// Entries are clamped to the 2048-byte catalogue sector even if the declared count
				// runs past it.
				for (int i = 0; i < count && entry + 32 <= sector.Length; i++, entry += 32)
					AddImage(iso, sector, entry, platform, folder, images);
				if (last) break;
			}
			return images;
		}
		finally
		{
			iso.Position = originalPosition;
		}
	}

	private static void AddImage(Stream iso, byte[] catalog, int entry, byte platform, string folder, List<IsoBootImage> images)
	{
		// Only entries marked bootable (0x88) are listed.
		if (catalog[entry] != 0x88) return;
		byte media = (byte)(catalog[entry + 1] & 0x0F);
		uint lba = BinaryPrimitives.ReadUInt32LittleEndian(catalog.AsSpan(entry + 8));
		long offset = lba * 2048L;
		// Diskette emulations have fixed sizes. Otherwise the 16-bit count of 512-byte sectors is
		// used, for example 4 sectors gives 2048 bytes.
		long length = media switch
		{
			1 => 1_228_800L,
			2 => 1_474_560L,
			3 => 2_949_120L,
			_ => BinaryPrimitives.ReadUInt16LittleEndian(catalog.AsSpan(entry + 6)) * 512L
		};
		// An image must start past the 32 KiB system area and hold at least one 512-byte sector
		// inside the stream.
		if (offset < 32768L || offset + 512L > iso.Length) return;
		byte[] first = new byte[512];
		iso.Position = offset;
		iso.ReadExactly(first);

		// Hard-disk images carry an MBR; the furthest partition end gives the
		// image length when it exceeds the length declared by the catalogue.
		long detected = 0;
		if (media == 4 && first[510] == 0x55 && first[511] == 0xAA)
		{
			for (int i = 446; i < 510; i += 16)
			{
				if (first[i + 4] == 0) continue;
				long start = BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(i + 8));
				long count = BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(i + 12));
				detected = Math.Max(detected, (start + count) * 512L);
			}
		}
		else if (media == 0)
		{
			int bytesPerSector = BinaryPrimitives.ReadUInt16LittleEndian(first.AsSpan(11));
			if (first[510] == 0x55 && first[511] == 0xAA && bytesPerSector is 512 or 1024 or 2048 or 4096)
			{
				// FAT32 stores its 16-bit sector field as zero and uses the 32-bit value.
				long smallSectors = BinaryPrimitives.ReadUInt16LittleEndian(first.AsSpan(19));
				if (smallSectors == 0)
					smallSectors = BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(32));
				detected = smallSectors * bytesPerSector;
			}
			// Bytes 8 and 12 hold 16 and this image's own LBA, as in an isolinux boot info table,
			// so bytes 16 onward give the boot file length.
			if (BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(8)) == 16 &&
				BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(12)) == lba)
			{
				detected = BinaryPrimitives.ReadUInt32LittleEndian(first.AsSpan(16));
			}
		}
		// A detected length only replaces the declared one when it is larger and still fits in the
		// stream.
		if (detected >= length && detected <= iso.Length - offset) length = detected;
		if (length <= 0 || length > iso.Length - offset) return;

		// Entries are numbered in catalogue order, for example "[Boot]\01-BIOS.img" followed by
		// "[Boot]\02-UEFI.img".
		string name = platform == 0xEF ? "UEFI" : platform == 0 ? "BIOS" : $"Platform{platform:X2}";
		images.Add(new IsoBootImage
		{
			Path = $@"{folder}\{images.Count + 1:D2}-{name}.img",
			Offset = offset,
			Length = length,
			Platform = platform
		});
	}

	/// <summary>
	/// Throws when the image would extend outside the ISO. The subrange is written so that Offset +
	/// Length cannot overflow.
	/// </summary>
	public static Stream OpenImage(Stream iso, IsoBootImage image)
	{
		if (image.Offset < 0 || image.Length <= 0 || image.Offset > iso.Length - image.Length)
			throw new InvalidDataException(StringUtils.GetResString("isoBootImageOutside"));
		return new DiscUtils.Streams.SubStream(iso, image.Offset, image.Length);
	}
}

