/*
 * Decides how much of a source file's path is kept in an archive entry under each zipPathStorage
 * mode, and places entry names under a target folder inside the archive. All separator handling
 * uses the platform's directory separator.
 */
using System;
using System.IO;

namespace PridaRo.Utils
{
    public static class ArchivePathStorageHelper
    {
        public static ComprEnums.zipPathStorage GetDragDropFilePathMode(
            ComprEnums.zipPathStorage selectedPathMode,
            bool useDragDropPathPolicy)
        {
            // Under the drag-and-drop policy, AbsolutePath is lowered to NoPath, and every other
            // mode passes through unchanged.
            if (useDragDropPathPolicy && selectedPathMode == ComprEnums.zipPathStorage.AbsolutePath)
                return ComprEnums.zipPathStorage.NoPath;

            return selectedPathMode;
        }

        /// <summary>
        /// FullPath names and empty targets are returned unchanged. An entry already equal to the
        /// target, or already inside it (compared without case after normalizing), is also kept, so
        /// the prefix is never doubled. Otherwise, on Windows, target "docs/" with entry "a.txt"
        /// gives "docs\a.txt".
        /// </summary>
        public static string BuildArchiveEntryName(
            string entryName,
            ComprEnums.zipPathStorage pathMode,
            string archiveTargetPath)
        {
            if (pathMode == ComprEnums.zipPathStorage.FullPath)
                return entryName;

            string normalizedTarget = NormalizeArchiveTargetPath(archiveTargetPath);
            if (string.IsNullOrEmpty(normalizedTarget))
                return entryName;

            if (string.IsNullOrEmpty(entryName))
                return normalizedTarget;

            string normalizedEntryName = NormalizeArchiveTargetPath(entryName);
            if (normalizedEntryName.Equals(normalizedTarget, StringComparison.OrdinalIgnoreCase) ||
                normalizedEntryName.StartsWith(normalizedTarget + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return entryName;
            }

            return Path.Combine(normalizedTarget, entryName);
        }

        public static string GetStoredPath(string itemPath, string baseFolder, ComprEnums.zipPathStorage pathMode)
        {
            // FullPath keeps the whole path minus its root, NoPath keeps only the file name, and
            // every other mode stores the path relative to baseFolder.
            if (pathMode == ComprEnums.zipPathStorage.FullPath)
                return RemoveDriveRoot(itemPath);

            if (pathMode == ComprEnums.zipPathStorage.NoPath)
                return Path.GetFileName(itemPath);

            return GetRelativeStoredPath(itemPath, baseFolder);
        }

        public static string GetSingleFileRelativeBaseFolder(string filePath, ComprEnums.zipPathStorage pathMode)
        {
            string folder = Path.GetDirectoryName(filePath);
            // For AbsolutePath, the base becomes the parent of the file's folder, so the folder
            // name stays in the entry. Example: C:\a\b\f.txt uses base C:\a and stores "b\f.txt".
            // A file at a drive root falls back to its own folder.
            if (pathMode == ComprEnums.zipPathStorage.AbsolutePath && !string.IsNullOrWhiteSpace(folder))
                return Directory.GetParent(folder)?.FullName ?? folder;
            return folder;
        }

        public static string NormalizeArchiveTargetPath(string path)
        {
            return (path ?? string.Empty)
                .Replace('/', Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar);
        }

        private static string GetRelativeStoredPath(string itemPath, string baseFolder)
        {
            if (string.IsNullOrWhiteSpace(baseFolder))
                return Path.GetFileName(itemPath);

            // The base gets exactly one trailing separator, so "C:\data" does not match
            // "C:\database\x". A path outside the base falls back to its file name alone.
            string normalizedBase = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            if (itemPath.StartsWith(normalizedBase, StringComparison.OrdinalIgnoreCase))
                return itemPath[normalizedBase.Length..];
            return Path.GetFileName(itemPath);
        }

        private static string RemoveDriveRoot(string itemPath)
        {
            string root = Path.GetPathRoot(itemPath) ?? string.Empty;
            // Example: "C:\x\y" has root "C:\" and yields "x\y". Any separators left at the front
            // are trimmed so the stored path is always relative.
            return string.IsNullOrEmpty(root)
                ? itemPath.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                : itemPath[root.Length..].TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
