/*
 * Renames every entry of a ZIP archive in place and marks it by adding Marker to the archive
 * comment. It can also write a .deob recovery file that pairs each new name with its old one.
 * Restore reads such a file and passes its map to the same Rewrite path, which puts the names back
 * and removes the marker. Rewrite first checks every entry and works out all target names, then
 * streams each entry's data into a temporary archive beside the original while checking its CRC.
 * Only after that does it swap the temporary file over the original. Inspect lets a caller check
 * the marker state and learn whether a password is needed before rewriting.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PridaRo.Utils;

internal static class ShellObfuscationService
{
    internal const string Marker = "PridaRo:Obfuscated";

    /// <summary>
    /// Restoring reverses which marker state counts as an error. The method returns true if any
    /// entry is encrypted, which tells the caller a password will be required.
    /// </summary>
    internal static bool Inspect(string path, bool restoring = false)
    {
        Validate(path);
        using var archive = new ZipFile(path);
        bool marked = (archive.ZipFileComment ?? "").Contains(Marker, StringComparison.Ordinal);
        if (restoring && !marked)
            throw new InvalidOperationException(StringUtils.GetResString("shellObfuscationNotObfuscated"));
        if (!restoring && marked)
            throw new InvalidOperationException(StringUtils.GetResString("shellObfuscationAlreadyObfuscated"));
        bool encrypted = false;
        foreach (ZipEntry entry in archive)
            encrypted |= entry.IsCrypted;
        return encrypted;
    }

    private static void Validate(string path)
    {
        if (!ArchiveObfuscation.IsZip(path))
            throw new NotSupportedException(StringUtils.GetResString("shellObfuscationZipOnly"));
        if (!File.Exists(path))
            throw new FileNotFoundException(StringUtils.GetResString("shellObfuscationArchiveMissing"), path);
    }

    /// <summary>
    /// Returns the path of the recovery file, or null when exportNames is false.
    /// </summary>
    internal static string Execute(string path, bool strict, bool exportNames, string? password)
        => Rewrite(path, strict, exportNames, password, null);

    internal static void Restore(string path, string recoveryPath, string? password)
    {
        if (!string.Equals(Path.GetExtension(recoveryPath), ".deob", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException(StringUtils.GetResString("shellObfuscationChooseRecovery"));
        var recovery = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        bool filesSection = false;
        foreach (string raw in File.ReadLines(recoveryPath))
        {
            string line = raw.Trim();
            if (line.StartsWith('['))
            {
                filesSection = line.Equals("[FILES]", StringComparison.OrdinalIgnoreCase);
                continue;
            }
            if (!filesSection || line.Length is 0 || line.StartsWith(';') || line.StartsWith('#')) continue;
            // The split is at the first '=', so a line that has no name before '=' is rejected.
            int equals = raw.IndexOf('=');
            if (equals <= 0) throw new InvalidDataException(StringUtils.GetResString("shellObfuscationInvalidRecovery"));
            string obfuscated = Normalize(raw[..equals]);
            string originalText = raw[(equals + 1)..];
            string original = Normalize(originalText);
            if (originalText.StartsWith('/') || originalText.StartsWith('\\')
                || !SafeName(original) || !recovery.TryAdd(obfuscated, original))
                throw new InvalidDataException(StringUtils.GetResString("shellObfuscationInvalidNames"));
        }
        if (recovery.Count == 0) throw new InvalidDataException(StringUtils.GetResString("shellObfuscationEmptyRecovery"));
        Rewrite(path, false, false, password, recovery);
    }

    /// <summary>
    /// "\dir\file.txt/" becomes "dir/file.txt".
    /// </summary>
    private static string Normalize(string name) => name.Replace('\\', '/').Trim('/');

    private static bool SafeName(string name)
        => name.Length > 0 && !name.Contains(':') && !name.Any(char.IsControl)
           && name.Split('/').All(part => part.Length > 0 && part is not "." and not "..");

    private static string Rewrite(string path, bool strict, bool exportNames, string? password,
        IReadOnlyDictionary<string, string>? recovery)
    {
        Validate(path);
        // The temporary file sits in the same directory and gets a unique name from a GUID.
        // CreateNew below throws rather than overwrite an existing file.
        string temp = Path.Combine(Path.GetDirectoryName(path)!,
            $".zgx-obfuscate-{Guid.NewGuid():N}.zip");
        string? export = null;
        bool replaced = false;
        try
        {
            var mapper = new ArchiveObfuscation(strict);
            using (var archive = new ZipFile(path))
            {
                bool marked = (archive.ZipFileComment ?? "").Contains(Marker, StringComparison.Ordinal);
                if (recovery is null && marked)
                    throw new InvalidOperationException(StringUtils.GetResString("shellObfuscationAlreadyObfuscated"));
                if (recovery is not null && !marked)
                    throw new InvalidOperationException(StringUtils.GetResString("shellObfuscationNotObfuscated"));
                archive.Password = password;
                // First pass: every entry is checked and its new name decided before anything is
                // written, so any failure leaves the original archive untouched. The sets compare
                // names without regard to case, so "A.txt" and "a.txt" count as duplicates.
                var names = new Dictionary<string, string>(StringComparer.Ordinal);
                var sources = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var obfuscated = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (ZipEntry entry in archive)
                {
                    string source = entry.Name.Replace('\\', '/').Trim('/');
                    if (source.Length == 0 || !sources.Add(source))
                        throw new InvalidDataException(StringUtils.GetResString("shellObfuscationDuplicateNames"));
                    if (entry.IsCrypted && string.IsNullOrEmpty(password))
                        throw new InvalidOperationException(StringUtils.GetResString("shellObfuscationPasswordRequired"));
                    if (!entry.IsDirectory
                        && entry.CompressionMethod is not CompressionMethod.Stored and not CompressionMethod.Deflated)
                        throw new NotSupportedException(StringUtils.GetResString("shellObfuscationUnsupportedMethod"));
                    string mapped;
                    // The recovery map is keyed by the normalized name, so it matches regardless
                    // of slash style or leading and trailing slashes.
                    if (recovery is null) mapped = mapper.Map(entry.Name, entry.IsDirectory);
                    else if (!recovery.TryGetValue(source, out mapped!))
                        throw new InvalidDataException(StringUtils.GetResString("shellObfuscationIncompleteRecovery"));
                    if (!obfuscated.Add(mapped))
                        throw new InvalidDataException(StringUtils.GetResString("shellObfuscationCollision"));
                    // Directory targets always get exactly one trailing '/', which marks them as
                    // directories in the new archive.
                    names.Add(entry.Name, entry.IsDirectory ? mapped.TrimEnd('/') + "/" : mapped);
                }

                using (var output = new FileStream(temp, FileMode.CreateNew))
                using (var zip = new ZipOutputStream(output))
                {
                    zip.SetLevel(6);
                    zip.SetComment(recovery is null
                        ? (string.IsNullOrWhiteSpace(archive.ZipFileComment)
                            ? Marker : archive.ZipFileComment + Environment.NewLine + Marker)
                        : (archive.ZipFileComment ?? "").Replace(Marker, "").TrimEnd('\r', '\n'));
                    foreach (ZipEntry source in archive)
                    {
                        // Encrypted entries are written again with the same password and AES key
                        // size, and unencrypted entries stay unencrypted.
                        zip.Password = source.IsCrypted ? password : null;
                        var target = new ZipEntry(names[source.Name])
                        {
                            DateTime = source.DateTime,
                            ExternalFileAttributes = source.ExternalFileAttributes,
                            HostSystem = source.HostSystem,
                            IsUnicodeText = true,
                            Comment = source.Comment,
                            CompressionMethod = source.CompressionMethod,
                            AESKeySize = source.AESKeySize,
                            Size = source.Size
                        };
                        zip.PutNextEntry(target);
                        if (!source.IsDirectory)
                        {
                            using var input = archive.GetInputStream(source);
                            // The CRC is recomputed over the decompressed data, and a mismatch
                            // aborts the whole rewrite before the original is replaced.
                            var crc = new Crc32();
                            byte[] buffer = new byte[81920];
                            int count;
                            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                crc.Update(new ArraySegment<byte>(buffer, 0, count));
                                zip.Write(buffer, 0, count);
                            }
                            // AE-2 deliberately stores zero as its CRC.
                            if (source.Crc >= 0 && (source.AESKeySize <= 0 || source.Crc != 0) && crc.Value != source.Crc)
                                throw new InvalidDataException(string.Format(
                                    StringUtils.GetResString("shellObfuscationInvalidCrc"), source.Name));
                        }
                        zip.CloseEntry();
                    }
                }
            }

            // The recovery file is written only after the new archive is complete. The finally
            // block deletes it if the replacement does not happen.
            if (exportNames)
            {
                export = Path.Combine(Path.GetDirectoryName(path)!,
                    Path.GetFileNameWithoutExtension(path) + "." + Guid.NewGuid().ToString("N") + ".deob");
                using var writer = new StreamWriter(new FileStream(export, FileMode.CreateNew), new UTF8Encoding(false));
                writer.WriteLine("[INFO]");
                writer.WriteLine("Archive=" + path);
                writer.WriteLine("[FILES]");
                foreach (var pair in mapper.Names)
                {
                    // Such names could not be read back, because Restore splits each line at the
                    // first '=' and reads one line per entry.
                    if (pair.Key.Contains('\r') || pair.Key.Contains('\n') || pair.Key.Contains('='))
                        throw new InvalidDataException(StringUtils.GetResString("shellObfuscationUnrepresentableName"));
                    writer.WriteLine(pair.Value.Replace('/', '\\') + "=" + pair.Key.Replace('/', '\\'));
                }
            }

            // The replacement happens last, so the original is overwritten only after every entry
            // was copied and checked.
            File.Replace(temp, path, null);
            replaced = true;
            return export!;
        }
        finally
        {
            // Runs on every exit. The temporary file is always removed, and the recovery file is
            // kept only if the original was replaced.
            if (File.Exists(temp)) File.Delete(temp);
            if (!replaced && export is not null && File.Exists(export)) File.Delete(export);
        }
    }
}
