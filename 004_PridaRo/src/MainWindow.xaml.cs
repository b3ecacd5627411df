/*
 * Holds the main window's state: startup, close and progress flags, the recent-file and tab lists
 * bound as observable collections, share-sheet data and a set of static control references. It
 * also imports the user32 functions needed to find, restore and raise a native window by its
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.Arm;
using System.Runtime.Intrinsics.X86;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using PridaRo.Dialogs;

using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow : WinUIEx.WindowEx
    {
        private bool batteryStatusStopped;
        private bool lowBatteryTipShown;
        private bool folderBackupInProgress;
        private Microsoft.UI.Windowing.AppWindow m_appWindow;
        private int tbWidth;
        private bool toolbarAutoSmallIcons;
        /// <summary>
        /// ShowWindow command that restores a minimized window to its earlier size and position.
        /// </summary>
        const int SW_RESTORE = 9;
        /// <summary>
        /// SetWindowPos flags that can be combined with OR: NOMOVE|NOSIZE|SHOWWINDOW gives 0x43,
        /// which keeps position and size and changes only z-order and visibility.
        /// </summary>
        const uint SWP_NOMOVE = 0x2;
        const uint SWP_NOSIZE = 0x1;
        const uint SWP_SHOWWINDOW = 0x0040;


        public CommunityToolkit.WinUI.Helpers.ThemeListener Listener;
        public List<Utils.MruItem> mruList = new List<Utils.MruItem>();
        public ObservableCollection<MruHomeItem> mruHomeList = new ObservableCollection<MruHomeItem>();
        public ObservableCollection<MruEntry> mruEntries = new ObservableCollection<MruEntry>();
        public ObservableCollection<TabEntry> mruTabEntries = new ObservableCollection<TabEntry>();
        public bool MopReachable = false;
        public DispatcherTimer tmrNetCheck;
        private PridaRo.Dialogs.dlgLoader progressDialog; // Dialog with the progress bar (only one instance)
        private ProgressBar progressBar;                      // Pointer to the progress bar
        private int progressValue = 0;
        public bool DidReadBytes = false;
        public long LastBytesRead;
        private bool appNotificationManagerInitialized;
        /// <summary>
        /// Index 0 is KB, so this list starts one step above plain bytes; pSuffixes below follows
        /// the same order with a lowercase b, the usual notation for bits.
        /// </summary>
        public string[] sSuffixes = new string[5] { "KB", "MB", "GB",
       "TB", "PB" };
        public string[] pSuffixes = new string[5] { "Kb", "Mb", "Gb",
       "Tb", "Pb" };
        public bool IsDropping = false;
        private bool comparisonCommandRunning = false;
        private bool startupTasksStarted;
        private Task deferredStartupTasks;
        private Microsoft.UI.Xaml.Media.Animation.Storyboard panelTransitionStoryboard;
        private int panelTransitionVersion;
        private bool homeListsCompact;
        private Windows.Foundation.Size homeActionsExpandedSize;
        private Windows.Foundation.Size homeMruExpandedSize;
        private bool isWindowCloseCleanupRunning;
        private bool allowWindowClose;
        /// <summary>
        /// Static, so one count is shared by every MainWindow instance in the process instead of
        /// each window keeping its own.
        /// </summary>
        private static int activeArchiveOperations;
        private Windows.ApplicationModel.DataTransfer.DataTransferManager shareDataTransferManager;
        private IReadOnlyList<Windows.Storage.IStorageItem> pendingShareItems;
        private string pendingShareTitle;
        // Shared Controls
        public static Button mBtnAddFile;
        public static SplitButton mBtnExtractFile;
        public static TeachingTip mBtnAddFileTip;
        public static CheckBox mBtnAddFileCheck;
        public static MenuFlyoutItem mMnuObfuscateZip;
        public static MenuFlyoutSubItem mMnuDeObfuscateTools;
        public static MenuFlyoutItem mMnuRemoveMacOsMetadata;
        public static MenuFlyoutItem mMnuShowNestedArchives;

        [DllImport("user32.dll")]
        private static extern nint GetForegroundWindow();

        /// <summary>
        /// Returns the owning thread id and writes the owning process id to the out parameter,
        /// which can be compared with the current process id.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(nint window, out uint processId);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(nint hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(nint hWnd);

        /// <summary>
        /// Returns true when the window is minimized, which is the case where SW_RESTORE is needed.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool IsIconic(nint hWnd);

        [DllImport("user32.dll")]
        private static extern bool BringWindowToTop(nint hWnd);

        /// <summary>
        /// Combined with the NOMOVE and NOSIZE flags, this only changes the window's place in the
        /// z-order.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
    }
}
