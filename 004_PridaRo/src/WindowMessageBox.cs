using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo;

/// <summary>
/// A small message window: an icon, a message and buttons. Being a window of its own, it can be shown
/// while a ContentDialog is open (a second ContentDialog cannot). The result is the Tag of the button
/// pressed, or null when the window is closed without one.
/// </summary>
public sealed class WindowMessageBox : Window
{
    public enum msgboxBtns { OK, OKCancel, YesNo, YesNoCancel }

    public enum msgboxIcons { None, Info, Warning, Error, Question }

    private readonly TextBlock messageText = new() { TextWrapping = TextWrapping.Wrap, MaxWidth = 360, VerticalAlignment = VerticalAlignment.Center };
    private readonly FontIcon icon = new() { FontSize = 32, Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Top };
    private readonly StackPanel buttons = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
    private readonly TaskCompletionSource<object> result = new();

    public WindowMessageBox() : this(string.Empty)
    {
    }

    public WindowMessageBox(string message)
    {
        messageText.Text = message;
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 16 };
        row.Children.Add(icon);
        row.Children.Add(messageText);
        var root = new Grid { Padding = new Thickness(24), RowSpacing = 24 };
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Grid.SetRow(buttons, 1);
        root.Children.Add(row);
        root.Children.Add(buttons);
        Content = root;

        if (AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.IsMinimizable = false;
            presenter.IsMaximizable = false;
            presenter.IsResizable = false;
            presenter.IsAlwaysOnTop = true;
        }
        Closed += (_, _) => result.TrySetResult(null);
    }

    /// <summary>
    /// Shows <paramref name="message"/> with the given buttons and icon.
    /// </summary>
    public Task<object> ShowMessage(string message, string title, msgboxBtns btns, msgboxIcons icons)
    {
        messageText.Text = message;
        Title = title;
        icon.Glyph = icons switch
        {
            msgboxIcons.Info => "\uE946",
            msgboxIcons.Warning => "\uE7BA",
            msgboxIcons.Error => "\uEA39",
            msgboxIcons.Question => "\uE9CE",
            _ => string.Empty
        };
        icon.Visibility = icons == msgboxIcons.None ? Visibility.Collapsed : Visibility.Visible;

        if (btns is msgboxBtns.OK or msgboxBtns.OKCancel)
            AddButton(new Button { Content = StringUtils.GetResString("commonOkButton"), Tag = "OK" });
        if (btns is msgboxBtns.YesNo or msgboxBtns.YesNoCancel)
        {
            AddButton(new Button { Content = StringUtils.GetResString("commonYes"), Tag = "Yes" });
            AddButton(new Button { Content = StringUtils.GetResString("commonNo"), Tag = "No" });
        }
        if (btns is msgboxBtns.OKCancel or msgboxBtns.YesNoCancel)
            AddButton(new Button { Content = StringUtils.GetResString("commonCancel"), Tag = "Cancel" });

        return ShowAsync();
    }

    /// <summary>
    /// Adds a button; pressing it closes the window with the button's Tag as the result.
    /// </summary>
    public void AddButton(Button button)
    {
        button.MinWidth = 90;
        button.Click += (sender, _) =>
        {
            result.TrySetResult(((Button)sender).Tag);
            Close();
        };
        buttons.Children.Add(button);
    }

    public Task<object> ShowAsync()
    {
        AppWindow.Resize(new Windows.Graphics.SizeInt32(480, 220));
        var area = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;
        AppWindow.Move(new Windows.Graphics.PointInt32(area.X + (area.Width - 480) / 2, area.Y + (area.Height - 220) / 2));
        Activate();
        return result.Task;
    }
}
