/*
 * Runs once when this module loads, before its other code, and hands off to the runtime setup
 * routine that sets environment values and loads the runtime.
 */
using Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;
using System.Runtime.CompilerServices;

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common;

/// <summary>
/// Global AutoInitializer.
/// </summary>
internal class AutoInitialize
{
    [ModuleInitializer]
    internal static void InitializeWindowsAppSDK() => global::Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS.AutoInitialize.AccessWindowsAppSDK();
}
