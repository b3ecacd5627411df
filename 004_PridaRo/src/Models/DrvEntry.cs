/*
 * Holds one drive's icon, name, type, space figures with formatted copies, file system format and
 * label.
 */
using Microsoft.UI.Xaml.Media.Imaging;
using System.IO;

namespace PridaRo.Models
{
    public class DrvEntry
    {
        public BitmapImage dIcon { get; set; }
        public string dName { get; set; }
        public DriveType dType { get; set; }
        public long dTotFreeSpace { get; set; }
        /// <summary>
        /// Formatted strings aren't derived from the numbers; set both together.
        /// </summary>
        public string dTotFreeSpaceFormatted { get; set; }
        public long dAvailFreeSpace { get; set; }
        public string dAvailFreeSpaceFormatted { get; set; }
        public long dTotSize { get; set; }
        public string dTotSizeFormatted { get; set; }
        public string dFormat { get; set; }
        public string dLabel { get; set; }
    }
}
