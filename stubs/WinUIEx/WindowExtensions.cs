// Stand-in for WinUIEx.WindowExtensions and WinUIEx.HwndExtensions (WinUIEx package, not served): the window
// extension methods the programs call, done through the window handle, AppWindow and OverlappedPresenter.
using System.Runtime.InteropServices;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;
using Windows.Storage.Pickers;
using Windows.UI.Popups;

namespace WinUIEx;

public static class WindowExtensions
{
    public static IntPtr GetWindowHandle(this Window window) => WinRT.Interop.WindowNative.GetWindowHandle(window);

    public static uint GetDpiForWindow(this Window window) => HwndExtensions.GetDpiForWindow(window.GetWindowHandle());

    /// <summary>Centers the window on its display's work area, optionally resizing it first (sizes in DIPs).</summary>
    public static void CenterOnScreen(this Window window, double? width = null, double? height = null)
        => HwndExtensions.CenterOnScreen(window.GetWindowHandle(), width, height);

    public static void Restore(this Window window)
    {
        if (window.AppWindow.Presenter is OverlappedPresenter p) p.Restore();
        else HwndExtensions.ShowWindow(window.GetWindowHandle(), HwndExtensions.SW_RESTORE);
    }

    public static void Maximize(this Window window)
    {
        if (window.AppWindow.Presenter is OverlappedPresenter p) p.Maximize();
    }

    public static void Minimize(this Window window)
    {
        if (window.AppWindow.Presenter is OverlappedPresenter p) p.Minimize();
    }

    public static void Hide(this Window window) => window.AppWindow.Hide();

    public static bool BringToFront(this Window window) => HwndExtensions.SetForegroundWindow(window.GetWindowHandle());

    public static bool SetForegroundWindow(this Window window) => HwndExtensions.SetForegroundWindow(window.GetWindowHandle());

    public static void SetIcon(this Window window, string iconPath) => window.AppWindow.SetIcon(iconPath);

    public static void MoveAndResize(this Window window, double x, double y, double width, double height)
    {
        double scale = window.GetDpiForWindow() / 96.0;
        window.AppWindow.MoveAndResize(new RectInt32((int)x, (int)y, (int)(width * scale), (int)(height * scale)));
    }

    public static void SetWindowSize(this Window window, double width, double height)
    {
        double scale = window.GetDpiForWindow() / 96.0;
        window.AppWindow.Resize(new SizeInt32((int)(width * scale), (int)(height * scale)));
    }

    public static FileOpenPicker CreateOpenFilePicker(this Window window)
    {
        var picker = new FileOpenPicker();
        WinRT.Interop.InitializeWithWindow.Initialize(picker, window.GetWindowHandle());
        return picker;
    }

    public static FileSavePicker CreateSaveFilePicker(this Window window)
    {
        var picker = new FileSavePicker();
        WinRT.Interop.InitializeWithWindow.Initialize(picker, window.GetWindowHandle());
        return picker;
    }

    public static MessageDialog CreateMessageDialog(this Window window, string content, string title = "")
    {
        var dialog = new MessageDialog(content, title);
        WinRT.Interop.InitializeWithWindow.Initialize(dialog, window.GetWindowHandle());
        return dialog;
    }
}

public static class HwndExtensions
{
    internal const int SW_RESTORE = 9;

    [DllImport("user32.dll")]
    internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern bool SetForegroundWindowNative(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern IntPtr GetActiveWindowNative();

    [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
    private static extern uint GetDpiForWindowNative(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    /// <summary>The active window of the calling thread's message queue.</summary>
    public static IntPtr GetActiveWindow() => GetActiveWindowNative();

    public static uint GetDpiForWindow(IntPtr hwnd)
    {
        uint dpi = GetDpiForWindowNative(hwnd);
        return dpi == 0 ? 96u : dpi;
    }

    public static bool SetForegroundWindow(IntPtr hwnd)
    {
        if (IsIconic(hwnd)) ShowWindow(hwnd, SW_RESTORE);
        return SetForegroundWindowNative(hwnd);
    }

    public static void CenterOnScreen(IntPtr hwnd, double? width = null, double? height = null)
    {
        var appWindow = AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(hwnd));
        double scale = GetDpiForWindow(hwnd) / 96.0;
        int w = width.HasValue ? (int)(width.Value * scale) : appWindow.Size.Width;
        int h = height.HasValue ? (int)(height.Value * scale) : appWindow.Size.Height;
        RectInt32 area = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest).WorkArea;
        appWindow.MoveAndResize(new RectInt32(area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h));
    }
}
