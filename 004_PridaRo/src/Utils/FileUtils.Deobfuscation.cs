using IniParser;

namespace PridaRo.Utils;

internal static partial class FileUtils
{
    /// <summary>
    /// Gives the entries of an obfuscated zip their original names back from a name list
    /// (.deob: section FILES, obfuscated path = original path, as the archive page reads it),
    /// then drops the zip's obfuscation marker. Entries the list does not name keep their names.
    /// </summary>
    public static void UnObfuscateFile(string deobFile, string zipPath)
    {
        ReleaseChannel.RequireFinalFeature();
        var keys = new FileIniDataParser().ReadFile(deobFile).Sections.GetSectionData("FILES")?.Keys;
        if (keys == null)
            return;

        Dictionary<string, string> originalNames = new(StringComparer.OrdinalIgnoreCase);
        foreach (var key in keys)
            originalNames[key.KeyName] = key.Value;

        using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(zipPath))
        {
            foreach (Ionic.Zip.ZipEntry entry in zip.Entries.ToList())
            {
                string obfuscated = entry.FileName.Replace('/', '\\');
                if (originalNames.TryGetValue(obfuscated, out string? original)
                    || originalNames.TryGetValue(obfuscated.TrimEnd('\\'), out original))
                {
                    string name = original.Replace('\\', '/').TrimEnd('/');
                    entry.FileName = entry.IsDirectory ? name + "/" : name;
                }
            }
            zip.Save();
        }

        DoUnobfuscateZip(zipPath);
    }
}
