// Stand-in for the toolkit's HeaderedContentControl and SettingsCard/SettingsExpander
// (CommunityToolkit.WinUI.Controls.HeaderedControls / .SettingsControls, not served): content controls that show
// a header (and for the settings controls a description and icon) beside or above their content. Their
// templates are built from plain WinUI elements; the header parts are filled in from code.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Markup;

namespace CommunityToolkit.WinUI.Controls;

internal static class Templates
{
    private const string Namespaces =
        "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'";

    public static ControlTemplate Load(string targetType, string body)
        => (ControlTemplate)XamlReader.Load($"<ControlTemplate {Namespaces} TargetType='{targetType}'>{body}</ControlTemplate>");

    /// <summary>Header and content stacked (vertical) or side by side (horizontal).</summary>
    public const string Headered =
        "<StackPanel x:Name='PartRoot' Background='{TemplateBinding Background}' Padding='{TemplateBinding Padding}'>" +
        "<ContentPresenter x:Name='PartHeader'/>" +
        "<ContentPresenter Content='{TemplateBinding Content}' ContentTemplate='{TemplateBinding ContentTemplate}'" +
        " HorizontalContentAlignment='{TemplateBinding HorizontalContentAlignment}' VerticalContentAlignment='{TemplateBinding VerticalContentAlignment}'/>" +
        "</StackPanel>";

    /// <summary>Icon, header over description, and the content at the right end.</summary>
    public const string Card =
        "<Grid Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}'" +
        " CornerRadius='4' Padding='16,12' MinHeight='64' ColumnSpacing='16'>" +
        "<Grid.ColumnDefinitions><ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>" +
        "<ContentPresenter x:Name='PartIcon' VerticalAlignment='Center'/>" +
        "<StackPanel Grid.Column='1' VerticalAlignment='Center'><ContentPresenter x:Name='PartHeader'/>" +
        "<ContentPresenter x:Name='PartDescription' Opacity='0.7'/></StackPanel>" +
        "<ContentPresenter Grid.Column='2' VerticalAlignment='Center' Content='{TemplateBinding Content}' ContentTemplate='{TemplateBinding ContentTemplate}'/>" +
        "</Grid>";
}

public class HeaderedContentControl : ContentControl
{
    private StackPanel? _root;
    private ContentPresenter? _header;
    private object? _headerValue;
    private DataTemplate? _headerTemplate;
    private Orientation _orientation = Orientation.Vertical;

    public HeaderedContentControl()
    {
        Template = Templates.Load("ContentControl", Templates.Headered);
    }

    public object? Header
    {
        get => _headerValue;
        set { _headerValue = value; Update(); }
    }

    public DataTemplate? HeaderTemplate
    {
        get => _headerTemplate;
        set { _headerTemplate = value; Update(); }
    }

    public Orientation Orientation
    {
        get => _orientation;
        set { _orientation = value; Update(); }
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _root = GetTemplateChild("PartRoot") as StackPanel;
        _header = GetTemplateChild("PartHeader") as ContentPresenter;
        Update();
    }

    private void Update()
    {
        if (_root is not null)
            _root.Orientation = _orientation;
        if (_header is null)
            return;
        _header.Content = _headerValue;
        _header.ContentTemplate = _headerTemplate;
        _header.Visibility = _headerValue is null ? Visibility.Collapsed : Visibility.Visible;
    }
}

/// <summary>A settings row: icon, header and description at the left, the setting's control at the right.</summary>
public class SettingsCard : ButtonBase
{
    private ContentPresenter? _icon, _header, _description;
    private object? _headerValue, _descriptionValue;
    private IconElement? _headerIcon;

    public SettingsCard()
    {
        Template = Templates.Load("ContentControl", Templates.Card);
        HorizontalAlignment = HorizontalAlignment.Stretch;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
    }

    public object? Header
    {
        get => _headerValue;
        set { _headerValue = value; Update(); }
    }

    public object? Description
    {
        get => _descriptionValue;
        set { _descriptionValue = value; Update(); }
    }

    public IconElement? HeaderIcon
    {
        get => _headerIcon;
        set { _headerIcon = value; Update(); }
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _icon = GetTemplateChild("PartIcon") as ContentPresenter;
        _header = GetTemplateChild("PartHeader") as ContentPresenter;
        _description = GetTemplateChild("PartDescription") as ContentPresenter;
        Update();
    }

    private void Update()
    {
        if (_header is null || _description is null || _icon is null)
            return;
        _header.Content = _headerValue;
        _description.Content = _descriptionValue;
        _description.Visibility = _descriptionValue is null ? Visibility.Collapsed : Visibility.Visible;
        _icon.Content = _headerIcon;
        _icon.Visibility = _headerIcon is null ? Visibility.Collapsed : Visibility.Visible;
    }
}

/// <summary>A settings row that expands to show more settings rows (<see cref="Items"/>) under it.</summary>
public class SettingsExpander : ContentControl
{
    private readonly SettingsCard _card = new() { IsTabStop = false };
    private readonly StackPanel _itemsPanel = new() { Spacing = 2, Padding = new Thickness(32, 4, 0, 4) };
    private readonly Expander _expander;

    public SettingsExpander()
    {
        _expander = new Expander
        {
            Header = _card,
            Content = _itemsPanel,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch
        };
        Template = Templates.Load("ContentControl", "<ContentPresenter x:Name='PartRoot'/>");
        Items.CollectionChanged += (s, e) =>
        {
            _itemsPanel.Children.Clear();
            foreach (var item in Items)
                _itemsPanel.Children.Add(item as UIElement ?? new TextBlock { Text = item?.ToString() });
        };
    }

    public object? Header { get => _card.Header; set => _card.Header = value; }

    public object? Description { get => _card.Description; set => _card.Description = value; }

    public IconElement? HeaderIcon { get => _card.HeaderIcon; set => _card.HeaderIcon = value; }

    public bool IsExpanded { get => _expander.IsExpanded; set => _expander.IsExpanded = value; }

    /// <summary>The rows shown when expanded.</summary>
    public System.Collections.ObjectModel.ObservableCollection<object> Items { get; } = new();

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (GetTemplateChild("PartRoot") is ContentPresenter root)
            root.Content = _expander;
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        _card.Content = newContent;
    }
}
