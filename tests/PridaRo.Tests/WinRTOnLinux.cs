using System.Reflection;
using System.Runtime.CompilerServices;

namespace PridaRo.Tests;

// Test set-up, not product code: on Linux the first WinRT activation (StringUtils.GetResString's
// ResourceLoader) fails in WinRT.Runtime's module constructor, and the half-built module's
// finalizer then calls the missing COM library and ends the test host. Handing the runtime a
// module that never finalizes lets that activation fail as a plain exception, as the code expects.
internal static class WinRTOnLinux
{
    [ModuleInitializer]
    internal static void Prepare()
    {
        if (OperatingSystem.IsWindows())
            return;
        Type module = typeof(WinRT.IObjectReference).Assembly.GetTypes()
            .Single(t => t.GetField("_mtaCookie", BindingFlags.Instance | BindingFlags.NonPublic) != null);
        object instance = RuntimeHelpers.GetUninitializedObject(module);
        GC.SuppressFinalize(instance);
        module.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, instance);
    }
}
