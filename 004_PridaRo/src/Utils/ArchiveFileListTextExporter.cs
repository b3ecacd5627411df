/*
 * Writes a plain-text archive report made of an optional header, one block per entry built from
 * caller-supplied columns, and an optional tree of folders drawn with ASCII characters. Column
 * titles, values and tree names are sanitized so that tabs and line breaks cannot break a field
 * across lines. Progress counts entries only, and the folder tree is written after the final
 * progress call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PridaRo.Utils
{
    /// <summary>Streams the archive-contents report as UTF-8 text.</summary>
    internal static class ArchiveFileListTextExporter
    {
        public static void Export(
            string outputPath,
            string headerText,
            IReadOnlyList<ArchiveFileListPdfEntry> entries,
            IReadOnlyList<ArchiveFileListPdfColumn> columns,
            string folderTreeTitle,
            string folderTreeRootName,
            IReadOnlyList<ArchiveFolderTreePdfEntry> folderTreeEntries,
            Action<int, int> progress = null,
            Action writingStarted = null)
        {
            entries ??= Array.Empty<ArchiveFileListPdfEntry>();
            columns ??= Array.Empty<ArchiveFileListPdfColumn>();
            writingStarted?.Invoke();

            // Overwrites any existing file and writes UTF-8 with a byte-order mark.
            using var writer = new StreamWriter(outputPath, false, new UTF8Encoding(true));
            if (!string.IsNullOrWhiteSpace(headerText))
            {
                writer.WriteLine(headerText);
                writer.WriteLine();
            }

            for (int index = 0; index < entries.Count; index++)
            {
                var entry = entries[index];
                WriteEntry(writer, index + 1, entry, columns);
                progress?.Invoke(index + 1, Math.Max(entries.Count, 1));
            }
            if (entries.Count == 0) progress?.Invoke(1, 1);

            // The tree section appears only when there are tree entries. The title is written as
            // given, while the root name is sanitized.
            if (folderTreeEntries != null && folderTreeEntries.Count > 0)
            {
                writer.WriteLine();
                writer.WriteLine(folderTreeTitle);
                writer.WriteLine(Sanitize(folderTreeRootName));
                foreach (var entry in folderTreeEntries)
                    writer.WriteLine(RenderFolderTreeEntry(entry));
            }
        }

        private static string Sanitize(string value) => (value ?? string.Empty).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");

        /// <summary>
        /// Each ancestor level adds "|  " when that ancestor has later siblings and three spaces
        /// otherwise, followed by the branch marker. Example: AncestorHasNext [true, false] with
        /// IsLast true gives "|     `-- name". The entry itself must not be null.
        /// </summary>
        private static string RenderFolderTreeEntry(ArchiveFolderTreePdfEntry entry)
        {
            var text = new StringBuilder();
            foreach (bool hasNext in entry.AncestorHasNext ?? Array.Empty<bool>())
                text.Append(hasNext ? "|  " : "   ");
            text.Append(entry.IsLast ? "`-- " : "|-- ");
            text.Append(Sanitize(entry.Name));
            return text.ToString();
        }

        /// <summary>
        /// Every column's selector runs once per entry. The first field goes on the numbered line
        /// and the rest go three to a line, so seven columns give lines holding fields 1–3 and 4–6.
        /// The number uses current-culture grouping, for example "[1,234]". With no columns nothing
        /// is written, not even the blank line.
        /// </summary>
        private static void WriteEntry(TextWriter writer, int entryNumber, ArchiveFileListPdfEntry entry, IReadOnlyList<ArchiveFileListPdfColumn> columns)
        {
            var fields = columns.Select(column => new KeyValuePair<string, string>(Sanitize(column?.Title), Sanitize(column?.ValueSelector?.Invoke(entry)))).ToList();
            if (fields.Count == 0) return;

            writer.WriteLine($"[{entryNumber:#,0}] {fields[0].Key}: {fields[0].Value}");
            for (int index = 1; index < fields.Count; index += 3)
            {
                var line = string.Join(" | ", fields.Skip(index).Take(3).Select(value => value.Key + ": " + value.Value));
                writer.WriteLine("    " + line);
            }
            writer.WriteLine();
        }
    }
}
