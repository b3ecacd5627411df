/*
 * Holds one extension's text, count, type label and icon for display.
 */
using Microsoft.UI.Xaml.Media.Imaging;

#nullable disable

namespace PridaRo.Models
{

    public class ExtEntry
    {
        public string fExt { get; set; }
        public int fCount { get; set; }

        /// <summary>
        /// For example, ".txt" and 3 give ".txt (3)".
        /// </summary>
        public string fDisplayText => $"{fExt} ({fCount})";

        public string fFileType { get; set; }
        public BitmapImage fIcon { get; set; }
        
        public byte[] fIconBytes { get; set; }

    }
}
