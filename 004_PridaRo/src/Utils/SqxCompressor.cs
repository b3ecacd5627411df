/*
 * Runs the release-channel check, returns silently when the archive path is blank or the source
 * folder is missing, and otherwise passes every argument unchanged to SqxNative.CreateArchive.
 */
using System.IO;

namespace PridaRo.Utils
{
    internal static class SqxCompressor
    {
        public static void CreateArchive(
            string archivePath,
            string sourceFolder,
            int compressionRate,
            ulong volumeSize = 0,
            bool solidCompression = true,
            string password = "")
        {
            ReleaseChannel.RequireSqxSupport();

            if (string.IsNullOrWhiteSpace(archivePath))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(sourceFolder) || !Directory.Exists(sourceFolder))
            {
                return;
            }

            SqxNative.CreateArchive(archivePath, sourceFolder, compressionRate, volumeSize, solidCompression, password);
        }
    }
}
