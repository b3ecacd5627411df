/*
 * Holds a recent-file entry for the home tab, made of an icon and a file name, and extends the
 * main window with interop constants, a handler that records in preferences that the file
 * associations dialog was shown, and a helper that brings the window to the front later.
 */
using System;
using System.Runtime.InteropServices;
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Windows.Storage.Pickers;
using Vanara.PInvoke;
using WinUIEx;
using Windows.Storage.Streams;
using PridaRo.Dialogs;
using PridaRo.Utils;
using SevenZip;
using Path = System.IO.Path;
using Windows.Media.Protection.PlayReady;
namespace PridaRo.HomeTabPage
{
    public sealed class MruHomeItem
    {
        public BitmapImage mIcon { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null when no name is assigned.
        /// </summary>
        public string mFileName { get; set; } = "";
    }
}
namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        #region == p/Invoke (Windows Runtime COM interop) ==
        private static readonly Guid DataTransferManagerIid =
            new Guid(0xA5CAEE9B, 0x8708, 0x49D1, 0x8D, 0x36, 0x67, 0xD2, 0x5A, 0x8D, 0xA0, 0x0C);

        /// <summary>
        /// -1 and -2 are the Win32 special insert-after handles for placing a window above or out
        /// of the topmost band.
        /// </summary>
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        private void OnFileAssociationsDialogClosed(object sender, EventArgs e)
        {
            // Set on every close, however the dialog was dismissed.
            prefs.FileAssociationsDialogShown = true;
        }
        private void QueueRestoreMainWindowToForeground()
        {
            // Queued on the window's dispatcher so the restore runs later on the UI thread, after
            // the current call returns.
            this.DispatcherQueue.TryEnqueue(RestoreMainWindowToForeground);
        }
        
        #endregion
    }
}
