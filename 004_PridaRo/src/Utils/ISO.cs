/*
 * Checks El Torito boot images and patches the boot catalog of an ISO that has already been
 * written. Validate throws InvalidDataException for bad options or images, and every image is
 * opened through OpenImage, which enforces the size rules. CompleteImage runs Validate, finds the
 * catalog through the boot record descriptor, and rewrites the validation and default entries. In
 * combined BIOS and UEFI mode it also appends the EFI image, adds a UEFI section for it and raises
 * the recorded volume size. The ISO must already contain a boot record and a catalog sector.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DiscUtils.Fat;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using Windows.Storage;
using PridaRo.Utils;

namespace PridaRo.Utils;

public sealed class IsoBootOptions
{
	public IsoBootMode Mode { get; set; }
	public string BiosImagePath { get; set; }
	public string EfiImagePath { get; set; }
	public BootDeviceEmulation Emulation { get; set; }
	public int LoadSegment { get; set; }
	public int LoadSectorCount { get; set; } = 4;
	public bool PatchIsolinux { get; set; }

	/// <summary>
	/// Any mode other than Uefi has a BIOS image, and any mode other than Bios has an EFI image.
	/// </summary>
	public bool HasBios => Mode != IsoBootMode.Uefi;
	public bool HasEfi => Mode != IsoBootMode.Bios;
}

/// <summary>
/// Boot catalog handling for bootable ISO images.
/// </summary>
public static class IsoBootHelper
{
	private const int IsoSector = 2048;
	/// <summary>
	/// This is 65,535 × 512 bytes, so an image's sector count always fits the 16-bit fields
	/// CompleteImage writes.
	/// </summary>
	private const long MaxImageSize = 33553920L;

	public static void Validate(IsoBootOptions options)
	{
		if (options == null) return;
		if (!Enum.IsDefined(typeof(IsoBootMode), options.Mode))
			throw new InvalidDataException("isoCreationInvalidBootMode");
		if (options.HasBios)
		{
			using FileStream bios = OpenImage(options.BiosImagePath);
			// For no-emulation, the loaded 512-byte sectors must fit inside the image, so 4
			// sectors need at least 2,048 bytes.
			if (options.LoadSegment < 0 || options.LoadSegment > 0xFFFF ||
				(options.Emulation == BootDeviceEmulation.NoEmulation &&
				 (options.LoadSectorCount < 1 || options.LoadSectorCount > 0xFFFF ||
				  options.LoadSectorCount * 512L > bios.Length)))
				throw new InvalidDataException("isoCreationInvalidBootLoad");
			long expectedImageSize = options.Emulation switch
			{
				BootDeviceEmulation.Diskette1200KiB => 1_228_800L,
				BootDeviceEmulation.Diskette1440KiB => 1_474_560L,
				BootDeviceEmulation.Diskette2880KiB => 2_949_120L,
				_ => 0L
			};
			if (!Enum.IsDefined(typeof(BootDeviceEmulation), options.Emulation) ||
				(expectedImageSize > 0 && bios.Length != expectedImageSize))
				throw new InvalidDataException("isoCreationInvalidBootEmulation");
			if (options.Emulation == BootDeviceEmulation.HardDisk)
			{
				// Hard-disk emulation needs an MBR image holding exactly one partition.
				byte[] mbr = new byte[512];
				bios.ReadExactly(mbr);
				if (mbr[510] != 0x55 || mbr[511] != 0xAA)
					throw new InvalidDataException("isoCreationInvalidHardDiskBoot");
				int activePartitions = 0;
				// Scans the four 16-byte partition entries, where a non-zero type byte at +4 marks
				// an entry in use. Its start (+8) and count (+12) must be non-zero and end inside
				// the image: start 63 with count 2,000 needs 1,056,256 bytes.
				for (int entry = 446; entry < 510; entry += 16)
				{
					uint start = BinaryPrimitives.ReadUInt32LittleEndian(mbr.AsSpan(entry + 8));
					uint count = BinaryPrimitives.ReadUInt32LittleEndian(mbr.AsSpan(entry + 12));
					if (mbr[entry + 4] != 0)
					{
						if (start == 0 || count == 0 ||
							((ulong)start + count) * 512UL > (ulong)bios.Length)
							throw new InvalidDataException("isoCreationInvalidHardDiskBoot");
						activePartitions++;
					}
				}
				if (activePartitions != 1)
					throw new InvalidDataException("isoCreationInvalidHardDiskBoot");
			}
			if (options.PatchIsolinux)
			{
				// The boot info table patch needs a four-sector, no-emulation
				// isolinux.bin. Reject packages that cannot receive it.
				if (options.Emulation != BootDeviceEmulation.NoEmulation ||
					options.LoadSectorCount != 4 || bios.Length < 64 || bios.Length % 4 != 0 ||
					!string.Equals(Path.GetFileName(options.BiosImagePath),
						"isolinux.bin", StringComparison.OrdinalIgnoreCase))
					throw new InvalidDataException("isoCreationInvalidIsolinux");
			}
		}
		if (options.HasEfi)
		{
			using FileStream efi = OpenImage(options.EfiImagePath);
			try
			{
				using var fat = new FatFileSystem(efi);
				bool found = false;
				// UEFI firmware looks for the default removable-media boot loader names;
				// a FAT image without one cannot boot from the disc.
				foreach (string candidate in new[] { "BOOTX64.EFI", "BOOTIA32.EFI", "BOOTAA64.EFI", "BOOTARM.EFI", "BOOTRISCV64.EFI" })
				{
					string path = "EFI\\BOOT\\" + candidate;
					if (fat.FileExists(path))
					{
						using var file = fat.OpenFile(path, FileMode.Open, FileAccess.Read);
						// Only a loader that begins with the MZ signature counts.
						if (file.ReadByte() == 'M' && file.ReadByte() == 'Z') found = true;
					}
				}
				if (!found) throw new InvalidDataException();
			}
			catch (Exception ex) when (ex is IOException or ArgumentException or OverflowException)
			{
				throw new InvalidDataException("isoCreationInvalidEfiImage", ex);
			}
		}
	}

	public static FileStream OpenImage(string path)
	{
		if (string.IsNullOrWhiteSpace(path))
			throw new InvalidDataException("isoCreationNoBootImage");
		var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		// Only whole 512-byte sectors are accepted, up to MaxImageSize, and the stream is disposed
		// before throwing.
		if (stream.Length < 512 || stream.Length % 512 != 0 || stream.Length > MaxImageSize)
		{
			stream.Dispose();
			throw new InvalidDataException("isoCreationInvalidBootImageSize");
		}
		return stream;
	}

	public static void CompleteImage(string isoPath, IsoBootOptions options)
	{
		if (options == null) return;
		Validate(options);
		using var iso = new FileStream(isoPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
		byte[] descriptor = new byte[IsoSector];
		long catalogOffset = -1;
		// Descriptors start at sector 16 and each must carry CD001. Type 0, the boot record, gives
		// the catalog sector at byte 71, and type 255 ends the set.
		for (long offset = 16L * IsoSector; offset < iso.Length; offset += IsoSector)
		{
			iso.Position = offset;
			iso.ReadExactly(descriptor);
			if (descriptor[1] != 'C' || descriptor[2] != 'D' || descriptor[3] != '0' ||
				descriptor[4] != '0' || descriptor[5] != '1')
				throw new InvalidDataException(StringUtils.GetResString("isoBootInvalidDescriptor"));
			if (descriptor[0] == 0)
				catalogOffset = BinaryPrimitives.ReadUInt32LittleEndian(descriptor.AsSpan(71)) * 2048L;
			if (descriptor[0] == 255) break;
		}
		if (catalogOffset < 0 || catalogOffset + IsoSector > iso.Length)
			throw new InvalidDataException(StringUtils.GetResString("isoBootCatalogMissing"));
		iso.Position = catalogOffset;
		iso.ReadExactly(descriptor);
		// Copied because descriptor is reused as a read buffer further down.
		byte[] catalog = (byte[])descriptor.Clone();
		// Platform ID is 0 (x86) or 0xEF (UEFI only), and it is set before the checksum so the
		// checksum covers it.
		catalog[1] = options.HasBios ? (byte)0 : (byte)0xEF;
		BinaryPrimitives.WriteUInt16LittleEndian(catalog.AsSpan(28), 0);
		int sum = 0;
		// With word 28 zeroed, the 16 words of the validation entry are summed and the negation is
		// stored so they total 0 modulo 65,536. For example, a sum of 0x1234 stores 0xEDCC.
		for (int i = 0; i < 32; i += 2) sum += BinaryPrimitives.ReadUInt16LittleEndian(catalog.AsSpan(i));
		BinaryPrimitives.WriteUInt16LittleEndian(catalog.AsSpan(28), unchecked((ushort)(-sum)));

		long biosLength = new FileInfo(options.HasBios ? options.BiosImagePath : options.EfiImagePath).Length;
		// Uses the load count for no-emulation, 1 for emulated media, or the whole EFI image in
		// sectors for UEFI only, so 2,949,120 bytes gives 5,760.
		int sectors = options.HasBios
			? (options.Emulation == BootDeviceEmulation.NoEmulation ? options.LoadSectorCount : 1)
			: checked((int)(biosLength / 512));
		BinaryPrimitives.WriteUInt16LittleEndian(catalog.AsSpan(38), unchecked((ushort)sectors));
		if (options.HasBios && options.Emulation == BootDeviceEmulation.HardDisk)
		{
			using var bios = OpenImage(options.BiosImagePath);
			byte[] mbr = new byte[512];
			bios.ReadExactly(mbr);
			// Byte 36 takes the type byte of the single MBR entry in use.
			for (int entry = 446; entry < 510; entry += 16)
				if (mbr[entry + 4] != 0) catalog[36] = mbr[entry + 4];
		}
		if (options.HasBios && options.HasEfi)
		{
			// Rounds up to a sector boundary, so a 1,050,000-byte ISO puts the EFI image at
			// 1,050,624.
			long uefiOffset = (iso.Length + IsoSector - 1) / IsoSector * IsoSector;
			iso.Position = uefiOffset;
			using var efi = OpenImage(options.EfiImagePath);
			efi.CopyTo(iso);
			iso.SetLength((iso.Position + IsoSector - 1) / IsoSector * IsoSector);
			// Wipes everything past the default entry. It then writes a final section header
			// (0x91, platform 0xEF, one entry) at 64 and a bootable 0x88 entry at 96, with the
			// sector count at 102 and the start sector at 104.
			Array.Clear(catalog, 64, catalog.Length - 64);
			catalog[64] = 0x91;
			catalog[65] = 0xEF;
			BinaryPrimitives.WriteUInt16LittleEndian(catalog.AsSpan(66), 1);
			catalog[96] = 0x88;
			BinaryPrimitives.WriteUInt16LittleEndian(catalog.AsSpan(102), checked((ushort)(efi.Length / 512)));
			BinaryPrimitives.WriteUInt32LittleEndian(catalog.AsSpan(104), checked((uint)(uefiOffset / IsoSector)));

			// Primary (1) and supplementary (2) descriptors hold the size in sectors,
			// little-endian at 80 and big-endian at 84, and both must cover the grown file.
			for (long offset = 16L * IsoSector; offset < iso.Length; offset += IsoSector)
			{
				iso.Position = offset;
				iso.ReadExactly(descriptor);
				if (descriptor[0] == 255) break;
				if (descriptor[0] == 1 || descriptor[0] == 2)
				{
					// Refresh both little- and big-endian volume space totals.
					uint total = checked((uint)(iso.Length / IsoSector));
					BinaryPrimitives.WriteUInt32LittleEndian(descriptor.AsSpan(80), total);
					BinaryPrimitives.WriteUInt32BigEndian(descriptor.AsSpan(84), total);
					iso.Position = offset;
					iso.Write(descriptor);
				}
			}
		}
		iso.Position = catalogOffset;
		iso.Write(catalog);
	}
}
