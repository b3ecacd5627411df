// Stand-in for the maker's ElmeNex.BetterProgressBar (not served), written from its callers and the program's
// type table: a WinUI ProgressBar with an optional percentage text, a colour per state, and, when SyncTaskbar
// is on, the same value and state on the owner window's taskbar button (ITaskbarList3).
using System.Runtime.InteropServices;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ElmeNex.BetterProgressBar;

/// <summary>The bar's state. The five states are the control's; the other names are the ones callers also use
/// for them (taskbar-style and older names).</summary>
public enum ProgressBarState
{
    Normal,
    Warning,
    Error,
    Disabled,
    Indeterminate,
    Paused = Warning,
    NoProgress = Disabled,
    INDETERMINATE = Indeterminate,
    DEFAULT = Normal,
    Available = Normal
}

public enum ProgressBarTheme { None, Windows11, Windows10, Windows7 }

public enum TickPlacement { None, Above, Below, Both }

public class BetterProgressBar : UserControl
{
    private const uint TBPF_NOPROGRESS = 0, TBPF_INDETERMINATE = 1, TBPF_NORMAL = 2, TBPF_ERROR = 4, TBPF_PAUSED = 8;

    private readonly ProgressBar _bar = new() { Minimum = 0, Maximum = 100, VerticalAlignment = VerticalAlignment.Center };
    private readonly TextBlock _percent = new() { VerticalAlignment = VerticalAlignment.Center, MinWidth = 40, TextAlignment = TextAlignment.Right, Visibility = Visibility.Collapsed };
    private ProgressBarState _state;
    private bool _syncTaskbar;
    private IntPtr _ownerWindow;
    private ITaskbarList3? _taskbar;
    private Brush? _fillBrush, _warningBrush, _errorBrush, _disabledBrush;

    public BetterProgressBar()
    {
        var grid = new Grid { ColumnSpacing = 8 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        Grid.SetColumn(_percent, 1);
        grid.Children.Add(_bar);
        grid.Children.Add(_percent);
        Content = grid;
        _bar.ValueChanged += (s, e) => Refresh();
    }

    public double Minimum { get => _bar.Minimum; set { _bar.Minimum = value; Refresh(); } }

    public double Maximum { get => _bar.Maximum; set { _bar.Maximum = value; Refresh(); } }

    public double Value { get => _bar.Value; set => _bar.Value = value; }

    public bool IsIndeterminate { get => _bar.IsIndeterminate; set { _bar.IsIndeterminate = value; Refresh(); } }

    public bool ShowPercentage
    {
        get => _percent.Visibility == Visibility.Visible;
        set { _percent.Visibility = value ? Visibility.Visible : Visibility.Collapsed; Refresh(); }
    }

    public ProgressBarState ProgressState
    {
        get => _state;
        set
        {
            _state = value;
            if (value == ProgressBarState.Indeterminate)
                _bar.IsIndeterminate = true;
            Refresh();
        }
    }

    /// <summary>Mirrors value and state on the taskbar button of the window given by SetTaskbarOwnerWindow.</summary>
    public bool SyncTaskbar
    {
        get => _syncTaskbar;
        set
        {
            if (_syncTaskbar && !value)
                _taskbar?.SetProgressState(_ownerWindow, TBPF_NOPROGRESS);
            _syncTaskbar = value;
            Refresh();
        }
    }

    /// <summary>The window whose taskbar button shows the progress.</summary>
    public void SetTaskbarOwnerWindow(IntPtr hwnd)
    {
        _ownerWindow = hwnd;
        if (_taskbar is null && hwnd != IntPtr.Zero && OperatingSystem.IsWindows())
        {
            _taskbar = (ITaskbarList3)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("56FDF344-FD6D-11D0-958A-006097C9A090"))!)!;
            _taskbar.HrInit();
        }
        Refresh();
    }

    public ProgressBarTheme Theme { get; set; } = ProgressBarTheme.Windows11;

    public TickPlacement Ticks { get; set; }

    public double TickFrequency { get; set; } = 10;

    public Brush? TickBrush { get; set; }

    public double BarHeight { get => _bar.MinHeight; set { _bar.MinHeight = value; _bar.Height = value; } }

    public double FillThickness { get; set; }

    public Brush? FillBrush { get => _fillBrush; set { _fillBrush = value; Refresh(); } }

    public Brush TrackBrush { get => _bar.Background; set => _bar.Background = value; }

    public Brush? WarningBrush { get => _warningBrush; set { _warningBrush = value; Refresh(); } }

    public Brush? ErrorBrush { get => _errorBrush; set { _errorBrush = value; Refresh(); } }

    public Brush? DisabledBrush { get => _disabledBrush; set { _disabledBrush = value; Refresh(); } }

    private void Refresh()
    {
        _bar.ShowError = _state == ProgressBarState.Error;
        _bar.ShowPaused = _state == ProgressBarState.Warning;
        var brush = _state switch
        {
            ProgressBarState.Warning => _warningBrush,
            ProgressBarState.Error => _errorBrush,
            ProgressBarState.Disabled => _disabledBrush ?? new SolidColorBrush(Colors.Gray),
            _ => _fillBrush
        };
        if (brush is not null)
            _bar.Foreground = brush;
        else
            _bar.ClearValue(Control.ForegroundProperty);

        double range = _bar.Maximum - _bar.Minimum;
        double percent = range > 0 ? (_bar.Value - _bar.Minimum) * 100 / range : 0;
        _percent.Text = _bar.IsIndeterminate ? string.Empty : $"{percent:0}%";

        if (!_syncTaskbar || _taskbar is null || _ownerWindow == IntPtr.Zero)
            return;
        uint flags = _state switch
        {
            ProgressBarState.Error => TBPF_ERROR,
            ProgressBarState.Warning => TBPF_PAUSED,
            ProgressBarState.Disabled => TBPF_NOPROGRESS,
            _ when _bar.IsIndeterminate || _state == ProgressBarState.Indeterminate => TBPF_INDETERMINATE,
            _ => TBPF_NORMAL
        };
        _taskbar.SetProgressState(_ownerWindow, flags);
        if (flags is TBPF_NORMAL or TBPF_ERROR or TBPF_PAUSED)
            _taskbar.SetProgressValue(_ownerWindow, (ulong)Math.Clamp(percent, 0, 100), 100);
    }

    /// <summary>The shell's taskbar list; the methods are in vtable order up to the ones used.</summary>
    [ComImport]
    [Guid("EA1AFB91-9E28-4B86-90E9-9E9F8A5EEFAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface ITaskbarList3
    {
        void HrInit();
        void AddTab(IntPtr hwnd);
        void DeleteTab(IntPtr hwnd);
        void ActivateTab(IntPtr hwnd);
        void SetActiveAlt(IntPtr hwnd);
        void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);
        void SetProgressValue(IntPtr hwnd, ulong completed, ulong total);
        void SetProgressState(IntPtr hwnd, uint flags);
    }
}
