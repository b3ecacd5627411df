// Stand-in for the toolkit's sizers (CommunityToolkit.WinUI.Controls.Sizers, not served): SizerBase, a bar the
// user drags with the pointer or moves with the arrow keys, and GridSplitter, which resizes the Grid columns or
// rows on either side of it. Built in code on WinUI controls (a ContentControl holding a thumb Border).
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;
using Windows.System;

namespace CommunityToolkit.WinUI.Controls;

public abstract class SizerBase : ContentControl
{
    private readonly Border _thumb;
    private Point _dragStart;
    private bool _dragging;
    private InputSystemCursorShape? _cursor;

    protected SizerBase()
    {
        IsTabStop = true;
        UseSystemFocusVisuals = true;
        Background = new SolidColorBrush(Colors.Transparent);
        HorizontalContentAlignment = HorizontalAlignment.Center;
        VerticalContentAlignment = VerticalAlignment.Center;
        _thumb = new Border
        {
            CornerRadius = new CornerRadius(1),
            Background = new SolidColorBrush(Colors.Gray),
            IsHitTestVisible = false
        };
        Content = _thumb;
        UpdateThumb();
    }

    /// <summary>The pointer shape over the bar; by default follows <see cref="Orientation"/>.</summary>
    public InputSystemCursorShape Cursor
    {
        get => _cursor ?? (Orientation == Orientation.Vertical ? InputSystemCursorShape.SizeWestEast : InputSystemCursorShape.SizeNorthSouth);
        set { _cursor = value; ProtectedCursor = InputSystemCursor.Create(value); }
    }

    /// <summary>Pointer moves are rounded to this many pixels.</summary>
    public double DragIncrement { get; set; } = 1;

    /// <summary>Pixels moved by one arrow key press.</summary>
    public double KeyboardIncrement { get; set; } = 8;

    private Orientation _orientation = Orientation.Vertical;

    /// <summary>Vertical: a vertical bar moved left and right; Horizontal: a horizontal bar moved up and down.</summary>
    public Orientation Orientation
    {
        get => _orientation;
        set { _orientation = value; UpdateThumb(); }
    }

    private bool _isThumbVisible = true;

    public bool IsThumbVisible
    {
        get => _isThumbVisible;
        set { _isThumbVisible = value; UpdateThumb(); }
    }

    private void UpdateThumb()
    {
        _thumb.Visibility = _isThumbVisible ? Visibility.Visible : Visibility.Collapsed;
        _thumb.Width = _orientation == Orientation.Vertical ? 4 : 24;
        _thumb.Height = _orientation == Orientation.Vertical ? 24 : 4;
        ProtectedCursor = InputSystemCursor.Create(Cursor);
    }

    /// <summary>Called when a drag or key move starts, before the first move.</summary>
    protected abstract void OnDragStarting();

    /// <summary>Moves the bar horizontally by the change since the drag started; false if refused.</summary>
    protected abstract bool OnDragHorizontal(double horizontalChange);

    /// <summary>Moves the bar vertically by the change since the drag started; false if refused.</summary>
    protected abstract bool OnDragVertical(double verticalChange);

    private bool Move(double change)
        => Orientation == Orientation.Vertical ? OnDragHorizontal(change) : OnDragVertical(change);

    protected override void OnPointerPressed(PointerRoutedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (CapturePointer(e.Pointer))
        {
            _dragStart = e.GetCurrentPoint(null).Position;
            _dragging = true;
            OnDragStarting();
            e.Handled = true;
        }
    }

    protected override void OnPointerMoved(PointerRoutedEventArgs e)
    {
        base.OnPointerMoved(e);
        if (!_dragging)
            return;
        var position = e.GetCurrentPoint(null).Position;
        double change = Orientation == Orientation.Vertical ? position.X - _dragStart.X : position.Y - _dragStart.Y;
        if (DragIncrement > 0)
            change = Math.Round(change / DragIncrement) * DragIncrement;
        Move(change);
        e.Handled = true;
    }

    protected override void OnPointerReleased(PointerRoutedEventArgs e)
    {
        base.OnPointerReleased(e);
        _dragging = false;
        ReleasePointerCapture(e.Pointer);
    }

    protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        _dragging = false;
    }

    protected override void OnKeyDown(KeyRoutedEventArgs e)
    {
        base.OnKeyDown(e);
        double change = (Orientation, e.Key) switch
        {
            (Orientation.Vertical, VirtualKey.Left) => -KeyboardIncrement,
            (Orientation.Vertical, VirtualKey.Right) => KeyboardIncrement,
            (Orientation.Horizontal, VirtualKey.Up) => -KeyboardIncrement,
            (Orientation.Horizontal, VirtualKey.Down) => KeyboardIncrement,
            _ => 0
        };
        if (change == 0)
            return;
        if (FlowDirection == FlowDirection.RightToLeft && Orientation == Orientation.Vertical)
            change = -change;
        OnDragStarting();
        Move(change);
        e.Handled = true;
    }
}

public class GridSplitter : SizerBase
{
    public enum GridResizeDirection { Auto, Columns, Rows }

    public enum GridResizeBehavior { BasedOnAlignment, CurrentAndNext, PreviousAndCurrent, PreviousAndNext }

    private Grid? _grid;
    private DependencyObject? _first, _second;
    private double _firstStart, _secondStart;

    public GridResizeDirection ResizeDirection { get; set; }

    public GridResizeBehavior ResizeBehavior { get; set; }

    /// <summary>How many levels above the splitter the element sits whose Grid row/column is resized.</summary>
    public int ParentLevel { get; set; }

    public GridSplitter()
    {
        Loaded += (s, e) => Orientation = ActualDirection() == GridResizeDirection.Columns ? Orientation.Vertical : Orientation.Horizontal;
    }

    private GridResizeDirection ActualDirection()
    {
        if (ResizeDirection != GridResizeDirection.Auto)
            return ResizeDirection;
        if (HorizontalAlignment != HorizontalAlignment.Stretch)
            return GridResizeDirection.Columns;
        if (VerticalAlignment != VerticalAlignment.Stretch)
            return GridResizeDirection.Rows;
        return ActualWidth <= ActualHeight ? GridResizeDirection.Columns : GridResizeDirection.Rows;
    }

    private GridResizeBehavior ActualBehavior(bool columns)
    {
        if (ResizeBehavior != GridResizeBehavior.BasedOnAlignment)
            return ResizeBehavior;
        if (columns)
            return HorizontalAlignment switch
            {
                HorizontalAlignment.Left => GridResizeBehavior.PreviousAndCurrent,
                HorizontalAlignment.Right => GridResizeBehavior.CurrentAndNext,
                _ => GridResizeBehavior.PreviousAndNext
            };
        return VerticalAlignment switch
        {
            VerticalAlignment.Top => GridResizeBehavior.PreviousAndCurrent,
            VerticalAlignment.Bottom => GridResizeBehavior.CurrentAndNext,
            _ => GridResizeBehavior.PreviousAndNext
        };
    }

    protected override void OnDragStarting()
    {
        _first = _second = null;
        FrameworkElement target = this;
        for (int i = 0; i < ParentLevel && VisualTreeHelper.GetParent(target) is FrameworkElement parent; i++)
            target = parent;
        _grid = VisualTreeHelper.GetParent(target) as Grid;
        if (_grid is null)
            return;

        bool columns = ActualDirection() == GridResizeDirection.Columns;
        int current = columns ? Grid.GetColumn(target) : Grid.GetRow(target);
        (int a, int b) = ActualBehavior(columns) switch
        {
            GridResizeBehavior.PreviousAndCurrent => (current - 1, current),
            GridResizeBehavior.CurrentAndNext => (current, current + 1),
            _ => (current - 1, current + 1)
        };
        int count = columns ? _grid.ColumnDefinitions.Count : _grid.RowDefinitions.Count;
        if (a < 0 || b >= count)
            return;

        // Star sizes are set to their current pixel sizes (as star weights) so moving two of them keeps the
        // others where they are.
        if (columns)
        {
            foreach (var c in _grid.ColumnDefinitions.Where(c => c.Width.IsStar))
                c.Width = new GridLength(c.ActualWidth, GridUnitType.Star);
            _first = _grid.ColumnDefinitions[a];
            _second = _grid.ColumnDefinitions[b];
            _firstStart = _grid.ColumnDefinitions[a].ActualWidth;
            _secondStart = _grid.ColumnDefinitions[b].ActualWidth;
        }
        else
        {
            foreach (var r in _grid.RowDefinitions.Where(r => r.Height.IsStar))
                r.Height = new GridLength(r.ActualHeight, GridUnitType.Star);
            _first = _grid.RowDefinitions[a];
            _second = _grid.RowDefinitions[b];
            _firstStart = _grid.RowDefinitions[a].ActualHeight;
            _secondStart = _grid.RowDefinitions[b].ActualHeight;
        }
    }

    protected override bool OnDragHorizontal(double horizontalChange)
    {
        if (_first is not ColumnDefinition first || _second is not ColumnDefinition second)
            return false;
        if (FlowDirection == FlowDirection.RightToLeft)
            horizontalChange = -horizontalChange;
        double a = _firstStart + horizontalChange, b = _secondStart - horizontalChange;
        if (a < first.MinWidth || a > first.MaxWidth || b < second.MinWidth || b > second.MaxWidth)
            return false;
        bool firstStar = first.Width.IsStar, secondStar = second.Width.IsStar;
        if (!firstStar || secondStar)
            first.Width = new GridLength(a, firstStar ? GridUnitType.Star : GridUnitType.Pixel);
        if (!secondStar || firstStar)
            second.Width = new GridLength(b, secondStar ? GridUnitType.Star : GridUnitType.Pixel);
        return true;
    }

    protected override bool OnDragVertical(double verticalChange)
    {
        if (_first is not RowDefinition first || _second is not RowDefinition second)
            return false;
        double a = _firstStart + verticalChange, b = _secondStart - verticalChange;
        if (a < first.MinHeight || a > first.MaxHeight || b < second.MinHeight || b > second.MaxHeight)
            return false;
        bool firstStar = first.Height.IsStar, secondStar = second.Height.IsStar;
        if (!firstStar || secondStar)
            first.Height = new GridLength(a, firstStar ? GridUnitType.Star : GridUnitType.Pixel);
        if (!secondStar || firstStar)
            second.Height = new GridLength(b, secondStar ? GridUnitType.Star : GridUnitType.Pixel);
        return true;
    }
}
