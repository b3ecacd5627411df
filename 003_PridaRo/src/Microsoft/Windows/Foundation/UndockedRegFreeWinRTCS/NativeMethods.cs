using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

/// <summary>
/// The Windows App Runtime's export that AutoInitialize calls: calling it makes the loader bring in
/// Microsoft.WindowsAppRuntime.dll from beside the executable before any WinRT type is touched.
/// </summary>
internal static class NativeMethods
{
    [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
}
