using System;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentManagerCS;

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common
{
    // 此类用于自动初始化Windows App SDK
    // This class is defined to automatically initialize the Windows App SDK.
    internal class AutoInitialize
    {
        // 在模块加载时执行自定义操作
        // Custom actions to be executed when the module is loaded.
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeWindowsAppSDK()
        {
            // A module initializer runs before any other code in this assembly, including the App
            // constructor, so the runtime is set up before WinUI types are used.
            Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentManagerCS.AutoInitialize.AccessWindowsAppSDK();
        }
    }
}
namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentManagerCS
{
    internal class AutoInitialize
    {
        // 程序启动时，此处的代码将首先被执行，其中的代码将启动WindowsApp SDK，初始化失败时退出程序。
        // The code here is executed first when the program starts. It initializes the Windows App SDK and exits the program if initialization fails.
        internal static void AccessWindowsAppSDK()
        {
            // Because OnErrorShowUI is set, a failed initialization shows the user a dialog before
            // the status is checked.
            var result = DeploymentManager.Initialize(Options);

            if (result.Status != DeploymentStatus.Ok)
            {
                // The process exit code is the HRESULT of the failure, so a launcher can tell why
                // startup stopped.
                Environment.Exit(result.ExtendedError.HResult);
                Environment.FailFast("WindowsAppRuntime.DeploymentManager.Initialize error 0x{hr:X}");
            }
        }
        // 初始化选项：出错时显示界面
        // Initialization options: show UI on error.
        internal static DeploymentInitializeOptions Options
        {
            get
            {
                // Every read builds a new options object, so changes to one never carry over.
                return new DeploymentInitializeOptions
                {
                    OnErrorShowUI = true
                };
            }
        }
    }
}
