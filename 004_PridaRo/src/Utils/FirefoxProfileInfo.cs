/*
 * Holds one Firefox profile's name, folder and default flag, and marks the default profile in its
 * display text.
 */
using System.IO;

namespace PridaRo.Utils
{
    internal sealed class FirefoxProfileInfo
    {
        public string Name { get; set; }
        public string FolderPath { get; set; }
        /// <summary>
        /// Trailing separators are trimmed first, so C:\p\abc\ gives abc; a null FolderPath throws.
        /// </summary>
        public string FolderName => Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            return IsDefault ? Name + " (default)" : Name;
        }
    }
}
