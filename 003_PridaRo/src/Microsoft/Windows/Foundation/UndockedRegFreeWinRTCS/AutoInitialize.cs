/*
 * Publishes the application base directory and the current process id through environment
 * variables, then asks native code to ensure the Windows App Runtime is loaded.
 */
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

/// <summary>
/// AutoInitializer
/// </summary>
internal class AutoInitialize
{
    internal static void AccessWindowsAppSDK()
    {
        global::System.Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", global::System.AppContext.BaseDirectory);
        // Invariant culture keeps the process id as plain digits whatever the user's locale.
        global::System.Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY_PID", global::System.Environment.ProcessId.ToString(CultureInfo.InvariantCulture));
        // Runs after both variables are set, so both values are in place before the load call.
        NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
    }
}
