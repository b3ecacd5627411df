using PridaRo.Dialogs;

namespace PridaRo;

// The WIM tools' "view manifest": the image's XML description shown in dlgWimManifestView.
public sealed partial class CorePage
{
    private async Task ShowMLEDialog(string xml)
    {
        await new dlgWimManifestView
        {
            XamlRoot = Content.XamlRoot,
            XmlString = xml,
            mWimFile = ActiveFile.Path,
            mWindow = mWindow
        }.ShowAsync();
    }

    /// <summary>
    /// The XML data resource of a WIM file (its manifest), or null when the file has none. The header's
    /// resource entry for it sits at 0x48: a 7-byte size with a flags byte, the offset, the original size;
    /// the XML is stored uncompressed (UTF-16 with a byte order mark).
    /// </summary>
    private static Task<Stream?> GetManifestStreamFromWimFileAsync(string wimPath)
    {
        return Task.Run<Stream?>(() =>
        {
            using var file = File.OpenRead(wimPath);
            using var reader = new BinaryReader(file);
            if (file.Length < 0xD0 || !reader.ReadBytes(8).AsSpan().SequenceEqual("MSWIM\0\0\0"u8))
                throw new InvalidDataException("Not a WIM file.");

            file.Position = 0x48;
            long size = (long)(reader.ReadUInt64() & 0x00FF_FFFF_FFFF_FFFF);
            long offset = reader.ReadInt64();
            if (size == 0 || offset <= 0 || offset + size > file.Length)
                return null;

            file.Position = offset;
            return new MemoryStream(reader.ReadBytes((int)size), writable: false);
        });
    }
}
