// Stand-in for WinUI.TableView (not served), with the members 002's type table lists: a ListView whose header
// row shows the columns' headers and whose rows show one cell per column (a template column's CellTemplate
// over the item; with no columns, the item itself). Built in code from WinUI elements.
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WinUI.TableView;

public enum TableViewSelectionUnit { CellOrRow, Cell, Row }

[Flags]
public enum TableViewGridLinesVisibility { None = 0, Horizontal = 1, Vertical = 2, All = Horizontal | Vertical }

/// <summary>A column: its header and width limits.</summary>
public class TableViewColumn : DependencyObject
{
    public object? Header { get; set; }
    public GridLength Width { get; set; } = GridLength.Auto;
    public double? MinWidth { get; set; }
    public double? MaxWidth { get; set; }
    public double ActualWidth { get; set; }

    /// <summary>The cell shown for the item in this column.</summary>
    internal virtual FrameworkElement CreateCell(object item)
        => new TextBlock { Text = item?.ToString(), VerticalAlignment = VerticalAlignment.Center };
}

/// <summary>A column whose cells are built from a DataTemplate over the row's item.</summary>
public class TableViewTemplateColumn : TableViewColumn
{
    public DataTemplate? CellTemplate { get; set; }

    internal override FrameworkElement CreateCell(object item)
        => new ContentPresenter { Content = item, ContentTemplate = CellTemplate, VerticalAlignment = VerticalAlignment.Center };
}

public class TableView : ListView
{
    private readonly Grid _headerRow = new() { Padding = new Thickness(12, 4, 12, 4) };

    public TableView()
    {
        Header = _headerRow;
        Columns.CollectionChanged += (s, e) => BuildHeader();
        _headerRow.SizeChanged += (s, e) =>
        {
            for (int i = 0; i < Columns.Count && i < _headerRow.ColumnDefinitions.Count; i++)
                Columns[i].ActualWidth = _headerRow.ColumnDefinitions[i].ActualWidth;
        };
    }

    public ObservableCollection<TableViewColumn> Columns { get; } = new();

    public double RowHeight { get; set; } = double.NaN;

    public bool AutoGenerateColumns { get; set; } = true;

    public bool IsReadOnly { get; set; }

    public TableViewSelectionUnit SelectionUnit { get; set; }

    public TableViewGridLinesVisibility GridLinesVisibility { get; set; }

    public TableViewGridLinesVisibility HeaderGridLinesVisibility { get; set; }

    private void BuildHeader()
    {
        _headerRow.Children.Clear();
        SetColumns(_headerRow);
        for (int i = 0; i < Columns.Count; i++)
        {
            var header = new ContentPresenter { Content = Columns[i].Header, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold };
            Grid.SetColumn(header, i);
            _headerRow.Children.Add(header);
        }
    }

    private void SetColumns(Grid grid)
    {
        grid.ColumnDefinitions.Clear();
        foreach (var column in Columns)
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = column.Width,
                MinWidth = column.MinWidth ?? 0,
                MaxWidth = column.MaxWidth ?? double.PositiveInfinity
            });
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is not ListViewItem container || Columns.Count == 0)
            return;
        var row = new Grid();
        SetColumns(row);
        for (int i = 0; i < Columns.Count; i++)
        {
            var cell = Columns[i].CreateCell(item);
            Grid.SetColumn(cell, i);
            row.Children.Add(cell);
        }
        if (!double.IsNaN(RowHeight))
            container.MinHeight = RowHeight;
        container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        container.Content = row;
    }
}
