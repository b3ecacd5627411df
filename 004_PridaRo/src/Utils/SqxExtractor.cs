/*
 * Forwards extraction straight to SqxNative.ExtractArchive, with no checks of its own.
 */
namespace PridaRo.Utils
{
    internal static class SqxExtractor
    {
        public static void ExtractArchive(string archivePath, string outputPath, string password = "")
        {
            SqxNative.ExtractArchive(archivePath, outputPath, password);
        }
    }
}
