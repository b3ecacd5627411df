/*
 * Writes an archive's metadata, its file entries and its flattened folder tree to a single XML,
 * JSON or SQL file, depending on the format value. Export replaces null inputs with empty
 * collections, fires writingStarted, then hands off to one writer. Each writer emits metadata
 * first, then file records with a progress call after each one, then folder rows. All three
 * formats share the path-splitting, timestamp, escaping and progress helpers at the bottom, so one
 * entry gets the same fileName and folderPath in every format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml;

namespace PridaRo.Utils
{
    /// <summary>Writes archive-contents exports as XML, JSON, or SQL rows.</summary>
    internal static class ArchiveFileListStructuredExporter
    {
        /// <summary>
        /// writingStarted fires before the output file is opened, so a failure to create the file
        /// happens after that callback. A format value that matches no case writes nothing and
        /// creates no file.
        /// </summary>
        public static void Export(string outputPath, ArchiveFileListStructuredFormat format, string archiveName,
            IReadOnlyDictionary<string, string> archiveDetails, IReadOnlyList<ArchiveFileListPdfEntry> entries,
            IReadOnlyList<ArchiveFolderTreePdfEntry> folderTreeEntries, Action<int, int> progress = null, Action writingStarted = null)
        {
            // Nulls become empty collections, so the writers can loop without null checks and an
            // empty export still produces a well-formed document.
            entries ??= Array.Empty<ArchiveFileListPdfEntry>(); folderTreeEntries ??= Array.Empty<ArchiveFolderTreePdfEntry>();
            archiveDetails ??= new Dictionary<string, string>(); writingStarted?.Invoke();
            switch (format)
            {
                case ArchiveFileListStructuredFormat.Xml: WriteXml(outputPath, archiveName, archiveDetails, entries, folderTreeEntries, progress); break;
                case ArchiveFileListStructuredFormat.Json: WriteJson(outputPath, archiveName, archiveDetails, entries, folderTreeEntries, progress); break;
                case ArchiveFileListStructuredFormat.Sql: WriteSql(outputPath, archiveName, archiveDetails, entries, folderTreeEntries, progress); break;
            }
        }

        /// <summary>
        /// The output is UTF-8 with a byte-order mark and has the layout
        /// archiveFileList(archiveName) &gt; archive, files, folderTree. Detail keys pass through
        /// ToElementName because free-text keys such as "Packed size" are not valid XML names. Two
        /// keys that reduce to the same name become duplicate sibling elements.
        /// </summary>
        private static void WriteXml(string outputPath, string archiveName, IReadOnlyDictionary<string, string> details,
            IReadOnlyList<ArchiveFileListPdfEntry> entries, IReadOnlyList<ArchiveFolderTreePdfEntry> folders, Action<int, int> progress)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(true), Indent = true };
            using (var writer = XmlWriter.Create(outputPath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("archiveFileList"); writer.WriteAttributeString("archiveName", archiveName ?? string.Empty);
                writer.WriteStartElement("archive");
                foreach (var item in details) writer.WriteElementString(ToElementName(item.Key), item.Value ?? string.Empty);
                writer.WriteEndElement(); writer.WriteStartElement("files");
                for (int i = 0; i < entries.Count; i++) { WriteXmlFile(writer, entries[i]); ReportProgress(i, entries.Count, progress); }
                // Closes files, writes folderTree as the last child of the root, and then closes
                // the root. The element nesting depends on this order.
                writer.WriteEndElement(); WriteXmlFolders(writer, folders); writer.WriteEndElement(); writer.WriteEndDocument();
                // This runs inside the using block, so the final (1, 1) call can arrive before the
                // writer is disposed and its buffered output flushed.
                ReportEmpty(entries.Count, progress);
            }
        }

        /// <summary>
        /// Null or empty values are left out as elements, so a missing element means no value. The
        /// size elements are written as "0" for a real entry, but they disappear when the entry
        /// itself is null, because entry?. then yields a null string.
        /// </summary>
        private static void WriteXmlFile(XmlWriter writer, ArchiveFileListPdfEntry entry)
        {
            // Example: "docs/a/b.txt" becomes "docs\a\b.txt", which splits into fileName "b.txt"
            // and folderPath "docs\a".
            string full = NormalizeArchivePath(entry?.FullName); writer.WriteStartElement("file");
            WriteXmlElement(writer, "fileName", GetFileName(full)); WriteXmlElement(writer, "folderPath", GetFolderPath(full));
            WriteXmlElement(writer, "timestamp", Timestamp(entry));
            WriteXmlElement(writer, "originalSizeBytes", entry?.OriginalSizeBytes.ToString(CultureInfo.InvariantCulture));
            WriteXmlElement(writer, "packedSizeBytes", entry?.PackedSizeBytes.ToString(CultureInfo.InvariantCulture));
            WriteXmlElement(writer, "ratio", entry?.Ratio); WriteXmlElement(writer, "crc32", entry?.Crc32);
            WriteXmlElement(writer, "attributes", entry?.Attributes); WriteXmlElement(writer, "method", entry?.Method);
            WriteXmlElement(writer, "hostOs", entry?.HostOs); WriteXmlElement(writer, "fileType", entry?.FileType);
            WriteXmlElement(writer, "comment", entry?.Comment); writer.WriteEndElement();
        }

        private static void WriteXmlFolders(XmlWriter writer, IReadOnlyList<ArchiveFolderTreePdfEntry> folders)
        {
            writer.WriteStartElement("folderTree");
            // bool.ToString gives "True" or "False". Lowercasing it yields "true" or "false",
            // which is the XML Schema boolean spelling. A null folder is written with an empty
            // name, depth 0 and isLast false.
            foreach (var folder in folders) { writer.WriteStartElement("folder"); writer.WriteAttributeString("name", folder?.Name ?? string.Empty); writer.WriteAttributeString("depth", (folder?.Depth ?? 0).ToString(CultureInfo.InvariantCulture)); writer.WriteAttributeString("isLast", (folder?.IsLast ?? false).ToString().ToLowerInvariant()); writer.WriteEndElement(); }
            writer.WriteEndElement();
        }

        private static void WriteXmlElement(XmlWriter writer, string name, string value)
        { if (!string.IsNullOrEmpty(value)) writer.WriteElementString(name, value); }

        /// <summary>
        /// FileMode.Create overwrites any existing file. The writer is declared after the stream,
        /// so it is disposed and flushed first, before the stream closes.
        /// </summary>
        private static void WriteJson(string outputPath, string archiveName, IReadOnlyDictionary<string, string> details,
            IReadOnlyList<ArchiveFileListPdfEntry> entries, IReadOnlyList<ArchiveFolderTreePdfEntry> folders, Action<int, int> progress)
        {
            using (var stream = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartObject(); writer.WriteString("archiveName", archiveName ?? string.Empty); writer.WriteStartObject("archive");
                // Detail keys are used as JSON property names exactly as given. Dictionary keys
                // are unique, so no property is repeated.
                foreach (var item in details) writer.WriteString(item.Key, item.Value ?? string.Empty);
                writer.WriteEndObject(); writer.WriteStartArray("files");
                for (int i = 0; i < entries.Count; i++) { WriteJsonFile(writer, entries[i]); ReportProgress(i, entries.Count, progress); }
                writer.WriteEndArray(); writer.WriteStartArray("folderTree");
                foreach (var folder in folders) { writer.WriteStartObject(); writer.WriteString("name", folder?.Name ?? string.Empty); writer.WriteNumber("depth", folder?.Depth ?? 0); writer.WriteBoolean("isLast", folder?.IsLast ?? false); writer.WriteEndObject(); }
                writer.WriteEndArray(); writer.WriteEndObject(); ReportEmpty(entries.Count, progress);
            }
        }

        /// <summary>
        /// fileName and folderPath are always present, even as empty strings. Both sizes are always
        /// numbers, with 0 for a null entry. Timestamp and the remaining strings are omitted when
        /// they are empty.
        /// </summary>
        private static void WriteJsonFile(Utf8JsonWriter writer, ArchiveFileListPdfEntry entry)
        {
            string full = NormalizeArchivePath(entry?.FullName); writer.WriteStartObject();
            writer.WriteString("fileName", GetFileName(full)); writer.WriteString("folderPath", GetFolderPath(full));
            if (!string.IsNullOrEmpty(Timestamp(entry))) writer.WriteString("timestamp", Timestamp(entry));
            writer.WriteNumber("originalSizeBytes", entry?.OriginalSizeBytes ?? 0); writer.WriteNumber("packedSizeBytes", entry?.PackedSizeBytes ?? 0);
            WriteJsonString(writer, "ratio", entry?.Ratio); WriteJsonString(writer, "crc32", entry?.Crc32);
            WriteJsonString(writer, "attributes", entry?.Attributes); WriteJsonString(writer, "method", entry?.Method);
            WriteJsonString(writer, "hostOs", entry?.HostOs); WriteJsonString(writer, "fileType", entry?.FileType);
            WriteJsonString(writer, "comment", entry?.Comment); writer.WriteEndObject();
        }
        private static void WriteJsonString(Utf8JsonWriter writer, string name, string value)
        { if (!string.IsNullOrEmpty(value)) writer.WriteString(name, value); }

        /// <summary>
        /// The script creates three tables and then inserts rows into them. The archive name goes
        /// in first as a metadata row named archive_name, ahead of the detail rows. The statements
        /// contain no transaction or DROP.
        /// </summary>
        private static void WriteSql(string outputPath, string archiveName, IReadOnlyDictionary<string, string> details,
            IReadOnlyList<ArchiveFileListPdfEntry> entries, IReadOnlyList<ArchiveFolderTreePdfEntry> folders, Action<int, int> progress)
        {
            using (var writer = new StreamWriter(outputPath, false, new UTF8Encoding(true)))
            {
                writer.WriteLine("CREATE TABLE archive_file_list_metadata (name TEXT NOT NULL, value TEXT);");
                writer.WriteLine("CREATE TABLE archive_file_list_files (file_name TEXT NOT NULL, folder_path TEXT NOT NULL, timestamp TEXT, original_size_bytes INTEGER, packed_size_bytes INTEGER, ratio TEXT, crc32 TEXT, attributes TEXT, method TEXT, host_os TEXT, file_type TEXT, comment TEXT);");
                writer.WriteLine("CREATE TABLE archive_file_list_folders (name TEXT NOT NULL, depth INTEGER NOT NULL, is_last INTEGER NOT NULL);");
                WriteSqlInsert(writer, "archive_file_list_metadata", "archive_name", archiveName);
                foreach (var item in details) WriteSqlInsert(writer, "archive_file_list_metadata", item.Key, item.Value);
                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i]; string full = NormalizeArchivePath(entry?.FullName);
                    // The twelve values must stay in the same order as the columns declared for
                    // archive_file_list_files. Sizes go in as bare invariant-culture integers, and
                    // every other value goes through Sql quoting.
                    writer.WriteLine("INSERT INTO archive_file_list_files VALUES (" + string.Join(", ", Sql(GetFileName(full)), Sql(GetFolderPath(full)), Sql(Timestamp(entry)), Number(entry?.OriginalSizeBytes ?? 0), Number(entry?.PackedSizeBytes ?? 0), Sql(entry?.Ratio), Sql(entry?.Crc32), Sql(entry?.Attributes), Sql(entry?.Method), Sql(entry?.HostOs), Sql(entry?.FileType), Sql(entry?.Comment)) + ");");
                    ReportProgress(i, entries.Count, progress);
                }
                // is_last is stored as 1 or 0 to fit the INTEGER column. A null folder name
                // becomes the NULL literal.
                foreach (var folder in folders) writer.WriteLine($"INSERT INTO archive_file_list_folders VALUES ({Sql(folder?.Name)}, {folder?.Depth ?? 0}, {((folder?.IsLast ?? false) ? 1 : 0)});");
                ReportEmpty(entries.Count, progress);
            }
        }

        private static void WriteSqlInsert(TextWriter writer, string table, string name, string value)
        { writer.WriteLine($"INSERT INTO {table} VALUES ({Sql(name)}, {Sql(value)});"); }

        /// <summary>
        /// A null value becomes the unquoted NULL keyword. Otherwise each single quote is doubled:
        /// it's becomes 'it''s'.
        /// </summary>
        private static string Sql(string value) => value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        private static string Number(long value) => value.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// A missing entry or a default timestamp yields null, which the callers turn into an
        /// omitted element or property, or into SQL NULL. Any other value uses the "O" round-trip
        /// ISO 8601 format.
        /// </summary>
        private static string Timestamp(ArchiveFileListPdfEntry entry) => entry == null || entry.Timestamp == default ? null : entry.Timestamp.ToString("O", CultureInfo.InvariantCulture);
        /// <summary>
        /// Forward slashes become backslashes and any leading or trailing backslashes are stripped,
        /// so "/dir/file/" becomes "dir\file".
        /// </summary>
        private static string NormalizeArchivePath(string value) => (value ?? string.Empty).Replace('/', '\\').Trim('\\');
        /// <summary>
        /// With no backslash, LastIndexOf returns -1, and the +1 turns that into 0, so the whole
        /// string is the file name.
        /// </summary>
        private static string GetFileName(string fullName) => fullName[(fullName.LastIndexOf('\\') + 1)..];
        /// <summary>
        /// A path with no separator has an empty folder path. Because NormalizeArchivePath trims
        /// leading backslashes, an index of 0 does not occur here.
        /// </summary>
        private static string GetFolderPath(string fullName) { int index = fullName.LastIndexOf('\\'); return index <= 0 ? string.Empty : fullName[..index]; }
        private static string ToElementName(string value)
        {
            // Only letters and digits are kept, and an empty result falls back to "d". A null key
            // becomes "detail".
            string name = new((value ?? "detail").Where(char.IsLetterOrDigit).DefaultIfEmpty('d').ToArray());
            // XML names cannot start with a digit, so "2nd value" becomes "2ndvalue" and then
            // "d2ndvalue".
            return char.IsDigit(name[0]) ? "d" + name : name;
        }
        /// <summary>
        /// Reports a one-based count of finished entries against a total of at least 1, so a
        /// receiver dividing by the total never divides by zero.
        /// </summary>
        private static void ReportProgress(int index, int count, Action<int, int> progress) => progress?.Invoke(index + 1, Math.Max(count, 1));
        /// <summary>
        /// An empty entry list would otherwise produce no progress calls, so a single (1, 1) call
        /// marks it as complete.
        /// </summary>
        private static void ReportEmpty(int count, Action<int, int> progress) { if (count == 0) progress?.Invoke(1, 1); }
    }
}
