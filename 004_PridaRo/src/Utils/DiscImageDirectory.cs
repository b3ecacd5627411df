/*
 * Lists the files directly inside a folder of a DiscUtils file system. Slashes in the requested
 * folder and in each result become backslashes and edge backslashes are trimmed, so "/docs/"
 * becomes "docs".
 */
using System;
using System.Linq;
using DiscUtils;

namespace PridaRo.Utils;

public static class DiscImageDirectory
{
    public static string[] GetFiles(DiscFileSystem fileSystem, string folderPath)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);

        string discPath = NormalizePath(folderPath);
        return fileSystem
            .GetFiles(discPath, "*", System.IO.SearchOption.TopDirectoryOnly)
            .Select(NormalizePath)
            .ToArray();
    }

    private static string NormalizePath(string path) => (path ?? string.Empty).Replace('/', '\\').Trim('\\');
}
