/*
 * Describes a browser profile by display name, user name, folder and default flag, and builds a
 * list label from them.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PridaRo.Utils
{
    internal sealed class EdgeProfileInfo
    {
        public string Name { get; set; }
        public string UserName { get; set; }
        public string FolderPath { get; set; }
        public string FolderName
        {
            // Trailing separators are trimmed first, because GetFileName of a path ending in a
            // separator returns an empty string.
            get { return Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)); }
        }
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            // The user name is appended only when present and different from Name ignoring case;
            // for example Name "Work" and UserName "Home" on the default profile give "Work — Home
            // (default)".
            string label = string.IsNullOrWhiteSpace(UserName) || string.Equals(UserName, Name, StringComparison.OrdinalIgnoreCase)
                ? Name
                : Name + " — " + UserName;
            return IsDefault ? label + " (default)" : label;
        }
    }
}
