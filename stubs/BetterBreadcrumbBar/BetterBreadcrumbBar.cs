// Stand-in for the maker's BetterBreadcrumbBar control (BetterBreadcrumbBar.Control, not served), written from
// its callers: a bordered row (RootBorder) of back/up/home buttons (HomeButton), one button per path segment with
// a chevron whose flyout lists the segment's children, an edit box with suggestions (opened by clicking the
// empty part of the row), and refresh/search buttons. Built from WinUI controls in code.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.System;

namespace BetterBreadcrumbBar.Control;

public class BetterBreadcrumbBar : UserControl
{
    private readonly Border _rootBorder;
    private readonly Button _backButton, _upButton, _homeButton, _refreshButton, _searchButton;
    private readonly StackPanel _segments = new() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
    private readonly Grid _segmentArea = new() { Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent) };
    private readonly AutoSuggestBox _editBox = new() { Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center };
    private List<PathNode> _nodes = new();
    private CancellationTokenSource? _suggestionsCts;

    public event EventHandler<PathNodeEventArgs>? SegmentClicked;
    public event EventHandler<PathNodeEventArgs>? NodeSelected;
    public event EventHandler<PathNodeEventArgs>? UpRequested;
    public event EventHandler<PathSubmittedEventArgs>? PathSubmitted;
    public event EventHandler? HomeRequested;
    public event EventHandler? BackRequested;
    public event EventHandler? RefreshRequested;
    public event EventHandler? SearchRequested;

    public BetterBreadcrumbBar()
    {
        _backButton = ToolButton("BackButton", "\uE72B", () => BackRequested?.Invoke(this, EventArgs.Empty));
        _upButton = ToolButton("UpButton", "\uE74A", () =>
        {
            if (_nodes.Count > 1)
                UpRequested?.Invoke(this, new PathNodeEventArgs(_nodes[^2]));
        });
        _homeButton = ToolButton("HomeButton", "\uE80F", () => HomeRequested?.Invoke(this, EventArgs.Empty));
        _refreshButton = ToolButton("RefreshButton", "\uE72C", () => RefreshRequested?.Invoke(this, EventArgs.Empty));
        _searchButton = ToolButton("SearchButton", "\uE721", () => SearchRequested?.Invoke(this, EventArgs.Empty));

        _segmentArea.Children.Add(new ScrollViewer
        {
            Content = _segments,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            HorizontalScrollMode = ScrollMode.Enabled
        });
        _segmentArea.Children.Add(_editBox);
        _segmentArea.Tapped += (s, e) =>
        {
            if (e.OriginalSource == _segmentArea || e.OriginalSource == _segments)
                BeginEdit();
        };
        _editBox.TextChanged += EditBox_TextChanged;
        _editBox.QuerySubmitted += (s, e) =>
        {
            EndEdit();
            PathSubmitted?.Invoke(this, new PathSubmittedEventArgs(e.ChosenSuggestion?.ToString() ?? e.QueryText));
        };
        _editBox.KeyDown += (s, e) =>
        {
            if (e.Key == VirtualKey.Escape)
                EndEdit();
        };
        _editBox.LostFocus += (s, e) => EndEdit();

        var row = new Grid { ColumnSpacing = 2 };
        UIElement[] parts = { _backButton, _upButton, _homeButton, _segmentArea, _refreshButton, _searchButton };
        for (int i = 0; i < parts.Length; i++)
        {
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = parts[i] == _segmentArea ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
            Grid.SetColumn((FrameworkElement)parts[i], i);
            row.Children.Add(parts[i]);
        }
        _rootBorder = new Border { Name = "RootBorder", Child = row, BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(4) };
        Content = _rootBorder;
        UpdateButtons();
    }

    /// <summary>Lists a segment's children (when it has none of its own) and suggests paths while editing.</summary>
    public IPathProvider? PathProvider { get; set; }

    /// <summary>The full path of the last segment.</summary>
    public string CurrentPath => _nodes.Count > 0 ? _nodes[^1].FullPath : string.Empty;

    public bool CanGoUp => _nodes.Count > 1;

    /// <summary>Shows the path: one segment per node, root first.</summary>
    public void SetPath(IEnumerable<PathNode> nodes)
    {
        _nodes = nodes.ToList();
        _segments.Children.Clear();
        for (int i = 0; i < _nodes.Count; i++)
        {
            var node = _nodes[i];
            var segment = new Button { Content = node.Name, Padding = new Thickness(6, 2, 6, 2), Background = null, BorderThickness = new Thickness(0) };
            segment.Click += (s, e) => SegmentClicked?.Invoke(this, new PathNodeEventArgs(node));
            _segments.Children.Add(segment);

            var flyout = new MenuFlyout();
            flyout.Opening += async (s, e) => await FillChildrenAsync(flyout, node);
            _segments.Children.Add(new Button
            {
                Content = new FontIcon { Glyph = "\uE76C", FontSize = 10 },
                Padding = new Thickness(4, 2, 4, 2),
                Background = null,
                BorderThickness = new Thickness(0),
                Flyout = flyout
            });
        }
        UpdateButtons();
    }

    private async Task FillChildrenAsync(MenuFlyout flyout, PathNode node)
    {
        flyout.Items.Clear();
        IEnumerable<PathNode> children = node.Children;
        if (node.Children.Count == 0 && PathProvider is not null)
            children = await PathProvider.GetChildrenAsync(node, CancellationToken.None);
        foreach (var child in children)
        {
            var item = new MenuFlyoutItem { Text = child.Name };
            item.Click += (s, e) => NodeSelected?.Invoke(this, new PathNodeEventArgs(child));
            flyout.Items.Add(item);
        }
        if (flyout.Items.Count == 0)
            flyout.Items.Add(new MenuFlyoutItem { Text = "(empty)", IsEnabled = false });
    }

    private async void EditBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput || PathProvider is null)
            return;
        _suggestionsCts?.Cancel();
        var cts = _suggestionsCts = new CancellationTokenSource();
        try
        {
            var suggestions = (await PathProvider.GetSuggestionsAsync(sender.Text, cts.Token)).ToList();
            if (!cts.IsCancellationRequested)
                sender.ItemsSource = suggestions;
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void BeginEdit()
    {
        _editBox.Text = CurrentPath;
        _editBox.Visibility = Visibility.Visible;
        _segments.Visibility = Visibility.Collapsed;
        _editBox.Focus(FocusState.Programmatic);
    }

    private void EndEdit()
    {
        _editBox.Visibility = Visibility.Collapsed;
        _segments.Visibility = Visibility.Visible;
    }

    private void UpdateButtons() => _upButton.IsEnabled = CanGoUp;

    private static Button ToolButton(string name, string glyph, Action click)
    {
        var button = new Button
        {
            Name = name,
            Content = new FontIcon { Glyph = glyph, FontSize = 12 },
            Padding = new Thickness(6, 4, 6, 4),
            Background = null,
            BorderThickness = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Center
        };
        button.Click += (s, e) => click();
        return button;
    }
}
