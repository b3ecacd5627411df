using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    // State of the options window and the user32 calls it makes (the fields its other pieces use).
    public sealed partial class dlgOptions
    {
        public MainWindow mWindow { get; set; }

        private PrefUtilsIni prefs;
        private TaskCompletionSource<bool> modalCompletionSource;
        private bool hasRestoredWindowBounds;
        private bool isInitialized;
        private bool _isDarkAccent;
        private bool resetApplied;
        private bool saveApplied;
        private List<FontModel> lFonts;
        private int mDraggedItems;
        private ObservableCollection<Models.SuspiciousFileMarker> suspiciousFileMarkers;
        private DispatcherTimer suspiciousMarkerSaveTimer;
        private DispatcherTimer windowPatternOpacitySaveTimer;
        private int? pendingWindowPatternOpacity;
        private bool isSuspiciousMarkerSavePending;
        private bool isUpdatingSuspiciousMarkerEditor;

        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW", SetLastError = true)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW", SetLastError = true)]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
