using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace PridaRo;

/// <summary>
/// The entry point the XAML compiler would generate for App.
/// </summary>
public static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        WinRT.ComWrappersSupport.InitializeComWrappers();
        Application.Start(p =>
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread()));
            new App();
        });
    }
}
