/*
 * Builds a Debian package. Build first stages three files in a fresh temp folder: a version file,
 * a gzip-compressed control tar and a gzip-compressed data tar. It then joins them into an ar
 * archive at outputPath and deletes the folder in a finally block. isCanceled is polled before
 * each data entry and again before outputPath is opened, so a cancel seen at either point returns
 * without writing the archive.
 */
using System.Text;

namespace PridaRo.Utils;

public static class DebPackageBuilder
{
    public static void Build(string outputPath, LinuxPackageMetadata metadata,
        IReadOnlyList<LinuxPackageEntry> entries, Action<LinuxPackageEntry, int, int> progress, Func<bool> isCanceled)
    {
        string temp = Path.Combine(Path.GetTempPath(), "zgx-deb-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(temp);
        string debianBinary = Path.Combine(temp, "debian-binary");
        string controlTar = Path.Combine(temp, "control.tar.gz");
        string dataTar = Path.Combine(temp, "data.tar.gz");
        try
        {
            File.WriteAllText(debianBinary, "2.0\n", Encoding.ASCII);
            WriteControlTar(controlTar, metadata, entries);
            WriteDataTar(dataTar, entries, progress, isCanceled);
            // WriteDataTar only stops early on cancel, so this check keeps a partial data tar from
            // being archived.
            if (isCanceled()) return;

            using var output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None);
            using var writer = new BinaryWriter(output, Encoding.ASCII, leaveOpen: true);
            // Global ar magic. dpkg reads debian-binary first, then the control member, then the
            // data member, so the member order below is fixed.
            writer.Write(Encoding.ASCII.GetBytes("!<arch>\n"));
            WriteArMember(writer, "debian-binary", debianBinary);
            WriteArMember(writer, "control.tar.gz", controlTar);
            WriteArMember(writer, "data.tar.gz", dataTar);
        }
        finally
        {
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
        }
    }

    private static void WriteControlTar(string path, LinuxPackageMetadata metadata,
        IReadOnlyList<LinuxPackageEntry> entries)
    {
        // Only file sizes count, rounded up to whole KiB with a floor of 1. For example, 1500
        // bytes gives (1500+1023)/1024 = 2, and a package of only directories gives 1.
        long installedKb = Math.Max(1, (entries.Where(e => !e.IsDirectory).Sum(e => e.Size) + 1023) / 1024);
        var builder = new StringBuilder();
        builder.AppendLine($"Package: {metadata.PackageName}");
        builder.AppendLine($"Version: {metadata.Version}");
        builder.AppendLine($"Architecture: {metadata.Architecture}");
        builder.AppendLine($"Maintainer: {metadata.Maintainer}");
        builder.AppendLine($"Installed-Size: {installedKb}");
        builder.AppendLine($"Section: {metadata.Section}");
        builder.AppendLine($"Priority: {metadata.Priority}");
        if (!string.IsNullOrWhiteSpace(metadata.Homepage)) builder.AppendLine($"Homepage: {metadata.Homepage}");
        builder.AppendLine($"Description: {FirstLine(metadata.Description)}");
        foreach (string line in RemainingLines(metadata.Description))
            builder.AppendLine(" " + line);

        // AppendLine uses Environment.NewLine, which is CRLF on Windows, so line endings are
        // reduced to LF before encoding.
        byte[] data = Encoding.UTF8.GetBytes(builder.ToString().Replace("\r\n", "\n"));
        using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        using var gzip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(file);
        using var tar = new ICSharpCode.SharpZipLib.Tar.TarOutputStream(gzip, Encoding.UTF8);
        var entry = ICSharpCode.SharpZipLib.Tar.TarEntry.CreateTarEntry("./control");
        entry.Size = data.Length;
        entry.ModTime = DateTime.Now;
        entry.TarHeader.Mode = Convert.ToInt32("0644", 8);
        tar.PutNextEntry(entry);
        tar.Write(data, 0, data.Length);
        tar.CloseEntry();
    }

    private static void WriteDataTar(string path, IReadOnlyList<LinuxPackageEntry> entries,
        Action<LinuxPackageEntry, int, int> progress, Func<bool> isCanceled)
    {
        using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        using var gzip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(file);
        using var tar = new ICSharpCode.SharpZipLib.Tar.TarOutputStream(gzip, Encoding.UTF8);
        WriteTarEntries(tar, entries, progress, isCanceled);
    }

    private static void WriteTarEntries(ICSharpCode.SharpZipLib.Tar.TarOutputStream tar,
        IReadOnlyList<LinuxPackageEntry> entries, Action<LinuxPackageEntry, int, int> progress, Func<bool> isCanceled)
    {
        int done = 0;
        foreach (LinuxPackageEntry item in entries)
        {
            if (isCanceled()) return;
            // Names get a ./ prefix and directories get a trailing slash, so directory /usr/share
            // becomes ./usr/share/.
            string packagePath = "./" + item.PackagePath.TrimStart('/');
            if (item.IsDirectory && !packagePath.EndsWith("/", StringComparison.Ordinal)) packagePath += "/";
            var tarEntry = ICSharpCode.SharpZipLib.Tar.TarEntry.CreateTarEntry(packagePath);
            tarEntry.ModTime = item.LastWriteTime;
            tarEntry.TarHeader.Mode = item.Mode;
            // The tar header is written before the copy and records item.Size, not the length read
            // from SourcePath. Directories carry size 0.
            tarEntry.Size = item.IsDirectory ? 0 : item.Size;
            tar.PutNextEntry(tarEntry);
            if (!item.IsDirectory)
            {
                using var source = File.OpenRead(item.SourcePath);
                source.CopyTo(tar);
            }
            tar.CloseEntry();
            done++;
            // progress is optional. It receives the entry, the number of entries done and the
            // total, e.g. 3 and 10 after the third of ten entries.
            progress?.Invoke(item, done, entries.Count);
        }
    }

    private static void WriteArMember(BinaryWriter writer, string name, string sourcePath)
    {
        var info = new FileInfo(sourcePath);
        // Builds a 60-byte ASCII header: the name with a trailing slash padded to 16, Unix time to
        // 12, owner and group 0 to 6 each, mode to 8, size to 10, then a backquote and a newline.
        string header = string.Format(
            "{0,-16}{1,-12}{2,-6}{3,-6}{4,-8}{5,-10}`\n",
            name.EndsWith("/") ? name : name + "/",
            DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            0, 0, "100644", info.Length);
        writer.Write(Encoding.ASCII.GetBytes(header));
        using var source = File.OpenRead(sourcePath);
        source.CopyTo(writer.BaseStream);
        // Members start on even offsets, so a 1023-byte member gets one newline byte of padding
        // while its size field still says 1023.
        if ((info.Length & 1) == 1) writer.Write((byte)'\n');
    }

    private static string FirstLine(string value) =>
        string.IsNullOrWhiteSpace(value) ? "Package generated by ElmeNex X" :
        value.Replace("\r\n", "\n").Split('\n')[0];

    /// <summary>
    /// Lines are split after CRLF is reduced to LF, and blank lines become a lone dot, the
    /// control-file form of an empty continuation line.
    /// </summary>
    private static IEnumerable<string> RemainingLines(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) yield break;
        foreach (string line in value.Replace("\r\n", "\n").Split('\n').Skip(1))
            yield return string.IsNullOrWhiteSpace(line) ? "." : line;
    }
}
