/*
 * Describes one Thunderbird profile for display: its name, folder, and whether it is the default
 * profile, which ToString marks with "(default)".
 */
using Microsoft.UI.Xaml.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reflection.PortableExecutable;

namespace PridaRo.Utils
{
    internal sealed class ThunderbirdProfileInfo
    {
        public string Name { get; set; }
        public string FolderPath { get; set; }
        /// <summary>
        /// Trims trailing separators first, so "C:\Profiles\abc.default\" gives "abc.default". A
        /// null FolderPath throws.
        /// </summary>
        public string FolderName => Path.GetFileName(FolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            return IsDefault ? $"{Name} (default)" : Name;
        }
    }
}
