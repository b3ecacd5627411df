// Stand-in for CommunityToolkit.WinUI.Helpers.ThemeListener (not served): tells the current application theme
// and raises ThemeChanged when Windows' colours change (read through Windows.UI.ViewManagement.UISettings).
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Windows.UI.ViewManagement;

namespace CommunityToolkit.WinUI.Helpers;

public sealed class ThemeListener : IDisposable
{
    private readonly UISettings _settings = new();
    private readonly DispatcherQueue? _dispatcher = DispatcherQueue.GetForCurrentThread();

    public delegate void ThemeChangedEvent(ThemeListener sender);

    public event ThemeChangedEvent? ThemeChanged;

    public ThemeListener()
    {
        CurrentTheme = ReadTheme();
        _settings.ColorValuesChanged += OnColorValuesChanged;
    }

    public ApplicationTheme CurrentTheme { get; private set; }

    public string CurrentThemeName => CurrentTheme.ToString();

    private ApplicationTheme ReadTheme()
    {
        // The background is black in the dark theme and white in the light one.
        var background = _settings.GetColorValue(UIColorType.Background);
        return background.R + background.G + background.B < 3 * 128 ? ApplicationTheme.Dark : ApplicationTheme.Light;
    }

    private void OnColorValuesChanged(UISettings sender, object args)
    {
        void Update()
        {
            var theme = ReadTheme();
            if (theme == CurrentTheme)
                return;
            CurrentTheme = theme;
            ThemeChanged?.Invoke(this);
        }

        if (_dispatcher is null || _dispatcher.HasThreadAccess)
            Update();
        else
            _dispatcher.TryEnqueue(Update);
    }

    public void Dispose() => _settings.ColorValuesChanged -= OnColorValuesChanged;
}
