using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace PridaRo.Tests;

// Test harness only. On Linux the WinRT module of the Windows App SDK projection cannot start (there is no COM), so
// the first WinRT activation (StringUtils.GetResString's ResourceLoader, on every error path) leaves a half-built
// module object whose finalizer then crashes the test host at the next garbage collection. This hands the projection
// an already built module that is never finalized; activation still fails as before and GetResString returns its marker.
internal static class WinRTModuleGuard
{
    [ModuleInitializer]
    internal static void Install()
    {
        Type? module = typeof(WinRT.IObjectReference).Assembly.GetType("WinRT.WinRTModule", false, true);
        FieldInfo? instance = module?.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
        if (module is null || instance is null) return;
        object placeholder = RuntimeHelpers.GetUninitializedObject(module);
        GC.SuppressFinalize(placeholder);
        if (instance.FieldType == module) { instance.SetValue(null, placeholder); return; }
        Delegate factory = Expression.Lambda(typeof(Func<>).MakeGenericType(module), Expression.Constant(placeholder, module)).Compile();
        instance.SetValue(null, Activator.CreateInstance(instance.FieldType, factory));
    }
}
