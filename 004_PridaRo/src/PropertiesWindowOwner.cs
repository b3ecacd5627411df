// PropertiesWindowOwner: the two user32 calls MainWindow.CreateTab makes when a tab's page loads: find the
// "Archive Options" window by its title and make the page's window its owner, so it stays above it.
using System.Runtime.InteropServices;
using WinUIEx;

namespace PridaRo
{
    internal static class PropertiesWindowOwner
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "FindWindowW")]
        public static extern nint FindWindow(string? className, string? windowName);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern nint SetWindowLongPtr(nint hWnd, int index, nint newValue);

        /// <summary>Sets the owner (GWLP_HWNDPARENT) of the window found to the page's window.</summary>
        public static void SetPropWndOwner(nint propWindow, CorePage page)
        {
            if (propWindow != 0 && page.mWindow != null)
                SetWindowLongPtr(propWindow, -8, page.mWindow.GetWindowHandle());
        }
    }
}
