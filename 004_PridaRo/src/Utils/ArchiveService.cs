using Windows.Storage;

namespace PridaRo.Utils;

/// <summary>
/// Operations on an archive file as a whole.
/// </summary>
internal static class ArchiveService
{
    /// <summary>
    /// Renames the archive in its folder to <paramref name="newName"/> + <paramref name="extension"/>.
    /// Returns the renamed file, or null when a file of that name is already there.
    /// </summary>
    public static async Task<StorageFile> RenameArchiveFile(string archivePath, string newName, string extension)
    {
        string target = Path.Combine(Path.GetDirectoryName(archivePath)!, newName + extension);
        if (File.Exists(target))
            return null;

        StorageFile file = await StorageFile.GetFileFromPathAsync(archivePath);
        await file.RenameAsync(newName + extension, NameCollisionOption.FailIfExists);
        return file;
    }
}
