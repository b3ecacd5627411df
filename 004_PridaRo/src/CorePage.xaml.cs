namespace PridaRo
{
    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Foundation.Collections;
    using Windows.Storage;
    using Windows.Storage.FileProperties;
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.UI.Xaml.Controls.Primitives;
    using Microsoft.UI.Xaml.Data;
    using Microsoft.UI.Xaml.Input;
    using Microsoft.UI.Xaml.Media;
    using Microsoft.UI.Xaml.Media.Imaging;
    using Microsoft.UI.Xaml.Navigation;
    using PridaRo.Models;
    using PridaRo.Utils;
    using PridaRo.Dialogs;
    using System.Collections.ObjectModel;
    using System.Security.Principal;
    using Microsoft.Deployment.Compression.Cab;
    using System.Windows;
    using Microsoft.UI;
    using System.Timers;
    using WinRT.Interop;
    using System.Runtime.InteropServices.ComTypes;
    using Vanara.PInvoke;
    using System.Threading;
    using System.Text.Json;
    using DiscUtils.Iso9660;
    using DiscUtils;
    using System.Net.NetworkInformation;
    using Microsoft.Web.WebView2.Core;
    using Path = System.IO.Path;
    using File = System.IO.File;
    using CommunityToolkit.WinUI.Helpers;
    using Microsoft.Windows.Storage.Pickers;
    using WinRT;
    using Microsoft.Win32;
    using global::Microsoft.Toolkit.Uwp.Notifications;
    using Windows.UI.Popups;
    using Microsoft.Windows.AppNotifications;
    using Microsoft.Windows.AppNotifications.Builder;

    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class CorePage : Page
    {
        private bool installerRunning;
        // Define a variable for tracking Archive Folder Loading 
        public bool ArchiveLoaded = false;
        /// <summary>
        /// Null until a wait dialog is shown; holding the task lets later code await that dialog's
        /// result instead of opening another one.
        /// </summary>
        private System.Threading.Tasks.Task<ContentDialogResult>? archiveWaitTask;
        // Define a variable for tracking loaded archive 
        public Windows.Storage.StorageFile? ActiveFile = null;
        // Define a slot for base archive Folder
        public StorageFolder? dFolder = null;
        // Command Cancel
        bool dCancelAction = false;
        // Timer declaration
        Stopwatch swatch;
        public TimeSpan t;
        private FileSystemWatcher? nestedArchiveWatcher;
        /// <summary>
        /// Replaced on each change event, so cancelling the previous source drops a pending update
        /// that a newer change has made obsolete.
        /// </summary>
        private CancellationTokenSource? nestedArchiveUpdateDelay;
        // Define a structure for the core page Data 
        public Models.CorePageParcel cParcel;
        // Define a collection of Tree View Directories
        public System.Collections.Generic.List<string> DirList = new System.Collections.Generic.List<string>();
        // Define a collection for ZipEntries
        private System.Collections.Generic.List<PridaRo.Models.ArcEntry> zEntries = new System.Collections.Generic.List<PridaRo.Models.ArcEntry>();
        // Define a collection for ArcEntries
        private System.Collections.Generic.List<PridaRo.Models.ArcEntry> ArcEntries = new System.Collections.Generic.List<PridaRo.Models.ArcEntry>();
        // Define a global root for TreeView (moved no nested archive needs to be recreated)
        private static TreeViewNode? rootNode;
        private dlgFindInArchive? findInArchiveWindow;
        private CancellationTokenSource? findResultHighlightCancellation;
        private ArcEntry? findResultHighlightedEntry;
        private Microsoft.UI.Xaml.Media.Brush? findResultPreviousHighlightBrush;
        private Microsoft.UI.Xaml.Media.Brush? findResultActiveHighlightBrush;

        // Comment flag - Set to true to suppress "No comment" message logging
        private bool HasComment = false;

        private bool HasSetup = false;

        // WIM management flag
        public bool IsWimMode = false;
        // 🔄 Flag to track if current archive has obfuscated filenames
        public bool IsObfuscationActive = false;
        // 🔄 Dictionary to store original deobfuscated filenames
        public Dictionary<string, string> mDeobfuscationList = new Dictionary<string, string>();


        /// <summary>
        /// Defines a list of known file extensions by which we assume that
        /// Archive-Entry is an installer. See IsInstalller()
        /// </summary>
        private List<string> aExtensions = new List<string>
        {
            ".setup.exe", ".setup.bat", ".setup.cmd", ".0.zip", ".1.zip", ".2.zip", ".3.zip", ".1.001",
            ".install.exe", ".install.cmd", ".install.bat", ".update.exe",
            ".update.cmd", ".update.bat", ".upgrade.exe", ".upgrade.bat",
            ".upgrade.cmd", ".setup.exe", ".setup.bat", ".setup.cmd",
            "_setup.exe", "-setup.exe", "_setup.cmd", "-setup.cmd",
            "_setup.bat", "-setup.bat", "-install.cmd", "-install.bat",
            "_install.cmd", "_install.bat", "install.cmd", "install.bat",
            "001.zip", "002.zip", "003.zip"
        };


        // Flag for performing CRC checks
        public bool DoCrcCheck;

        // Binding driver for breadcrumbs
        ObservableCollection<string>? bcDataSource;
        private ArchiveBreadcrumbPathProvider? bcPathProvider;
        /// <summary>
        /// Set while the breadcrumb moves through its own history, so that navigation is not
        /// recorded again as a new history step.
        /// </summary>
        private bool breadcrumbHistoryNavigationInProgress;

        // Collection for Archive Statistics
        ArcStats? cArcStats = new Models.ArcStats();
        // Buffer for Storing original size of a Zip Array
        public long TotOrigSize;
        // Flag for Using ISO-Files
        public bool UsingIso;
        // Flag for Using CAB-Files
        public bool UsingCab;
        // Flag for Using Single-Archive extraction ( Can very between trategies)
        public bool UsingTar;
        /// <summary>
        /// Tracks whether the open 7z archive is solid.
        /// </summary>
        private bool isSevenZipSolidArchive = false;
        // Flag for Using UDF-Archive Processing
        public bool DoUseUdf = false;

        // Define a reference to dLoader (moved here to be enabled for cancel)
        private dlgLoader? dLoader;

        // Define a refrence for a ProgressBar
        private Microsoft.UI.Xaml.Controls.ProgressBar? progressBar;

        // Define an Integer value to manage Progress Bar Paintin
        private int progressValue;

        // Collection for temporary extracted Files
        private System.Collections.Generic.Dictionary<string, string> tmpExtractedFiles;

        // Persistent mapping of temporary archive entries to extracted paths for preview updates.
        private System.Collections.Generic.Dictionary<string, string> tmpExtractedArchiveEntries;

        // Collection for temporary extracted Files changed by the user
        private System.Collections.Generic.HashSet<string> tmpExtractedFilesModified;

        // Independent watchers and pending prompts for each preview opened from this archive.
        private Dictionary<string, FileSystemWatcher> temporaryPreviewWatchers;
        /// <summary>
        /// Keyed by preview path, like temporaryPreviewWatchers, so each preview keeps its own
        /// debounce delay.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> temporaryPreviewUpdateDelays;
        /// <summary>
        /// Paths that already have an update prompt pending, so a second change to the same file
        /// does not queue a duplicate prompt.
        /// </summary>
        private HashSet<string> temporaryPreviewUpdatePrompts;

        // Temporary archive previews suppress all mutating actions until this scope closes.
        private int temporaryArchiveUpdateBlockDepth;
        /// <summary>
        /// Holds the add and extract states captured when the first blocking scope opens, so they
        /// can be put back when the depth returns to zero.
        /// </summary>
        private bool temporaryArchiveUpdatePreviousCanAdd;
        private bool temporaryArchiveUpdatePreviousCanExtract;

        private SuspiciousFileMarkerService suspiciousMarkerService;

        // Array with PowerShell helper file suffixes
        public string[] sSuffixes;

        // Array with PowerShell dependent file suffixes
        public string[] pSuffixes;

        // Dictionary to hold wim images index and description
        public Dictionary<int, string> dicWimImages;

        /// <summary>
        /// Name is the default, matching the "name" text of sbSortTextDetail and the Name sort item
        /// in the XAML.
        /// </summary>
        private ArchiveSortMode CurrentSortMode = ArchiveSortMode.Name;

        // Declare Wait-dialog
        public dlgWait dWait;

        // Variables for VDisk Processing

        public int VdDirCount = 0;
        /// <summary>
        /// Counts files in a virtual disk; VdDirCount counts its directories.
        /// </summary>
        public int VdFileCount = 0;

        private string? isoBootFolder;
        /// <summary>
        /// Custom data format identifier for tree drags; anything that reads this drag data must
        /// ask for exactly this string.
        /// </summary>
        private const string TreeViewExtractionDragFormat = "PridaRo.TreeExtraction";
        /// <summary>
        /// Ratio threshold on the same 0–100 scale as a percentage, so 85.0 means 85 %.
        /// </summary>
        private const double DragPreparationCompressionRatioThreshold = 85.0;
        /// <summary>
        /// Counter for drag preparation runs.
        /// </summary>
        private int dragPrefetchGeneration;
        private TreeViewNode? treeContextNode;

        // 🚀 NEW: Timer for archive update detection
        public System.Timers.Timer? delTimer;

        private bool isMailboxHeaderResizeActive;
        /// <summary>
        /// Indices in this list correspond to the Tag values 0–10 on the header TextBlocks in
        /// archiveDetailsHeaderGrid, not to their positions on screen.
        /// </summary>
        private List<int> archiveDetailsColumnOrder;
        private double archiveDetailsDragStartX;
        /// <summary>
        /// Nullable because an input source exists only while a header drag or resize is in
        /// progress.
        /// </summary>
        private Microsoft.UI.Input.InputPointerSource? archiveDetailsPointerSource;
        /// <summary>
        /// The resize start position and start width are stored together, so the new width is the
        /// start width plus the pointer's horizontal offset from the start position.
        /// </summary>
        private double archiveDetailsResizeStartX;
        private double archiveDetailsResizeStartWidth;
        /// <summary>
        /// The "X-" prefix marks these as non-standard MIME header names; renaming any of the three
        /// changes which headers are read and written.
        /// </summary>
        private const string ZgMailboxFlagsHeader = "X-ElmeNex-Mailbox-Flags";
        private const string ZgMailboxKeywordsHeader = "X-ElmeNex-Mailbox-Keywords";
        private const string ZgMailboxReplyKindHeader = "X-ElmeNex-Mailbox-Reply-Kind";
        /// <summary>
        /// Status bar width breakpoints in device-independent pixels; the compact breakpoint (680)
        /// lies above the narrow one (460), so the layout moves through compact before it reaches
        /// narrow.
        /// </summary>
        private const double CompactStatusBarWidth = 680.0;
        private const double NarrowStatusBarWidth = 460.0;

    }
}
