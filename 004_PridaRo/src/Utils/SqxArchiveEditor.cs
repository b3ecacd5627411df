/*
 * Rewrites SQX archives by a full round trip: the archive is extracted into a private temporary
 * folder, that folder is changed on disk, and a new archive is compressed from it and copied over
 * the original path. AddOrUpdateFromFolder merges a folder's tree over the extracted content.
 * RenameEntries first lists entry names to pick the entries under one path and reject conflicting
 * targets, then moves that file or folder on disk. Archive paths are compared in a '/'-separated,
 * trimmed, case-insensitive form throughout. Each operation gets its own work folder, which is
 * deleted in a finally block whether or not the rebuild succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PridaRo.Utils
{
    internal static class SqxArchiveEditor
    {
        /// <summary>
        /// Merges every file under additionsFolder into the archive, replacing entries that have
        /// the same relative path. A blank archive path or a missing additions folder returns
        /// without doing anything, but the release-channel check still runs first.
        /// </summary>
        public static void AddOrUpdateFromFolder(
            string archivePath,
            string additionsFolder,
            int compressionRate,
            bool solidCompression = true,
            string password = "")
        {
            ReleaseChannel.RequireSqxSupport();

            if (string.IsNullOrWhiteSpace(archivePath))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(additionsFolder) || !Directory.Exists(additionsFolder))
            {
                return;
            }

            var workRoot = CreateWorkRoot("sqx-update");
            var contentRoot = Path.Combine(workRoot, "content");
            // The rebuilt archive is written inside the work folder under the original file name
            // and is copied over archivePath only after compression returns, so a failure while
            // compressing leaves the original file as it was.
            var updatedArchive = Path.Combine(workRoot, Path.GetFileName(archivePath));

            try
            {
                Directory.CreateDirectory(contentRoot);

                // A missing or zero-length archive is treated as empty: nothing is extracted and
                // the result holds only the additions.
                if (File.Exists(archivePath) && new FileInfo(archivePath).Length > 0)
                {
                    SqxExtractor.ExtractArchive(archivePath, contentRoot, password);
                }

                // Copying after extraction lets files from the additions folder overwrite
                // extracted files with the same relative path.
                CopyDirectory(additionsFolder, contentRoot);
                SqxCompressor.CreateArchive(updatedArchive, contentRoot, compressionRate, solidCompression: solidCompression, password: password);
                File.Copy(updatedArchive, archivePath, true);
            }
            finally
            {
                // Runs on success and on failure; TryDeleteDirectory swallows its own errors, so
                // cleanup cannot replace an exception thrown by the steps above.
                TryDeleteDirectory(workRoot);
            }
        }

        /// <summary>
        /// Renames one entry, or a folder and everything under it, by moving it on disk between
        /// extraction and recompression. Blank old or new paths, or no entry under oldPath, return
        /// without rewriting the archive. The result is always rebuilt as a solid archive at
        /// compressionRate.
        /// </summary>
        public static void RenameEntries(string archivePath, string oldPath, string newPath, int compressionRate = 2)
        {
            ReleaseChannel.RequireSqxSupport();

            var oldNormalized = NormalizeArchivePath(oldPath);
            var newNormalized = NormalizeArchivePath(newPath);
            if (string.IsNullOrWhiteSpace(oldNormalized) || string.IsNullOrWhiteSpace(newNormalized))
            {
                return;
            }

            // Names are listed and validated before any extraction, so a conflicting rename throws
            // IOException without touching a work folder or the archive.
            var entryNames = ReadEntryNames(archivePath);
            // Selects the entry equal to oldPath and every entry below it; for example "docs"
            // picks "docs" and "docs/a.txt" but not "docs2/a.txt".
            var selectedEntries = entryNames
                .Where(entry => IsSelectedArchivePath(entry, [oldNormalized]))
                .ToList();
            if (selectedEntries.Count == 0)
            {
                return;
            }

            EnsureRenameTargetsDoNotExist(
                entryNames,
                selectedEntries,
                oldNormalized,
                newNormalized);

            var workRoot = CreateWorkRoot("sqx-rename");
            var contentRoot = Path.Combine(workRoot, "content");
            var renamedArchive = Path.Combine(workRoot, Path.GetFileName(archivePath));

            try
            {
                Directory.CreateDirectory(contentRoot);
                SqxExtractor.ExtractArchive(archivePath, contentRoot);
                // The paths passed here are in archive form; GetSafeExtractedPath maps them under
                // contentRoot.
                MoveExtractedPath(contentRoot, oldNormalized, newNormalized);

                SqxCompressor.CreateArchive(
                    renamedArchive,
                    contentRoot,
                    compressionRate,
                    solidCompression: true);
                File.Copy(renamedArchive, archivePath, true);
            }
            finally
            {
                TryDeleteDirectory(workRoot);
            }
        }

        /// <summary>
        /// Returns entry names in normalized form and drops blank ones; the listing handle is
        /// disposed when this method returns, before extraction starts.
        /// </summary>
        private static IReadOnlyList<string> ReadEntryNames(string archivePath)
        {
            using var archive = SqxArchive.OpenForListing(archivePath);
            return archive.ReadEntries()
                .Select(entry => NormalizeArchivePath(entry.Name))
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .ToList();
        }

        /// <summary>
        /// Throws IOException when two selected entries map to the same new name, or when a new
        /// name equals an existing entry outside the selection, all compared ignoring case. A new
        /// name that matches a selected entry is allowed, which lets a case-only rename such as
        /// "Docs" to "docs" pass.
        /// </summary>
        private static void EnsureRenameTargetsDoNotExist(
            IReadOnlyList<string> entryNames,
            IReadOnlyList<string> selectedNames,
            string oldPath,
            string newPath)
        {
            var existingNames = entryNames.ToHashSet(StringComparer.OrdinalIgnoreCase);
            var selectedNameSet = selectedNames.ToHashSet(StringComparer.OrdinalIgnoreCase);
            var renamedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var selectedName in selectedNames)
            {
                var renamedName = GetRenamedEntryPath(selectedName, oldPath, newPath);
                if (!renamedNames.Add(renamedName))
                {
                    throw new IOException($"Rename target '{renamedName}' is produced more than once.");
                }

                if (!selectedNameSet.Contains(renamedName) && existingNames.Contains(renamedName))
                {
                    throw new IOException($"An entry named '{renamedName}' already exists in the archive.");
                }
            }
        }

        /// <summary>
        /// Moves a file when oldPath names one, otherwise a folder; if neither exists on disk,
        /// nothing moves. The target's parent folders are created first, even when there is nothing
        /// to move.
        /// </summary>
        private static void MoveExtractedPath(string contentRoot, string oldPath, string newPath)
        {
            var sourcePath = GetSafeExtractedPath(contentRoot, oldPath);
            var targetPath = GetSafeExtractedPath(contentRoot, newPath);
            var targetParent = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrWhiteSpace(targetParent))
            {
                Directory.CreateDirectory(targetParent);
            }

            if (File.Exists(sourcePath))
            {
                MoveFileWithCaseOnlySupport(sourcePath, targetPath);
                return;
            }

            if (Directory.Exists(sourcePath))
            {
                MoveDirectoryWithCaseOnlySupport(sourcePath, targetPath);
                return;
            }
        }

        /// <summary>
        /// Going through a random temporary name in the source folder means the final move never
        /// has equal source and target, so a change of letter case alone, such as "a.txt" to
        /// "A.txt", goes through. When a different file already sits at the target, the method
        /// returns and leaves both files as they were.
        /// </summary>
        private static void MoveFileWithCaseOnlySupport(string sourcePath, string targetPath)
        {
            if (File.Exists(targetPath) &&
                !sourcePath.Equals(targetPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var temporaryPath = Path.Combine(
                Path.GetDirectoryName(sourcePath) ?? Path.GetTempPath(),
                Guid.NewGuid().ToString("N") + ".tmp");
            File.Move(sourcePath, temporaryPath);
            File.Move(temporaryPath, targetPath);
        }

        /// <summary>
        /// Uses the same two-step move as for files, but an existing different target folder throws
        /// IOException instead.
        /// </summary>
        private static void MoveDirectoryWithCaseOnlySupport(string sourcePath, string targetPath)
        {
            if (Directory.Exists(targetPath) &&
                !sourcePath.Equals(targetPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"The target folder '{targetPath}' already exists.");
            }

            var temporaryPath = Path.Combine(
                Path.GetDirectoryName(sourcePath) ?? Path.GetTempPath(),
                Guid.NewGuid().ToString("N"));
            Directory.Move(sourcePath, temporaryPath);
            Directory.Move(temporaryPath, targetPath);
        }

        /// <summary>
        /// Maps an archive path to a full path under contentRoot; a result that lands outside the
        /// root comes back as the root itself. The separator appended to the root keeps a sibling
        /// such as "content2" from passing the prefix test.
        /// </summary>
        private static string GetSafeExtractedPath(string contentRoot, string archivePath)
        {
            var relativePath = NormalizeArchivePath(archivePath) .Replace('/',Path.DirectorySeparatorChar);
            var fullPath = Path.GetFullPath(Path.Combine(contentRoot, relativePath));
            var fullRoot = Path.GetFullPath(contentRoot);
            if (!fullPath.StartsWith(
                    fullRoot + Path.DirectorySeparatorChar,
                    StringComparison.OrdinalIgnoreCase) &&
                !fullPath.Equals(fullRoot, StringComparison.OrdinalIgnoreCase))
            {
                return fullRoot;
            }

            return fullPath;
        }

        /// <summary>
        /// Folders are created first so that empty folders in the source are carried over; files
        /// are then copied with overwrite.
        /// </summary>
        private static void CopyDirectory(string sourceDirectory, string targetDirectory)
        {
            foreach (var directory in Directory.EnumerateDirectories(sourceDirectory, "*", SearchOption.AllDirectories))
            {
                var relative = Path.GetRelativePath(sourceDirectory, directory);
                Directory.CreateDirectory(Path.Combine(targetDirectory, relative));
            }

            foreach (var file in Directory.EnumerateFiles(sourceDirectory, "*", SearchOption.AllDirectories))
            {
                var relative = Path.GetRelativePath(sourceDirectory, file);
                var targetFile = Path.Combine(targetDirectory, relative);
                var parent = Path.GetDirectoryName(targetFile);
                if (!string.IsNullOrWhiteSpace(parent))
                {
                    Directory.CreateDirectory(parent);
                }

                File.Copy(file, targetFile, true);
            }
        }

        private static string CreateWorkRoot(string operationName)
        {
            // A 32-character GUID per call keeps concurrent operations of the same kind in
            // separate folders.
            var workRoot = Path.Combine(FileUtils.GetZGTempFolder(), operationName, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workRoot);
            return workRoot;
        }

        private static void TryDeleteDirectory(string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts both platform separators to '/', trims leading and trailing slashes and turns
        /// null into an empty string; on Windows "\docs\a.txt\" becomes "docs/a.txt".
        /// </summary>
        private static string NormalizeArchivePath(string path)
        {
            return (path ?? string.Empty)
                .Replace(Path.DirectorySeparatorChar, '/')
                .Replace(Path.AltDirectorySeparatorChar, '/')
                .Trim('/');
        }

        /// <summary>
        /// Matches an entry that equals a selected path or lies below it; the added "/" keeps
        /// "docs" from matching "docsX/a.txt".
        /// </summary>
        private static bool IsSelectedArchivePath(string entryName, IEnumerable<string> selectedArchivePaths)
        {
            var normalizedEntry = NormalizeArchivePath(entryName);
            foreach (var selectedPath in selectedArchivePaths)
            {
                var selected = NormalizeArchivePath(selectedPath);
                if (normalizedEntry.Equals(selected, StringComparison.OrdinalIgnoreCase) ||
                    normalizedEntry.StartsWith(selected + "/", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Swaps the oldPath prefix for newPath and keeps the rest of the entry: with old "docs"
        /// and new "papers", entry "docs/a/b.txt" gives "papers" + "/a/b.txt" = "papers/a/b.txt".
        /// Expects the entry to be oldPath or lie below it, as IsSelectedArchivePath ensures. The
        /// prefix is matched ignoring case but removed by length, so the tail keeps the entry's own
        /// casing.
        /// </summary>
        private static string GetRenamedEntryPath(string entryName, string oldPath, string newPath)
        {
            var normalizedEntry = NormalizeArchivePath(entryName);
            var normalizedOldPath = NormalizeArchivePath(oldPath);
            var normalizedNewPath = NormalizeArchivePath(newPath);
            if (normalizedEntry.Equals(normalizedOldPath, StringComparison.OrdinalIgnoreCase))
            {
                return normalizedNewPath;
            }

            return normalizedNewPath + normalizedEntry.Substring(normalizedOldPath.Length);
        }
    }
}
