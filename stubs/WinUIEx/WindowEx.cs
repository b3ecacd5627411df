// Stand-in for WinUIEx.WindowEx (WinUIEx package, not served): a Window whose size, limits and chrome are
// set through its AppWindow and OverlappedPresenter. Sizes are in device-independent pixels, like WinUIEx.
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

namespace WinUIEx;

public class WindowEx : Window
{
    public WindowEx()
    {
        if (AppWindow.Presenter is not OverlappedPresenter)
            AppWindow.SetPresenter(OverlappedPresenter.Create());
        AppWindow.Changed += (_, e) => { if (e.DidZOrderChange) ZOrderChanged?.Invoke(this, new ZOrderInfo { IsZOrderAtTop = e.IsZOrderAtTop }); };
    }

    /// <summary>Raised when the window's place in the Z order changes.</summary>
    public event EventHandler<ZOrderInfo>? ZOrderChanged;

    private OverlappedPresenter? Overlapped => AppWindow.Presenter as OverlappedPresenter;

    internal double Scale => this.GetDpiForWindow() / 96.0;

    /// <summary>The window's content (XAML content property).</summary>
    public object? WindowContent
    {
        get => Content;
        set => Content = value as UIElement;
    }

    public double Width
    {
        get => AppWindow.Size.Width / Scale;
        set => AppWindow.Resize(new Windows.Graphics.SizeInt32((int)(value * Scale), AppWindow.Size.Height));
    }

    public double Height
    {
        get => AppWindow.Size.Height / Scale;
        set => AppWindow.Resize(new Windows.Graphics.SizeInt32(AppWindow.Size.Width, (int)(value * Scale)));
    }

    public double MinWidth
    {
        get => (Overlapped?.PreferredMinimumWidth ?? 0) / Scale;
        set { if (Overlapped is { } p) p.PreferredMinimumWidth = (int)(value * Scale); }
    }

    public double MinHeight
    {
        get => (Overlapped?.PreferredMinimumHeight ?? 0) / Scale;
        set { if (Overlapped is { } p) p.PreferredMinimumHeight = (int)(value * Scale); }
    }

    public double MaxWidth
    {
        get => (Overlapped?.PreferredMaximumWidth ?? 0) / Scale;
        set { if (Overlapped is { } p) p.PreferredMaximumWidth = (int)(value * Scale); }
    }

    public double MaxHeight
    {
        get => (Overlapped?.PreferredMaximumHeight ?? 0) / Scale;
        set { if (Overlapped is { } p) p.PreferredMaximumHeight = (int)(value * Scale); }
    }

    public bool IsResizable
    {
        get => Overlapped?.IsResizable ?? false;
        set { if (Overlapped is { } p) p.IsResizable = value; }
    }

    public bool IsMaximizable
    {
        get => Overlapped?.IsMaximizable ?? false;
        set { if (Overlapped is { } p) p.IsMaximizable = value; }
    }

    public bool IsMinimizable
    {
        get => Overlapped?.IsMinimizable ?? false;
        set { if (Overlapped is { } p) p.IsMinimizable = value; }
    }

    public bool IsAlwaysOnTop
    {
        get => Overlapped?.IsAlwaysOnTop ?? false;
        set { if (Overlapped is { } p) p.IsAlwaysOnTop = value; }
    }

    public bool IsShownInSwitchers
    {
        get => AppWindow.IsShownInSwitchers;
        set => AppWindow.IsShownInSwitchers = value;
    }

    private bool _isTitleBarVisible = true;
    public bool IsTitleBarVisible
    {
        get => _isTitleBarVisible;
        set { _isTitleBarVisible = value; Overlapped?.SetBorderAndTitleBar(true, value); }
    }

    public WindowState WindowState
    {
        get => Overlapped?.State switch
        {
            OverlappedPresenterState.Minimized => WindowState.Minimized,
            OverlappedPresenterState.Maximized => WindowState.Maximized,
            _ => WindowState.Normal
        };
        set
        {
            switch (value)
            {
                case WindowState.Minimized: Overlapped?.Minimize(); break;
                case WindowState.Maximized: Overlapped?.Maximize(); break;
                default: Overlapped?.Restore(); break;
            }
        }
    }

    public AppWindowPresenter Presenter => AppWindow.Presenter;

    public AppWindowPresenterKind PresenterKind
    {
        get => AppWindow.Presenter.Kind;
        set => AppWindow.SetPresenter(value);
    }

    private Icon? _taskBarIcon;
    public Icon? TaskBarIcon
    {
        get => _taskBarIcon;
        set { _taskBarIcon = value; if (value?.Path is { } path) AppWindow.SetTaskbarIcon(path); }
    }

    /// <summary>Key under which WinUIEx would keep the window's placement; kept as given.</summary>
    public string? PersistenceId { get; set; }

    public SystemBackdrop? Backdrop
    {
        get => base.SystemBackdrop as SystemBackdrop;
        set => base.SystemBackdrop = value;
    }
}

/// <summary>Stand-in for WinUIEx.ZOrderInfo: the argument of <see cref="WindowEx.ZOrderChanged"/>.</summary>
public class ZOrderInfo
{
    public bool IsZOrderAtTop { get; init; }
}

/// <summary>Stand-in for WinUIEx.WindowState.</summary>
public enum WindowState
{
    Normal,
    Minimized,
    Maximized
}

/// <summary>Stand-in for WinUIEx.Icon: an icon file (XAML creates it from a path string).</summary>
public class Icon
{
    private Icon(string path) => Path = path;

    public string Path { get; }

    public static Icon FromFile(string filename) => new(filename);
}

/// <summary>Stand-in for WinUIEx.SystemBackdrop, the type of <see cref="WindowEx.Backdrop"/>.</summary>
public abstract class SystemBackdrop : Microsoft.UI.Xaml.Media.SystemBackdrop
{
}
