using System.ComponentModel;
using Microsoft.UI.Xaml;

namespace PridaRo.Dialogs;

/// <summary>
/// One column of the comparison table: the width it asks for (set by the user's drag).
/// </summary>
public sealed class ComparisonColumn
{
    public ComparisonColumn(double width) => Width = width;

    public double Width { get; set; }

    public bool IsVisible { get; set; } = true;
}

/// <summary>
/// Widths of the comparison table's eight columns, shared by the header and every row (bound as
/// Column0Width ... Column7Width). Hidden columns are 0 wide; when the visible columns ask for less
/// than the view's width, they are widened in proportion to fill it, otherwise they keep their width
/// and the view scrolls.
/// </summary>
public sealed class ComparisonColumnLayout : INotifyPropertyChanged
{
    private static readonly double[] DefaultWidths = [220, 160, 220, 150, 110, 110, 90, 100];
    private readonly double[] shown = new double[DefaultWidths.Length];

    public ComparisonColumnLayout()
    {
        Columns = DefaultWidths.Select(width => new ComparisonColumn(width)).ToArray();
        Update();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ComparisonColumn[] Columns { get; }

    /// <summary>The width the table takes (sum of the shown column widths).</summary>
    public double TotalWidth { get; private set; }

    /// <summary>The view width the columns were last fitted to (0 before the first fit).</summary>
    public double ViewWidth { get; private set; }

    public GridLength Column0Width => new(shown[0]);
    public GridLength Column1Width => new(shown[1]);
    public GridLength Column2Width => new(shown[2]);
    public GridLength Column3Width => new(shown[3]);
    public GridLength Column4Width => new(shown[4]);
    public GridLength Column5Width => new(shown[5]);
    public GridLength Column6Width => new(shown[6]);
    public GridLength Column7Width => new(shown[7]);

    public void SetColumnVisible(int index, bool visible)
    {
        Columns[index].IsVisible = visible;
        Update();
    }

    public void SetColumnWidth(int index, double width)
    {
        Columns[index].Width = width;
        Update();
    }

    public void FitToWidth(double viewWidth)
    {
        ViewWidth = viewWidth;
        Update();
    }

    private void Update()
    {
        double asked = Columns.Where(column => column.IsVisible).Sum(column => column.Width);
        double scale = ViewWidth > asked && asked > 0 ? ViewWidth / asked : 1;
        for (int i = 0; i < Columns.Length; i++)
            shown[i] = Columns[i].IsVisible ? Columns[i].Width * scale : 0;
        TotalWidth = shown.Sum();

        for (int i = 0; i < Columns.Length; i++)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs($"Column{i}Width"));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalWidth)));
    }
}
