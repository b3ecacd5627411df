using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace PridaRo.Models
{

    /// <summary>
    /// The class that represents files of an archive
    /// </summary>
    public class ArcEntry : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        public ArcEntry()
        {
            
        }

        /// <summary>
        /// The complete filename including relative path
        /// </summary>
        public string FileFullFileName { get; set; }

        /// <summary>
        /// The Uncompressed size
        /// </summary>
        public long Filesize { get; set; }

        /// <summary>
        /// The Compressed size
        /// </summary>
        public long FilesizePacked { get; set; }


        /// <summary>
        /// The dos file attributes
        /// </summary>
        public uint Attributes { get; set; }

        /// <summary>
        /// The file is crypted?
        /// </summary>
        public string Crypted { get; set; }

        /// <summary>
        /// The creation datetime
        /// </summary>
        public DateTime FileTimeCreated { get; set; }

        /// <summary>
        /// The las access datetime
        /// </summary>
        public DateTime FileTimeAccessed { get; set; }

        /// <summary>
        /// The last write datetime
        /// </summary>
        public DateTime FileTimeModified { get; set; }

        /// <summary>
        /// The file name only
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Is the file a directory?
        /// </summary>
        public bool IsDirectory { get; set; }

        /// <summary>
        /// Original Path when added to list
        /// </summary>
        public string OriginalPath { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        public UInt32 Crc { get; set; }

        /// <summary>
        /// Method
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// CPU architecture normalized for display in the file browser.
        /// Empty for entries that do not expose architecture metadata (e.g. ISO).
        /// </summary>
        public string Architecture { get; set; } = string.Empty;

        /// <summary>
        /// Used for comparison in left/right panel
        /// </summary>
        public bool Missing { get; set; }

        /// <summary>
        /// Used for comparison in left/right panel
        /// </summary>
        public bool Added { get; set; }

        /// <summary>
        /// Used for comparison in left/right panel
        /// </summary>
        public bool Modified { get; set; }

        private bool _isSelected;

        /// <summary>
        /// Raises PropertyChanged only on a real change, so setting the same value twice does not
        /// notify bound views again.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }


        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Number of extra column values for this entry; 0 when ArcColumnsInfo is null, so callers
        /// need no null check.
        /// </summary>
        public int NumbSubItems
        {
            get { return ArcColumnsInfo != null ? ArcColumnsInfo.Length : 0; }
        }

        public StringBuilder[] ArcColumnsInfo { get; set; }


    }
}
