/*
 * Turns archive entry names into destination paths that stay inside an extraction root.
 * RelativePath checks the name segment by segment. Destination resolves it under the root and
 * confirms the full path still starts there. RejectReparsePoints then refuses a path if it or any
 * ancestor is a link. Every failure throws instead of returning a cleaned-up path.
 */
using System.IO;
using System.Linq;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.UI;

namespace PridaRo.Utils;

internal static class ExtractionPathSafety
{
    internal static string RelativePath(string entry)
    {
        // Backslashes become slashes so both separators are checked the same way; a null entry
        // becomes empty and yields an empty path.
        string normalized = (entry ?? string.Empty).Replace('\\', '/');
        if (normalized.StartsWith('/') || normalized.Contains(':') || normalized.Contains('\0')) throw new InvalidDataException(string.Format(StringUtils.GetResString("shellExtractionUnsafeEntry"), entry));
        // Empty and "." segments are dropped, so "a//./b" becomes the segments a and b.
        string[] parts = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries).Where(part => part != ".").ToArray();
        foreach (string part in parts)
        {
            // Device names are matched on the text before the first dot, so "nul.txt" and
            // "COM1.log" are rejected like "NUL" and "COM1".
            string stem = part.Split('.')[0];
            if (part != ".." && !part.EndsWith(' ') && !part.EndsWith('.') && part.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !new ReadOnlySpan<string>(["CON", "PRN", "AUX", "NUL", "CONIN$", "CONOUT$"]).Contains(stem, StringComparer.OrdinalIgnoreCase) && (stem.Length != 4 || (!stem.StartsWith("COM", StringComparison.OrdinalIgnoreCase) && !stem.StartsWith("LPT", StringComparison.OrdinalIgnoreCase)) || !char.IsDigit(stem[3]))) continue;
            throw new InvalidDataException(string.Format(StringUtils.GetResString("shellExtractionUnsafeEntry"), entry));
        }
        return string.Join(Path.DirectorySeparatorChar, parts);
    }

    internal static string Destination(string root, string entry)
    {
        string rootFull = Path.GetFullPath(root);
        // The trailing separator stops a sibling such as C:\out2 from passing a prefix check
        // against C:\out.
        string rootPrefix = Path.EndsInDirectorySeparator(rootFull) ? rootFull : rootFull + Path.DirectorySeparatorChar;
        string destinationFull = Path.GetFullPath(Path.Combine(rootFull, RelativePath(entry)));
        // An empty relative path resolves to the root itself, which the equality test allows.
        if (!destinationFull.Equals(rootFull, StringComparison.OrdinalIgnoreCase) && !destinationFull.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException(StringUtils.GetResString("shellExtractionOutsideDestination"));
        RejectReparsePoints(destinationFull);
        return destinationFull;
    }

    internal static void RejectReparsePoints(string path)
    {
        // Walks from the full path up through each parent until Path.GetDirectoryName returns null
        // at the volume root.
        for (string? current = Path.GetFullPath(path); current is not null; current = Path.GetDirectoryName(current))
        {
            try { if ((File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0) throw new IOException(string.Format(StringUtils.GetResString("shellExtractionFilesystemLink"), current)); }
            catch (FileNotFoundException) { } catch (DirectoryNotFoundException) { }
        }
    }
}
