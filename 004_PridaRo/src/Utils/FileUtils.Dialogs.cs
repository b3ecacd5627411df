using Windows.Storage.Pickers;

namespace PridaRo.Utils;

// FileUtils members the dialogs call.
internal static partial class FileUtils
{
    /// <summary>
    /// A path for a temporary file in the app's temp folder (for an image made to be attached or shown).
    /// With <paramref name="unique"/> every call gets a new name. The picker location is not used by a plain path.
    /// </summary>
    public static Task<string> TempFileFolderName(PickerLocationId location, bool unique)
    {
        string name = unique ? Guid.NewGuid().ToString("N") + ".png" : "temp.png";
        return Task.FromResult(Path.Combine(GetZGTempFolder(), name));
    }

    /// <summary>
    /// A size as text ("1.5 KB"); the unit names are the fixed ones FormatSize writes.
    /// </summary>
    public static string FormatSize(long fileSize) => FormatSize(fileSize, null, null);
}
