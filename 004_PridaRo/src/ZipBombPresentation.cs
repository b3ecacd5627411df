using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo;

/// <summary>
/// How the zip-bomb scan's results reach the user in the main program (App hands these to
/// OperationEnvironment.SecurityWarning/SecurityAttention), as ShellExtractionWindow.ShowSecurityWarning
/// and ShellApp's attention hook do in the Explorer host.
/// </summary>
internal static class ZipBombPresentation
{
    [DllImport("user32.dll")]
    private static extern nint GetForegroundWindow();

    /// <summary>
    /// An uncertain score: a warning bar in the current window, and the work goes on.
    /// </summary>
    internal static void ShowWarning(int score, string decision, string report)
    {
        string title = $"{StringUtils.GetResString("zipBombWarningInfoTitle")} ({score}%)";
        string message = decision + Environment.NewLine + report.Trim();
        Window? window = OperationEnvironment.Window();
        if (window is QuickOperationWindow quickWindow)
            quickWindow.ShowZipBombWarning(title, message);
        else if (window?.Content is Panel panel)
            panel.Children.Add(new InfoBar
            {
                Title = title,
                Message = message,
                Severity = InfoBarSeverity.Warning,
                IsOpen = true,
                IsClosable = true,
                VerticalAlignment = VerticalAlignment.Bottom
            });
    }

    /// <summary>
    /// Before an alert about the archive at path: a window that is not in the foreground is brought
    /// forward so the alert is seen.
    /// </summary>
    internal static void NotifyIfBackground(string path)
    {
        Window? window = OperationEnvironment.Window();
        if (window is not null && GetForegroundWindow() != WinRT.Interop.WindowNative.GetWindowHandle(window))
            window.DispatcherQueue.TryEnqueue(window.Activate);
    }
}
