/*
 * Holds totals for one archive (ratios, sizes, counts, attributes, comment, extension and entry
 * lists) with no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PridaRo.Models
{
    public sealed class ArcStats
    {
        public double MinRatio { get; set; }
        public double AvgRatio { get; set; }
        public double MaxRatio { get; set; }
        public long ArcSize { get; set; }
        public int ArcEntriesCount { get; set; }
        public int DirEntriesCount { get; set; }
        public FileAttributes ArcAttrs { get; set; }
        public List<string> ExtList { get; set; }
        public List<ArcEntry> EntryList { get; set; }
        public DateTime LastModified { get; set; }
        public string ArcComment { get; set; }

        public long TotOrigSize { get; set; }
        /// <summary>
        /// The only property initialised here; its keys ignore case, so ".ZIP" and ".zip" share one
        /// count.
        /// </summary>
        public Dictionary<string, int> ExtCounts { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }
}
