using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.IO.Compression;

namespace PridaRo.Utils;

// Utility methods used by the generic folder backup provider.
internal static class FolderBackupService {
    // Maps archive names, rooted at the selected folder's name, to absolute paths.
    internal static void CollectEntries(string sourceFolder, string temporaryFolder, IDictionary<string, string> files, IDictionary<string, string> directories, Action checkCancellation) {
        // Trailing separators are trimmed so the temporary folder comparison and relative paths
        // line up with enumerated entries.
        string fullSource = Path.TrimEndingDirectorySeparator(Path.GetFullPath(sourceFolder));
        string fullTemporary = Path.TrimEndingDirectorySeparator(Path.GetFullPath(temporaryFolder));
        // For a drive root such as "D:\" the name loses its colon and slashes, e.g. "D".
        string rootFolderName = new DirectoryInfo(fullSource).Name.TrimEnd(':', '\\', '/');
        Stack<string> directoriesToScan = new();
        directoriesToScan.Push(fullSource);

        // Iterative scan avoids recursion limits on deep directory trees and allows
        // cancellation during slow disks or very large folders.
        while (directoriesToScan.Count > 0) {
            checkCancellation();
            string current = directoriesToScan.Pop();
            string relative = Path.GetRelativePath(fullSource, current);
            // Duplicate archive names throw from Add; relative "." denotes the selected folder
            // itself.
            directories.Add(relative == "." ? rootFolderName : rootFolderName + "/" + relative.Replace('\\', '/'), current);

            foreach (string entry in Directory.EnumerateFileSystemEntries(current)) {
                checkCancellation();
                // Skips the temporary folder so the backup does not include its own working files.
                if (string.Equals(entry, fullTemporary, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                if ((File.GetAttributes(entry) & FileAttributes.Directory) != 0) {
                    // Linked directories such as junctions and symbolic links are not descended
                    // into, which avoids cycles; they are neither scanned nor listed as files.
                    if (new DirectoryInfo(entry).LinkTarget is null) {
                        directoriesToScan.Push(entry);
                    }
                } else {
                    files.Add(rootFolderName + "/" + Path.GetRelativePath(fullSource, entry).Replace('\\', '/'), entry);
                }
            }
        }
    }

}
