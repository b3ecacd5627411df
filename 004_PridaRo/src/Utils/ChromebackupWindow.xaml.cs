/*
 * Holds one browser profile's display name, user name, folder and default flag, and formats them
 * as a one-line label for lists.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.Storage.Pickers;

namespace PridaRo.Utils
{
    internal sealed class ChromeProfileInfo
    {
        public string Name { get; set; }
        public string UserName { get; set; }
        public string FolderPath { get; set; }
        /// <summary>
        /// Trailing separators are trimmed first, so "...\Profile 1\" still gives "Profile 1".
        /// FolderPath must be set before this is read.
        /// </summary>
        public string FolderName => Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            // The user name is shown only when it is not blank and differs from Name, ignoring
            // case: "Work" with "Home" gives "Work — Home", then " (default)" is added when
            // IsDefault is set.
            var label = string.IsNullOrWhiteSpace(UserName) || string.Equals(UserName, Name, StringComparison.OrdinalIgnoreCase)
                ? Name
                : Name + " — " + UserName;
            return IsDefault ? label + " (default)" : label;
        }
    }
}
