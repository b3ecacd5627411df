/*
 * Builds an RPM package from a list of entries. Build writes the entries as a gzip-compressed newc
 * cpio payload to a temp file and reads it back. It builds the main header from the metadata and
 * the signature header from the sizes of that header and payload. It then writes the lead,
 * signature, header and payload to outputPath in that order. BuildHeader assigns each HeaderValue
 * its store offset, and the temp payload is deleted in a finally block.
 */
using System.Text;

namespace PridaRo.Utils;

public static class RpmPackageBuilder
{
    /// <summary>
    /// Type codes written into each index entry. WriteStore writes data only for the two string
    /// kinds and Int32.
    /// </summary>
    private const int TypeNull = 0;
    private const int TypeChar = 1;
    private const int TypeInt8 = 2;
    private const int TypeInt16 = 3;
    private const int TypeInt32 = 4;
    private const int TypeString = 6;
    private const int TypeStringArray = 8;
    private const int TypeI18NString = 9;

    public static void Build(string outputPath, LinuxPackageMetadata metadata,
        IReadOnlyList<LinuxPackageEntry> entries, Action<LinuxPackageEntry, int, int> progress, Func<bool> isCanceled)
    {
        string payload = Path.Combine(Path.GetTempPath(), "zgx-rpm-" + Guid.NewGuid().ToString("N") + ".cpio.gz");
        try
        {
            WritePayload(payload, entries, progress, isCanceled);
            if (isCanceled()) return;
            // The payload is held in memory because its length and its final four bytes feed the
            // signature values.
            byte[] payloadBytes = File.ReadAllBytes(payload);
            // Total file size and current Unix time are clamped to fit an Int32, so 3 GiB of files
            // is stored as int.MaxValue.
            var header = BuildHeader(new[]
            {
                HeaderValue.String(1000, metadata.PackageName),
                HeaderValue.String(1001, metadata.Version),
                HeaderValue.String(1002, metadata.Release),
                HeaderValue.I18NString(1004, string.IsNullOrWhiteSpace(metadata.Summary) ? metadata.Description : metadata.Summary),
                HeaderValue.I18NString(1005, metadata.Description),
                HeaderValue.Int32(1009, entries.Where(e => !e.IsDirectory).Sum(e => e.Size) > int.MaxValue
                    ? int.MaxValue
                    : (int)entries.Where(e => !e.IsDirectory).Sum(e => e.Size)),
                HeaderValue.String(1014, metadata.License),
                HeaderValue.String(1016, metadata.Section),
                HeaderValue.Int32(1006, DateTimeOffset.UtcNow.ToUnixTimeSeconds() > int.MaxValue ? int.MaxValue : (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()),
                HeaderValue.String(1021, "linux"),
                HeaderValue.String(1022, metadata.Architecture),
                HeaderValue.String(1124, "cpio"),
                HeaderValue.String(1125, "gzip"),
                HeaderValue.String(1126, "9")
            }, signature: false);
            // The signature header holds two size tags: the main header plus the compressed
            // payload, and the uncompressed payload, which gzip keeps in its last four bytes.
            var signature = BuildHeader(new[]
            {
                HeaderValue.Int32(1000, header.Length + payloadBytes.Length),
                HeaderValue.Int32(1007, BitConverter.ToInt32(payloadBytes, payloadBytes.Length - 4))
            }, signature: true);

            using var output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None);
            WriteLead(output, metadata);
            output.Write(signature, 0, signature.Length);
            // Puts the main header on an 8-byte file offset. The 96-byte lead and the signature's
            // own end padding already leave the offset aligned.
            Align(output, 8);
            output.Write(header, 0, header.Length);
            output.Write(payloadBytes, 0, payloadBytes.Length);
        }
        finally
        {
            if (File.Exists(payload)) File.Delete(payload);
        }
    }

    private static void WritePayload(string path, IReadOnlyList<LinuxPackageEntry> entries,
        Action<LinuxPackageEntry, int, int> progress, Func<bool> isCanceled)
    {
        using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        using var gzip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(file);
        // Each entry takes the next inode counting from 1, and the trailer takes the one after:
        // three entries use 1, 2 and 3, and the trailer uses 4.
        int inode = 1;
        int done = 0;
        foreach (LinuxPackageEntry item in entries)
        {
            // A cancel returns before the trailer is written, leaving an unfinished payload that
            // Build then discards.
            if (isCanceled()) return;
            WriteCpioEntry(gzip, item, inode++);
            done++;
            progress?.Invoke(item, done, entries.Count);
        }
        WriteCpioTrailer(gzip, inode);
    }

    private static void WriteCpioEntry(Stream output, LinuxPackageEntry item, int inode)
    {
        // Names lose their leading slash, and directories gain a slash at the end. The NUL
        // terminator counts toward the stored name size.
        string name = item.PackagePath.TrimStart('/');
        if (item.IsDirectory && !name.EndsWith("/", StringComparison.Ordinal)) name += "/";
        byte[] nameBytes = Encoding.UTF8.GetBytes(name + "\0");
        long mtime = new DateTimeOffset(item.LastWriteTime).ToUnixTimeSeconds();
        // File-type bits chosen by IsDirectory are OR'd with the permission bits from item.Mode.
        int mode = (item.IsDirectory ? 0x4000 : 0x8000) | item.Mode;
        WriteCpioHeader(output, inode, mode, 0, 0, 1, mtime, item.IsDirectory ? 0 : item.Size, nameBytes.Length);
        output.Write(nameBytes, 0, nameBytes.Length);
        // In newc cpio, the 110-byte header plus name and the file data are each padded to 4
        // bytes. The gzip stream's Position counts compressed bytes, so the padding follows the
        // lengths written.
        PadCpio(output, 110 + nameBytes.Length);
        if (!item.IsDirectory)
        {
            using var source = File.OpenRead(item.SourcePath);
            source.CopyTo(output);
            // Data is padded by its own length, so a 10-byte file gets 2 zero bytes.
            PadCpio(output, source.Length);
        }
    }

    private static void WriteCpioTrailer(Stream output, int inode)
    {
        byte[] name = Encoding.ASCII.GetBytes("TRAILER!!!\0");
        WriteCpioHeader(output, inode, 0, 0, 0, 1, 0, 0, name.Length);
        output.Write(name, 0, name.Length);
        PadCpio(output, 110 + name.Length);
    }

    private static void WriteCpioHeader(Stream output, int inode, int mode, int uid, int gid, int nlink,
        long mtime, long fileSize, int nameSize)
    {
        // The 6-character magic plus 13 eight-digit hex fields make up the 110 bytes that PadCpio
        // counts.
        string header = "070701" + Hex(inode) + Hex(mode) + Hex(uid) + Hex(gid) + Hex(nlink) + Hex(mtime)
                      + Hex(fileSize) + Hex(0) + Hex(0) + Hex(0) + Hex(0) + Hex(nameSize) + Hex(0);
        byte[] bytes = Encoding.ASCII.GetBytes(header);
        output.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Casts to uint, keeping the low 32 bits as 8 lowercase hex digits, so 255 becomes 000000ff.
    /// </summary>
    private static string Hex(long value) => ((uint)value).ToString("x8");

    private static void WriteLead(Stream output, LinuxPackageMetadata metadata)
    {
        var lead = new byte[96];
        lead[0] = 0xED;
        lead[1] = 0xAB;
        lead[2] = 0xEE;
        lead[3] = 0xDB;
        lead[4] = 3;
        lead[5] = 0;
        lead[6] = 0;
        lead[7] = 0;
        lead[8] = 0;
        lead[9] = 1;
        // The name field at offset 10 takes at most 65 characters of name-version. Bytes not set
        // stay zero.
        byte[] name = Encoding.ASCII.GetBytes((metadata.PackageName + "-" + metadata.Version).ToCharArray().Take(65).ToArray());
        Array.Copy(name, 0, lead, 10, name.Length);
        lead[76] = 0;
        lead[77] = 1;
        lead[78] = 0;
        lead[79] = 5;
        output.Write(lead, 0, lead.Length);
    }

    /// <summary>
    /// Sorts values by tag and writes their data into a store, recording each value's offset. It
    /// then emits a 16-byte preamble (magic, four zero bytes, entry count, store length), one
    /// 16-byte index entry per value, and the store. Only the signature header is padded to 8 at
    /// the end.
    /// </summary>
    private static byte[] BuildHeader(IEnumerable<HeaderValue> values, bool signature)
    {
        var sorted = values.OrderBy(v => v.Tag).ToList();
        using var store = new MemoryStream();
        foreach (var value in sorted)
        {
            // Int32 data starts on a 4-byte boundary of the store.
            if (value.Type == TypeInt32) Align(store, 4);
            // Offsets are relative to the start of the store and are taken after any alignment
            // padding.
            value.Offset = (int)store.Position;
            value.WriteStore(store);
        }
        using var result = new MemoryStream();
        result.Write(new byte[] { 0x8E, 0xAD, 0xE8, 0x01 }, 0, 4);
        result.Write(new byte[4], 0, 4);
        WriteInt32(result, sorted.Count);
        WriteInt32(result, (int)store.Length);
        foreach (var value in sorted)
        {
            WriteInt32(result, value.Tag);
            WriteInt32(result, value.Type);
            WriteInt32(result, value.Offset);
            WriteInt32(result, value.Count);
        }
        store.Position = 0;
        store.CopyTo(result);
        if (signature) Align(result, 8);
        return result.ToArray();
    }

    /// <summary>
    /// Writes big-endian: 0x01020304 becomes bytes 01 02 03 04.
    /// </summary>
    private static void WriteInt32(Stream stream, int value)
    {
        stream.WriteByte((byte)((value >> 24) & 0xFF));
        stream.WriteByte((byte)((value >> 16) & 0xFF));
        stream.WriteByte((byte)((value >> 8) & 0xFF));
        stream.WriteByte((byte)(value & 0xFF));
    }

    /// <summary>
    /// Writes zero bytes until Position is a multiple of boundary, so the stream must report
    /// Position.
    /// </summary>
    private static void Pad(Stream stream, int boundary)
    {
        while (stream.Position % boundary != 0) stream.WriteByte(0);
    }

    private static void Align(Stream stream, int boundary) => Pad(stream, boundary);

    /// <summary>
    /// Pads by the count written rather than by Position: 115 bytes need (4 - 3) % 4 = 1 byte, and
    /// 112 need none.
    /// </summary>
    private static void PadCpio(Stream stream, long written) => stream.Write(new byte[(4 - written % 4) % 4]);

    /// <summary>
    /// One header tag with its type, count and data. BuildHeader sets Offset before writing the
    /// index.
    /// </summary>
    private sealed class HeaderValue
    {
        private readonly object value;

        private HeaderValue(int tag, int type, int count, object value)
        {
            Tag = tag;
            Type = type;
            Count = count;
            this.value = value;
        }

        public int Tag { get; }
        public int Type { get; }
        public int Count { get; }
        public int Offset { get; set; }

        /// <summary>
        /// Null strings are stored as empty, and every value has count 1.
        /// </summary>
        public static HeaderValue String(int tag, string value) => new(tag, TypeString, 1, value ?? string.Empty);
        public static HeaderValue I18NString(int tag, string value) => new(tag, TypeI18NString, 1, value ?? string.Empty);
        public static HeaderValue Int32(int tag, int value) => new(tag, TypeInt32, 1, value);

        public void WriteStore(Stream stream)
        {
            if (Type == TypeString || Type == TypeI18NString)
            {
                // Strings are stored as NUL-terminated UTF-8.
                byte[] bytes = Encoding.UTF8.GetBytes((string)value + "\0");
                stream.Write(bytes, 0, bytes.Length);
            }
            else if (Type == TypeInt32)
            {
                WriteInt32(stream, (int)value);
            }
        }
    }
}
