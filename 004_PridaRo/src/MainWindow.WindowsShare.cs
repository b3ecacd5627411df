using System;
using System.Runtime.InteropServices;

namespace PridaRo
{
    public sealed partial class MainWindow
    {
        /// <summary>
        /// Interop interface used to show the Windows share UI for a desktop window.
        /// </summary>
        [ComImport]
        [Guid("3A3DCD6C-3EAB-43DC-BCDE-45671CE800C8")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDataTransferManagerInterop
        {
            /// <summary>
            /// GetForWindow returns a COM pointer for the interface named by riid, tied to the
            /// given window handle.
            /// </summary>
            IntPtr GetForWindow(IntPtr appWindow, ref Guid riid);
            void ShowShareUIForWindow(IntPtr appWindow);
        }
    }
}
