/*
 * Checks archive entry names before extraction and maps them to paths inside a destination folder.
 * RelativePath turns an entry into a local relative path or throws InvalidDataException.
 * Destination resolves that path under the root, confirms it stays there and rejects any link
 * along the way. TryReserveDestinationPath lets a caller detect two file entries aimed at the same
 * name.
 */
namespace PridaRo.Utils;

internal static class ExtractionPathSafety
{
  /// <summary>
  /// Windows device names that are refused whatever the extension; COM and LPT followed by a digit
  /// are checked separately below.
  /// </summary>
  private static readonly string[] ReservedNames = ["CON", "PRN", "AUX", "NUL", "CONIN$", "CONOUT$"];

  internal static string RelativePath(string entry)
  {
    string normalized = (entry ?? string.Empty).Replace('\\', '/');
    // A leading slash marks an absolute path and a colon a drive or alternate stream, so both are
    // refused, along with NUL.
    if (normalized.StartsWith('/') || normalized.Contains(':') || normalized.Contains('\0'))
      throw new InvalidDataException(string.Format(StringUtils.GetResString("shellExtractionUnsafeEntry"), entry));
    // Empty segments and "." are dropped, e.g. "a\./b//c.txt" becomes a, b and c.txt.
    string[] parts = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries)
      .Where(part => part != ".").ToArray();
    foreach (string part in parts)
    {
      // The stem is the text before the first dot, so "con.txt" and "LPT1.log" are refused while
      // "COM10" passes.
      string stem = part.Split('.')[0];
      if (part == ".." || part.EndsWith(' ') || part.EndsWith('.') ||
        part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
        ReservedNames.Contains(stem, StringComparer.OrdinalIgnoreCase) ||
        (stem.Length == 4 && (stem.StartsWith("COM", StringComparison.OrdinalIgnoreCase) || stem.StartsWith("LPT", StringComparison.OrdinalIgnoreCase)) && char.IsDigit(stem[3])))
        throw new InvalidDataException(string.Format(StringUtils.GetResString("shellExtractionUnsafeEntry"), entry));
    }
    // Joins with the local separator; an entry made only of slashes and dots yields an empty
    // string.
    return string.Join(Path.DirectorySeparatorChar, parts);
  }

  /// <summary>True when RelativePath accepts the entry name.</summary>
  internal static bool IsSafeRelativePath(string entry)
  {
    try { RelativePath(entry); return true; }
    catch (InvalidDataException) { return false; }
  }

  /// <summary>
  /// Reserves a file's destination in seen; false when an earlier file already took it.
  /// Directories may share a destination, so they are not reserved.
  /// </summary>
  internal static bool TryReserveDestinationPath(ISet<string> seen, string entry, bool isFile)
  {
    // Whether two spellings count as one path is decided by the set's comparer; empty paths are
    // accepted without being reserved.
    string path = (entry ?? string.Empty).Replace('\\', '/').Trim('/');
    return !isFile || path.Length == 0 || seen.Add(path);
  }

  internal static string Destination(string root, string entry)
  {
    string fullRoot = Path.GetFullPath(root);
    string fullPath = Path.GetFullPath(Path.Combine(fullRoot, RelativePath(entry)));
    // Comparing against the root plus a separator stops a sibling such as C:\out2 from passing for
    // the root C:\out.
    if (!fullPath.Equals(fullRoot, StringComparison.OrdinalIgnoreCase) &&
      !fullPath.StartsWith(Path.EndsInDirectorySeparator(fullRoot) ? fullRoot : fullRoot + Path.DirectorySeparatorChar,
        StringComparison.OrdinalIgnoreCase))
      throw new InvalidDataException(StringUtils.GetResString("shellExtractionOutsideDestination"));
    RejectReparsePoints(fullPath);
    return fullPath;
  }

  internal static void RejectReparsePoints(string path)
  {
    // Walks from the full path up through every parent, including those above the root. Missing
    // elements are skipped by the catches, so a file that does not exist yet passes.
    for (string? current = Path.GetFullPath(path); current != null; current = Path.GetDirectoryName(current))
    {
      try
      {
        if ((File.GetAttributes(current) & FileAttributes.ReparsePoint) != 0)
          throw new IOException(string.Format(StringUtils.GetResString("shellExtractionFilesystemLink"), current));
      }
      catch (FileNotFoundException) { }
      catch (DirectoryNotFoundException) { }
    }
  }
}
